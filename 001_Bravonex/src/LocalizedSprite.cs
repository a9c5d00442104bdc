/*
 * On Awake, picks the language-specific sprite for this object's Image from the language code
 * stored in ConfigCenter.
 */
using UnityEngine;
using NovelData;
using UnityEngine.UI;
public class LocalizedSprite : MonoBehaviour
{
	[SerializeField]
	private Sprite en;
	[SerializeField]
	private Sprite ja;
	[SerializeField]
	private Sprite ko;
	[SerializeField]
	private Sprite zn_ch;
	[SerializeField]
	private Sprite zn_tw;
	[SerializeField]
	private Sprite fr;

	void Awake ()
	{
		// Reads ConfigCenter directly, not through LULocalization, so an unset language lands in
		// the default branch.
		OnLanguageChange( ConfigCenter.Instance.GetStringField( ConfigCenter.Language ) );
        }

	void OnLanguageChange (string language)
	{

		Sprite sprite;

		switch (language) {
		case "en":
			sprite = this.en;
			break;
		case "ja":
			sprite = this.ja;
			break;
		case "ko":
			sprite = this.ko;
			break;
		case "zh-CN":
			sprite = this.zn_ch;
			break;
		case "zh-TW":
			sprite = this.zn_tw;
			break;
		case "fr":
			sprite = this.fr;
			break;
		// Any unlisted code, an empty one included, shows the English sprite.
		default:
			sprite = en;
			break;
		}

		this.GetComponent<Image>().sprite = sprite;
	}
}
