/*
 * Lets the player edit the stored user name. The field starts with the saved name or the localized
 * default, and OK saves the name and closes the dialog.
 */
using NovelData;
using UnityEngine;
using UnityEngine.UI;

public class TaltalioNameInputPanel : MonoBehaviour
{
    [SerializeField]
    InputFieldRetain nameInputField;

    void Awake()
    {
        if (string.IsNullOrEmpty(ConfigCenter.Instance.GetStringField(ConfigCenter.UserName)))
            nameInputField.text.text = LULocalization.Get("default_name");
        else nameInputField.text.text = ConfigCenter.Instance.GetStringField(ConfigCenter.UserName);
    }

    public void OnOKButton()
    {
        // An empty name is ignored, and the dialog stays open.
        if (nameInputField.text.text.Length == 0) return;

        ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, nameInputField.text.text);
        ConfigCenter.Instance.SaveSettings();

        GetComponent<TaltalioDialogBase>().Close();
    }
}
