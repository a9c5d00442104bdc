/*
 * Plays one voice clip at a time on the attached AudioSource, loading the clip through the asset
 * cache and reporting readiness and completion through callbacks. Play stores the finish callback,
 * and once the clip has loaded it starts playback and enables the component so that Update polls
 * the source every frame. When playback ends, Update or StopVoice fires the stored finish callback
 * and disables the component again. While skipping is on, Play reports ready and finished at once
 * without loading anything.
 */
using UnityEngine;
using System;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

[RequireComponent(typeof(BravonexAutoPlayer))]
[RequireComponent(typeof(AudioSource))]
public class BravonexVoicePlayer : BravonexBehaviour, Prefabable {
  public bool isContinuous;
  private BravonexAutoPlayer autoPlayer;
  private Callback onFinishCallback;
  private float volume;
  private float defaultVolume;
  private bool skipping;
  private AssetInstance<AudioClip> instance;

  public BravonexAutoPlayer AutoPlayer {
    get { return autoPlayer; }
  }

  public float VolumePreference {
    get { return volume; }
    set {
      volume = value;
      // The effective volume is the preference times the source volume read in Awake; a preference
      // of 0.5 with a starting volume of 0.8 gives 0.4.
      GetComponent<AudioSource>().volume = volume * defaultVolume;
    }
  }

  public void StartSkip() {
    skipping = true;
    StopVoice();
    enabled = false;
  }

  public void StopSkip() {
    enabled = true;
    skipping = false;
  }

  public void Play(string filePath, Action onReady, Action onFinish) {
    // Both callbacks fire immediately, ready first, so callers move on as if the voice had played.
    if (filePath == null || skipping) {
      onReady.Call();
      onFinish.Call();
      return;
    }
    var audio = GetComponent<AudioSource>();
    // A clip that is still sounding is stopped first, which fires the previous finish callback
    // before it is replaced below.
    if (audio.isPlaying) {
      StopVoice();
    }
    onFinishCallback = new Callback(onFinish);
    var storategy = Bravonex.Asset.CreateAudio.New(Manager.RemoteRoot, filePath);
    var factory = BravonexAssetCache.Instance.CreateFactoryByStorategy(storategy);
    instance = factory.Create();
    instance.AddLoadCallback((clip) => {
      audio.clip = clip;
      audio.Play();
      // Enabling here rather than at the start of Play keeps Update from reporting a finish while
      // the clip is still loading.
      enabled = true;
      onReady.Call();
    });
  }

  public void Stop() {
    // Continuous voices keep playing through Stop.
    if (!isContinuous && GetComponent<AudioSource>().isPlaying) {
      StopVoice();
    }
  }

  private void StopVoice() {
    GetComponent<AudioSource>().Stop();
    // The finish callback is cleared before it is called and Update is off until the next clip
    // plays, so the finish is reported once.
    instance = null;
    enabled = false;
    var callback = onFinishCallback;
    onFinishCallback = null;
    if (callback != null) {
      callback.Call();
    }
  }

  public void OnCreate() {
    autoPlayer = GetComponent<BravonexAutoPlayer>();
    GetComponent<AudioSource>().playOnAwake = false;
    enabled = false;
    skipping = false;
  }

  void Awake() {
    // This starting volume is the base that VolumePreference scales.
    defaultVolume = GetComponent<AudioSource>().volume;
  }

  void Update() {
    if (!GetComponent<AudioSource>().isPlaying) {
      if (onFinishCallback != null) {
        onFinishCallback.Call();
      }
      onFinishCallback = null;
      enabled = false;
    }
  }
}
