/*
 * Shop entry for a one-time passport tied to a route index. Set fills the texts and wires the
 * button. A click either refuses a passport the player already owns or runs the store purchase and
 * then the server report. The ownership key is "passport" plus the index; it is checked before
 * buying and recorded through the save manager only after the server accepts.
 */
using LanmeTia.Networking;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class TaltalioPassport : MonoBehaviour
{

    [SerializeField]
    Text characterName;
    [SerializeField]
    Text price;
    [SerializeField]
    Text description;

    public void Set(LanmeTia.Billing.Item item, string characterName, int index)
    {
        price.text = item.Price;
        description.text = item.Description;
        // A null or empty name leaves whatever text the prefab already shows.
        if(!string.IsNullOrEmpty(characterName))
        {
            this.characterName.text = characterName;
        }
        GetComponent<Button>().onClick.AddListener(() => { OnPurchaseClick(item, index); });
    }


    void OnPurchaseClick(LanmeTia.Billing.Item item, int index)
    {
        // For example, index 2 checks the key passport2, and an owned key returns before any touch
        // block or store call.
        if(NovelData.SaveManager.Instance.nonConsumableItems.Contains("passport" + index))
        {
            new ralviRenDialogBuilder().SetBody("You have already bought this.").
                AddCancelButton(LULocalization.Get("OK")).Build();
            return;
        }
        // Every later branch destroys this block before showing its dialog, so input is blocked
        // only while a request is pending.
        var touchBlock = ralviRenTouchBlockScreen.Block();

        LanmeTiaBilling.Instance.RequestPurchase(item,
            result =>
            {
                if(result.IsSuccess)
                {
                    Debug.Log(result.Token);
                    NovelAPI.SendPurchase(result.Item.Id, 0, result.Token, result.Signature,
                        s =>
                        {
                            ralviRenTouchBlockScreen.Destroy(touchBlock);
                            // Unlike the jewel item, no consume request is made, so the purchase
                            // stays recorded as a non-consumable.
                            NovelData.SaveManager.Instance.OnBoughtNonConsumable("passport" + index);
                            new ralviRenDialogBuilder().SetTitle("Successfully purchased").SetBody("Thank you for your purchase.").
                                AddCancelButton(LULocalization.Get("OK")).Build();
                        },
                        e =>
                        {
                            ralviRenTouchBlockScreen.Destroy(touchBlock);
                            new ralviRenDialogBuilder().SetTitle(LULocalization.Get("Error")).SetBody(e).
                                AddCancelButton(LULocalization.Get("OK")).Build();
                        });
                }
                else
                {
                    ralviRenTouchBlockScreen.Destroy(touchBlock);
                    new ralviRenDialogBuilder().SetTitle(LULocalization.Get("Error")).SetBody(result.Reason).
                        AddCancelButton(LULocalization.Get("OK")).Build();
                }
            });
    }
}
