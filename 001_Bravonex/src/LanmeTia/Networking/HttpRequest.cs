/*
 * Form POST for NovelAPI: the parameters become WWWForm fields, and the WWW request runs as a
 * coroutine on the LanmeTiaEventDispatcher, which survives scene loads, so a reply that arrives
 * after a LoadLevel still reaches its callback.
 */
namespace LanmeTia.Networking
{
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public static class HttpRequest
    {
        /// <summary>
        /// Adds one form field per entry.
        /// </summary>
        public static WWWForm EncodeForm(Dictionary<string, string> param)
        {
            var form = new WWWForm();
            foreach (var pair in param)
            {
                form.AddField(pair.Key, pair.Value);
            }
            return form;
        }

        /// <summary>
        /// Posts the form to url and calls onComplete with the finished WWW, whether it succeeded or
        /// not; the caller reads www.error.
        /// </summary>
        public static void Post(string url, WWWForm form, Action<WWW> onComplete)
        {
            LanmeTiaEventDispatcher.Instance.StartCoroutine(send(url, form, onComplete));
        }

        static IEnumerator send(string url, WWWForm form, Action<WWW> onComplete)
        {
            var www = new WWW(url, form);
            yield return www;
            onComplete(www);
        }
    }
}
