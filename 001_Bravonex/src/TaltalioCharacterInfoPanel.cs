/*
 * Builds a vertical list of character cards from an XML asset, one card per "character" element,
 * each showing a localized name, a description and an album image loaded from Resources. Start
 * runs as a coroutine. Each new card is added as a child, every earlier card moves down by its
 * height plus space, and the container height is recomputed from its starting size. After a frame,
 * if the height exceeds 730, every listed card is destroyed and the list restarts with the next
 * element.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Linq;


public class TaltalioCharacterInfo : MonoBehaviour {
	
	[SerializeField] Text characterName;		// 表示する名前
	[SerializeField] Text description;		// 表示する文章
	[SerializeField] Image characterImage;	// 表示する画像
	
	/// <summary>
	/// The element needs name, description and images/album children; the album value is used as a
	/// Resources path, and the sprite spans the whole texture with a centred pivot.
	/// </summary>
	public void Set(XElement element)
	{
		// 名前と説明文をロード
		characterName.text = element.Element("name").LocalizedValue();
		description.text = element.Element("description").LocalizedValue();
		
		Texture2D loadedTexture = Resources.Load<Texture2D>(element.Element("images").Element("album").Value);
		Sprite spr = Sprite.Create(loadedTexture, new Rect(0f, 0f, loadedTexture.width, loadedTexture.height), new Vector2(.5f, .5f));
		characterImage.sprite = spr;
	}
	
	
}
	
	
public class TaltalioCharacterInfoPanel : MonoBehaviour {

	[SerializeField] GameObject characterInfoPanelPrefab;	// キャラクター情報パネルのプレハブ
	[SerializeField] TextAsset characterInfoXML;			// キャラクター毎の名前・説明文・画像



	[SerializeField] float space;							// スペース
	
	/// <summary>
	/// Cards on the current page in creation order; cleared once the height limit is passed.
	/// </summary>
	List<GameObject> reservedInfoPanels = new List<GameObject>();		// 複数個あるパネルのリスト
	
	IEnumerator Start()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		Vector2 startSize = rectTransform.sizeDelta;
		
		var characterInfoChildList = XDocument.Parse(characterInfoXML.text).Descendants("character");
		foreach(var element in characterInfoChildList)
		{
			GameObject characterInfoPanel = ralviRen.ralviRenTools.AddChild(gameObject, characterInfoPanelPrefab);

			foreach(var reservedPanel in reservedInfoPanels)
			{
				// Only cards added before this one move, so the newest card keeps its own place
				// and older ones shift below it.
				reservedPanel.GetComponent<RectTransform>().localPosition += Vector3.down * (characterInfoPanel.GetComponent<RectTransform>().sizeDelta.y + space);
			}
			var infoPanel = characterInfoPanel.GetComponent<TaltalioCharacterInfo>();
			
			infoPanel.Set(element);
			
			reservedInfoPanels.Add(characterInfoPanel);
			
			// The container starts again from its first size and takes the height of every listed
			// panel plus space.
			rectTransform.sizeDelta = startSize;
			foreach(var panel in reservedInfoPanels)
			{
				// Example: a start height of 50 with three cards of height 100 and space 10 gives
				// 50 + 3 × 110 = 380.
				rectTransform.sizeDelta += Vector2.up * (panel.GetComponent<RectTransform>().sizeDelta.y + space);
			}
			
			// 画面を更新
			yield return null;
			
			// 大きすぎたら消して新しくパネルを作る
			if(rectTransform.sizeDelta.y > 730f)
			{
				foreach(var reservedPanel in reservedInfoPanels)
				{
					Destroy(reservedPanel);
				}
				
				reservedInfoPanels.Clear();
				continue;
			}
			
			// 画面を更新
			yield return null;
		}
	}
}
