/*
 * Keeps the player's data behind one shared instance that is built on first use: the user id,
 * life and today's consumption of it, the daily bonus clock, bought non-consumable items, read
 * words, the global variable table and the save slots. Everything is stored through Easy Save and
 * written at once on every change. The general values are tags of "save.dat", read words a tag of
 * "read.dat", and each slot its own file "slot<N>.dat" (N = 0 .. SaveSlotNumber-1 for the manual
 * slots, AutoSaveLoadNumber for the autosave, -2 and others for saves without information). The
 * slot's file name is passed to OnIndividualSave / OnIndividualLoad so that listeners can keep
 * their own tags in the same file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NovelData
{

	public class SaveManager
	{
		// シングルトンパターン
		static SaveManager _instance = null;
		/// <summary>
		/// The first read of Instance loads the saved data, or creates it (new user id, initial life)
		/// on the first run.
		/// </summary>
		public static SaveManager Instance {
			get {
				if( _instance == null ) {
					_instance = new SaveManager( );
				}
				return _instance;
			}
		}

		// 手動セーブのスロット数 (スロット番号 0 .. SaveSlotNumber-1)
		public static int SaveSlotNumber = 3;
		// オートセーブのスロット番号
		public static readonly int AutoSaveLoadNumber = -1;

		// ファイル名
		private static readonly string GeneralFileName = "save.dat";
		private static readonly string ReadFileName = "read.dat";
		private static readonly string SlotFileNameFormat = "slot{0}.dat";
		// 全体セーブデータのタグ名
		private static readonly string Tag_UserID = "userid";
		private static readonly string Tag_Life = "life";
		private static readonly string Tag_TodaysLifeConsumption = "todaysconsumption";
		private static readonly string Tag_ConsumptionDate = "consumptiondate";
		private static readonly string Tag_LastDailyBonus = "lastdailybonus";
		private static readonly string Tag_NonConsumableItems = "nonconsumable";
		private static readonly string Tag_GlobalVarTable = "globalvartable";
		private static readonly string Tag_ReadWords = "read";
		// 個別セーブデータのタグ名
		private static readonly string Tag_Data = "data";
		private static readonly string Tag_Speaker = "speaker";
		private static readonly string Tag_Body = "body";
		private static readonly string Tag_ScreenShot = "screenshot";
		private static readonly string Tag_SavedDate = "date";

		// 個別データのロード時・セーブ時に、そのスロットのファイル名を渡して呼び出す
		public event Action<string> OnIndividualLoad;
		public event Action<string> OnIndividualSave;

		// 初回起動時に生成し、以降保持するユーザーID (APIの secret に用いる)
		public string User_ID { get; private set; }
		// 現在のライフ (ジュエル)
		public int CurrentLife { get; private set; }
		// 購入済みの非消費型アイテムID ("passport0" 等)
		public List<string> nonConsumableItems { get; private set; }
		// グローバル変数表 (保存されていなければ null)
		public byte[] GlobalVarTable { get; private set; }
		// セーブ時に呼び出して、現在のグローバル変数表を得る
		public Func<byte[]> GlobalVarTableGenerator { get; set; }

		// 本日のライフ消費量と、その日付
		private int todaysLifeConsumption;
		private DateTime consumptionDate;
		// 最後にデイリーボーナスを得た日時 (未取得なら null)
		private DateTime? lastDailyBonus;
		// 既読の文 ("シナリオID:文ID")
		private HashSet<string> readWords;

		private SaveManager( )
		{
			if( !ES2.Exists( GeneralFileName + "&tag=" + Tag_UserID ) ) {
				// 初回起動: ユーザーIDを生成し、初期ライフを与える
				User_ID = Guid.NewGuid( ).ToString( "N" );
				CurrentLife = SaveStructure.GeneralSaveData.InitialLife;
				Store( Tag_UserID, User_ID );
				Store( Tag_Life, CurrentLife );
			}
			else {
				User_ID = ES2.Load<string>( GeneralFileName + "&tag=" + Tag_UserID );
				CurrentLife = LoadOrDefault( GeneralFileName, Tag_Life, 0 );
			}
			todaysLifeConsumption = LoadOrDefault( GeneralFileName, Tag_TodaysLifeConsumption, 0 );
			consumptionDate = DateTime.FromBinary( LoadOrDefault( GeneralFileName, Tag_ConsumptionDate, DateTime.MinValue.ToBinary( ) ) );
			if( ES2.Exists( GeneralFileName + "&tag=" + Tag_LastDailyBonus ) ) {
				lastDailyBonus = DateTime.FromBinary( ES2.Load<long>( GeneralFileName + "&tag=" + Tag_LastDailyBonus ) );
			}
			nonConsumableItems = LoadOrDefault( GeneralFileName, Tag_NonConsumableItems, new List<string>( ) );
			GlobalVarTable = LoadOrDefault<byte[]>( GeneralFileName, Tag_GlobalVarTable, null );
			readWords = new HashSet<string>( LoadOrDefault( ReadFileName, Tag_ReadWords, new List<string>( ) ) );
		}

		// __________ ライフ __________

		// ライフを増やす
		public void GainLife( int life )
		{
			CurrentLife += life;
			Store( Tag_Life, CurrentLife );
		}

		// ライフを消費し、本日の消費量に加える (日付が変わっていれば消費量は 0 から数え直す)
		public void ConsumptLife( int life )
		{
			CurrentLife -= life;
			if( consumptionDate.Date != DateTime.Today ) {
				todaysLifeConsumption = 0;
				consumptionDate = DateTime.Today;
			}
			todaysLifeConsumption += life;
			Store( Tag_Life, CurrentLife );
			Store( Tag_TodaysLifeConsumption, todaysLifeConsumption );
			Store( Tag_ConsumptionDate, consumptionDate.ToBinary( ) );
		}

		// 本日 (ローカル日付) のライフ消費量
		public int TodaysLifeConsumption {
			get {
				return consumptionDate.Date == DateTime.Today ? todaysLifeConsumption : 0;
			}
		}

		// 本日のライフ消費量を 0 に戻す
		public void ResetTodaysLifeConsumption( )
		{
			todaysLifeConsumption = 0;
			consumptionDate = DateTime.Today;
			Store( Tag_TodaysLifeConsumption, todaysLifeConsumption );
			Store( Tag_ConsumptionDate, consumptionDate.ToBinary( ) );
		}

		// __________ デイリーボーナス __________

		// デイリーボーナスとしてライフを得て、その日時を記録する
		public void GainDailyBonusInLife( int life )
		{
			lastDailyBonus = DateTime.Now;
			Store( Tag_LastDailyBonus, lastDailyBonus.Value.ToBinary( ) );
			GainLife( life );
		}

		// 次のデイリーボーナスまでの時間。The bonus is due again from the local midnight after the last
		// one; when it is due (or was never taken) this is exactly TimeSpan.Zero.
		public TimeSpan TimeUntilNextDailyBonus {
			get {
				if( lastDailyBonus == null ) {
					return TimeSpan.Zero;
				}
				TimeSpan remain = lastDailyBonus.Value.Date.AddDays( 1 ) - DateTime.Now;
				return remain > TimeSpan.Zero ? remain : TimeSpan.Zero;
			}
		}

		// __________ 非消費型アイテム __________

		// 購入した非消費型アイテムを記録する
		public void OnBoughtNonConsumable( string itemId )
		{
			if( !nonConsumableItems.Contains( itemId ) ) {
				nonConsumableItems.Add( itemId );
			}
			Store( Tag_NonConsumableItems, nonConsumableItems );
		}

		// __________ 既読管理 __________

		// 文を既読にする
		public void ReadDone( string scenarioId, int wordId )
		{
			if( readWords.Add( scenarioId + ":" + wordId ) ) {
				ES2.Save( readWords.ToList( ), ReadFileName + "&tag=" + Tag_ReadWords );
			}
		}

		// 既読の文の数 (重複なし、全シナリオ合計)
		public int ReadCount( )
		{
			return readWords.Count;
		}

		// __________ セーブスロット __________

		// スロットにデータがあるか
		public bool IsIndividualDataExist( int slot )
		{
			return ES2.Exists( SlotFileName( slot ) + "&tag=" + Tag_Data );
		}

		// 手動セーブのスロットにひとつでもデータがあるか
		public bool LoadFileExist {
			get {
				return Enumerable.Range( 0, SaveSlotNumber ).Any( IsIndividualDataExist );
			}
		}

		// スロットのデータを読み込む
		public string LoadData( int slot )
		{
			string fileName = SlotFileName( slot );
			string data = ES2.Load<string>( fileName + "&tag=" + Tag_Data );
			if( OnIndividualLoad != null ) {
				OnIndividualLoad( fileName );
			}
			return data;
		}

		// オートセーブ (表示用情報なし)
		public void AutoSave( string data )
		{
			WriteSlot( AutoSaveLoadNumber, data, null );
		}

		// 表示用情報なしで指定スロットにセーブする
		public void NoInfoSave( string data, int slot )
		{
			WriteSlot( slot, data, null );
		}

		// 表示用情報付きで指定スロットにセーブする。The screenshot is stored as an image in the file,
		// so the caller may destroy its texture afterwards.
		public void SaveIndividualData( int slot, string data, SaveStructure.IndividualSaveInformation info )
		{
			WriteSlot( slot, data, info );
		}

		// スロットの表示用情報。Null when the slot is empty or was saved without information. Each call
		// reads the file again and builds a new screenshot texture.
		public SaveStructure.IndividualSaveInformation IndividualSaveInformation( int slot )
		{
			string fileName = SlotFileName( slot );
			if( !ES2.Exists( fileName + "&tag=" + Tag_SavedDate ) ) {
				return null;
			}
			using( ES2Reader reader = ES2Reader.Create( fileName ) ) {
				var info = new SaveStructure.IndividualSaveInformation( reader.Read<string>( Tag_Speaker ), reader.Read<string>( Tag_Body ), reader.Read<Texture2D>( Tag_ScreenShot ) );
				info.savedDate = DateTime.FromBinary( reader.Read<long>( Tag_SavedDate ) );
				return info;
			}
		}


		// __________ プライベートメソッド __________

		// スロットのファイルを書き直し (以前の内容は残さない)、グローバル変数表も保存する
		private void WriteSlot( int slot, string data, SaveStructure.IndividualSaveInformation info )
		{
			if( GlobalVarTableGenerator != null ) {
				GlobalVarTable = GlobalVarTableGenerator( );
				Store( Tag_GlobalVarTable, GlobalVarTable );
			}

			string fileName = SlotFileName( slot );
			using( ES2Writer writer = ES2Writer.Create( fileName ) ) {
				writer.Write( data, Tag_Data );
				if( info != null ) {
					writer.Write( info.Speaker, Tag_Speaker );
					writer.Write( info.BodyText, Tag_Body );
					writer.Write( info.screenShot, Tag_ScreenShot );
					writer.Write( info.savedDate.ToBinary( ), Tag_SavedDate );
				}
				writer.Save( false );
			}
			// リスナーは同じファイルに自分のタグ (ルート等) を追記する
			if( OnIndividualSave != null ) {
				OnIndividualSave( fileName );
			}
		}

		private static string SlotFileName( int slot )
		{
			return string.Format( SlotFileNameFormat, slot );
		}

		// 全体セーブデータの一項目を保存する
		private static void Store<T>( string tag, T value )
		{
			ES2.Save( value, GeneralFileName + "&tag=" + tag );
		}

		// タグがあれば読み込み、なければ既定値を返す
		private static T LoadOrDefault<T>( string fileName, string tag, T defaultValue )
		{
			string path = fileName + "&tag=" + tag;
			return ES2.Exists( path ) ? ES2.Load<T>( path ) : defaultValue;
		}
	}
}
