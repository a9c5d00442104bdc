/*
 * Hands out the presents that server replies carry. SinceID is the id of the newest present already
 * handed out; NovelAPI sends it as since_id with every call, and it is kept in PlayerPrefs so a
 * present is given once across restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanmeTia.Json;
using UnityEngine;

public class PresentManager
{
    static PresentManager _instance;

    public static PresentManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PresentManager();
            }
            return _instance;
        }
    }

    const string SinceIDKey = "PresentSinceID";

    /// <summary>
    /// Called once for each new present.
    /// </summary>
    public Action<Present> onPresentGot;

    public int SinceID
    {
        get
        {
            return PlayerPrefs.GetInt(SinceIDKey, 0);
        }
        private set
        {
            PlayerPrefs.SetInt(SinceIDKey, value);
            PlayerPrefs.Save();
        }
    }

    public void SetPresents(IEnumerable<Present> presents)
    {
        // With no receiver yet, presents are left unclaimed; since_id stays, so the server sends
        // them again.
        if (onPresentGot == null)
        {
            return;
        }

        foreach (var present in presents.OrderBy(p => p.id))
        {
            if (present.id <= SinceID)
            {
                continue;
            }
            // Advanced before the handler runs, so a handler that throws cannot get the same
            // present granted twice.
            SinceID = present.id;
            onPresentGot(present);
        }
    }
}
