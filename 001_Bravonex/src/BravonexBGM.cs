/*
 * Plays a background track that loops between LoopStart and Length by alternating two
 * AudioSources: this object's own source and the one on the child created in OnCreate. Play fixes
 * a start dspTime once, schedules the whole track on the own source and arms altTimer. Each timer
 * callback, advanced in Update, schedules the next loop segment on the other source and arms the
 * next timer. All scheduled times are offsets from that single start time, so the segments join on
 * the audio clock rather than on frame timing.
 */
using UnityEngine;

using Bravonex;
using Bravonex.Helper;

public class BravonexBGM : BravonexSound
{
    /// <summary>
    /// Plays every other loop segment. It is created in OnCreate, so Clip must not be set before
    /// OnCreate has run.
    /// </summary>
    BravonexBGMChild child;

    public float LoopStart { get; set; }
    public float LoopEnd { get; set; }

    public override void SetCount(int count)
    {
    }

    protected override AudioClip Clip
    {
        get { return base.Clip; }
        set 
        {
            base.Clip = value;
            child.Clip = value;
        }
    }
    double? startDspTime = null;
    int playCount = 0;
    UpdateCounter altTimer;
    protected override void Play()
    {
        if (Clip == null) return;
        

        if (startDspTime == null)
        {
            startDspTime = AudioSettings.dspTime;
            PlayAtFirst();
        }
    }
    float Length
    {
        get
        {
            // A negative LoopEnd means the loop runs to the clip's end.
            return LoopEnd < 0 ? Clip.length : LoopEnd;
        }
    }

    void PlayAtFirst()
    {
        var self = GetComponent<AudioSource>();
        self.PlayScheduled(startDspTime.Value);
        self.SetScheduledEndTime( startDspTime.Value + Length );

        altTimer = new UpdateCounter();
        altTimer.Duration = Length * 0.5f;
        altTimer.CallBack = () => 
        {
            altTimer = null;
            PlayReserveChild();
        };
    }

    void PlayReserveSelf()
    {
        // With Length 60 and LoopStart 10 (segment 50), the child reserved at playCount 0 plays
        // 60–110. Then playCount 1 puts self at 60+1*50 = 110–160 and the child at 60+2*50 =
        // 160–210.
        float time = Length + ( playCount * 2 - 1 ) * (Length - LoopStart);

        var self = GetComponent<AudioSource>();
        self.PlayScheduled(startDspTime.Value + time);
        self.SetScheduledEndTime(startDspTime.Value + time + Length - LoopStart);
        self.time = LoopStart;

        altTimer = new UpdateCounter();
        altTimer.Duration = Length - LoopStart;
        altTimer.CallBack = () => 
        {
            altTimer = null;
            PlayReserveChild();
        };

    }

    void PlayReserveChild()
    {
        float time = Length + ( playCount * 2 - 0) * (Length - LoopStart);
        child.Audio.PlayScheduled(startDspTime.Value + time);
        child.Audio.SetScheduledEndTime(startDspTime.Value + time + Length - LoopStart);
        child.Audio.time = LoopStart;

        altTimer = new UpdateCounter();
        altTimer.Duration = Length - LoopStart;
        altTimer.CallBack = () => 
        {
            altTimer = null;
            ++ playCount;
            PlayReserveSelf();
        };
    }


    protected override void UpdateVolume()
    {
        base.UpdateVolume();
        child.Volume = GetComponent<AudioSource>().volume;
    }

    public override bool IsIdenticalResource( Bravonex.Record.Sound other )
    {
        return base.IsIdenticalResource(other) 
            && LoopStart == other.LoopStart 
            && LoopEnd == other.LoopEnd;
    }


    protected override void Awake()
    {
        base.Awake();

        playCount = 0;
    }

    protected override void Update()
    {
        base.Update();

        if (altTimer != null)
        {
            altTimer.Update();
        }
    }

    public override void OnCreate()
    {
        GetComponent<AudioSource>().playOnAwake = false;
        child = Prefab<BravonexBGMChild>.Create("child", this.gameObject);
    }
}
