// Part of the Unity engine stand-in: the text "screen" (what the active UI shows) and the host's UI actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ScreenText
    {
        /// <summary>Each active object that shows something, by path: texts (UI and 3D), buttons, images, sprites and textured quads, fields.</summary>
        public static string Describe()
        {
            var sb = new StringBuilder();
            foreach (var root in Engine.Roots) Walk(root, 0, sb);
            return sb.ToString();
        }
        static void Walk(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            var parts = new List<string>();
            foreach (var c in go.components)
            {
                if (!c.Alive || c is Behaviour && !((Behaviour)c).enabled) continue;
                if (c is Text) parts.Add("\"" + ((Text)c).text.Replace("\n", "\\n") + "\"");
                else if (c is TextMesh && go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().enabled) parts.Add("\"" + ((TextMesh)c).text.Replace("\n", "\\n") + "\"");
                else if (c is Button) parts.Add(((Button)c).IsInteractable() ? "[button]" : "[button, disabled]");
                else if (c is InputField) parts.Add("[input \"" + ((InputField)c).text + "\"]");
                else if (c is Slider) parts.Add("[slider " + ((Slider)c).value.ToString("0.##") + "]");
                else if (c is Toggle) parts.Add(((Toggle)c).isOn ? "[x]" : "[ ]");
                else if (c is Image && ((Image)c).sprite != null) parts.Add("<" + ((Image)c).sprite.name + ">");
                else if (c is RawImage && ((RawImage)c).texture != null) parts.Add("<" + ((RawImage)c).texture.name + " " + ((RawImage)c).texture.width + "x" + ((RawImage)c).texture.height + ">");
                else if (c is SpriteRenderer && ((SpriteRenderer)c).enabled && ((SpriteRenderer)c).sprite != null) parts.Add(Picture((SpriteRenderer)c));
                else if (c is MeshRenderer && ((MeshRenderer)c).enabled && go.GetComponent<TextMesh>() == null && ((MeshRenderer)c).material.mainTexture != null) parts.Add("<" + (((MeshRenderer)c).material.mainTexture.name + " ").TrimStart() + ((MeshRenderer)c).material.mainTexture.width + "x" + ((MeshRenderer)c).material.mainTexture.height + ">");
                else if (c is CanvasGroup && ((CanvasGroup)c).alpha < 1) parts.Add("(alpha " + ((CanvasGroup)c).alpha.ToString("0.##") + ")");
            }
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            if (parts.Count > 0) sb.Append(" ").Append(string.Join(" ", parts));
            sb.AppendLine();
            foreach (Transform t in go.transform) Walk(t.gameObject, depth + 1, sb);
        }

        /// <summary>A sprite as drawn: its name, size in pixels, place (local units) and opacity below 1.</summary>
        static string Picture(SpriteRenderer r)
        {
            var p = r.transform.localPosition;
            return "<" + (r.sprite.name + " ").TrimStart() + r.sprite.rect.width + "x" + r.sprite.rect.height + " at " + p.x.ToString("0.##") + "," + p.y.ToString("0.##")
                + (r.color.a < 1 ? " alpha " + r.color.a.ToString("0.##") : "") + ">";
        }

        /// <summary>Clicks an object as a tap on it would: pointer handlers up the hierarchy (Button.onClick among them).</summary>
        public static bool Click(string path)
        {
            var go = Engine.Find(path) ?? ButtonLabelled(path);
            return go != null && Pointer.Click(go);
        }
        /// <summary>The first active button whose label reads the given text.</summary>
        static GameObject ButtonLabelled(string label)
        {
            foreach (var t in Object.FindObjectsOfType<Text>().Where(t => t.text == label))
            {
                var b = t.GetComponentInParent<Button>();
                if (b != null) return b.gameObject;
            }
            return null;
        }
        public static bool Type(string path, string text)
        {
            var go = Engine.Find(path);
            var f = go == null ? null : go.GetComponentInChildren<InputField>();
            if (f == null) return go != null && TypeOnKeyboard(go, text);
            f.TypeAndSubmit(text);
            return true;
        }
        /// <summary>A field that opens the touch-screen keyboard when tapped: tap it, type, press Done.</summary>
        static bool TypeOnKeyboard(GameObject go, string text)
        {
            TouchScreenKeyboard.Last = null;
            if (!Pointer.Click(go) || TouchScreenKeyboard.Last == null) return false;
            TouchScreenKeyboard.Last.text = text;
            TouchScreenKeyboard.Last.done = true;
            return true;
        }
        public static bool Slide(string path, float value)
        {
            var go = Engine.Find(path);
            var s = go == null ? null : go.GetComponentInChildren<Slider>();
            if (s == null) return false;
            s.value = value;
            return true;
        }
    }
}
