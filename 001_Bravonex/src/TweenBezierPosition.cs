/*
 * Moves a RectTransform's anchoredPosition along a Bezier curve from from, through controlPoints,
 * to to, at a nearly even speed along the curve. Start samples the curve into a normalised
 * arc-length table, and Progress looks the rate up in that table to get the curve parameter, then
 * evaluates the curve with de Casteljau's method. Finish is inherited from TweenPosition, so the
 * tween ends exactly on from or to.
 */
using UnityEngine;
using System.Collections.Generic;

public class TweenBezierPosition : TweenPosition
{
    /// <summary>
    /// Number of chord segments sampled; distances holds n + 1 cumulative values.
    /// </summary>
    const int n = 64;
    /// <summary>
    /// Scratch buffer that evaluation overwrites, so it is refilled before every evaluation.
    /// </summary>
    Vector2[] vectors;

    /// <summary>
    /// An empty array gives a straight line, because two points reduce to one Lerp.
    /// </summary>
    [SerializeField]
    Vector2[] controlPoints = new Vector2[0];

    public float Distance { get; private set; }
    float[] distances = new float[n + 1];

    public static TweenBezierPosition Begin(GameObject tweenObject, float duration, Vector2 to, Vector2[] controlPoints)
    {
        var tween = tweenObject.AddComponent<TweenBezierPosition>();
        tween.duration = duration;
        tween.to = to;
        tween.from = tweenObject.GetComponent<RectTransform>().anchoredPosition;
        tween.controlPoints = controlPoints;
        return tween;
    }

    public static TweenBezierPosition Begin(GameObject tweenObject, float duration, float wait, Vector2 to, Vector2[] controlPoints)
    {
        var tween = Begin(tweenObject, duration, to, controlPoints);
        tween.wait = wait;
        return tween;
    }

    /// <summary>
    /// Unity calls Start later than AddComponent returns, so Begin has already set from, to and
    /// controlPoints when the table is built.
    /// </summary>
    void Start()
    {
        if (vectors == null || vectors.Length < controlPoints.Length + 2)
        {
            vectors = new Vector2[controlPoints.Length + 2];
        }
        vectors[0] = from;
        controlPoints.CopyTo(vectors, 1);
        vectors[controlPoints.Length + 1] = to;

        CalcBezierDistance();
    }

    protected override bool CancelCondition(bool reverse)
    {
        // いっつも終わらないとだめなのでfalseでいいのだ
        return false;
    }

    protected override void Progress(float rate)
    {
        var i = 0;
        // Linear search for the segment that holds rate; if none matches, i stays at n - 1, the
        // last segment.
        for (; i < n - 1; i++)
        {
            if (distances[i] <= rate && rate <= distances[i + 1])
            {
                break;
            }
        }
        // Local fraction inside segment i; the next line turns i*(1-t)+(i+1)*t into (i+t)/n, so a
        // rate 40% of the way through segment 10 gives 10.4/64 ≈ 0.1625.
        var t = (rate - distances[i]) / (distances[i + 1] - distances[i]);
        t = (i * (1f - t) + (1 + i) * t) / n;

        GetComponent<RectTransform>().anchoredPosition = Bezier(t);
    }

    void CalcBezierDistance()
    {
        distances = new float[n + 1];

        var prev = from;
        distances[0] = 0f;
        for (int i = 1; i < n + 1; i++)
        {
            var t = 1f / n * i;
            var next = Bezier(t);
            distances[i] = distances[i - 1] + Vector2.Distance(prev, next);
            prev = next;
        }
        Distance = distances[n];
        for (int i = 0; i < n + 1; i++)
        {
            // After this, distances runs from 0 to 1 and can be compared directly with rate; a
            // curve of no length gets even steps.
            distances[i] = Distance > 0 ? distances[i] / Distance : (float)i / n;
        }
    }

    static Vector2 Bezier(Vector2[] vectors, float t)
    {
        // Each pass replaces point j with the lerp of j and j+1, which leaves one fewer point each
        // time until vectors[0] is the curve point.
        for (var i = vectors.Length; i > 1; i--)
        {
            for (int j = 0; j < i - 1; j++)
            {
                vectors[j] = Vector2.Lerp(vectors[j], vectors[j + 1], t);
            }
        }
        return vectors[0];
    }

    Vector2 Bezier(float t)
    {
        if (vectors == null || vectors.Length < controlPoints.Length + 2)
        {
            vectors = new Vector2[controlPoints.Length + 2];
        }
        vectors[0] = from;
        controlPoints.CopyTo(vectors, 1);
        vectors[controlPoints.Length + 1] = to;

        return Bezier(vectors, t);
    }
}
