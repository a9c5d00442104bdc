/*
 * Exposes a selection entry's name text, its image and its own Button, looked up on each access.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaltalioCharacterSelectionItem : MonoBehaviour {

	public Button button {
		get {
			return GetComponent<Button>();
		}
	}
	public Text nameText;
	public Image charaImage;

}
