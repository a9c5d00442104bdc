/*
 * Fills a detail panel from one character element with its localized name, its description and the
 * select-description image, then wires the select button. Pressing the button calls onSelect
 * first. It then asks the parent dialog to close and runs the option only when that close
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;
using Bravonex.Scenario;

public class TaltalioCharacterSelectionDetail : MonoBehaviour {
	[SerializeField] Text nameText;			// 表示する名前
	[SerializeField] Text description;		// 表示する文章
	[SerializeField] Image charaImage;		// 表示する画像
	[SerializeField] Button selectButton;	// 決定ボタン
	public void SetDetail(XElement element, Option option, System.Action onSelect)
	{
		// 名前と説明文をロード
		nameText.text = element.Element("name").LocalizedValue();
		description.text = element.Element("description").LocalizedValue();
		
		Texture2D loadedTexture = Resources.Load<Texture2D>(element.Element("images").Element("selectdesc").Value);
		Sprite spr = Sprite.Create(loadedTexture, new Rect(0f, 0f, loadedTexture.width, loadedTexture.height), new Vector2(.5f, .5f));
		charaImage.sprite = spr;

		// Each SetDetail call adds another listener to the same button.
		selectButton.onClick.AddListener(()=>{
            
		    onSelect.Invoke();
		    // The parent must carry TaltalioDialogBase; the option runs only after its fade-out
		    // closes it.
		    transform.parent.GetComponent<TaltalioDialogBase>().Close(()=>option.Call());

		});
	}
}
