using UnityEngine;

/// <summary>
/// Popup controller of the Game object; the game calls nothing of it yet.
/// </summary>
public class RxPopup : MonoBehaviour
{
}
