/*
 * Plays one looping AudioClip through its AudioSource, with the loop count enforced by a scheduled
 * end time and a timer that destroys the object. The volume actually heard is volume ×
 * volumePreference × the AudioSource volume captured in Awake. Both volume and volumePreference
 * start at zero, so the sound is silent until each is set. Update drives two counters: counter for
 * fades and timer for the end of playback. SetAudio keeps the component disabled until the clip
 * loads, then plays it.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class BravonexSound : BravonexBehaviour, Bravonex.Prefabable {
	public string Name { get; set; }
	/// <summary>
	/// Loop count; once it goes negative, playback is endless and SetCount ignores later calls.
	/// </summary>
	int count;
	float volume;
	float defaultVolume;
	float volumePreference;
	public float Volume {
		set {
			volume = value;
			UpdateVolume();
		}
		get { return volume; }
	}
	bool isDead = false;
	public bool IsDead { get { return isDead; }}
	public BravonexSoundPlayer.Type Type { get; set; }
	Bravonex.Helper.ICounter counter, timer;
	float? startDspTime = null;
	float loopOffset;
	System.Action volumeCallback;
	Bravonex.Lib.Asset.AssetInstance<AudioClip> instance;
	string audioId;

	/// <summary>
	/// A positive count stops and restarts playback, so the end time and timer are recomputed from
	/// a new start time.
	/// </summary>
	public virtual void SetCount(int count) {
		if (this.count < 0) { return; }
		if (count < 0) {
			this.count = -1;
			timer = null;
			// An infinite end time and a cleared timer mean nothing ends or destroys the sound on
			// its own.
			GetComponent<AudioSource>().SetScheduledEndTime(double.PositiveInfinity);
		} else {
			this.count = count;
			GetComponent<AudioSource>().Stop();
			Play();
		}
	}

	/// <summary>
	/// Linear fade from the current volume: from 1 to 0, t = 0.25 gives 0.75. Assigning counter
	/// replaces any fade already running.
	/// </summary>
	public void ChangeVolume(float volume, float duration) {
		float current = this.Volume;
		UpdateVolume();
		counter = new Bravonex.Helper.UpdateCounter() {
			CallUpdate = delegate(float t) {
				this.Volume = current * (1.0f - t) + volume * t;
			},
			CallBack = delegate() {
				this.Volume = volume;
				counter = null;
			},
			Duration = duration,
		};
	}

	protected virtual AudioClip Clip {
		set { GetComponent<AudioSource>().clip = value; }
		get { return GetComponent<AudioSource>().clip; }
	}

	public void SetAudio(string id, Bravonex.Lib.Asset.AssetInstance<AudioClip> audio) {
		// Disabled so Update does nothing until the clip arrives; the callback checks this != null
		// because the object may be destroyed before loading finishes.
		enabled = false;
		this.instance = audio;
		this.audioId = id;
		instance.AddLoadCallback((AudioClip clip) => {
			if (this != null) {
				enabled = true;
				Clip = clip;
				Play();
			}
		});
	}

	public float VolumePreference {
		set { 
			volumePreference = value;
			UpdateVolume();
		}
		get { return volumePreference; }
	}
	/// <summary>
	/// Playback starts at the current DSP time only if the source is idle. With count 3 and a 2 s
	/// clip, it ends at start + 6 s and the timer destroys the object after 6 s. With count 0, the
	/// end time equals the start time.
	/// </summary>
	protected virtual void Play() {
		if (Clip == null) { return; }
		AudioSource source = GetComponent<AudioSource>();
		if (!source.isPlaying) {
			startDspTime = (float)AudioSettings.dspTime;
			source.PlayScheduled((double) startDspTime);
		}

		if (count >= 0) {
			float duration = count * Clip.length;
			source.SetScheduledEndTime((double)(startDspTime + duration));
			timer = StopCounter(duration);
		}
	}

	/// <summary>
	/// When the duration elapses, the callback zeroes the volume, clears both counters and destroys
	/// the GameObject.
	/// </summary>
	Bravonex.Helper.UpdateCounter StopCounter(float duration) {
		return new Bravonex.Helper.UpdateCounter() {
			Duration = duration,
			CallBack = delegate() {
				Volume = 0.0f;
				name = "__destroyed__";
				timer = null;
				counter = null;
				GameObject.Destroy(gameObject);
			},
		};
	}

	/// <summary>
	/// Fades from the volume at call time down to zero over duration, then destroys. The object is
	/// marked dead so AccelerateDeath can skip the fade.
	/// </summary>
	public void StopAndDestroy(float duration) {
		float _volume = Volume;
		isDead = true;
		Bravonex.Helper.UpdateCounter stop = StopCounter(duration);
		stop.CallUpdate = delegate(float t) {
			Volume = (1.0f - t) * _volume;
		};
		counter = stop;
	}

	public void AccelerateDeath() {
		if (isDead) {
			counter.Skip();
			name = "__dying__";
		}
	}

	protected virtual void UpdateVolume() {
		GetComponent<AudioSource>().volume = volume * volumePreference * defaultVolume;
	}

	/// <summary>
	/// Sounds are compared by the id given to SetAudio against the record's Src.
	/// </summary>
	public virtual bool IsIdenticalResource(Bravonex.Record.Sound other) {
		return this.audioId == other.Src;
	}
#region Inherited
	protected virtual void Awake() {
		count = 0;
		volume = 0.0f;
		defaultVolume = GetComponent<AudioSource>().volume;
	}

	protected virtual void Update() {
		if (counter != null) { counter.Update(); }
		if (timer != null) { timer.Update(); }
	}
#endregion

#region Bravonex.Prefabable implementation

	/// <summary>
	/// playOnAwake is off so playback starts only through Play; loop is on so repeats continue
	/// until the scheduled end time.
	/// </summary>
	public virtual void OnCreate() {
		AudioSource source = GetComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = true;
	}

#endregion
}
