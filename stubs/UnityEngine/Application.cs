// Part of the Unity engine stand-in: application, screen, device, input, logging and preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        /// <summary>
        /// These paths are settable relative folders here, whereas Unity's are read-only properties
        /// that give absolute locations for each platform, so this stub's files land under the
        /// working directory.
        /// </summary>
        public static string dataPath = "Data";
        public static string persistentDataPath = "Save";
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }
        /// <summary>
        /// The platform and the system language are fixed, settable defaults here, whereas Unity
        /// reports the running device's.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = 30;
        public static string bundleIdentifier = "jp.co.lanmetia.taltalio";
        /// <summary>URLs opened and quit requests, in order (the host prints them).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested { get; private set; }
        public static event Action<string, string, LogType> logMessageReceived;

        internal static void Forget() { OpenedURLs.Clear(); QuitRequested = false; }
        /// <summary>
        /// OpenURL only records and logs the address, and Quit only sets QuitRequested, whereas
        /// Unity opens the URL and ends the player.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("[Application] OpenURL " + url); }
        public static void Quit() { QuitRequested = true; Debug.Log("[Application] Quit"); }
        public static int loadedLevel { get { return Engine.LoadedSceneIndex; } }
        public static string loadedLevelName { get { return Engine.LoadedSceneName; } }
        public static void LoadLevel(string name) { Engine.RequestScene(name); }
        public static void LoadLevel(int index) { Engine.RequestScene(Engine.SceneName(index)); }
        internal static void Log(string msg, string trace, LogType type) { var h = logMessageReceived; if (h != null) h(msg, trace, type); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed and settable here, whereas Unity's Screen reports the real
        /// display.
        /// </summary>
        public static int width = 640;
        public static int height = 960;
        public static float dpi = 160;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
    }

    public enum NPOTSupport { None, Restricted, Full }

    public static class SystemInfo
    {
        static string id;
        /// <summary>A generated id kept in persistentDataPath, as a device keeps its own.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id != null) return id;
                var f = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(f)) return id = File.ReadAllText(f).Trim();
                // The id is random and kept in a file, so it changes when persistentDataPath is
                // cleared, whereas Unity derives its id from the device and writes no file.
                id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(f, id);
                return id;
            }
        }
        internal static void ForgetId() { id = null; }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "Plain renderer"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "1.0"; } }
        public static int graphicsMemorySize { get { return 256; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int supportedRenderTargetCount { get { return 1; } }
        public static bool supports3DTextures { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsInstancing { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsRenderToCubemap { get { return false; } }
        public static bool supportsShadows { get { return false; } }
        public static int supportsStencil { get { return 1; } }
        public static bool supportsVibration { get { return false; } }
        public static int systemMemorySize { get { return 2048; } }
    }

    public static class Debug
    {
        public static bool Quiet;
        static void Write(LogType type, object message)
        {
            var s = message == null ? "Null" : message.ToString();
            // Handlers always get an empty stack trace, unlike Unity, which passes one; output
            // goes to standard error, and Quiet drops plain Log lines there, though handlers still
            // see them.
            Application.Log(s, "", type);
            if (Quiet && type == LogType.Log) return;
            Console.Error.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + s);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
    }

    /// <summary>Preferences in one file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File_ { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(File_))
                    foreach (var line in File.ReadAllLines(File_))
                    {
                        var i = line.IndexOf('\t');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }
        internal static void Forget() { values = null; }
        /// <summary>
        /// Each Set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quit; values are stored untyped, so GetInt parses a string set by SetString,
        /// where Unity would return the default.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static string GetString(string key, string def) { string v; return Values.TryGetValue(key, out v) ? v : def; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static int GetInt(string key, int def) { int v; return int.TryParse(GetString(key, null), out v) ? v : def; }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(File_, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    /// <summary>Keys and taps fed by the host; each lasts one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), holding = new HashSet<KeyCode>();
        static bool mouseDown, mouseUp;
        public static Vector3 mousePosition { get; set; }

        public static void PressKey(KeyCode k) { down.Add(k); held.Add(k); }
        /// <summary>A key pressed now and held down until ReleaseKey.</summary>
        public static void HoldKey(KeyCode k) { PressKey(k); holding.Add(k); }
        public static void ReleaseKey(KeyCode k) { if (holding.Remove(k)) up.Add(k); }
        public static void Tap(Vector2 position) { mousePosition = position; mouseDown = true; }
        internal static void Clear() { down.Clear(); held.Clear(); up.Clear(); holding.Clear(); mouseDown = mouseUp = false; }
        internal static void EndFrame()
        {
            foreach (var k in down) if (!holding.Contains(k)) up.Add(k);
            if (down.Count == 0) up.Clear();
            down.Clear(); held.Clear(); held.UnionWith(holding);
            mouseUp = mouseDown; mouseDown = false;
        }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool GetMouseButtonDown(int b) { return b == 0 && mouseDown; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scene manager (the game imports the namespace; it loads scenes through Application).</summary>
    public static class SceneManager
    {
    }
}
