/*
 * Fills a scroll list with news entries from the cached start response, downloading each entry's
 * icon separately.
 */
using LanmeTia.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanmeTia.Networking;


public class NewsScrollViewItemFeeder : ScrollItemFeeder<News> {
    private DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private IEnumerator Start() {
        // Waits one frame at a time until the start request has cached its data.
        while (NovelAPI.CachedDataStart == null) {
            yield return 0;
        }

        foreach (var news in NovelAPI.CachedDataStart.news) {
            AddItem(news);
        }
    }

    protected override void InitPrefab(GameObject target, News item) {
        // published holds seconds since the Unix epoch, giving a UTC time printed in the current
        // culture's short general format.
        var dateTime = UnixEpoch.AddSeconds(item.published);

        StartCoroutine(SetIcon(target, item.icon_link));

        SetString(target, "Title", item.name);
        SetString(target, "Body", item.message);
        SetString(target, "Date", dateTime.ToString("g"));
        // The New marker shows only for entries published less than seven days ago.
        target.transform.FindChild("New").gameObject.SetActive((DateTime.UtcNow - dateTime).TotalDays < 7);
    }

    private IEnumerator SetIcon(GameObject target, string link) {
        WWW www = new WWW(link);
        yield return www;
        SetTexture(target, "Image", www.texture);
        www.Dispose();
    }

    private void AOTDummy() {
        var newsList = new List<News>();
    }
}
