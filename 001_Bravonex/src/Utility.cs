/*
 * Holds project-wide settings and helpers for the scenario code. They cover pixel, unit and screen
 * coordinate conversions, rectangle bounds, colour-code parsing and name parsing for font style,
 * effect and anchor. They also trim file extensions and fit a size to the screen. The name parsers
 * throw on unknown strings, while GetColor logs and falls back to black.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Record;
using Bravonex.XML;
using Bravonex.XML.Scenario;

public static class Utility {
    // colorの設定
    public static Color? DialogScreenColor;

    // プロジェクトで使用されているpixels/unit
    public static float PixelsToUnits = 100.0f;

    // レイヤーの最上位
    public static string MainLayerName = "__main__";

    // スレッドの最上位
    public static string MainThreadName = "__main__";

    public static string MainWindowName = "__main_window__";

    /// <summary>
    /// Destroys every direct child of the object, leaving the object itself.
    /// </summary>
    public static void DestroyChildren(this GameObject parent) {
	foreach(Transform child in parent.transform) {
	    BravonexBehaviour.Destroy (child.gameObject);
	}
    }

    // 子オブジェクトを全て破壊し、その後に親を破壊
    public static void DestroyFamily(GameObject parent) {
	DestroyChildren (parent);
	if(parent != null)
	    UnityEngine.Object.Destroy (parent);
    }

    /// <summary>
    /// Widens a copy of the first rectangle to the bounding box of all of them; an empty input
    /// returns null. For example, (0, 0, 2, 2) and (1, -1, 3, 1) give xMin 0, yMin -1, xMax 4, yMax
    /// 2.
    /// </summary>
    public static Rect? SetSum(IEnumerable<Rect> _rects) {
	var rects = _rects.ToList();
	if(rects.Count > 0) {
	    Rect result = rects[0];
	    foreach(Rect r in rects) {
		if(r.xMin < result.xMin) result.xMin = r.xMin;
		if(r.yMin < result.yMin) result.yMin = r.yMin;
		if(r.xMax > result.xMax) result.xMax = r.xMax;
		if(r.yMax > result.yMax) result.yMax = r.yMax;
	    }
	    return result;
	} else return null;
    }

    // OpenGL ES には 2^k x 2^n のテクスチャが望ましい(事があるらしい)
    // ので、今回は正方形に収まるようにリサイズする
    public static Rect CeilRect(Rect r) {
	// Each half extent is the larger distance of that axis's edges from the origin, and each axis
	// is handled separately; xMin -3 and xMax 5 give x from -5 to 5, width 10.
	float halfWidth = Mathf.Max(-r.xMin, r.xMax);
	float halfHeight = Mathf.Max(-r.yMin, r.yMax);
	return new Rect(
	    -halfWidth, -halfHeight,
	    halfWidth * 2.0f, halfHeight * 2.0f);
    }

    public static int Ceil2Pow(float x) {
	// The smallest power of two not below x comes from ceil(log2 x): 100 gives 6.64, then 7, then
	// 128.
	float e = Mathf.Ceil(Mathf.Log(x, 2));
	return (int)Mathf.Pow(2.0f, e);
    }

    // color code #123456の文法で色を指定できる
    public static Color? GetRGBColor(string colorCode) {
	if(!string.IsNullOrEmpty(colorCode) &&
	   Regex.IsMatch(colorCode, @"^#[a-fA-F0-9]{6}$")) {
	    // Each pair of hex digits after the '#' is one byte: offsets 1, 3 and 5 are red, green and
	    // blue, and alpha is fully opaque.
	    Func<int, byte> hex = i => Convert.ToByte(colorCode.Substring(i, 2), 16);
	    return new Color32(hex(1), hex(3), hex(5), 0xff);
	} else return null;
    }

    // color code #12345678の文法で色を指定できる
    public static Color? GetARGBColor(string colorCode) {
	if(!string.IsNullOrEmpty(colorCode) &&
	   Regex.IsMatch(colorCode, @"^#[a-fA-F0-9]{8}$")) {
	    Func<int, byte> hex = i => Convert.ToByte(colorCode.Substring(i, 2), 16);
	    // In the eight-digit form the first pair is alpha, so "#80FF0000" is red at about half
	    // opacity.
	    return new Color32(hex(3), hex(5), hex(7), hex(1));
	} else return null;
    }

    public static Color GetColor(string colorCode) {
	var result =
	    GetRGBColor(colorCode) ?? GetARGBColor(colorCode);
	if(result == null) {
	    Debug.LogError("Invalid color code:" + colorCode);
	    return Color.black;
	} else return (Color)result;
    }

    public static Rect RectScale(Rect r, Vector2 v) {
	// Scales position and size per axis, so (1, 2, 3, 4) scaled by (2, 0.5) gives (2, 1, 6, 2).
	return new Rect(r.x * v.x, r.y * v.y, r.width * v.x, r.height * v.y);
    }

    public static Vector2 RoundVector(Vector2 vec) {
	Vector2 result;
	// Mathf.Round returns the even number for halves, so 2.5 becomes 2 and 3.5 becomes 4.
	result.x = Mathf.Round(vec.x);
	result.y = Mathf.Round(vec.y);
	return result;
    }

    public static Vector3 RoundVector(Vector3 vec) {
	Vector3 result;
	result.x = Mathf.Round(vec.x);
	result.y = Mathf.Round(vec.y);
	result.z = Mathf.Round(vec.z);
	return result;
    }

    public static Vector2 NormalToWorldScale(Vector2 x) {
	// At 100 pixels per unit, (150, 50) pixels become (1.5, -0.5) units, and WorldScaleToNormal
	// reverses this.
	Vector2 result = x / PixelsToUnits;
	// 座標系がスクリーン座標に準拠するので,
	// Unityはy軸が正の方向が上なのでそこで入れ替え
	result.y = -result.y;
	return result;
    }

    public static Vector2 WorldScaleToNormal(Vector2 x) {
	// 逆変換
	x.y = -x.y;
	return x * PixelsToUnits;
    }

    public static Vector2 NormalToUnityScale(this Vector2 x, Vector2 resolution) {
	// Screen.width / 2 = 1であればよい
	return new Vector2(x.x / resolution.x, -x.y / resolution.y) * 2.0f;
    }

    public static FontStyle ParseStyle(string str) {
	// Only these exact lower-case strings are accepted, with "italic bold" in that word order;
	// anything else throws.
	switch(str) {
	case "normal": return FontStyle.Normal;
	case "bold": return FontStyle.Bold;
	case "italic": return FontStyle.Italic;
	case "italic bold": return FontStyle.BoldAndItalic;
	default: throw new UnityException("undefined font style:" + str);
	}
    }

    public static FontEffect ParseFontEffect(string str) {
	switch(str) {
	case "normal": return FontEffect.normal;
	case "border": return FontEffect.border;
	case "shadow": return FontEffect.shadow;
	default: throw new Exception("Invalid character effect:" + str);
	}
    }

    public static TextAnchor ParseAnchor(string str) {
	switch(str) {
	case "left": return TextAnchor.UpperLeft;
	case "center": return TextAnchor.UpperCenter;
	case "right": return TextAnchor.UpperRight;
	default: throw new Exception("Unknown anchor position:" + str);
	}
    }

    // 拡張子を切断
    // a.b.c/path.aa/baa.aab -> a.b.c/path.aa/baa
    public static string CutExtname(string path) {
	int slash = path.LastIndexOf ("/");
	int dot = path.LastIndexOf (".");
	// The dot counts only after the last slash, so "a.b/file" is returned unchanged and a path
	// with no dot is kept whole.
	if(dot >= Mathf.Max(slash, 0))
	    return path.Substring (0, dot);
	return path;
    }

    public static string dataPath {
	get { return Application.dataPath; }
    }

    /// <summary>
    /// The pattern uses *, so an empty string also counts as strict.
    /// </summary>
    public static bool IsStrictString (string str) {
	// Only letters, digits and underscores, from the first character to the last.
	return Regex.IsMatch (str, "^[0-9a-zA-Z_]*$");
    }

    /// <summary>
    /// Shrinks size to fit the screen while keeping its aspect ratio, never enlarging, and returns
    /// the scale in ratio. The axis that is wider relative to the screen is capped and the other is
    /// rounded; 1920x1080 on a 1280x1024 screen gives 1280x720 with ratio 2/3.
    /// </summary>
    public static Vector2 ScreenFitSize(Vector2 size, out float ratio) {
	Vector2 result = new Vector2();
	if(size.x * Screen.height > size.y * Screen.width) {
	    // 横に自由
	    result.x = Mathf.Min(size.x, (float)Screen.width);
	    ratio = result.x / size.x;
	    result.y = Mathf.Round(size.y * ratio);
	} else {
	    // 縦に自由
	    result.y = Mathf.Min(size.y, (float)Screen.height);
	    ratio = result.y / size.y;
	    result.x = Mathf.Round(size.x * ratio);
	}
	return result;
    }
}
