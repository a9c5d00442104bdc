/*
 * Initialises the novel API client with the base URL, user ID, novel ID and version, then sends a
 * register request. On success, OnRegister hooks resume and push-notification events, sends
 * hardware information and requests the purchase list that builds the billing catalog. It shows an
 * update dialog when the server flags one, and the caller's onFinish runs only when no update is
 * flagged.
 */
using LanmeTia;
using LanmeTia.Billing;
using LanmeTia.Json;
using LanmeTia.Networking;
using ralviRen;
using UnityEngine;

/// <summary>
/// Registers with the server, then runs onFinish unless an update is required. On error it shows
/// the message and goes back to the Splash scene.
/// </summary>
public static class RegisterAPICaller
{
	public static void Call(System.Action onFinish)
    {
        NovelAPI.Init(NovelConstants.Instance.APIBaseUrl, NovelData.SaveManager.Instance.User_ID, NovelConstants.Instance.NovelId, NovelConstants.Instance.Version);
        // The register request always sends "en" as its language string.
        NovelAPI.SendRegister("en",
                              (data) =>
        {
            OnRegister(data);
            if (!data.update)
            {
                onFinish();
            }
        }, 
                              delegate(string e)
        {
            new ralviRenDialogBuilder()
                .SetBody(e)
                .AddButton("OK", delegate
                {
                    Application.LoadLevel("Splash");
                    return true;
                })
                .Build();
        });
    }

    private static void OnRegister(DataRegister data)
    {
        // The handlers are removed before they are added, so calling Call more than once still
        // sends each resume and notification ID once.
        LanmeTiaEventDispatcher.Instance.onResume -= OnResume;
        LanmeTiaEventDispatcher.Instance.onResume += OnResume;
        LanmeTiaPushNotification.Instance.OnRegisterCompleted -= OnRegisterCompleted;
        LanmeTiaPushNotification.Instance.OnRegisterCompleted += OnRegisterCompleted;
        LanmeTiaPushNotification.Instance.Register();
        NovelAPI.SendHardwareInformation();
        // Items with item_type "consumable" become consumable and all others persistent. When the
        // list has no items, billing is still initialised with an empty catalog.
        NovelAPI.SendPurchaseList(delegate(DataPurchase d)
        {
            Debug.Log("got product list");
            Catalog catalog = new Catalog();
            if (d.items != null)
            {
                foreach (PurchaseItem item in d.items)
                {
                    Debug.Log(item.body);
                    BillingType billingType = BillingType.PERSISTENT;
                    if (item.item_type == "consumable")
                    {
                        billingType = BillingType.CONSUMABLE;
                    }
                    catalog.Items.Add(new Catalog.Item(item.product_id, billingType));
                }
            }
            else
            {
                Debug.LogError("No billing item found!");
            }
            var bill = LanmeTiaBilling.Instance;
            // The billing object is kept across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(bill);
            bill.Init(catalog);
        });
        // The server's language is adopted only when the current language reads "zh"; any other
        // language is left unchanged.
        if (LULocalization.GetLanguage() == "zh")
        {
            LULocalization.SetLanguage(data.language);
        }
        // When an update is flagged, Call never runs onFinish, and the only way on is the dialog's
        // return to Splash.
        if (data.update)
        {
            new ralviRenDialogBuilder()
                .SetBody("アップデートがあります。お手数ですが、ストアからアプリの最新バージョンをダウンロードし、再度起動してください。")
                .AddButton("OK", delegate
                {
                    Application.LoadLevel("Splash");
                    return true;
                })
                .Build();
        }
        else if (data.first)
        {
            // On a first registration hardware information is sent again, this time with empty
            // success and error callbacks.
            NovelAPI.SendHardwareInformation(delegate
            {
            }, delegate
            {
            });
        }
    }

    private static void OnResume(object sender, CustomEventArgs<string> a)
    {
        NovelAPI.SendResume();
    }

    private static void OnRegisterCompleted(string notificationID)
    {
        NovelAPI.SendNotificationID(notificationID);
    }

}
