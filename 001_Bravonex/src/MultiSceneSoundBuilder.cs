/*
 * Collects settings for one MultiSceneSound.Play call: start time 0, no fade-in and looping by
 * default. Each setter returns the builder for chaining, and Play forwards everything to
 * MultiSceneSound.Instance, which must already exist.
 */
using UnityEngine;

public class MultiSceneSoundBuilder
{
    private AudioClip _audioClip;
    private float fadeInDuration = -1;
    private bool loop = true;
    private float _time;

    public MultiSceneSoundBuilder(AudioClip audioClip)
    {
        _audioClip = audioClip;
    }

    public MultiSceneSoundBuilder Time(float time)
    {
        _time = time;
        return this;
    }

    public MultiSceneSoundBuilder FadeIn(float duration)
    {
        fadeInDuration = duration;
        return this;
    }

    public MultiSceneSoundBuilder Loop(bool isLooping)
    {
        loop = isLooping;
        return this;
    }

    public void Play()
    {
        MultiSceneSound.Instance.Play(_audioClip, _time, fadeInDuration, loop);
    }
}
