using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sounds played by name: the source whose clip has that name.
/// </summary>
public class VSound : MonoBehaviour
{
    static VSound instance;

    [Header("Звуки")]
    public List<AudioSource> soundList;

    void Awake()
    {
        instance = this;
    }

    public static void Play(string name)
    {
        instance.soundList.GetElementAtName(name).Play();
    }
}
