/*
 * Runs app start-up. Start sets up localization and the API, installs a network-error handler and
 * a present handler, and registers the device. When registration succeeds, OnRegister hooks resume
 * and push-notification reporting, starts billing from the server's purchase list and may adopt
 * the server's language. It then shows a forced-update dialog or the daily bonus roulette, or
 * loads the title scene.
 */
using LanmeTia;
using LanmeTia.Billing;
using LanmeTia.Json;
using LanmeTia.Networking;
using System;
using ralviRen;
using UnityEngine;

public class TaltalioStartUp : MonoBehaviour
{
    [SerializeField]
    GameObject dailyBonusPanelPrefab;
    [SerializeField]
    GameObject jewelGainDialogPrefab;
    [SerializeField]
    string TitleSceneName = "Title";

    public bool IsDailyBonusAvailable(int unixTime)
    {
        // A bonus is available only when the save data reports exactly zero time left until the
        // next one.
        return NovelData.SaveManager.Instance.TimeUntilNextDailyBonus == TimeSpan.Zero;
    }

    private void OnRegister(DataRegister data)
    {
        // Removed before they are added, so a second registration (back on this scene) does not
        // send each resume and notification ID twice.
        LanmeTiaEventDispatcher.Instance.onResume -= OnResume;
        LanmeTiaEventDispatcher.Instance.onResume += OnResume;
        LanmeTiaPushNotification.Instance.OnRegisterCompleted -= OnNotificationID;
        LanmeTiaPushNotification.Instance.OnRegisterCompleted += OnNotificationID;
        LanmeTiaPushNotification.Instance.Register();
        NovelAPI.SendHardwareInformation(null, null);
        // Setup billing
        NovelAPI.SendPurchaseList(d =>
        {
            Debug.Log("got product list");
            var catalog = new Catalog();
            if (d.items != null)
            {
                foreach (var cachedItem in d.items)
                {
                    Debug.Log(cachedItem.body);
                    BillingType type = BillingType.PERSISTENT;
                    // Only item_type "consumable" becomes CONSUMABLE; any other type is treated as
                    // PERSISTENT.
                    if (cachedItem.item_type == "consumable") type = BillingType.CONSUMABLE;
                    var newItem = new Catalog.Item(cachedItem.product_id, type);
                    catalog.Items.Add(newItem);
                }
            }
            else Debug.LogError("No billing item found!");

            // Billing still starts, with an empty catalog, when the server sent no items. It is
            // kept across scene loads so it outlives this start-up scene.
            var billing = LanmeTiaBilling.Instance;
            DontDestroyOnLoad(billing);
            billing.Init(catalog);
        },
        null
        );
        // The server's language replaces the local one only when the local language is "zh".
        if (LULocalization.GetLanguage() == "zh") LULocalization.SetLanguage(data.language);

        if (data.update)
        {
            (new ralviRenDialogBuilder())
            .SetBody(LULocalization.Get("dialog_update_body"))
            .AddButton(LULocalization.Get("OK"),
            () =>
            {
                Application.OpenURL(data.store);
                Application.Quit();
                return true;
            })
            .Build();
            // A required update stops here: OK opens the store URL and quits, so neither the bonus
            // nor the title scene is reached.
            return;
        }

        if (IsDailyBonusAvailable(data.unixtime))
        {
            var bonusPanel = ralviRenTools.AddChild(ralviRenRoot.Root, dailyBonusPanelPrefab);
            // A zero sizeDelta makes the panel's size equal to its anchor area.
            bonusPanel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            // The title scene loads once the roulette dialog is destroyed, so both branches end on
            // the title scene.
            bonusPanel.GetComponent<TaltalioRouletteController>().OnDialogDestroy = () => { Application.LoadLevel(TitleSceneName); };
        }
        else Application.LoadLevel(TitleSceneName);
    }

    static void OnResume(object sender, CustomEventArgs<string> a)
    {
        NovelAPI.SendResume(null, null);
    }

    static void OnNotificationID(string notificationID)
    {
        NovelAPI.SendNotificationID(notificationID, null,null);
    }

    void Start()
    {
        var deviceId = SystemInfo.deviceUniqueIdentifier;
        LULocalization.Init();

        var deviceLanguage = LULocalization.GetLanguage();
        var con = NovelConstants.Instance;

        NovelAPI.Init(con.APIBaseUrl, deviceId, con.NovelId, con.Version);

        Action<string> errorHandler = message =>
        {
            Debug.LogError(message);
            (new ralviRenDialogBuilder())
            .SetBody(LULocalization.Get("dialog_networkerror_body"))
            .AddButton(LULocalization.Get("OK"),
            () =>
            {
                // OK reloads the current scene, which runs Start again and retries the whole
                // registration.
                Application.LoadLevel(Application.loadedLevel);
                return true;
            })
            .Build();
        };

        PresentManager.Instance.onPresentGot = present =>
        {
            // A present adds its point through GainLife, as restored jewels are, and shows a
            // dialog with that amount.
            NovelData.SaveManager.Instance.GainLife(present.point);
            ralviRenTools.AddChild(ralviRenRoot.Root, jewelGainDialogPrefab).GetComponent<JewelGainDialog>().SetJewel(present.point);
        };

        NovelAPI.SendRegister(deviceLanguage, OnRegister, errorHandler);
    }
}
