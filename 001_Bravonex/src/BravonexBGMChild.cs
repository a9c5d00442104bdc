/*
 * Wraps the second AudioSource that BravonexBGM schedules for alternate loop segments; Clip and
 * Volume just write through to it.
 */
using UnityEngine;

using Bravonex;

[RequireComponent( typeof( AudioSource ) )]
public class BravonexBGMChild : BravonexBehaviour, Prefabable
{
    public AudioSource Audio { get { return GetComponent<AudioSource>(); } }
    public float Volume { set { Audio.volume = value; } }
    public AudioClip Clip { set { Audio.clip = value; } }
    public void OnCreate()
    {
        Audio.playOnAwake = false;
    }

}
