/*
 * Keeps one music player alive across scene loads. Awake keeps the first instance, which survives
 * loading, and destroys any later duplicate's GameObject. Play sets up the AudioSource on the same
 * GameObject and, for a positive fade length, starts from volume 0 while Update raises it toward
 * the shared master volume. MasterVolume applies straight to the source unless a fade is running.
 */
using UnityEngine;
using System;

/// <summary>
/// BGM manager. This class should be added to an empty GameObject.
/// </summary>
public class MultiSceneSound : MonoBehaviour
{
    private static MultiSceneSound _instance = null;
    public static MultiSceneSound Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// A duplicate returns before DontDestroyOnLoad, so only the kept instance is marked to survive
    /// scene loads.
    /// </summary>
    void SingletonOnAwake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            _instance = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    protected void Awake()
    {
        SingletonOnAwake();
    }

    private bool fadeIn = false;
    private float fadeDuration = -1;
    private string clipName;

    private DateTime startingDate;
    /// <summary>
    /// Stays 0 until MasterVolume is assigned, so a fade-in started earlier ends at volume 0.
    /// </summary>
    private static float masterVolume;

    public void Play(AudioClip audioClip, float startingTime, float fadeInDuration, bool loop)
    {
        GetComponent<AudioSource>().clip = audioClip;
        GetComponent<AudioSource>().time = startingTime;
        GetComponent<AudioSource>().loop = loop;
        // audioClip must not be null, since its name is read here.
        clipName = audioClip.name;

        // A non-positive duration leaves fadeIn and the current volume untouched, so a fade
        // started by an earlier Play keeps running.
        if (fadeInDuration > 0)
        {
            fadeIn = true;
            GetComponent<AudioSource>().volume = 0;
            startingDate = DateTime.Now;
            fadeDuration = fadeInDuration;
        }

        GetComponent<AudioSource>().Play();
    }

    public string Name
    {
        get { return clipName; }
    }

    public void Stop()
    {
        GetComponent<AudioSource>().Stop();
    }

    void Update()
    {
        if (fadeIn)
        {
            // Fraction of the fade done, e.g. 500 ms into a 2 second fade gives 500 / 2000 = 0.25,
            // so the volume is a quarter of masterVolume.
            float rate = (float)(DateTime.Now - startingDate).TotalMilliseconds / (fadeDuration * 1000);
            if (rate > 1)
            {
                rate = 1;
                fadeIn = false;
            }
            GetComponent<AudioSource>().volume = rate * masterVolume;
        }
    }

    public static float MasterVolume
    {
        set
        {
            masterVolume = value;
            if (_instance != null)
            {
                // During a fade only masterVolume is stored; Update picks it up on the next frame.
                if (_instance.fadeIn == false)
                    _instance.GetComponent<AudioSource>().volume = value;
            }
        }
    }
}
