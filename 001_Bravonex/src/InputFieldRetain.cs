/*
 * Mirrors a touch-screen keyboard into a UI Text and shows the placeholder instead while that text
 * is empty. openKeyboard must run first to open the keyboard. While this object stays selected,
 * Update copies the keyboard's nonempty text each frame. Once the keyboard reports done, Update
 * stores the text in PlayerPrefs under the name field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputFieldRetain : MonoBehaviour {
    public Text text;
    public Text placeholder;
    public TouchScreenKeyboard keyboard;
    public string name;
    public TouchScreenKeyboardType keyboardtype;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        if (keyboard!=null && EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            // The save runs before the copy below, so on the frame the keyboard reports done it
            // stores the text copied on an earlier frame. An empty name skips saving.
            if (keyboard.done == true && this.name != string.Empty)
            {//クラス名
                PlayerPrefs.SetString(this.name, text.text);
            }
            if (keyboard.text.Length > 0 && keyboard.active == true)
            {
                text.text = keyboard.text;
            }
        }

        if (text.text.Length<=0)
        {
            text.enabled= false;
            placeholder.enabled = true;
        }
        else
        {
            text.enabled = true;
            placeholder.enabled = false;
        }
    }

    public void openKeyboard()
    {
        keyboard = TouchScreenKeyboard.Open(text.text, keyboardtype);
    }
}
