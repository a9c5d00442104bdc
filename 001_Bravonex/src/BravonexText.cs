/*
 * Renders a text run with a TextMesh and a custom shader, revealing characters one at a time.
 * Assigning Info sets both the string and the width, and Charset and Style configure the font and
 * shader inputs. Show returns one counter per visible character. Each counter moves the shader's
 * reveal window to that character's span and fades its opacity in. The final counter also shows
 * the whole text. OnCreate must run before textMesh-dependent members, because textMesh is only
 * fetched there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.RenderedFont;
using ObjectModel;
using static Bravonex.Class.StyleTable;

[RequireComponent (typeof(MeshRenderer))]
[RequireComponent (typeof(TextMesh))]
public class BravonexText : BravonexBehaviour, IGraphicController, ITextString, Bravonex.Prefabable {
	TextMesh textMesh;
	IRenderedFont font;
	TextStyle style;
	CharacterStyle charset;
	Vector2 offset;
	Vector2 position;
	float width;
	Color color;
	float alpha;

	public float Width {get { return width; }}
	public float Height { get; set; }
	public int Line { get; set; }

	public Vector2 Offset {
		get { return offset; }
		set { offset = value; SetPosition(); }
	}
	
	public TextAnchor Anchor { set { textMesh.anchor = value; } }

	/// <summary>
	/// Select is lazy and x is captured, so ToList evaluates it exactly once, in character order.
	/// Spaces get no counter but still advance x. With advances 10, 4 (space) and 12, the spans are
	/// 0..10 and 14..26, each divided by PixelsToUnits.
	/// </summary>
	public IEnumerable<ActionBehaviour> Show() {
		var x = 0.0f;
		var ret = this.Info.Select(i => {
			var counter = new UpdateCounter();
			var info = new Vector4(x, -5000, x + i.info.advance, -5000);
			x += i.info.advance;
			if (i.ch == ' ') {
				return null;
			}
			counter.CallFront = delegate() {
				Material.SetVector("_Variable", info / Utility.PixelsToUnits);
			};
			counter.CallUpdate = delegate(float t) {
				Material.SetFloat("_Opacity", t);
			};
			counter.CallBack = delegate() {
				Material.SetFloat("_Opacity", 1.0f);
			};
			counter.Duration = Duration;
			return counter;
		});
		var ret2 = ret.Where(c => c != null).ToList();
		if (ret2.Count > 0) {
			// Finishing the last character calls ShowImmediate, which opens the window fully.
			ret2.Last().AddCallBack(ShowImmediate);
		}
		return ret2;
	}

	public void ShowImmediate() {
		Material.SetVector("_Variable", new Vector4(5000, -5000, 5000, -5000) / Utility.PixelsToUnits);
	}
	
	public Vector2 Position {set { position = value; SetPosition(); }}
	public Color Color {
		set { color = value; SetColor(); }
	}
	public float FadeOpacity {
		set { alpha = value; SetColor(); }
	}
	public float WindowOpacity {set {}}
	public float TransProgress {set {}}
	public int Index {set {}}

	string Text {
		set { textMesh.text = value;}
		get { return textMesh.text; }
	}

	void SetPosition() {
		transform.AssignPosition(offset + position);
	}

	/// <summary>
	/// The tint's alpha is scaled by the fade opacity: alpha 0.8 with fade 0.5 sends 0.4 to the
	/// shader.
	/// </summary>
	void SetColor() {
		Color color = this.color;
		color.a *= alpha;
		Material.SetColor("_Color", color);
	}

	/// <summary>
	/// Renderer.material gives this renderer its own material instance, which OnDestroy destroys.
	/// </summary>
	Material Material { get { return GetComponent<Renderer>().material; } }
	public float Duration { get; set; }
	/// <summary>
	/// Sets the font, its main texture, the sub-texture and the shadow offset. It also subscribes
	/// to FontBuiltCallback so a rebuilt sub-texture replaces the current one.
	/// </summary>
	public CharacterStyle Charset { set {
			font = value.Font;
			textMesh.font = value.Font.Font;
			textMesh.fontSize = value.Font.FontSize;
			textMesh.fontStyle = value.Font.FontStyle;
			Material.mainTexture = value.Font.Font.material.mainTexture;
			Material.SetTexture("_SubTex", value.Font.SubTexture);
			Material.SetVector("_EffectPosition", value.ShadowPosition.NormalToUnityScale(Manager.SaturatedScreenSize));
			value.Font.FontBuiltCallback += HandleFontSubTextureBuiltCallback;
		}
	}

	void HandleFontSubTextureBuiltCallback (Texture tex)
	{
		Material.SetTexture("_SubTex", tex);
	}

	System.Action<Font> rebuiltFont;

	public TextStyle Style {
		get { return style; }
		set {
			style = value;
			textMesh.color = style.Color;
			Material.SetColor("_EffectColor", style.EffectColor);
		}
	}

	List<CharAndInfo> info;
	/// <summary>
	/// Setting Info rebuilds the displayed string from the characters and sets the width to the sum
	/// of their advances.
	/// </summary>
	public List<CharAndInfo> Info {
		get { return info; }
		set { 
			info = value;
			this.Text = info.Select(i => i.ch).Aggregate(string.Empty, (a, b) => a + b);
			this.width = info.Sum(i => i.info.advance);
		}
	}

	/// <summary>
	/// Alpha starts at 1 with a white tint, so text is fully opaque until Color or FadeOpacity
	/// change.
	/// </summary>
	void Awake() {
		width = 0.0f;
		this.color = Color.white;
		this.alpha = 1.0f;
		this.SetColor();
		Material.name = "Text Material";
	}

	#region Bravonex.Prefabable Overridable methods
	public void OnCreate() {
		this.textMesh = gameObject.GetComponent<TextMesh>();
		gameObject.layer = ImageManager.ImageLayer;

		var meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRenderer.receiveShadows = false;
		meshRenderer.useLightProbes = false;
		
		textMesh.characterSize = 0.1f;
		textMesh.richText = false;
		var shader = Shader.Find("Bravonex/Text/StreamText");
		Material.shader = shader;
	}
	#endregion

	/// <summary>
	/// Unsubscribes through font, which is set only by Charset, so Charset is expected to have been
	/// assigned.
	/// </summary>
	void OnDestroy() {
		font.FontBuiltCallback -= HandleFontSubTextureBuiltCallback;
		GameObject.Destroy(Material);
	}
}
