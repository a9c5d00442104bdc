/*
 * Keeps every reader setting in three key-to-value dictionaries (float, bool and string) behind
 * one shared instance that is built on first use. Building it calls LoadSettings. That reads the
 * three tagged dictionaries from the Easy Save file, or on first run parses the bundled XML
 * defaults and writes them out at once. Get and Set only accept keys already loaded, so the set of
 * keys is fixed by the defaults or by the saved file. Each Set stores the value first and then
 * notifies listeners. Nothing reaches storage until SaveSettings is called.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace NovelData
{

	public class ConfigCenter
	{
		// シングトンパターン
		static ConfigCenter _instance = null;
		/// <summary>
		/// The first read of Instance also loads the save file, or creates it if it does not exist
		/// yet.
		/// </summary>
		public static ConfigCenter Instance {
			get {
				if( _instance == null ) {
					_instance = new ConfigCenter( );
				}
				return _instance;
			}
		}
		
		// デフォルト値を記載しているリソースファイルへのパス
		private static readonly string DefaultXMLResourcePath = "ConfigDefault";

		// 予約値として用意している設定キー (ゲームプログラム上アクセスする可能性が高い設定キー)
		public static readonly string BGMVolume = "BGM";
		public static readonly string SEVolume = "SE";
		public static readonly string VoiceVolume = "Voice";
		public static readonly string AutoPlaySpeed = "Autoplay";
		public static readonly string MessageSpeed = "Message";
		public static readonly string EffectSpeed = "Effect";
		public static readonly string WindowOpacity = "Window";
		public static readonly string MovieEnable = "Movie";
		public static readonly string PushEnable = "Push";
		public static readonly string CommentEnable = "Comment";
		public static readonly string Language = "Language";
		public static readonly string UserName = "UserName";
		// 予約済みのfloatキーを配列化したもの (スライダーのControllerがprefabで作成される際、シーン起動前にこの値を参照して設定キーとして良いか判断する際に用いられる)
		public static readonly string[] PredefinedFloatKeysArray = { BGMVolume, SEVolume, AutoPlaySpeed, MessageSpeed, EffectSpeed, WindowOpacity };
		// 予約済みのboolキーを配列化したもの (ボタンのControllerがprefabで作成される際、シーン起動前にこの値を参照して設定キーとして良いか判断する際に用いられる)
		public static readonly string[] PredefinedBoolKeysArray = { MovieEnable, PushEnable, CommentEnable };

		// キーが未設定だった場合にキー設定情報XMLを参照し、それもない場合に用いるデフォルト値
		private static float floatDefaultValue = 0.5f;
		private static bool boolDefaultValue = false;

		// XMLファイル名
		private static readonly string ConfigFileName = "config.dat";
		// Writer および Reader で用いるタグ名
		private static readonly string Tag_FloatDictKey = "floatdict";
		private static readonly string Tag_BoolDictKey = "booldict";
		private static readonly string Tag_StringDictKey = "stringdict";

		// 設定値 (float型) を保持するDictionary
		private Dictionary<string, float?> floatValueDict;
		// 設定値 (bool型) を保持するDictionary
		private Dictionary<string, bool?> boolValueDict;
		// 設定値 (string型) を保持するDictionary
		private Dictionary<string, string> stringValueDict;
		
		// 特定キーのfloat型設定値が変化した際に呼び出すコールバックを保持するハッシュ
		private Dictionary<string, Action<float>> floatValueChangeCallbackDict;
		// 特定キーのbool設定値が変化した際に呼び出すコールバックを保持するハッシュ
		private Dictionary<string, Action<bool>> boolValueChangeCallbackDict;
		// 特定キーのstring設定値が変化した際に呼び出すコールバックを保持するハッシュ
		private Dictionary<string, Action<string>> stringValueChangeCallbackDict;

		// a list of observers，設定値が変化した際に呼び出すコールバックを保持するリスト
		private List<IConfigObserver> observerList;
		
		// privateメソッドを呼び出して各フィールド初期化
		private ConfigCenter( )
		{
			// LoadSettings only fills the value dictionaries and sends no notifications, so it can
			// run before the listener containers exist.
			LoadSettings( );
			floatValueChangeCallbackDict = new Dictionary<string, Action<float>>( );
			boolValueChangeCallbackDict = new Dictionary<string, Action<bool>>( );
			observerList = new List<IConfigObserver>( );
		}
		
		// 読み込んでいる設定値の列挙 (floatKey)
		public Dictionary<string, float?> FloatValueDict {
			// Returns the live dictionary, so writes made through it skip the key check and every
			// notification. LoadSettings and ResetSettings replace the dictionary, so a reference
			// kept from before points at an old one, which a reset also empties.
			get {
				return floatValueDict;
			}
		}
		// 読み込んでいる設定値の列挙 (boolKey)
		public Dictionary<string, bool?> BoolValueDict {
			get {
				return boolValueDict;
			}
		}

		// __________ パブリックメソッド __________
		
		// 現在の設定値をファイルに保存する
		public void SaveSettings( )
		{
			// Nullable values are unwrapped so the file holds plain float and bool dictionaries. A
			// null entry would throw here, but the shown setters and loaders never store one.
			using( ES2Writer writer = ES2Writer.Create( ConfigFileName ) ) {
				writer.Write( floatValueDict.ToDictionary( t => t.Key, t => t.Value.Value ), Tag_FloatDictKey );
				writer.Write( boolValueDict.ToDictionary( t => t.Key, t => t.Value.Value ), Tag_BoolDictKey );
				writer.Write( stringValueDict, Tag_StringDictKey );
				writer.Save( false );
			}
		}

		// 保存ファイルから設定値を読み込む。ファイルがない場合はデフォルト値を作成して保存する
		public void LoadSettings( )
		{
			// A key added to the XML after the file exists is never in it, so Get or Set on that
			// key throws until ResetSettings and SaveSettings run.
			if( !ES2.Exists( ConfigFileName ) ) {
				CreateDefaultValueDictionary( );
				SaveSettings( );
			}
			else {
				using( ES2Reader reader = ES2Reader.Create( ConfigFileName ) ) {
					floatValueDict = reader.ReadDictionary<string, float>( Tag_FloatDictKey ).ToDictionary( t => t.Key,t => ( float? )t.Value );
					boolValueDict = reader.ReadDictionary<string, bool>( Tag_BoolDictKey ).ToDictionary( t => t.Key, t => ( bool? )t.Value );
					stringValueDict = reader.ReadDictionary<string, string>( Tag_StringDictKey );
				}
			}
		}

		// 設定値をデフォルト値に初期化する
		public void ResetSettings( )
		{
			// ファイルを削除せず初期化する
			floatValueDict.Clear( );
			boolValueDict.Clear( );
			// Builds new dictionaries, including a fresh Language value from the device. Nothing
			// is saved, so SaveSettings must follow for the reset to persist.
			CreateDefaultValueDictionary( );

			// 設定初期化に伴って、設定が変更された通知を各コールバックに対して実施
			foreach( var kv in floatValueDict ) {
				// Each observer hears once per key with its default value. Per-key callbacks are
				// not invoked on a reset.
				foreach( var observer in observerList ) {
					observer.OnFloatValueChange( kv.Key, kv.Value.Value );
				}
			}
			foreach( var kv in boolValueDict ) {
				foreach( var observer in observerList ) {
					observer.OnBoolValueChange( kv.Key, kv.Value.Value );
				}
			}
			foreach( var kv in stringValueDict ) {
				foreach( var observer in observerList ) {
					observer.OnStringValueChange( kv.Key, kv.Value );
				}
			}
		}

		// 引数で指定した float型設定値の取得。設定値が読み込まれていなかった場合には例外を発生させる
		public float GetFloatField( string fieldName )
		{
			float? value;
			// TryGetValue leaves value null for a missing key, so an unknown key and a stored null
			// throw the same way. For example, GetFloatField("Voice") throws unless a float entry
			// keyed Voice was loaded.
			floatValueDict.TryGetValue( fieldName, out value );
			if( value == null ) {
				throw new UnityException( "Required field is not assigned!" );
			}
			return ( float )value;
		}

		// 引数で指定した float型設定値の更新と、設定値変更通知を送信
		public void SetFloatField( string fieldName, float value )
		{
			if( !floatValueDict.ContainsKey( fieldName ) ) {
				throw new UnityException( "Set field is not assigned!" );
			}
			floatValueDict[ fieldName ] = value;

			Action<float> callback;
			// The per-key callback runs before the observers, and both run after the store, so a
			// listener calling GetFloatField sees the new value. Notifications go out even when
			// the value is unchanged.
			floatValueChangeCallbackDict.TryGetValue( fieldName, out callback );
			if( callback != null ) {
				callback( value );
			}

			// An observer that adds or removes an observer during this loop makes the List
			// enumerator throw InvalidOperationException.
			foreach( var observer in observerList ) {
				observer.OnFloatValueChange( fieldName, value );
			}
		}

		// 引数で指定した bool型設定値の取得。設定値が読み込まれていなかった場合には例外を発生させる
		public bool GetBoolField( string fieldName )
		{
			bool? value;
			boolValueDict.TryGetValue( fieldName, out value );
			if( value == null ) {
				throw new UnityException( "Required field is not assigned!" );
			}
			return ( bool )value;
		}

		// 引数で指定した bool型設定値の更新と、設定値変更通知を送信
		public void SetBoolField( string fieldName, bool value )
		{
			if( !boolValueDict.ContainsKey( fieldName ) ) {
				throw new UnityException( "Set field is not assigned!" );
			}
			boolValueDict[ fieldName ] = value;

			Action<bool> callback;
			boolValueChangeCallbackDict.TryGetValue( fieldName, out callback );
			if( callback != null ) {
				callback( value );
			}

			foreach( var observer in observerList ) {
				observer.OnBoolValueChange( fieldName, value );
			}
		}

		// 引数で指定した string型設定値の取得。設定値が読み込まれていなかった場合には例外を発生させる
		public string GetStringField( string fieldName )
		{
			// Unlike the float and bool getters, only a missing key throws here.
			if( stringValueDict.ContainsKey( fieldName ) ) {
				return stringValueDict[ fieldName ];
			}
			throw new UnityException( "Required field is not assigned!" );
		}
		
		// 引数で指定した string型設定値の更新と、設定値変更通知を送信
		public void SetStringField( string fieldName, string value )
		{
			if( !stringValueDict.ContainsKey( fieldName ) ) {
				throw new UnityException( "Set field is not assigned!" );
			}
			stringValueDict[ fieldName ] = value;
			
			foreach( var observer in observerList ) {
				observer.OnStringValueChange( fieldName, value );
			}
		}

		// 設定値変更通知の送信対象として扱うObserverを追加
		public void AddObserver( IConfigObserver observer )
		{
			// There is no duplicate check: an observer added twice is notified twice, and
			// RemoveObserver drops only one of its entries.
			observerList.Add( observer );
		}

		// 設定値変更通知の送信対象として扱うObserverを除外
		public void RemoveObserver( IConfigObserver observer )
		{
			observerList.Remove( observer );
		}


		// __________ プライベートメソッド __________

		// リソースファイル内のデフォルト値抽出処理
		// for で回して指定するキーを一つ一つ読んでいくのではなくリソースのXMLファイルから一括で読み込んでしまう
		private void CreateDefaultValueDictionary( )
		{
			// Expects config elements, each with kind and key attributes and the value as text.
			// For example, <config kind="float" key="BGM">0.8</config> yields
			// floatValueDict["BGM"] = 0.8. A missing kind or key attribute throws
			// NullReferenceException, a repeated key within one kind throws from ToDictionary, and
			// other kinds are skipped.
			IEnumerable<XElement> entries = XDocument.Parse( Resources.Load<TextAsset>( DefaultXMLResourcePath ).text ).Descendants( "config" );
			floatValueDict = entries.Where( element => element.Attribute( "kind" ).Value == "float" ).ToDictionary( element => element.Attribute( "key" ).Value, element => ( float? )float.Parse( element.Value, CultureInfo.InvariantCulture ) );
			boolValueDict = entries.Where( element => element.Attribute( "kind" ).Value == "bool" ).ToDictionary( element => element.Attribute( "key" ).Value, element => ( bool? )bool.Parse( element.Value ) );
			// Language is added afterwards, so a string entry keyed Language in the XML makes that
			// Add throw ArgumentException.
			stringValueDict = entries.Where( element => element.Attribute( "kind" ).Value == "string" ).ToDictionary( element => element.Attribute( "key" ).Value, element => element.Value );

			// "Language"キーの値は端末の言語設定から取得する
			stringValueDict.Add( Language, LULocalization.DetectLanguage( ) );
		}
	}
}
