/*
 * Shows the time left until the next daily bonus, refreshed once a second by a coroutine, and
 * hides the text while a bonus is available.
 */
using NovelData;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TimeUntilNextDailyBonus : MonoBehaviour
{
    void Awake()
    {
        StartCoroutine(TimeCheck());
    }

    IEnumerator TimeCheck()
    {
        while (true)
        {
            // Color is a struct, so the alpha is changed on a copy and written back below.
            var col = GetComponent<Text>().color;
			var remainTime = SaveManager.Instance.TimeUntilNextDailyBonus;
            if (remainTime == TimeSpan.Zero)
            {
                col.a = 0f;
            }
            else
            {
                col.a = 1f;
                // Only hours, minutes and seconds are shown: 1h 5m 9s reads "01:05:09", and whole
                // days are left out.
                GetComponent<Text>().text = remainTime.Hours.ToString ("D2") + ":" + remainTime.Minutes.ToString ("D2") + ":" + remainTime.Seconds.ToString ("D2");
            }
            GetComponent<Text>().color = col;

            yield return new WaitForSeconds(1f);
        }
    }
}
