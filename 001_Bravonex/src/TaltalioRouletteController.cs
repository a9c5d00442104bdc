/*
 * Runs a daily bonus roulette. The first press starts a counter spinning each frame, the second
 * press slows it to a stop, and the slot it lands on is reported to the server as that day's jewel
 * gain. While the next bonus is not yet due, the button stays disabled and shows a countdown until
 * a coroutine enables it again. The wheel is shown by rotating a mask one slot at a time. Closing
 * fades the panel out, destroys it and then calls OnDialogDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanmeTia.Networking;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class TaltalioRouletteController : MonoBehaviour
{
    [SerializeField]
    GameObject startButtonObject;
    [SerializeField]
    GameObject jewelGainDialogPrefab;
    [SerializeField]
    RectTransform maskTransform;
    [SerializeField]
    RouletteItem[] rouletteItems;

    [SerializeField]
    AudioClip drumRoll;
    [SerializeField]
    AudioClip stop;

    [Serializable]
    public class RouletteItem
    {
        public int jewel;
        public Text text;
    }

    bool isRoulettePlaying;
    bool isStopping;
    /// <summary>
    /// Running turn count, where one whole unit is one full revolution over all items; it falls
    /// while spinning and so goes negative.
    /// </summary>
    double spin;

    double rouletteVerocity = 0.04;
    /// <summary>
    /// Subtracted from the speed each frame once stopping begins: 0.04 / 0.0003 is about 133.3, so
    /// the speed drops below zero on about the 134th frame.
    /// </summary>
    double rouletteAcceralationOnStopping = 3E-4;
    int previousPosition;

    public Action OnDialogDestroy;

    // Use this for initialization
    void Start()
    {
        foreach(var item in rouletteItems)
        {
            item.text.text = item.jewel.ToString();
        }
        GetComponent<AudioSource>().volume = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.SEVolume);

        // Zero means the bonus is available now; any other value locks the button and starts the
        // countdown.
        if(NovelData.SaveManager.Instance.TimeUntilNextDailyBonus != TimeSpan.Zero)
        {
            startButtonObject.GetComponent<Button>().interactable = false;
            StartCoroutine(StartButtonUpdate());
        }
    }

    IEnumerator StartButtonUpdate()
    {
        while(NovelData.SaveManager.Instance.TimeUntilNextDailyBonus != TimeSpan.Zero)
        {
            var time = NovelData.SaveManager.Instance.TimeUntilNextDailyBonus;
            // Only hours, minutes and seconds are shown, so any whole days left are not displayed.
            startButtonObject.GetComponentInChildren<Text>().text = time.Hours.ToString("D2") + ":" + time.Minutes.ToString("D2") + ":" + time.Seconds.ToString("D2");
            yield return new WaitForSeconds(1);
        }
        startButtonObject.GetComponent<Button>().interactable = true;
        startButtonObject.GetComponentInChildren<Text>().text = "START";
    }

    public void OnRouletteStartButton()
    {
        if(!isRoulettePlaying)
        {
            isRoulettePlaying = true;
            startButtonObject.GetComponentInChildren<Text>().text = "STOP";
            NovelSoundEffect.Instance.PlayLoop(drumRoll);
        }
        else
        {
            NovelSoundEffect.Instance.Play(stop);
            // On the second press stopping begins, and the button stays disabled until the
            // countdown coroutine enables it again.
            isStopping = true;
            startButtonObject.GetComponent<Button>().interactable = false;
        }
    }

    void Update()
    {
        if(isRoulettePlaying)
        {
            if(isStopping)
            {
                rouletteVerocity -= rouletteAcceralationOnStopping;
                if(rouletteVerocity < 0)
                {
                    OnStopRoulette();
                    return;
                }
            }
            spin -= rouletteVerocity;
            RotateRoulette(spin);
        }
    }

    void RotateRoulette(double rate)
    {
        // For example, 8 items and rate -1.3 give Ceiling(-10.4) = -10, and -10 % 8 is -2 in C#,
        // so the position can be negative.
        var position = (int)Math.Ceiling(rouletteItems.Length * rate) % rouletteItems.Length;

        // The mask rotates only when the slot changes, so it snaps from one slot angle to the
        // next.
        if(previousPosition != position)
        {
            var angle = maskTransform.localEulerAngles;
            angle.z = 360f*position / rouletteItems.Length;
            maskTransform.localEulerAngles = angle;

            previousPosition = position;
        }
    }

    void OnStopRoulette()
    {
        NovelSoundEffect.Instance.Stop();
        isRoulettePlaying = false;
        isStopping = false;
        rouletteVerocity = 0.04;
        // Maps a negative slot to an array index; for example, -2 with 8 items becomes 6.
        while(previousPosition < 0) { previousPosition += rouletteItems.Length; }
        var gainingJewel = rouletteItems[previousPosition].jewel;
        var touchBlock = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
        NovelAPI.SendDailyCheck(gainingJewel,
            s =>
            {
                Destroy(touchBlock);
                NovelData.SaveManager.Instance.GainDailyBonusInLife(gainingJewel);
                StartCoroutine(StartButtonUpdate());
                ralviRenTools.AddChild(ralviRenRoot.Root, jewelGainDialogPrefab).GetComponent<JewelGainDialog>().SetJewel(gainingJewel);
            },
            e =>
            {
                Destroy(touchBlock);
                StartCoroutine(StartButtonUpdate());
                new ralviRenDialogBuilder().SetTitle("Error").SetBody(e).
                    AddCancelButton("OK").Build();
            });
    }

    public void OnCloseButton()
    {
        ralviRenTouchBlockScreen.Create(gameObject, Color.clear);
        TweenAlpha.Begin(gameObject, 0.5f, 0).OnFinish = () =>
        {
            Destroy(gameObject);
            if(OnDialogDestroy != null)
            {
                OnDialogDestroy();
            }
        };
    }
}
