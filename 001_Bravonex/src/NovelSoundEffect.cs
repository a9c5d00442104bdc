/*
 * Single sound-effect player. Awake makes the latest instance the shared Instance, and each Play
 * resets looping, applies the current SE volume from ConfigCenter, and replaces whatever clip the
 * AudioSource was playing.
 */
using UnityEngine;

public class NovelSoundEffect : MonoBehaviour
{

	static NovelSoundEffect _instance	= null;
	/// Efect source.
	public static NovelSoundEffect Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
	_instance	= this;
	}


	/// Play the specified audioClip.
	public void Play ( AudioClip audioClip )
	{
	GetComponent<AudioSource>().loop=false;
	GetComponent<AudioSource>().volume=NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.SEVolume);
	GetComponent<AudioSource>().clip = audioClip;
	GetComponent<AudioSource>().Play();
	}

	/// PlayLoop the specified audioClip.
	public void PlayLoop(AudioClip audioClip)
	{
		Play ( audioClip );
		// Looping is switched on after Play, which had reset it to false.
		GetComponent<AudioSource>().loop=true;
	}

	public void Stop()
	{
	GetComponent<AudioSource>().Stop();
	}
}
