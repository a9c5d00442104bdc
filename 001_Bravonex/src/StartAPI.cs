/*
 * On start, sends the current language to the start API. If the reply flags an update, it shows a
 * dialog whose only button reloads the Splash scene. Errors are only logged.
 */
using UnityEngine;
using LanmeTia.Networking;
using LanmeTia.Json;

using ralviRen;
public class StartAPI : MonoBehaviour {

    void Start() {
        NovelAPI.SendStart(LULocalization.GetLanguage(),delegate(DataStart s) {
            if (s.update) {
                new ralviRenDialogBuilder()
                    .SetTitle("アップデートがあります！")
                    .SetBody("お手数ですが、ストアからアップデートをお願いします！")
                    .AddButton("OK", () => {
                        Application.LoadLevel("Splash");
                        return true;
                    })
                    .Build();

            }

        }, delegate(string e) {
            Debug.LogError(e);
        });
    }

}
