/*
 * Fills this object's Text with the translation of key at Awake; Get reads the current language
 * itself.
 */
using UnityEngine;

using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
	[SerializeField]
	private string key;

	void Awake ()
	{
		OnLanguageChange (string.Empty);
	}

	void OnLanguageChange (string language)
	{
		this.GetComponent<Text>().text = LULocalization.Get(key);
	}
}
