/*
 * A base controller that creates or restores a NovelManager, routes the manager's callbacks to
 * overridable hooks, and keeps playback settings in step with the config. LoadNovel builds the
 * global variable table from saved data and registers a generator so SaveManager can serialize it.
 * It then picks, from the static flags, between loading a save slot, starting at a jump target and
 * starting fresh. The manager's awake callback stores Novel, applies the config, registers as an
 * observer and assigns the callbacks; Novel stays null until then, and other components poll for
 * it.
 */
using UnityEngine;
using LanmeTia.Json;
using System.Collections.Generic;
using System;
using NovelData;
using Bravonex.Lib.Xkomachi;

namespace NovelUI {
  public class BaseNovelController : MonoBehaviour, INovelController, IConfigObserver {

    #region Static Variable

    /// <summary>
    /// Static hand-off flags that the next LoadNovel reads. Load together with SaveSlot restores
    /// that slot if data exists for it, and Jump starts at JumpScenarioName. Each flag is cleared
    /// when it is used.
    /// </summary>
    public static bool Load = false;
    public static int SaveSlot = 0;
    public static bool Jump = false;
    public static string JumpScenarioName;

    #endregion

    #region Private Variable

    private VarTable globalVarTable;
    protected string currentScenario;

    #endregion

    #region Properties

    public int WordID {
      get {
        return Novel.WordId;
      }
    }

    public string ScenarioID {
      get {
        return Novel.ScenarioId;
      }
    }

    public NovelManager Novel {
      get;
      protected set;
    }

    void Start() {
      LoadNovel("index.xml", "http://localhost", null);
    }

    protected void LoadNovel(string indexPath, string remoteRoot, Action OnLoadComplete) {

      var novelTexture = GetComponent<LanmeTia.Novel.GUI.NovelTexture>();

      Action<NovelManager> onAwake = novelManager => {

        this.Novel = novelManager;

        InitConfig();
        ConfigCenter.Instance.AddObserver(this);

        novelManager.OnEventCall = OnEventCall;
        novelManager.OnWordEnd = OnWordEnd;
        novelManager.OnWordWait = OnWordWait;
        novelManager.OnWordStart = OnWordStart;
        novelManager.OnWordReserve = OnWordReserve;
        novelManager.OnAutoSave = OnAutoSave;
        novelManager.OnSelectStart = OnSelectStart;
        novelManager.OnResumeGame = OnResumeGame;
        novelManager.OnScenarioStart = OnScenarioStart;
        novelManager.OnWaitAssetDownload = OnWaitAssetDownload;
        novelManager.OnWindowClose = OnWindowClose;
        novelManager.OnWindowOpen = OnWindowOpen;
        novelTexture.Novel = novelManager;

        // Binds the player's name to the myname placeholder; OnStringValueChange binds it again
        // when the name changes.
        novelManager.Replace("myname", ConfigCenter.Instance.GetStringField(ConfigCenter.UserName));
        Novel.MainCameraDepth = 0;
        Novel.WindowCameraDepth = 1;
        if (OnLoadComplete != null) {
          OnLoadComplete();
        }
      };
      // For a jump, JumpScenarioName is returned to the manager in place of initialScript.
      Func<NovelManager, string, string> onJumpAwake = (novelManager, initialScript) => {
        onAwake(novelManager);
        return JumpScenarioName;
      };
      // Starts from a copy of the saved global table when one exists; the generator below lets
      // SaveManager pull this table's bytes whenever it saves.
      if (SaveManager.Instance.GlobalVarTable == null)
        globalVarTable = new VarTable();
      else
        globalVarTable = new VarTable(SaveManager.Instance.GlobalVarTable);
      SaveManager.Instance.GlobalVarTableGenerator = () => {
        return globalVarTable.ToBytes();
      };
      // A load happens only if the slot has data; otherwise Load stays true and a jump or a new
      // game starts instead.
      if (Load && SaveManager.Instance.IsIndividualDataExist(SaveSlot)) {
        Load = false;
        NovelManager.Load(remoteRoot, indexPath, globalVarTable, SaveManager.Instance.LoadData(SaveSlot), onAwake);
      }
      else if (Jump) {
        Jump = false;
        NovelManager.New(remoteRoot, indexPath, globalVarTable, onJumpAwake);
      }
      else {
        NovelManager.New(remoteRoot, indexPath, globalVarTable, onAwake);
      }

    }

    void OnDestroy() {

      ConfigCenter.Instance.RemoveObserver(this);

    }

