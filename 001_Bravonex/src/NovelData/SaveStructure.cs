/*
 * Shapes of the saved data: the information shown for one save slot (speaker, body text,
 * screenshot and the time of saving), and the settings of the general save data.
 */
using UnityEngine;
using System;

namespace NovelData
{

	public static class SaveStructure
	{
		// 個別セーブデータの表示用情報
		public class IndividualSaveInformation
		{
			// 話者名
			public string Speaker;
			// 本文 (セーブ時に表示していたテキスト)
			public string BodyText;
			// スクリーンショット
			public Texture2D screenShot;
			// セーブ日時 (ローカル時刻)
			public DateTime savedDate;

			// 作成した時点をセーブ日時とする
			public IndividualSaveInformation( string speaker, string body, Texture2D screenShot )
			{
				this.Speaker = speaker;
				this.BodyText = body;
				this.screenShot = screenShot;
				this.savedDate = DateTime.Now;
			}
		}

		// 全体セーブデータ (ライフ・購入済みアイテム等) に関する設定値
		public class GeneralSaveData
		{
			// 初回起動時に与えるライフ。Read once, when the save file is first created (DialogInit sets
			// it to the same value in Awake).
			public static int InitialLife = 200;
		}
	}
}
