/*
 * Fades a full-screen Image overlay. Create adds this component to the object made by
 * ralviRenTouchBlockScreen.Create, and chained setters set the colour, the callback and
 * tap-to-skip. FadeIn or FadeOut starts a TweenAlpha and a timer. When the timer ends, or the
 * overlay is clicked after SkipOnClick, Finish runs and then calls the callback.
 */
using UnityEngine;
using System.Collections;

namespace ralviRen
{
    /// <summary>
    /// Screen fading ：画面フェード
    /// </summary>
    public class ralviRenScreenFading : MonoBehaviour
    {

        System.Action onFadingFinish = null;
        bool isFadeIn;

        public static ralviRenScreenFading Create(GameObject rootObject)
        {
            var go = ralviRenTouchBlockScreen.Create(rootObject); ;
            var fade = go.AddComponent<ralviRenScreenFading>();
            return fade;
        }

        // 画面暗転色
        public ralviRenScreenFading ScreenColor(Color screenColor)
        {
            GetComponent<UnityEngine.UI.Image>().color = screenColor;
            return this;
        }

        public ralviRenScreenFading OnFadingFinish(System.Action onFinish)
        {
            onFadingFinish = onFinish;
            return this;
        }

        public ralviRenScreenFading SkipOnClick()
        {
            GetComponent<ralviRenTouchBlockScreen>().OnClick.AddListener(() => { Finish(); });
            return this;
        }

        // 基本は FadeOut と FadeIn

        // フェードイン(fade up) ： パーッ
        public void FadeIn(float duration)
        {
            isFadeIn = true;
            StartFading(duration);
        }

        // フェードアウト(fade down) ： ダーン
        public void FadeOut(float duration)
        {
            isFadeIn = false;
            StartFading(duration);
        }

        void StartFading(float duration)
        {
            Color c = GetComponent<UnityEngine.UI.Image>().color;
            // This overwrites the alpha given to ScreenColor, so only its RGB matters: a fade-in
            // starts opaque and a fade-out starts clear.
            c.a = isFadeIn ? 1 : 0;
            GetComponent<UnityEngine.UI.Image>().color = c;

            TweenAlpha.Begin(this.gameObject, duration, isFadeIn ? 0 : 1);


            // WaitForSeconds runs on scaled time, so when Time.timeScale is 0 the timer never
            // finishes and only a skip ends the fade.
            StartCoroutine(Schedule(duration));
        }

        IEnumerator Schedule(float duration)
        {
            yield return new WaitForSeconds(duration);
            Finish();
        }

        void Finish()
        {
            // A finished fade-in has cleared the screen, so the overlay is destroyed; after a
            // fade-out, alpha is forced to 1 so the screen is fully covered even when skipped
            // early.
            if (isFadeIn)
            {
                Destroy(this.gameObject);
            }
            else {
                Color c = GetComponent<UnityEngine.UI.Image>().color;
                c.a = 1;
                GetComponent<UnityEngine.UI.Image>().color = c;
            }

            // The callback is cleared before it runs, so a tap and the timer's end, or a second
            // tap, finish the fade once.
            var onFinish = onFadingFinish;
            onFadingFinish = null;
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }
}