    void InitConfig() {

      if (!this.Novel) {
        return;
      }

      // Speed settings map inversely. The auto wait runs from 5 at a value of 0 to 1 at a value of
      // 1, so 0.5 gives 3. The message duration runs from 0.5 at 0 to 0 at 1.
      this.Novel.AutoDuration = 1f + 4f * (1 - ConfigCenter.Instance.GetFloatField(ConfigCenter.AutoPlaySpeed));
      this.Novel.VoiceVolume = ConfigCenter.Instance.GetFloatField(ConfigCenter.VoiceVolume);
      this.Novel.SEVolume = ConfigCenter.Instance.GetFloatField(ConfigCenter.SEVolume);
      this.Novel.BGMVolume = ConfigCenter.Instance.GetFloatField(ConfigCenter.BGMVolume);
      this.Novel.WindowOpacity = ConfigCenter.Instance.GetFloatField(ConfigCenter.WindowOpacity);
      this.Novel.MessageDuration = (1 - ConfigCenter.Instance.GetFloatField(ConfigCenter.MessageSpeed)) * 0.5f;

    }

    /// <summary>
    /// Applies one changed field live, using the same formulas as InitConfig; the two must stay in
    /// step.
    /// </summary>
    public void OnFloatValueChange(string field, float value) {
      if (field == ConfigCenter.AutoPlaySpeed) {
        this.Novel.AutoDuration = 1f + 4f * (1 - value);
      }
      else if (field == ConfigCenter.VoiceVolume) {
        this.Novel.VoiceVolume = value;
      }
      else if (field == ConfigCenter.SEVolume) {
        this.Novel.SEVolume = value;
      }
      else if (field == ConfigCenter.BGMVolume) {
        this.Novel.BGMVolume = value;
      }
      else if (field == ConfigCenter.WindowOpacity) {
        this.Novel.WindowOpacity = value;
      }
      else if (field == ConfigCenter.MessageSpeed) {
        this.Novel.MessageDuration = (1 - value) * 0.5f;
      }
    }

    public void OnBoolValueChange(string field, bool value) {
    }

    public void OnStringValueChange(string field, string value) {

      if (field == ConfigCenter.UserName && Novel != null) {
        Novel.Replace("myname", value);
      }

    }

    private void AdjustSize(NovelManager novel) {

      // When the horizontal margin is smaller than the vertical one, the view is centred
      // vertically, and otherwise horizontally. The rect is then normalised to the screen and
      // halved in size. Example: a 1920x1080 screen and a 1440x1080 size give margins of 480 and
      // 0, so x is 0.125, y is 0, width is 0.375 and height is 0.5.
      var size = novel.SaturatedScreenSize;
      Rect rect;
      if (Screen.width - size.x < Screen.height - size.y) {
        rect = new Rect(0, (Screen.height - size.y) / 2f, size.x, size.y);
      }
      else {
        rect = new Rect((Screen.width - size.x) / 2f, 0, size.x, size.y);
      }
      rect.x = rect.x / Screen.width;
      rect.y = rect.y / Screen.height;
      rect.width = rect.width / Screen.width;
      rect.height = rect.height / Screen.height;
      rect.width *= 0.5f;
      rect.height *= 0.5f;
      Debug.Log(rect.x);
      Debug.Log(rect.y);
      Debug.Log(rect.width);
      Debug.Log(rect.height);
      novel.CameraRect = rect;

    }

    public Texture NovelTexture {
      get;
      protected set;
    }

    #endregion

    #region For Callback

    protected virtual void OnWindowOpen(float obj) { }

    protected virtual void OnWindowClose(float obj) { }

    protected virtual void OnWaitAssetDownload() { }

    protected virtual void OnScenarioStart(string scenarioID, string caption) {
      // Stored so OnWordStart records read words against the current scenario; overrides should
      // call base to keep that tracking.
      currentScenario = scenarioID;
    }

    protected virtual void OnResumeGame() { }

    protected virtual void OnEventCall(IDictionary<string, string> attr) { }

    protected virtual void OnAutoSave(string target, string caption) {
      // Serializes the manager's state and passes it to SaveManager's autosave.
      SaveManager.Instance.AutoSave(Novel.Save());
    }

    protected virtual void OnSelectStart(IEnumerable<Bravonex.Scenario.Option> options) { }

    protected virtual void OnWordStart(int wordID, string attr) {
      // Marks this word as read within the current scenario.
      SaveManager.Instance.ReadDone(currentScenario, wordID);
    }

    protected virtual void OnWordWait(int wordID) { }

    protected virtual void OnWordEnd(int wordID) { }

    protected virtual void OnWordReserve(int wordID) { }


    #endregion

    #region Public

    public virtual void Pause() {
      Novel.Pause();
    }

    public virtual void StartReading() {
      Novel.Play();
    }

    public virtual void SetTemporaryOnCLick(Action OnClick) {
    }

    public virtual void RemoveTemporaryOnClickAction() {
    }

    #endregion

  }

}
