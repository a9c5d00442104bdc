/*
 * Hosts a novel player. OnCreate builds the thread, sound, voice, skip, camera, screen and
 * layer-set children, and the static New and Load methods create the manager, load the index and
 * set the resolution. They then either start the initial scenario or restore a save. While scripts
 * run, they call ScenarioStart, WordStart, ContentAwake and LocalValueChanged, which keep the ids
 * that Save writes out and raise the hook delegates. Save serializes that point with the main
 * thread's XML as UTF-16 text, and Load parses it back and jumps the main thread to it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Bravonex;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Lib.Xkomachi;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.XML;
using Bravonex.XML.Scenario;

public class NovelManager : BravonexAssetManager, Prefabable, IImageManager
{
    /// <summary>
    /// Set by ScenarioStart unless the backlog is replaying; scenarioId and scriptId form the first
    /// two parts of every saved Point.
    /// </summary>
    string scenarioId;
    string label;
    string scriptId;
    int wordId = 0;
    /// <summary>
    /// Content id written by the no-argument Save. WordStart sets it to the word's content,
    /// LocalValueChanged moves it to contentId + 1, and ScenarioStart resets it to 0.
    /// </summary>
    int saveContentId = 0;
    /// <summary>
    /// Latest id passed to ContentAwake; read by LocalValueChanged and by the offset overloads of
    /// Save.
    /// </summary>
    int contentId;

    string text;
    string speaker;
	int imageLayer = 19;
	
    /// <summary>
    /// Created in Awake; Replace adds or overwrites an entry and GetReplce reads it back, giving an
    /// empty string for a null or unknown key.
    /// </summary>
    Dictionary<string, string> replaceText;

	VarTable globalStates;

	public Texture CreateTexture()
	{
		mainCamera.CreateTexture(saturatedScreenSize);
		mainCamera.Render();
		return mainCamera.Texture;
	}
	
    BravonexRenderCamera mainCamera;
    BravonexMainScreen mainScreen;
    BravonexLayerSet objectSet;
    BravonexWindowLayerSet windowSet;
    BravonexMainThread mainThread;
    BravonexSoundPlayer soundPlayer;
    BravonexVoicePlayer voicePlayer;
    BravonexSkip skipPlayer;
	float saturatedScreenRatio;
	Vector2 saturatedScreenSize;
    BacklogManager backlog;
    State state;
 
    public BravonexMainScreen MainScreen { get { return mainScreen; } }
    public BravonexLayerSet ObjectSet { get { return objectSet; } }
    public BravonexWindowLayerSet WindowSet { get { return windowSet; } }
    public BravonexMainThread MainThread { get { return mainThread; } }
    public BravonexSoundPlayer SoundPlayer { get { return soundPlayer; } }
    public BravonexVoicePlayer VoicePlayer { get { return voicePlayer; } }
    public BravonexSkip SkipPlayer { get { return skipPlayer; } }
	/// <summary>
	/// The getter reads the object set. The setter recomputes the saturated size and ratio and
	/// pushes them to the camera and to both layer sets: Resolution takes the logical size, and
	/// TextureSize takes the fitted render size.
	/// </summary>
	public Vector2 NormalResolution 
	{
		get
		{
			return objectSet.Resolution;	
		}
		set
		{
			saturatedScreenSize = Utility.ScreenFitSize(value, out saturatedScreenRatio);
			mainCamera.CameraSize = saturatedScreenSize;
			objectSet.Resolution = value;
			objectSet.TextureSize = saturatedScreenSize;
			windowSet.Resolution = value;
			windowSet.TextureSize = saturatedScreenSize;
		}
	}
	public Vector2 SaturatedScreenSize
	{
		get { return saturatedScreenSize; }
	}
	public float SaturatedScreenRatio
	{
		get { return saturatedScreenRatio; }
	}
	Texture2D oneFilledTexture;
	public Texture2D OneFilledTexture
	{
		get { return oneFilledTexture; }
	}
	
    public string RemoteRoot { get { return index.RemoteRoot; } }
    public XMLIndex Index { get { return index; } }

    public VarTable GlobalState {get { return globalStates; } }
    
	public int ImageLayer { get { return imageLayer; } set { imageLayer = value; } }
    public string Label { get { return label; } }
    public string Speaker { get{ return speaker; } }
    public string Text { get{ return text; } }
    public string ScenarioId { get { return scenarioId; } }
    public int WordId { get { return wordId; } }
    public Dictionary<string, string> Meta { get { return index.MetaData; } }
    public bool IsSkipping { get { return skipPlayer.enabled; } }
    public bool IsAutoPlaying { get { return VoicePlayer.AutoPlayer.SystemEnabled; } }
    /// <summary>
    /// Write-only; gives the main camera and every window layer camera the same viewport rectangle,
    /// so they stay aligned.
    /// </summary>
    public Rect CameraRect
    {
        set
        {
            mainCamera.GetComponent<Camera>().rect = value;
            foreach(var i in WindowSet.Layers)
            {
                i.GetComponent<Camera>().rect = value;
            }
        }
    }

    public int MainCameraDepth
    {
        get { return (int)mainCamera.GetComponent<Camera>().depth; }
        set { mainCamera.GetComponent<Camera>().depth = value; }
    }
    /// <summary>
    /// The getter reads only the main window layer, while the setter writes every window layer, so
    /// the layers share one depth.
    /// </summary>
    public int WindowCameraDepth
    {
        get { return (int)WindowSet.MainLayer().GetComponent<Camera>().depth; }
        set 
        {
            foreach(var i in WindowSet.Layers)
            {
                i.GetComponent<Camera>().depth = value;
            }
        }
    }
    
    /// <summary>
    /// Requires the main thread's current PlayAction to be an IterativeStepPlay&lt;IContent&gt;;
    /// for any other action the as-cast gives null and the call throws.
    /// </summary>
    public void Next()
    {
        (mainThread.PlayAction as IterativeStepPlay<IContent>).ToNext();
    }
    public void Play() { MainThread.Play(); }
    public void Pause() { MainThread.Pause(); }
    
    /// <summary>
    /// Toggles only the main window layer's camera; other window layers keep their state.
    /// </summary>
    public bool WindowVisible
    {
        get { return WindowSet.MainLayer().GetComponent<Camera>().enabled; }
        set { WindowSet.MainLayer().GetComponent<Camera>().enabled = value; }
    }
    public void HideWindow()
    {
        WindowVisible = false;
    }
    public void ShowWindow()
    {
        WindowVisible = true;
    }

    /// <summary>
    /// Voice skipping starts before the skip component is enabled, and StopSkip undoes them in
    /// reverse order. While enabled, the skip component calls Next through the delegate set in
    /// OnCreate.
    /// </summary>
    public void Skip()
    {
        VoicePlayer.StartSkip();
        skipPlayer.enabled = true;
    }
    public void StopSkip()
    {
        skipPlayer.enabled = false;
        VoicePlayer.StopSkip();
    }

    public void AutoPlay()
    {
        VoicePlayer.AutoPlayer.Play();
    }
    public void StopAuto()
    {
        VoicePlayer.AutoPlayer.Stop();
    }
    public BacklogManager CallBacklog()
    {
        return MainThread.CallBacklog();
    }
    /// <summary>
    /// Captures only the object set's main layer, without windows. The texture is destroyed as soon
    /// as the callback returns, so the callback must use or copy it right away.
    /// </summary>
    public void SnapScreen(Vector2 size, Action<Texture2D> callback)
    {
        var screenShot = objectSet.MainLayer().SnapScreen(size);
        callback.Call(screenShot);
        UnityEngine.Object.Destroy(screenShot);
    }
    public void SnapGame(Vector2 size, Action<Texture2D> callback)
    {
        var screenShot = mainCamera.SnapScreen(size);
        callback.Call(screenShot);
        UnityEngine.Object.Destroy(screenShot);
    }
    /// <summary>
    /// Uses saveContentId, not contentId, so a save resumes at the start of the current word, or
    /// just after a content that changed a local value.
    /// </summary>
    public Point CurrentPoint()
    {
        return new Point(scenarioId, scriptId, saveContentId);
    }
    public State State { get { return state; } }
    /// <summary>
    /// Replaces the live state and registers the local-value callback on it. It then loads the
    /// state's sounds and loads the object and window sets under one Synchronize, and adds onFinish
    /// to that Synchronize.
    /// </summary>
    public void SetState(State state, ConstantValueTable table, Action onFinish)
    {
        this.state = state;
        AssignRecord();

        SoundPlayer.Load(state.Sounds);
        var s = new Synchronize();
        using(var m = s.Start())
        {
            ObjectSet.Load(state.MainSet, table, m.Add());
            WindowSet.Load(state.WindowSet, table, m.Add());
        }
        s.AddCallback(onFinish);
    }
    /// <summary>
    /// Renders a state's main layer set offscreen without touching the live display. A temporary
    /// layer set with the same resolution and texture size loads the state and renders the layer
    /// found by FindLayer(null). It then hands that layer's render texture to onFinish and is
    /// destroyed. The window set is not included.
    /// </summary>
    public void SnapState(State state, ConstantValueTable table, Action<RenderTexture> onFinish)
    {
        BravonexLayerSet layerSet = Prefab<BravonexLayerSet>.Create("__temporary__", this.gameObject);
        layerSet.Resolution = NormalResolution;
        layerSet.TextureSize = SaturatedScreenSize;
        layerSet.Load( state.MainSet, table, () =>
        {
            BravonexLayer l = layerSet.FindLayer(null);
            l.Render();
            onFinish.Call(l.UnsetRenderTexture());
            UnityEngine.Object.Destroy(layerSet.gameObject);
        }
        );
    }
    public string Save()
    {
        return Save(CurrentPoint());
    }
    public byte[] SaveByte()
    {
        return SaveByte(CurrentPoint());
    }
    /// <summary>
    /// The offset is relative to the last content reported through ContentAwake; for example,
    /// offset 1 with contentId 7 saves content 8.
    /// </summary>
    public string Save(int offset)
    {
        return Save(new Point(scenarioId, scriptId, contentId + offset));
    }
    public byte[] SaveByte(int offset)
    {
        return SaveByte(new Point(scenarioId, scriptId, contentId + offset));
    }
       
    /// <summary>
    /// Builds a save element holding the version, the point, the wordId attribute and the main
    /// thread's XML, and writes it unindented. StringWriter produces a UTF-16 string, which matches
    /// the declared encoding, and SaveByte and Load(byte[]) both use Encoding.Unicode, so the bytes
    /// round-trip.
    /// </summary>
    private string Save(Point point)
    {
        var xsave = new XElement("save"
            , new XAttribute("version", "1.0")
            , point.Write()
            , new XAttribute("wordId", wordId)
            , MainThread.XMLWrite()
            );

        var doc = new XDocument( new XDeclaration("1.0", "utf-16", "yes"), xsave);
        System.IO.StringWriter writer = new System.IO.StringWriter();
        doc.Save(writer,SaveOptions.DisableFormatting);
        return writer.ToString();
    }
    private byte[] SaveByte(Point point)
    {
        return System.Text.Encoding.Unicode.GetBytes(Save(point));
    }
    public void Load(byte[] data, Action _onFinish)
    {
        var xmlData = System.Text.Encoding.Unicode.GetString(data, 0, data.Length);
        Load(xmlData, _onFinish);
    }
    /// <summary>
    /// Rebuilds the one-filled texture and reads the Point and every child element named after the
    /// Scenario type. The main thread is disabled while it is cleared and jumped to the saved
    /// content id. The re-enabling delegate is combined first, so the thread runs again before the
    /// caller's callback is invoked.
    /// </summary>
    public void Load(string data, Action _onFinish)
    {
		CreateOneFilledTexture();
        var xml = XDocument.Parse(data).Root;
        Point point = new Point(xml);
        List<Scenario> rec =
            xml.Elements( typeof(Scenario).Name ).Select( e => new Scenario(e) ).ToList();
        this.MainThread.enabled = false;
        Action onFinish = () => 
        { 
            this.MainThread.enabled = true;
        };
        onFinish += _onFinish;
        MainThread.Clear();
        MainThread.JumpTo(rec, point.ContentId, onFinish);
        
    }

    public void Replace(string key, string value)
    {
        if(replaceText.ContainsKey(key))
        {
            replaceText[key] = value;
        }
        else
        {
            replaceText.Add(key, value);
        }
    }
    #region Initial Stage.

    /// <summary>
    /// Throws unless the first node has an initial save. With nodeIndex 0, the first save's state
    /// is returned with the index table. Otherwise nodes 0 to nodeIndex − 1 are stepped through in
    /// turn. For nodeIndex 2, node 0 steps from the first state, node 1 steps from node 0's result,
    /// and node 1's state and table are returned.
    /// </summary>
    public void GetInitialState(Scenario scenario, int nodeIndex,  Action<ConstantValueTable, State> onFinish)
    {
        if (! scenario.FirstNode.HasInitial || scenario.FirstNode.Saves.Count == 0 )
        {
            throw new Exception();
        }

        Bravonex.Record.Save save = scenario.FirstNode.Saves.First();
        State firstState = save.Parse();
        if (nodeIndex > 0)
        { // when nodeIndex==0 no need for recuritive call
            RecurciveGetState(index.Table, scenario, firstState, 0, nodeIndex, (script, _table) =>
            {
                onFinish.Call( _table, script.Step.State);
            });
        }
        else
        {
            onFinish.Call(index.Table, firstState);
        }
    }
    
    /// <summary>
    /// Creates a step for node startIndex from the incoming state, and once its script has loaded,
    /// steps it to the node's terminal content id. The next node is looked up in this script's
    /// table and starts from this step's state, so the nodes chain in order through asynchronous
    /// callbacks.
    /// </summary>
    void RecurciveGetState(ConstantValueTable table, Scenario scenario, State state, int startIndex, int endIndex, Action<Bravonex.Record.Script, ConstantValueTable>onFinish)
    {
        var script = scenario.Node(startIndex);
        int contentId = script.Terminal.ContentId;
        var scenarioScript = table.FindScenarioScript(script.Id, this);

        script.Step = scenarioScript.Create(state);
        scenarioScript.Load(0, () =>
            {
                script.Step.StepTo(contentId);
                if (++startIndex >= endIndex)
                {
                    onFinish.Call(script, scenarioScript.Table);
                }
                else
                {
                RecurciveGetState(scenarioScript.Table, scenario, script.Step.State, startIndex, endIndex, onFinish);
                }
            });
    }
    #endregion
    
    #region NovelManagerHooks
    public Action<string, string> OnScenarioStart { get; set; }
    public Action<int,string> OnWordStart { get; set; }
    public Action<int> OnWordWait { get; set; }
    public Action<int> OnWordEnd { get; set; }
    public Action<int> OnWordReserve { get; set; }
    public Action<IEnumerable<Option>> OnSelectStart { get; set; }
    public Action<float> OnWindowOpen {get; set;}
    public Action<float> OnWindowClose {get; set;}
    public Action<string, string> OnAutoSave {get; set;}
    public Action<Dictionary<string, string>> OnEventCall {get; set;}
    public Action<string> OnSwitchScene {get; set;}
    public Action OnWaitAssetDownload { get; set; }
    public Action OnResumeGame { get; set; }
    #endregion

    #region NovelManagerConfigure

    public float BGMVolume
    {
        get { return SoundPlayer.GetVolume(BravonexSoundPlayer.Type.bgm);  }
        set { SoundPlayer.SetVolume(BravonexSoundPlayer.Type.bgm, value); }
    }
    public float SEVolume
    {
        get {  return SoundPlayer.GetVolume(BravonexSoundPlayer.Type.sound); }
        set {  SoundPlayer.SetVolume(BravonexSoundPlayer.Type.sound, value); }
    }

    public float VoiceVolume
    {
        get { return VoicePlayer.VolumePreference; }
        set { VoicePlayer.VolumePreference = value; }
    }

    public float WindowOpacity
    {
        get { return WindowSet.WindowOpacity; }
        set { WindowSet.WindowOpacity = value; }
    }
    public float MessageDuration { get; set; }
    public float AutoDuration
    {
        get { return VoicePlayer.AutoPlayer.duration; }
        set { VoicePlayer.AutoPlayer.duration = value; }
    }
    #endregion

    #region IScenarioScriptRule

    /// <summary>
    /// Set while the backlog replays past lines: the scripts it creates leave the play position as it is.
    /// </summary>
    public bool IsReplaying { get; set; }

    public void ScenarioStart(ScriptTable.Script script)
    {
        if (IsReplaying) return;
        scriptId = script.Id;
        scenarioId = script.Scenario.Id;
        label = script.Name;
        wordId = 0;
        saveContentId = 0;

        OnScenarioStart.Call(scriptId, label);
    }
            
    public void WordStart(int wordId, int contentId, string attr, string speaker,string text)
    {
        this.wordId = wordId;
        this.saveContentId = contentId;
        this.speaker = speaker;
        this.text = text;

        OnWordStart.Call(wordId, text);
    }
    
    /// <summary>
    /// Runs when a value in the current state's LocalValues changes. Moving the save point past the
    /// current content makes a later save resume after it instead of at the word's start.
    /// </summary>
    public void LocalValueChanged(string valueName)
    {
        saveContentId = contentId + 1;
    }
    public void WordWait()
    {
        OnWordWait.Call(wordId);
    }
    public void WordEnd()
    {
        OnWordEnd.Call(wordId);
    }
	
	public void ContentAwake(int contentId)
	{
		this.contentId = contentId;
	}
    #endregion

    public string GetReplce( string key )
    {
        if (key == null) return string.Empty;

        string result;
        if (!replaceText.TryGetValue( key, out result ))
        {
            return string.Empty;
        }
        
        return result;
    }
	
	/// <summary>
	/// Counts nested waits. Only the first wait raises OnWaitAssetDownload, and only the resume
	/// that brings the count back to 0 raises OnResumeGame; for example, two waits followed by one
	/// resume leave the game waiting.
	/// </summary>
	int assetWaitCount = 0;
	public void WaitForAssetDownload()
	{
		if(assetWaitCount == 0)
		{
			OnWaitAssetDownload.Call();
		}
		++assetWaitCount;
	}
	public void ResumeFromAssetDownload()
	{
		--assetWaitCount;
		if(assetWaitCount == 0)
		{
			OnResumeGame.Call();
		}
	}
	
    /// <summary>
    /// Last seen value of the asset cache's Waiting flag; Update raises the hooks only when it
    /// changes, independently of assetWaitCount.
    /// </summary>
    bool waitingForAsset = false;
    protected override void Awake()
    {
        base.Awake();
        assetWaitCount = 0;
        MessageDuration = 0.1f;
        waitingForAsset = false;
        replaceText = new Dictionary<string,string>();
    }
    void Update()
    {
        if(waitingForAsset == false && BravonexAssetCache.Instance.Waiting)
        {
            OnWaitAssetDownload.Call();
        }
        else if(waitingForAsset && BravonexAssetCache.Instance.Waiting == false)
        {
            OnResumeGame.Call();
        }
        waitingForAsset = BravonexAssetCache.Instance.Waiting;
    }
    /// <summary>
    /// The camera's clip range of -0.01 to 0.01 keeps only what lies at the camera's own depth. The
    /// main screen quad is parented to the camera and is the object set's render target, and the
    /// window set receives the main camera.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();

        mainThread = Prefab<BravonexMainThread>.Create("Threads", this.gameObject);

        soundPlayer = Prefab<BravonexSoundPlayer>.Create("Sounds", this.gameObject);
        voicePlayer = Prefab<BravonexVoicePlayer>.Create("Voice", this.gameObject);
        skipPlayer = voicePlayer.gameObject.AddComponent<BravonexSkip>();
        skipPlayer.skip = () => { Next(); };

        mainCamera = Prefab<BravonexRenderCamera>.Create("MainCamara", this.gameObject);
        var cam = mainCamera.GetComponent<Camera>();
        cam.backgroundColor = Color.black;
        cam.nearClipPlane = -0.01f;
        cam.farClipPlane = 0.01f;
        mainScreen = Prefab<BravonexMainScreen>.CreateQuad("MainScreen",mainCamera.gameObject);
        objectSet = Prefab<BravonexLayerSet>.Create("ObjectSet", this.gameObject);
        objectSet.Target = mainScreen;
        windowSet = Prefab<BravonexWindowLayerSet>.Create("WindowSet", this.gameObject);
        windowSet.MainCamera = mainCamera;

        AutoDuration = 1;
    }

    /// <summary>
    /// CreateOneFilledTexture takes its size from SaturatedScreenSize, so NormalResolution must be
    /// set before this runs, as New does.
    /// </summary>
    void OnStart( string initialScenario, Action onStart )
    {
        state = new State();
		CreateOneFilledTexture();
        ObjectSet.Init();
        WindowSet.Init();
        
        AssignRecord();
        
        Bravonex.XML.Scenario.Script initial = index.Table.FindScenarioScript(initialScenario, this);

        MainThread.SetScenario(initial);
        onStart.Call();
    }

    void AssignRecord()
    {
        state.LocalValues.AddValueChangedCallback(LocalValueChanged);
    }
	
	
	/// <summary>
	/// Destroys any previous texture before creating one of the saturated screen size. Color.black
	/// has alpha 1 and Alpha8 keeps only alpha, so every texel ends up 1.
	/// </summary>
	void CreateOneFilledTexture()
	{
        if(oneFilledTexture != null)
        {
            Destroy(oneFilledTexture);
        }
		oneFilledTexture = new Texture2D((int)SaturatedScreenSize.x, (int) SaturatedScreenSize.y, TextureFormat.Alpha8, false);
		oneFilledTexture.filterMode = FilterMode.Point;
		oneFilledTexture.wrapMode = TextureWrapMode.Clamp;
		
		var pixels = Enumerable.Repeat(Color.black, oneFilledTexture.width * oneFilledTexture.height).ToArray();
		oneFilledTexture.SetPixels(pixels);
		oneFilledTexture.Apply();
	}
    /// <summary>
    /// Runs onAwake and keeps the index's initial scenario unchanged.
    /// </summary>
    public static void New
    (
        string remoteRoot,
        string indexPath,
		VarTable globalState,
        Action<NovelManager> onAwake,
        Action onStart = null
    )
    {
        New(remoteRoot, indexPath, globalState,
        (novel,initScenario) =>
        {
            onAwake.Call(novel);
            return initScenario;
        },
        onStart);
    }

    /// <summary>
    /// Creates the manager and loads the index, then sets the resolution and global states before
    /// the callback. The callback receives the index's initial scenario and returns the one OnStart
    /// begins with.
    /// </summary>
    public static void New
    (
        string remoteRoot,
        string indexPath,
		VarTable globalStates,
        Func<NovelManager, string,  string>callback,
        Action onStart = null
    )
    {
        NovelManager novel = Prefab<NovelManager>.Create("NovelManager");
        novel.index.Load(remoteRoot, indexPath, new ConstantValueTable(null), false, () =>
            {
                novel.NormalResolution = novel.index.Resolution;

				novel.globalStates = globalStates;
                string initScenario = callback.Invoke(novel, novel.index.InitialScenario);
                novel.OnStart(initScenario, onStart);
            });
    }
    
    /// <summary>
    /// Same setup as New, but restores the save data through Load instead of calling OnStart.
    /// </summary>
    public static void Load
    (
        string remoteRoot,
        string indexPath,
		VarTable globalStates,
        byte[] data,
        Action<NovelManager> onAwake,
        Action onStart = null
    )
    {
        NovelManager novel = Prefab<NovelManager>.Create("NovelManager");
        novel.index.Load(remoteRoot, indexPath, new ConstantValueTable(null), false, () =>
            {
                novel.NormalResolution = novel.index.Resolution;

				novel.globalStates = globalStates;
				onAwake.Call(novel);
				novel.Load(data, onStart);
            });
    }
    public static void Load
    (
        string remoteRoot,
        string indexPath,
		VarTable globalStates,
        string data,
        Action<NovelManager> onAwake,
        Action onStart = null
    )
    {
        NovelManager novel = Prefab<NovelManager>.Create("NovelManager");
        novel.index.Load(remoteRoot, indexPath, new ConstantValueTable(null), false, () =>
            {
                novel.NormalResolution = novel.index.Resolution;

				novel.globalStates = globalStates;
				onAwake.Call(novel);
				novel.Load(data, onStart);
            });
    }

    GameObject IImageManager.gameObject
    {
        get { return this.gameObject; }
    }
}
