/*
 * Support form: checks the email and inquiry fields and stops with a warning dialog at the first
 * failure. It then sends both through the contact API and reports success or a network error in a
 * dialog.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using LanmeTia.Networking;
using LanmeTia.Json;
using Bravonex.Lib.Asset;
public class SupportPanel : MonoBehaviour {
    [SerializeField] private InputField email;
    [SerializeField] private InputField inquiry;
    public void OnSendButton() {
        if (!IsEmailAddress(email.text)) {
            new ralviRen.ralviRenDialogBuilder()
            .SetBody(LULocalization.Get("support_warning_email"))
            .AddCancelButton(LULocalization.Get("OK"))
            .Build();
            return;
        }
        if (String.IsNullOrEmpty(inquiry.text)) { 
            new ralviRen.ralviRenDialogBuilder()
            .SetBody(LULocalization.Get("support_waning_body"))
            .AddCancelButton(LULocalization.Get("OK"))
            .Build();
            return;
        }
        NovelAPI.SendContact(email.text, inquiry.text, delegate(DataDefault s) {
            new ralviRen.ralviRenDialogBuilder()
            .SetBody(LULocalization.Get("support_send_complete"))
            .AddButton(LULocalization.Get("OK"), () => {
                // The modal closes only after the user confirms success; a failed send leaves the
                // form open with its text.
                GetComponent<ModalPanelBase>().Close();
                return true;
            })
            .Build();
        }, delegate(string e) {
            new ralviRen.ralviRenDialogBuilder()
            .SetBody(LULocalization.Get("dialog_networkerror_body"))
            .AddCancelButton(LULocalization.Get("OK"))
            .Build();
        });
    }
    private bool IsEmailAddress(string rawText) {
        // Case-insensitive: a quoted or unquoted local part with no leading or trailing dot, then
        // @, a domain of two or more characters starting and ending with a letter or digit, a dot,
        // and a letter-bounded tail.
        String emailRegex = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
        Regex regex = new Regex(emailRegex, RegexOptions.IgnoreCase);
        return regex.IsMatch(rawText);
    }
}
