/*
 * A MultiSceneSound whose volume follows the BGM volume setting. It registers as a ConfigCenter
 * observer in Awake, takes the current BGM volume, and deregisters in OnDestroy. FadeOutAndDestroy
 * lowers the volume linearly, then destroys the GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NovelMultiSceneSound : MultiSceneSound, NovelData.IConfigObserver {

    void Awake()
    {
        // Calls the base Awake explicitly because this Awake hides it. A duplicate destroyed there
        // is removed only at the end of the frame, so it still registers here and deregisters in
        // OnDestroy.
        base.Awake();
		NovelData.ConfigCenter.Instance.AddObserver(this);
		GetComponent<AudioSource>().volume	= NovelData.ConfigCenter.Instance.GetFloatField ( NovelData.ConfigCenter.BGMVolume);
    }

    void OnDestroy()
    {
		NovelData.ConfigCenter.Instance.RemoveObserver(this);
    }

	public void OnFloatValueChange(string field, float value)
	{
		if(field==NovelData.ConfigCenter.BGMVolume)
		{
			GetComponent<AudioSource>().volume	= value;
		}
	}
	
	public void OnBoolValueChange(string field, bool value)
	{}
	
	public void OnStringValueChange(string field, string value) 
	{}

    private bool isFadingOut;

    public void FadeOutAndDestroy(float duration)
    {
        StartCoroutine(FadeOut(duration));
    }

    IEnumerator FadeOut(float duration)
    {
        DateTime startingtime = DateTime.Now;
        float startingVolume = GetComponent<AudioSource>().volume;
        string previousSceneName = Application.loadedLevelName;

        while (true)
        {
            float elapsedTime = (float)(DateTime.Now - startingtime).TotalSeconds;
            // A change of loaded scene ends the fade at once and destroys the object.
            if (elapsedTime > duration || previousSceneName != Application.loadedLevelName)
                break;

            // Example: starting at 0.8 over 2 seconds, after 0.5 seconds the volume is 0.8 × 0.75
            // = 0.6.
            GetComponent<AudioSource>().volume = startingVolume * (1 - elapsedTime / duration);

            yield return 0;
        }

        Destroy(this.gameObject);
    }

}
