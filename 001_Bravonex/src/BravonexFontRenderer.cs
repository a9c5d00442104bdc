/*
 * Batches font redraws: requests made during a frame are collected, and each requested font
 * renders once in LateUpdate. The component stays disabled while nothing is pending, so LateUpdate
 * only runs in frames that had a request.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravonex.Lib.RenderedFont;

public class BravonexFontRenderer : MonoBehaviour {
	private Dictionary<FontBase, bool> fonts;
	private Dictionary<FontBase, bool> willRenderFonts;

	private static BravonexFontRenderer _instance = null;

	public static BravonexFontRenderer Instance {
		get {
			if (_instance == null) {
				var name = typeof(BravonexFontRenderer).Name;
				var go = new GameObject (name);
				_instance = go.AddComponent<BravonexFontRenderer> ();
			}
			return _instance;
		}
	}

	private void Awake () {
		fonts = new Dictionary<FontBase, bool> ();
		willRenderFonts = new Dictionary<FontBase, bool> ();
		enabled = false;
	}

	public void AddFont(FontBase font) {
		// Add throws on a font that is already registered, and each FontBase registers from its
		// own constructor.
		fonts.Add (font, true);
	}

	public void RenderFont (FontBase font) {
		willRenderFonts [font] = true;
		enabled = true;
	}
	
	private void LateUpdate () {
		foreach (var font in willRenderFonts.Keys) {
			font.Render();
		}
		willRenderFonts.Clear ();
		enabled = false;
	}

	private void OnDestroy () {
		foreach (var font in fonts.Keys) {
			font.Dispose ();
		}
	}
}
