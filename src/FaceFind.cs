/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;
using DG.Tweening;

public class FaceFind : MonoBehaviour {
}
