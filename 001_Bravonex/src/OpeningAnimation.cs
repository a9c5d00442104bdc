/*
 * Plays a scripted opening sequence read from an XML asset, where each child of the root is a
 * cluster. Update starts the next cluster whenever none is running, and ClusterProcess walks that
 * cluster's child nodes. Each node either creates an image, fade block or prefab object, or starts
 * an alpha, position or scale tween on an object found by id in animatedObjects. A "thread"
 * cluster lets the next cluster start at once and keeps running alongside it, and ClickSkip ends a
 * "skippable" cluster at once by replaying it in skip mode. After the last cluster the component's
 * Button is made non-interactable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

public class OpeningAnimation : MonoBehaviour
{
    [SerializeField] private GameObject imagePrefab;

    [SerializeField] private GameObject widthFitPrefab;

    [SerializeField] private TextAsset openingXML;

    [SerializeField] private GameObject spriteParent;

    [SerializeField] private GameObject titleComponentWidget;

    /// <summary>
    /// All nodes directly under the XML root, in document order; StartNextCluster finds its place
    /// with IndexOf.
    /// </summary>
    private List<XNode> clusters;

    /// <summary>
    /// Cluster that Update waits on; null until the first cluster starts.
    /// </summary>
    private XNode currentCluster;

    /// <summary>
    /// Type attribute of the current cluster, or an empty string when it has none.
    /// </summary>
    private string currentClusterType;

    /// <summary>
    /// Running enumerator of the current cluster; null lets Update start the next one.
    /// ClusterProcess clears it when its own cluster is still current at the end, and ClickSkip
    /// clears it after a skip.
    /// </summary>
    private IEnumerator currentCoroutine;

    /// <summary>
    /// Runs from (0,0) to (1,1) with a start slope of 2 and an end slope of 0, so motion starts
    /// fast and settles at the end.
    /// </summary>
    private AnimationCurve easeout;

    /// <summary>
    /// Set once the last cluster has ended; from then on Update starts nothing.
    /// </summary>
    private bool isFinished;

    /// <summary>
    /// Last node of the current cluster that has been processed; skip mode uses it to tell which
    /// creation nodes already ran.
    /// </summary>
    private XElement currentNode;

    /// <summary>
    /// Objects that action nodes name in their target attribute, keyed by id. Adding an id that is
    /// already present throws ArgumentException.
    /// </summary>
    private Dictionary<string, GameObject> animatedObjects;

    /// <summary>
    /// Highest depth attribute passed to SetupImage so far.
    /// </summary>
    private int maxDepth;

    private static readonly string TexturePrefabPath = "GUIPrefabs/TitleScene/TextureElement";

    // Use this for initialization
    private void Awake()
    {
        clusters = new List<XNode>();

        easeout =  new AnimationCurve(new Keyframe(0, 0) {outTangent = 2}, new Keyframe(1, 1) {outTangent = 0});

        animatedObjects = new Dictionary<string, GameObject>();
        // The title widget is registered under the fixed id "widget", so XML actions can animate
        // it without creating it.
        animatedObjects.Add("widget", titleComponentWidget);

        XDocument xDoc = XDocument.Parse(openingXML.text);

        // Clusters keep document order, and the sequence runs them from first to last.
        foreach (var item in xDoc.Root.Nodes())
        {
            clusters.Add(item);
        }
    }

    /// <summary>
    /// Only a "skippable" cluster can be skipped. It reruns in skip mode to its end at once, and
    /// the next cluster starts on the following frame.
    /// </summary>
    public void ClickSkip()
    {
        Debug.Log("skip");
        if (currentClusterType == "skippable")
        {
            // The normal run is stopped first so the two runs don't both drive the same objects.
            // The skip run is then drained within this call, creating objects not yet made and
            // setting each action's end value.
            StopCoroutine(currentCoroutine);
            var skip = ClusterProcess(currentCluster, true);
            while (skip.MoveNext()) { }
            currentCoroutine = null;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Starts a cluster only when none is running. While the current cluster's type is "api",
        // no further cluster is started from here.
        if (!isFinished && currentCoroutine == null && currentClusterType != "api")
        {
            StartNextCluster();
        }
    }

    private void StartNextCluster()
    {
        //次のクラスタを実行する
        if (currentCluster == null)
        {
            // The first call takes the first cluster; this throws if the XML root has no children.
            currentCluster = clusters[0];
        }
        else
        {
            int i = clusters.IndexOf(currentCluster);

            // After the last cluster the sequence is marked done and this object's Button is
            // disabled, which needs a Button component on the same object.
            if (i == clusters.Count - 1)
            {
                isFinished = true;

                GetComponent<UnityEngine.UI.Button>().interactable = false;

                return;
            }
            else
            {
                currentCluster = clusters[i + 1];
            }
        }

        // A cluster without a type attribute gets an empty type and is treated as a plain cluster
        // that must finish before the next one starts.
        if ((currentCluster as XElement).Attribute("type") != null)
        {
            currentClusterType = (currentCluster as XElement).Attribute("type").Value;
        }
        else
        {
            currentClusterType = string.Empty;
        }

        // The coroutine starts before the thread step below, so it is already running when the
        // following cluster becomes current.
        currentCoroutine = ClusterProcess(currentCluster);
        StartCoroutine(currentCoroutine);

        //thread type is special. you can't wait for processing it.
        if (currentClusterType == "thread")
        {
            // Recursing makes the following cluster current in the same frame. The thread
            // cluster's coroutine keeps running, but because it is no longer current it neither
            // updates currentNode nor clears currentCoroutine. For example, with [thread A, B], A
            // and B both start and Update then waits only on B.
            StartNextCluster();
        }
    }

    /// <summary>
    /// Processes a cluster's child nodes in order. Nodes with a type attribute create objects, and
    /// nodes without one are actions on their target. After each node it waits that node's
    /// wait_time plus the cluster's wait_time, or a single frame when the sum is zero or in skip
    /// mode.
    /// </summary>
    private IEnumerator ClusterProcess(XNode cluster, bool isSkipMode = false)
    {

        if (!isSkipMode)
        {
            Debug.Log("start animation: " + cluster.ToString());
        }

        // The cluster-level wait_time is added to every node's own wait; for example, cluster 0.5
        // plus node 1 gives a 1.5 second wait after that node.
        float generalWaitTime = ParseFloatAttribute(cluster as XElement, "wait_time", 0);

        #region check type

        // Of these types only "skippable" changes any state, by setting currentClusterType again;
        // "init", "api" and unlisted values do nothing here.
        if (cluster is XElement && (cluster as XElement).Attribute("type") != null)
        {
            string type = (cluster as XElement).Attribute("type").Value;

            switch (type)
            {
                case "init":
                    break;

                case "skippable":
                    currentClusterType = type;
                    break;

                case "api":
                    break;
            }
        }

        #endregion

        foreach (var item in (cluster as XElement).Nodes())
        {

            float waitTime = ParseFloatAttribute(item as XElement, "wait_time", 0) + generalWaitTime;

            #region create actions

            if (item is XElement && (item as XElement).Attribute("type") != null)
            {
                // Skip mode reruns the cluster from its start, so it makes no object again that the
                // normal run has made.
                if (isSkipMode && currentNode != null && !item.IsAfter(currentNode)) continue;

                string nodeType = (item as XElement).Attribute("type").Value;

                switch (nodeType)
                {
                    case "image":
                        var imageObject = CreateSpriteAndSetTransform(item as XElement);

                        // This extra frame comes before the node's own wait, so an image node
                        // takes at least two frames in a normal run. The id attribute must be
                        // present and not already used, or the registration below throws after the
                        // object is built.
                        yield return null;

                        animatedObjects.Add((item as XElement).Attribute("id").Value, imageObject);
                        break;

                    case "fade":
                        // Fade blocks and prefab pages are not registered by id, so no action node
                        // can target them.
                        CreateFadingObject(item as XElement);
                        break;

                    case "page":
                        CreateObjectFromPrefab(item as XElement);
                        break;

                    case "fittingWidthImage":
                        var fitImageObject = CreateFittingImage(item as XElement);

                        yield return null;

                        animatedObjects.Add((item as XElement).Attribute("id").Value, fitImageObject);
                        break;
                }
            }
            else
            {
                // A node with no type is an action, and its target must already be in
                // animatedObjects or the lookup throws KeyNotFoundException. Actions are not
                // filtered by the skip-mode check, so a skip replays every action of the cluster
                // in order and leaves each target at its final value.
                var targetObject = animatedObjects[(item as XElement).Attribute("target").Value];

                Action(item as XElement, targetObject, isSkipMode);

            }

            #endregion

            // Only the current cluster's run records progress; a thread cluster that is no longer
            // current leaves currentNode alone.
            if (cluster == currentCluster) currentNode = item as XElement;

            if (waitTime > 0 && !isSkipMode)
            {
                float time = 0;

                // The wait adds one frame's deltaTime per yield and ends on the first frame where
                // the total reaches waitTime; for example, 0.1 seconds at 60 fps takes about 6
                // frames.
                while (time < waitTime)
                {
                    if (currentClusterType != "skippable" || !isSkipMode)
                    {
                        time += Time.deltaTime;
                    }

                    yield return null;
                }
            }
            else
            {
                // With no wait each node still takes one frame; in skip mode the draining loop in
                // ClickSkip consumes these yields at once.
                yield return null;
            }
        }

        // The cluster has ended, so the next one may start (a thread cluster is no longer current).
        if (cluster == currentCluster) currentCoroutine = null;
    }

    /// <summary>
    /// Missing attribute gives the default. A present but non-numeric value throws; numbers are
    /// read with a dot as the decimal separator, whatever the device's locale.
    /// </summary>
    private float ParseFloatAttribute(XElement node, string tag, float defaultValue)
    {
        if (node.Attribute(tag) != null)
        {
            return float.Parse(node.Attribute(tag).Value, CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    /// <summary>
    /// A missing attribute gives the default; a present value that is not an integer throws
    /// FormatException.
    /// </summary>
    private int ParseIntAttribute(XElement node, string tag, int defaultValue)
    {
        if (node.Attribute(tag) != null)
        {
            return int.Parse(node.Attribute(tag).Value);
        }

        return defaultValue;
    }

    /// <summary>
    /// Loads a prefab from Resources by the node's path attribute, adds it under spriteParent and
    /// places it at x, y, each defaulting to 0. UI objects are placed by anchoredPosition and
    /// others by localPosition.
    /// </summary>
    private GameObject CreateObjectFromPrefab(XElement node)
    {
        GameObject obj = ralviRen.ralviRenTools.AddChild(spriteParent, Resources.Load<GameObject>(node.Attribute("path").Value));

        float x = ParseFloatAttribute(node, "x", 0);
        float y = ParseFloatAttribute(node, "y", 0);

        // The depth sets the object's child order under spriteParent and defaults to 1 here, while
        // images default to 0.
        obj.transform.SetSiblingIndex(ParseIntAttribute(node, "depth", 1));

        if (obj.GetComponent<RectTransform>() != null)
        {
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        }
        else
        {
            obj.transform.localPosition = new Vector3(x, y);
        }


        return obj;
    }

    /// <summary>
    /// Makes a colour block from the color code with alpha defaulting to 1. Unlike images, the
    /// depth attribute is required here and has no default.
    /// </summary>
    private GameObject CreateFadingObject(XElement node)
    {
        Color color =  ralviRen.ralviRenTools.ColorWithCode(node.Attribute("color").Value);

        color.a = ParseFloatAttribute(node, "alpha", 1);

        var obj = ralviRenTouchBlockScreen.Create(spriteParent, color);

        obj.transform.SetSiblingIndex(int.Parse(node.Attribute("depth").Value));
        // The block's Button is turned off so it runs no click action of its own.
        obj.GetComponent<UnityEngine.UI.Button>().enabled = false;

        return obj;
    }

    /// <summary>
    /// Builds an image at the texture's pixel size, then scales it by scalex and scaley, each
    /// defaulting to 1.
    /// </summary>
    private GameObject CreateSpriteAndSetTransform(XElement node)
    {
        GameObject obj = ralviRen.ralviRenTools.AddChild(spriteParent, imagePrefab);

        SetupImage(obj, node);

        // Native size can only be taken after SetupImage has assigned the sprite.
        obj.GetComponent<UnityEngine.UI.Image>().SetNativeSize();

        float scaleX = ParseFloatAttribute(node, "scalex", 1);
        float scaleY = ParseFloatAttribute(node, "scaley", 1);
        obj.transform.localScale = new Vector3(scaleX, scaleY, 1);

        return obj;
    }

    private GameObject CreateFittingImage(XElement node)
    {
        GameObject obj = ralviRen.ralviRenTools.AddChild(spriteParent, widthFitPrefab);

        SetupImage(obj, node);

        // The size is copied from the prefab rather than taken from the texture, so every fitting
        // image keeps the prefab's box whatever the texture size.
        obj.GetComponent<RectTransform>().sizeDelta = widthFitPrefab.GetComponent<RectTransform>().sizeDelta;

        return obj;
    }

    /// <summary>
    /// Loads the texture from Resources and wraps it in a sprite that covers the whole texture with
    /// a centred pivot. It then applies alpha (default 1), depth as child order (default 0) and
    /// anchored x, y (default 0).
    /// </summary>
    private void SetupImage(GameObject imageObject, XElement node)
    {
        // If no texture exists at the path, tex is null and the next step throws.
        var tex = Resources.Load<Texture2D>(node.Attribute("texture").Value);

        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        imageObject.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        // Color is a struct, so it is copied, changed and written back.
        var color = imageObject.GetComponent<UnityEngine.UI.Image>().color;
        color.a = ParseFloatAttribute(node, "alpha", 1f);
        imageObject.GetComponent<UnityEngine.UI.Image>().color = color;
        int depth = ParseIntAttribute(node, "depth", 0);
        imageObject.transform.SetSiblingIndex(depth);
        maxDepth = Mathf.Max(depth, maxDepth);

        float x = ParseFloatAttribute(node, "x", 0);
        float y = ParseFloatAttribute(node, "y", 0);
        imageObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y);
    }

    /// <summary>
    /// Applies one action node to targetObject, where name selects alpha, position or scale and
    /// unknown names do nothing. The duration attribute is required even in skip mode. A normal run
    /// starts the matching tween with the chosen curve, while skip mode disables any tween already
    /// on the object and writes the end value directly.
    /// </summary>
    private void Action(XElement element, GameObject targetObject, bool isSkipMode = false)
    {
        float duration =  float.Parse(element.Attribute("duration").Value, CultureInfo.InvariantCulture);

        AnimationCurve curve = null;

        // Any curve attribute, whatever its value, selects the ease-out curve; without one the
        // motion is linear.
        if (element.Attribute("curve") == null)
        {
            curve = AnimationCurve.Linear(0, 0, 1, 1);
        }
        else
        {
            curve = easeout;
        }

        switch (element.Attribute("name").Value)
        {
            case "alpha":
                float to = float.Parse(element.Attribute("to").Value, CultureInfo.InvariantCulture);
                if (!isSkipMode)
                {
                    TweenAlpha.Begin(targetObject, duration, to).curve = curve;
                }
                else
                {
                    // Disabling a running tween keeps it from overwriting the value set below on
                    // later frames.
                    var play = targetObject.GetComponent<TweenAlpha>();

                    if (play != null)
                    {
                        play.enabled = false;
                    }
                    // A CanvasGroup takes the alpha for its whole subtree; otherwise the object's
                    // Graphic colour is changed, which needs a Graphic component.
                    var c = targetObject.GetComponent<CanvasGroup>();
                    if (c != null)
                    {
                        c.alpha = to;
                    }
                    else
                    {
                        var col =  targetObject.GetComponent<UnityEngine.UI.Graphic>().color;
                        col.a = to;
                        targetObject.GetComponent<UnityEngine.UI.Graphic>().color = col;
                    }
                }
                break;

            case "position":
                // The Vector3 is assigned to a Vector2, so only tox and toy are kept.
                Vector2 vec = new Vector3(float.Parse(element.Attribute("tox").Value, CultureInfo.InvariantCulture), float.Parse(element.Attribute("toy").Value, CultureInfo.InvariantCulture));

                if (!isSkipMode)
                {
                    TweenPosition.Begin(targetObject, duration, vec).curve = curve;
                }
                else
                {
                    var play = targetObject.GetComponent<TweenPosition>();

                    if (play != null)
                    {
                        play.enabled = false;
                    }
                    // The end position is written as anchoredPosition, which needs a RectTransform
                    // on the target.
                    targetObject.GetComponent<RectTransform>().anchoredPosition = vec;
                }
                break;

            case "scale":
                Vector3 endScale = new Vector3(float.Parse(element.Attribute("tox").Value, CultureInfo.InvariantCulture), float.Parse(element.Attribute("toy").Value, CultureInfo.InvariantCulture), 1);

                if (!isSkipMode)
                {
                    TweenScale.Begin(targetObject, duration, endScale).curve = curve;
                }
                else
                {
                    var play = targetObject.GetComponent<TweenScale>();

                    if (play != null)
                    {
                        play.enabled = false;
                    }
                    targetObject.transform.localScale = endScale;
                }

                break;
        }
    }
}
