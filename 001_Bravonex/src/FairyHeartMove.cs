/*
 * Moves a UI element along four chained Bezier tweens while a separate coroutine fades it in, out
 * and in again. Awake starts the path, and each tween's OnFinish starts the next, so the segments
 * run one after another for 5 seconds in all. Start runs alongside, and at about 6.5 seconds it
 * snaps the element to a fixed spot before the last fade in.
 */
using System.Collections;
using System.Collections.Generic;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class FairyHeartMove : MonoBehaviour
{

    /// <summary>
    /// Scales the tween targets and control points, so (0, 300) becomes (0, 150).
    /// </summary>
    const float sizeFactor = 0.5f;

    void Awake()
    {
        //初期位置
        GetComponent<RectTransform>().anchoredPosition = new Vector2(600, -250);

        //初回移動
        TweenBezierPosition.Begin(gameObject, 1,
            new Vector2(0, -200) * sizeFactor,
            new Vector2[] { new Vector2(50, -250) * sizeFactor}
            ).OnFinish = () =>
            {
                TweenBezierPosition.Begin(gameObject, 1.5f, 
                    new Vector2(0, 300) * sizeFactor,
                    new Vector2[] { new Vector2(-300, 0) * sizeFactor, new Vector2(-500, 100) * sizeFactor, new Vector2(-400, 600) * sizeFactor}).OnFinish = () =>
                {
                    TweenBezierPosition.Begin(gameObject, 1.5f, 
                        new Vector2(0, -200) * sizeFactor,
                        new Vector2[] { new Vector2(400, 600) * sizeFactor, new Vector2(500, 100) * sizeFactor, new Vector2(300, 0) * sizeFactor}).OnFinish = () =>
                    {
                        TweenBezierPosition.Begin(gameObject, 1, new Vector2(-600, -250), new Vector2[] { new Vector2(-50, -250) * sizeFactor} );
                    };
                };
            };
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);
        TweenAlpha.Begin(gameObject, 0.5f, 1);
        yield return new WaitForSeconds(4);
        TweenAlpha.Begin(gameObject, 0.5f, 0);
        yield return new WaitForSeconds(2);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(20, 30);
        TweenAlpha.Begin(gameObject, 0.5f, 1);
    }
}
