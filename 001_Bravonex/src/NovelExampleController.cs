/*
 * Drives a novel scene in Unity. It loads persisted global variables in Awake, then creates or
 * restores a NovelManager in Start and configures it in a callback. Mouse and keyboard input is
 * mapped to advancing, choosing options, saving, loading, auto play and skipping. Global variables
 * are written to global.xml in persistentDataPath on scene switch and on quit, while F1 and F2
 * save and load play state as test.dat.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Bravonex;
using Bravonex.Scenario;
using Bravonex.Helper;
using Bravonex.Lib.Xkomachi;

public class NovelExampleController : MonoBehaviour {
	/// <summary>
	/// 起点となるシナリオへのPath
	/// </summary>
	[SerializeField]
	private string remoteRoot = "http://localhost";
	
	/// <summary>
	/// シナリオインデックスへのPath
	/// </summary>
	[SerializeField]
	private string indexPath = "index.xml";
	
	/// <summary>
	/// スタートスクリプト
	/// </summary>
	/// <description> 
	/// indexPathに指定された.xmlファイルの%s
	/// </description>
	[SerializeField]
	private string startScript = string.Empty;
	
	/// <summary>
	/// When true and test.dat exists, Start restores that saved state instead of beginning a new
	/// run.
	/// </summary>
	[SerializeField]
	private bool loadFromFile = false;
	
	// バックログ管理
	BacklogManager backlog;
	
	// グローバル変数管理
	VarTable variables;
	
	// Selectionのときのみ
	// ボタン操作(デモ)
	NovelManager novel;
	
	
	/// <summary>
	/// Holds the Call actions of the options from the last OnSelectStart, in order; number keys 1
	/// to 5 run them by index.
	/// </summary>
	List<Action> choose;
	
	/// <summary>
	/// Fits the camera to the novel's aspect ratio with letterbox or pillarbox bars. For example,
	/// with 16:9 on a 1920x1200 screen, 1200*16 - 1920*9 = 1920 &gt; 0, so y = 1920*0.5/16 = 60 and
	/// height = 1080, which normalize to 0.05 and 0.9.
	/// </summary>
	void AdjustSize() {
		var aspect = novel.SaturatedScreenSize;
		Rect rect;
		
		// x : y = width : height
		if (Screen.height * aspect.x - Screen.width * aspect.y > 0)
			rect = new Rect(
				0,
				(Screen.height * aspect.x - Screen.width * aspect.y) * 0.5f / aspect.x,
				Screen.width,
				Screen.width * aspect.y / aspect.x);
		else
			rect = new Rect(
				(Screen.width * aspect.y - Screen.height * aspect.x) * 0.5f / aspect.y,
				0,
				Screen.height * aspect.x / aspect.y,
				Screen.height);
		
		// Camera rects use viewport units from 0 to 1, which is why each field is divided by the
		// screen size.
		rect.x /= Screen.width;
		rect.y /= Screen.height;
		rect.width /= Screen.width;
		rect.height /= Screen.height;
		
		// カメラの描画範囲を変更
		novel.CameraRect = rect;
	}
	
	void Awake() {
		choose = new List<Action>();
		
		// グローバル退避場所
		var path = Application.persistentDataPath + "/global.xml";
		// Without a saved file, the run starts with an empty table.
		if (FileUtils.Exists(path)) {
			var bytes = FileUtils.ReadAllBytes(path);
			variables = new VarTable(bytes);
		}
		else {
			variables = new VarTable();
		}
	}
	
	// Use this for initialization
	void Start () {
		// Runs once the NovelManager is ready; novel stays null until then, which is why OnTap and
		// Update check it.
		System.Action<NovelManager> onAwake = (novelManager) => {
			novel = novelManager;

			AdjustSize();
			
			#region ウィンドウ設定
			
			#region カメラの描画順
				// メインカメラはBackgroundとかの描画
				// ウィンドウやメッセージやセレクトのカメラより低い順序がオヌヌメ
				novel.MainCameraDepth = 0;
				novel.WindowCameraDepth = 1;
			#endregion
				
			#region メッセージ表示感覚
			novel.MessageDuration = 0.003f;
			#endregion
				
			#region ウィンドウ設定
				novel.WindowOpacity = 0.7f;
			#endregion
			
			#endregion
			
			#region 名前置き換え
			novel.Replace("foo", "Kokoro Pyon Pyon");
			#endregion
			
			#region Option
			novel.OnSelectStart = options => {
				Debug.Log("select detected.");
				// Clearing first keeps the indices aligned with the current options only.
				choose.Clear();
				foreach (var opt in options) {
					Debug.Log(opt.Text);
					choose.Add(opt.Call);
				}
			};
			#endregion
			
			#region AssetBundle
			novel.OnWaitAssetDownload = () => {
				Debug.Log ("wait");
			};
			novel.OnResumeGame = () => {
				Debug.Log ("resume");
			};
			#endregion
			
			// グローバル変数の保存
			novel.OnSwitchScene = name => {
				// The globals are written to disk before LoadLevel changes the scene.
				var bytes = variables.ToBytes();
				FileUtils.WriteAllBytes(Application.persistentDataPath + "/global.xml", bytes);
				
				Application.LoadLevel(name);
			};
		};
		
		
		if (loadFromFile && FileUtils.Exists(Application.persistentDataPath + "/test.dat")) {
			var bytes = FileUtils.ReadAllBytes(Application.persistentDataPath + "/test.dat");
			NovelManager.Load(remoteRoot, indexPath, variables, bytes, onAwake);
		}
		else if (startScript.Length == 0) {
			// new
			NovelManager.New(remoteRoot, indexPath, variables, onAwake);
		} else {
			// new
			NovelManager.New(remoteRoot, indexPath, variables, (_novelManager, defaultStartScript) => {
				// The start-script function ignores the default it receives and returns the
				// configured startScript.
				onAwake(_novelManager);
				return startScript;
			}
			);
		}
	}
	
	void OnTap() {
		// Advancing is skipped while the main thread's Backlog is set.
		if (novel != null && novel.MainThread.Backlog == null) {
			novel.Next();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0)) {
			OnTap();
		}
		
		if (novel == null)
			return;
		
		#region ウィンドウ不透明度設定
		if (Input.GetKeyDown(KeyCode.Alpha8))
			novel.WindowOpacity -= 0.1f;
		if (Input.GetKeyDown(KeyCode.Alpha9))
			novel.WindowOpacity += 0.1f; // 押したかどうか
		#endregion
		
		#region ウィンドウ表示設定
		if (Input.GetKeyDown(KeyCode.Space))
			novel.WindowVisible = !novel.WindowVisible;
		#endregion
		
		#region オート実行
		if (Input.GetKeyDown(KeyCode.F8)) {
			if (novel.IsAutoPlaying)
				novel.StopAuto();
			else
				novel.AutoPlay();
		}
		#endregion
		
		#region セーブ
		if (Input.GetKeyDown(KeyCode.F1)) {
			var bytes = novel.SaveByte();
			FileUtils.WriteAllBytes(Application.persistentDataPath + "/test.dat", bytes);
			Debug.Log("saved");
		}
		if (Input.GetKeyDown(KeyCode.F2) && FileUtils.Exists(Application.persistentDataPath + "/test.dat")) {
			var bytes = FileUtils.ReadAllBytes(Application.persistentDataPath + "/test.dat");
			novel.Load(bytes, () => Debug.Log("loaded"));
		}
		#endregion
		
		#region つまゆびDEMO
		var keys = new KeyCode[]{KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5};
			// The i < choose.Count check keeps keys beyond the offered options from indexing past
			// the list.
			for (int i = 0; i < keys.Length; ++i)
				if (i < choose.Count && Input.GetKeyDown(keys[i]))
					choose[i]();
		#endregion
		
		#region スキップ
		// Skipping lasts only while LeftControl is held: pressing it starts the skip and releasing
		// it stops it.
		if (Input.GetKeyDown(KeyCode.LeftControl) && !novel.IsSkipping) {
			novel.Skip();
		}
		if (Input.GetKeyUp(KeyCode.LeftControl) && novel.IsSkipping) {
			novel.StopSkip();
		}
		#endregion
	}
	
	void OnApplicationQuit() {
		var bytes = variables.ToBytes();
		FileUtils.WriteAllBytes(Application.persistentDataPath + "/global.xml", bytes);
	}
}
