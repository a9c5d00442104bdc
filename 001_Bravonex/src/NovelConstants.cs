/*
 * Shared app constants live in one NovelConstants asset that Instance loads from Resources under
 * the class name, so the asset must carry that name. On first load, Init walks the serialized
 * per-platform list and exposes the matching entry as PlatformConfig, which is hidden from the
 * Inspector. If the list is null or no entry matches, PlatformConfig keeps its existing value.
 * DestroyInstance only drops the cached reference, so the next Instance access loads again and
 * reruns Init.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlatformConfig {
	public RuntimePlatform Platform;
	public bool EnableLife = true;
}

[System.Serializable]
public class PointGetWall {
	/// 標識用の名前。インスペクターで編集する際に見通しを良くする
	/// 
	/// Name of the PointGetWall.
	/// It is possible to improve the visibility when editing or thinking in Inspector.
	public string Name;

	/// セーフモード時に非表示にするかどうか
	public bool IsInvisibleInSafeMode;
}

/// <summary>
/// ノベル共通パラメータを格納するクラス
/// Base Parameter Class.
/// </summary>
public class NovelConstants : ScriptableObject {
	/// <summary>
	/// アプリ名 (公開用パッケージ名)
	/// Application names (public package name)
	/// </summary>
	public string AppName;
	/// Novel ID.
	public string NovelId;
	/// App version. 
	public int Version;
	/// API Address.
	public string APIBaseUrl = "http://novel.example/novel/api/";
	public bool LifeConsumptPerTapStyle;
	public bool IsLifeSystemOffInWinOrAmazon;
	public int DefaultLifeCostPerWord;
	public PointGetWall[ ] PointGetWall;
	public string AssetDownloadSourceRoot;
	public Color32 DialogScreenColor;

	/// <summary>
	/// プラットフォームごとの設定
	/// </summary>
	[SerializeField]
	private List<PlatformConfig> _PlatformConfigs;
	[HideInInspector]
	public PlatformConfig PlatformConfig;

	public bool BidirectionalBacklog;
	public bool BacklogJumpEnable;
	public bool BacklogJumpWhenBacklogScrollStop;

	
	////////////////////////////////////////////////////////////////////////////////
	// private members
	////////////////////////////////////////////////////////////////////////////////
	
	// instance
	static NovelConstants _instance;


	/// <summary>
	/// NovelConstants のインスタンス
	/// instance of NovelConstants.
	/// </summary>
	public static NovelConstants Instance {
		get {
			if( _instance == null ) {
				_instance = Resources.Load<NovelConstants>( (typeof( NovelConstants )).Name );
				_instance.Init( );
			}
			return _instance;
		}
	}

	/// インスタンスを破棄する
	public static void DestroyInstance() {
		_instance = null;
	}

	private void Init() {
		if( _PlatformConfigs != null ) {
			foreach( var pc in _PlatformConfigs ) {
				// The first entry for the running platform wins, and later entries for the same
				// platform are ignored.
				if( Application.platform == pc.Platform ) {
					PlatformConfig = pc;
					break;
				}
			}
		}
	}
}
