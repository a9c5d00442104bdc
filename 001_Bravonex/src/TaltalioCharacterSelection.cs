/*
 * Creates one selection button under buttonParent for each option, pairing the option at position
 * i with the i-th "character" element of the XML asset. Each button shows that character's
 * localized name and select-panel image. Clicking it adds a detail panel as a child of this object
 * and passes it the element, the option and a callback that reports the index to
 * onCharacterSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;
using System.Linq;
using Bravonex.Scenario;
using System.Collections;
using System.Collections.Generic;



public class TaltalioCharacterSelection : MonoBehaviour {
	
	/*
	 * 初期設定
	 * キャラクター情報のXMLファイルにアクセスし
	 * 各ボタン画像・名前を表示する
	 */
	
	[SerializeField] GameObject buttonParent;				// ボタンを作る親GameObject
	[SerializeField] GameObject detailPanelPrefab;			// 選択した時に表示するパネル
	[SerializeField] GameObject characterSelectionItemPrefab;
	[SerializeField] TextAsset characterInfoXML;			// キャラクター毎の名前・説明文・画像
	
	public void SetOptions(IEnumerable<Option> options, System.Action<int> onCharacterSelect)
	{
		var elementList = XDocument.Parse(characterInfoXML.text).Descendants("character").ToList();
		
		// This Select overload pairs each option with its zero-based position. index is declared
		// inside the loop, so each listener captures its own value.
		foreach(var tuple in options.Select((Option v, int i) => new { v, i }))
		{
			var option = tuple.v;
			var index = tuple.i;
			// If there are more options than character elements, this list index throws
			// ArgumentOutOfRangeException.
			var character = elementList[index];
			
			var newButton = ralviRen.ralviRenTools.AddChild(buttonParent, characterSelectionItemPrefab);

			
			TaltalioCharacterSelectionItem item = newButton.GetComponent<TaltalioCharacterSelectionItem>();
			
			item.nameText.text = character.Element("name").LocalizedValue();
			
			Texture2D loadedTexture = Resources.Load<Texture2D>(character.Element("images").Element("selectpanel").Value);
			Sprite spr = Sprite.Create(loadedTexture, new Rect(0f, 0f, loadedTexture.width, loadedTexture.height), new Vector2(.5f, .5f));
			item.charaImage.sprite = spr;
			
			// ボタンが押された時の処理
			
			item.button.onClick.AddListener(()=>{
				
				// 詳細
				GameObject panelObj = ralviRen.ralviRenTools.AddChild(gameObject, detailPanelPrefab);
				panelObj.GetComponent<TaltalioCharacterSelectionDetail>().SetDetail(character, option, ()=>onCharacterSelect(index));
			});



		}
	}
}
