/*
 * Holds a choice entry's Button and Text for SelectionPanel to fill in.
 */
using UnityEngine;
using UnityEngine.UI;
public class SelectionItem : MonoBehaviour {

    public Button button;

    public Text text;

}
