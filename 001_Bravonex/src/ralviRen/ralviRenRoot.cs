/*
 * Marks the canvas object under which every backdrop and dialog is placed, and installs the
 * default Animator-driven appear and disappear steps used by the dialog manager. ralviRenTools
 * instantiates prefabs under a UI parent with their layout kept, and parses hex color codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ralviRen {
public class ralviRenRoot : MonoBehaviour {
    private static GameObject root;

    public static GameObject Root
    {
        get 
        {
            // Root is only set in Awake, so reading it before any ralviRenRoot has woken throws
            // instead of returning null.
            if (ralviRenRoot.root == null) 
            {
                throw new UnityException ("No ralviRenRoot in hierachy!");
            }

            return ralviRenRoot.root;
        }
    }

    void Awake()
    {
        root = gameObject;

        var support = new ralviRenDialogAnimationSupport ();
        // Appear sets the Visible bool, then polls each frame while the Animator is still in
        // Invisible; enableAct runs once it has left, letting the caller lift its temporary touch
        // block.
        support.DialogAppearAction = (obj, enableAct) => {
            obj.GetComponent<Animator>().SetBool("Visible", true);
            obj.StartCoroutine(DelayedActionWithCondition(() => obj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Invisible"), () => enableAct()));
        };

        support.DialogDisappearAction = (obj, enableAct) => {
            obj.GetComponent<Animator>().SetBool("Visible", false);
            obj.StartCoroutine(DelayedActionWithCondition(() => obj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Visible"), () => enableAct()));
        };

        ralviRenDialogManager.Instance.DialogAnimationSettingDefault = support;
    }

    IEnumerator DelayedActionWithCondition(Func<bool> delayConditionGetter, Action action)
    {
        while (delayConditionGetter())
        {
            yield return null;
        }

        action();
    }

    public static float Height { get { return Root.GetComponent<RectTransform>().rect.height; } }
    public static float Width { get { return Root.GetComponent<RectTransform>().rect.width; } }

}

public static class ralviRenTools
{
    public static GameObject AddChild(this GameObject parentObject, GameObject prefab) {
        var obj = MonoBehaviour.Instantiate(prefab) as GameObject;
        // SetParent keeps world position by default, which changes local values; copying the
        // prefab's anchored position, size and scale afterwards restores its authored layout.
        obj.transform.SetParent(parentObject.transform);
        obj.GetComponent<RectTransform>().anchoredPosition = prefab.GetComponent<RectTransform>().anchoredPosition;
        obj.GetComponent<RectTransform>().sizeDelta = prefab.GetComponent<RectTransform>().sizeDelta;
        obj.transform.localScale = prefab.transform.localScale;

        return obj;
    }

    public static Color ColorWithCode(string code)
    {
        string anotherCode;
        // Takes six hex digits with or without '#', e.g. "#FF8000" gives red 255/255 = 1, green
        // 128/255 ≈ 0.502, blue 0, alpha 1. Shorter strings make Substring throw, and an empty one
        // fails at code[0].
        if (code[0] == '#') {
            anotherCode = code.Substring(1, 6);
        } else {
            anotherCode = code;
        }

        return new Color(
            ColorRate(anotherCode.Substring(0, 2)), 
            ColorRate(anotherCode.Substring(2, 2)), 
            ColorRate(anotherCode.Substring(4, 2)));
    }

    private static float ColorRate(string originalStr)
    {
        return Convert.ToInt32(originalStr, 16) / 255.0f;
    }
}

}
