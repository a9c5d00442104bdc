// Part of the Unity engine stand-in: textures, sprites, sound, animation and the plain renderer (it keeps sizes, names and parameters and draws nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444, BGRA32, ETC_RGB4 = 34 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        [NonSerialized] internal int w, h;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        [NonSerialized] internal Color32[] pixels;
        [NonSerialized] byte[] raw;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; this.format = format; }
        Color32[] Pixels { get { if (pixels == null || pixels.Length != w * h) pixels = new Color32[w * h]; return pixels; } }

        /// <summary>Reads the size from a PNG or JPEG header and keeps the bytes.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            raw = data;
            if (data[0] == 0x89 && data[1] == 'P')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                pixels = null;
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { h = (data[i + 5] << 8) | data[i + 6]; w = (data[i + 7] << 8) | data[i + 8]; pixels = null; return true; }
                    i += 2 + len;
                }
            }
            return false;
        }
        public void LoadRawTextureData(byte[] data) { raw = data; }
        /// <summary>
        /// Bytes set by LoadImage or LoadRawTextureData come back exactly as given, PNG file bytes
        /// included, whereas Unity returns decoded pixel data in the texture's format; only when
        /// neither has been set does this list the kept pixels as r, g, b, a bytes.
        /// </summary>
        public byte[] GetRawTextureData() { return raw ?? Pixels.SelectMany(c => new[] { c.r, c.g, c.b, c.a }).ToArray(); }
        /// <summary>A minimal PNG header holding the size (the renderer keeps no pixels to encode).</summary>
        public byte[] EncodeToPNG()
        {
            // Unity encodes the texture's pixels into a complete PNG file; this returns earlier
            // loaded PNG bytes unchanged, or else 33 bytes of signature and IHDR chunk with a zero
            // checksum and no image data, even after SetPixels.
            if (raw != null && raw.Length > 24 && raw[0] == 0x89) return raw;
            var b = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
            BitConverter.GetBytes(w).Reverse().ToArray().CopyTo(b, 16);
            BitConverter.GetBytes(h).Reverse().ToArray().CopyTo(b, 20);
            b[24] = 8; b[25] = 6;
            return b;
        }
        /// <summary>
        /// An array of any length is taken here, where Unity rejects one shorter than width times
        /// height.
        /// </summary>
        public void SetPixels(Color[] c) { pixels = c.Select(x => (Color32)x).ToArray(); }
        /// <summary>
        /// Reads nothing, where Unity copies the given area of the active render target into the
        /// texture at destX, destY.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, ARGBFloat = 11 }
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public bool Create() { return true; }
        public void Release() { }
        public void DiscardContents() { }
        /// <summary>
        /// Each call makes a new texture, where Unity hands out pooled ones, and ReleaseTemporary
        /// returns nothing to any pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depth) { return new RenderTexture(width, height, depth); }
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat f) { return new RenderTexture(width, height, depth, f); }
        public static void ReleaseTemporary(RenderTexture t) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds { get { return new Bounds(new Vector3((0.5f - pivot.x / Math.Max(rect.width, 1)) * rect.width / pixelsPerUnit, (0.5f - pivot.y / Math.Max(rect.height, 1)) * rect.height / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float ppu, uint extrude, SpriteMeshType t) { return Create(texture, rect, pivot, ppu); }
    }
    public enum SpriteMeshType { FullRect, Tight }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, where Unity returns null for a shader it cannot find;
        /// isSupported is likewise always true.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Texture GetTexture(string n) { object v; return props.TryGetValue(n, out v) ? v as Texture : null; }
        public void SetFloat(string n, float f) { props[n] = f; }
        public float GetFloat(string n) { object v; return props.TryGetValue(n, out v) && v is float ? (float)v : 0; }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Color GetColor(string n) { object v; return props.TryGetValue(n, out v) && v is Color ? (Color)v : Color.white; }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public Vector4 GetVector(string n) { object v; return props.TryGetValue(n, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
    }

    public static class Graphics
    {
        /// <summary>Keeps the size only: the plain renderer draws nothing.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public static Camera current;
        public RenderTexture targetTexture;
        public bool orthographic = true;
        public float orthographicSize = 5, depth, nearClipPlane = 0.3f, farClipPlane = 1000;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public bool useOcclusionCulling = true;
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0, 0, 1, 1);
        public int RenderCount { get; private set; }
        public void Render() { RenderNow(); }
        internal void RenderNow()
        {
            RenderCount++;
            current = this;
            // OnPreRender and OnPostRender go one right after the other with nothing drawn between
            // them, and targetTexture is left untouched.
            foreach (var mb in gameObject.GetComponents<MonoBehaviour>()) if (mb.enabled) { Engine.Message(mb, "OnPreRender"); Engine.Message(mb, "OnPostRender"); }
            current = null;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material sharedMaterial;
        [NonSerialized] Material instanced;
        /// <summary>This renderer's own copy of its shared material (a default one when it has none).</summary>
        public Material material
        {
            // The copy keeps the shared material's name, where Unity appends " (Instance)" to it.
            get { if (instanced == null) instanced = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Standard")); return instanced; }
            set { instanced = sharedMaterial = value; }
        }
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true, useLightProbes = true;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }

    public enum TextAlignment { Left, Center, Right }
    /// <summary>3D text: keeps its text and settings; the screen lists it like a UI text while its renderer is on.</summary>
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float characterSize = 1;
        public TextAnchor anchor;
        public bool richText = true;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
    }

    public class Font : Object
    {
        public int fontSize = 16;
        /// <summary>The font's material; its main texture stands for the glyph atlas.</summary>
        public Material material = new Material((Shader)null) { name = "Font Material", mainTexture = new Texture2D(256, 256) { name = "Font Texture" } };
        public Font(string name) { this.name = name; }
        public string[] fontNames = new string[0];
        /// <summary>The glyphs requested so far (RequestCharactersInTexture), with their metrics.</summary>
        public CharacterInfo[] characterInfo { get { lock (requested) return requested.Values.ToArray(); } }
        [NonSerialized] readonly Dictionary<int, CharacterInfo> requested = new Dictionary<int, CharacterInfo>();
        public static event Action<Font> textureRebuilt;
        public void RequestCharactersInTexture(string chars, int size, FontStyle style)
        {
            CharacterInfo info;
            // Only stores the fixed metrics and never raises textureRebuilt, which Unity raises
            // when a request makes it rebuild the font texture.
            foreach (var ch in chars ?? "") { GetCharacterInfo(ch, out info, size, style); lock (requested) requested[ch | (info.size << 16) | ((int)style << 28)] = info; }
        }
        /// <summary>Fixed metrics: each glyph is as wide as 0.6 of the size (full width 1.0 past U+2E80) and as tall as the size.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            if (size == 0) size = fontSize;
            int adv = ch >= 0x2E80 ? size : (int)Math.Ceiling(size * 0.6);
            info = new CharacterInfo { index = ch, size = size, style = style, advance = adv, glyphWidth = adv, glyphHeight = size, minX = 0, maxX = adv, minY = -size / 5, maxY = size - size / 5, bearing = 0 };
            info.uvBottomLeft = Vector2.zero; info.uvTopRight = Vector2.one; info.uvTopLeft = new Vector2(0, 1); info.uvBottomRight = new Vector2(1, 0);
            info.vert = new Rect(0, 0, adv, -size); info.uv = new Rect(0, 0, 1, 1);
            // Always true, where Unity returns false for a character that has not been requested
            // into the font texture.
            return true;
        }
    }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public struct CharacterInfo
    {
        public int index, size, advance, glyphWidth, glyphHeight, minX, maxX, minY, maxY, bearing;
        public FontStyle style;
        public Vector2 uvBottomLeft, uvBottomRight, uvTopLeft, uvTopRight;
        public Rect vert, uv;
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; }
        public int frequency { get; internal set; }
        /// <summary>The clip's length comes from the WAV header.</summary>
        internal static AudioClip FromWav(byte[] d, string name)
        {
            var c = new AudioClip { name = name, channels = 1, frequency = 44100 };
            if (d.Length >= 44 && d[0] == 'R' && d[8] == 'W')
            {
                int pos = 12, byteRate = 0;
                while (pos + 8 <= d.Length)
                {
                    var id = System.Text.Encoding.ASCII.GetString(d, pos, 4);
                    int size = BitConverter.ToInt32(d, pos + 4);
                    if (id == "fmt ") { c.channels = BitConverter.ToInt16(d, pos + 10); c.frequency = BitConverter.ToInt32(d, pos + 12); byteRate = BitConverter.ToInt32(d, pos + 16); }
                    if (id == "data" && byteRate > 0) { c.length = (float)size / byteRate; c.samples = (int)(c.length * c.frequency); break; }
                    pos += 8 + size;
                }
            }
            return c;
        }
    }

    /// <summary>Plays nothing: reports isPlaying until the clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, playOnAwake = true;
        [NonSerialized] float startedAt = -1, pausedAt = -1, scheduledAt = -1, pending;
        public bool isPlaying
        {
            get
            {
                if (clip == null || startedAt < 0 || pausedAt >= 0) return false;
                if (scheduledAt > Time.time) return true;
                return loop || Time.time - startedAt < clip.length / Math.Max(pitch, 0.01f);
            }
        }
        public float time
        {
            get { if (startedAt < 0 || clip == null) return 0; var t = (pausedAt >= 0 ? pausedAt : Time.time) - startedAt; return loop && clip.length > 0 ? t % clip.length : Math.Min(t, clip.length); }
            set { if (startedAt < 0) pending = value; else startedAt = Time.time - value; }
        }
        public void Play() { startedAt = Time.time - pending; pending = 0; pausedAt = -1; scheduledAt = -1; }
        public void PlayScheduled(double t) { startedAt = (float)t; scheduledAt = (float)t; pausedAt = -1; }
        /// <summary>
        /// Ignored, so a scheduled clip never stops at the given time as it would in Unity.
        /// </summary>
        public void SetScheduledEndTime(double t) { }
        public void Stop() { startedAt = -1; pausedAt = -1; }
    }
    /// <summary>
    /// Game time stands in for the audio clock, so dspTime follows Step and stops with it, unlike
    /// Unity's clock, which runs with the audio system.
    /// </summary>
    public static class AudioSettings { public static double dspTime { get { return Time.time; } } }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return state == name; }
    }

    /// <summary>
    /// Keeps its trigger and bool parameters and reports the state named after the last one set:
    /// a trigger or a true bool "X" gives the state "X", a false bool "X" gives "InX" in Unity's
    /// naming ("Visible" / "Invisible").
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string state = "";
        static string Off(string name) { return "In" + char.ToLowerInvariant(name[0]) + name.Substring(1); }
        public void SetTrigger(string name) { parameters[name] = true; state = name; }
        public void SetBool(string name, bool value) { parameters[name] = value; state = value ? name : Off(name); }
        /// <summary>
        /// The layer is ignored and the last SetTrigger or SetBool shows at once, where Unity
        /// reaches a state through the controller's transitions on later updates.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = state }; }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true, ignoreParentGroups;
    }
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public bool overrideSorting;
    }

    /// <summary>A bundle made from the bytes of one WAV file holds that clip, under the name it is asked for.</summary>
    public class AssetBundle : Object
    {
        [NonSerialized] internal Dictionary<string, Object> assets = new Dictionary<string, Object>();
        [NonSerialized] byte[] wav;
        public Object LoadAsset(string name) { Object o; if (wav != null && !assets.ContainsKey(name)) assets[name] = AudioClip.FromWav(wav, name); return assets.TryGetValue(name, out o) ? o : null; }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name) as T; }
        public void Unload(bool all) { }
        /// <summary>
        /// A bundle comes back for any input, null included, whereas Unity returns null when the
        /// bytes are not a valid asset bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] b) { return new AssetBundle { wav = b != null && b.Length >= 12 && b[0] == 'R' && b[8] == 'W' ? b : null }; }
        public static AssetBundle CreateFromMemoryImmediate(byte[] b) { return LoadFromMemory(b); }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public class TouchScreenKeyboard
    {
        public string text = "";
        public bool done, active = true;
        /// <summary>The keyboard opened last: the host types into it.</summary>
        internal static TouchScreenKeyboard Last;
        public static TouchScreenKeyboard Open(string text) { return Last = new TouchScreenKeyboard { text = text ?? "" }; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType t) { return Open(text); }
    }

    /// <summary>Java classes of Android plug-ins, answered by C# stand-ins registered under the Java class's name.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal object impl;
        public static readonly Dictionary<string, Type> Registry = new Dictionary<string, Type>();
        public AndroidJavaObject(string className, params object[] args)
        {
            Type t;
            if (!Registry.TryGetValue(className, out t)) throw new Exception("java.lang.ClassNotFoundException: " + className);
            impl = t;
        }
        public void Dispose() { }
        object Invoke(string method, object[] args)
        {
            var t = impl as Type;
            var m = t.GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (args == null ? 0 : args.Length));
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + method);
            try { return m.Invoke(null, args); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
        }
        public void CallStatic(string method, params object[] args) { Invoke(method, args); }
        public T CallStatic<T>(string method, params object[] args) { return (T)Invoke(method, args); }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
