/*
 * Shop entry for a consumable jewel pack. Set fills the texts and wires the button, and a click
 * runs the store purchase, the server report, the consume request and the life grant in that
 * order. A touch block covers the screen from the click until one of three outcomes (store
 * failure, server error or success) destroys it and shows a dialog.
 */
using LanmeTia.Networking;
using NovelData;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class TaltalioJewelItem : MonoBehaviour
{
    [SerializeField]
    Text amountText = default(Text);
    [SerializeField]
    Text priceText = default(Text);
    [SerializeField]
    Text bodyText = default(Text);

    /// <summary>
    /// Number of jewels granted on success, stored by Set so the click handler can read it later.
    /// </summary>
    int amount;

    public void Set(LanmeTia.Billing.Item item, int amount)
    {
        this.amount = amount;
        amountText.text = amount.ToString();
        priceText.text = item.Price;
        bodyText.text = item.Description;
        // Calling Set twice would add a second listener and start two purchases per click.
        GetComponent<Button>().onClick.AddListener(() => { OnPurchaseClick(item); });
    }

    void OnPurchaseClick(LanmeTia.Billing.Item item)
    {
        var touchBlock = ralviRenTouchBlockScreen.Block();

        LanmeTiaBilling.Instance.RequestPurchase(item,
            result =>
            {
                if(result.IsSuccess)
                {
                    NovelAPI.SendPurchase(result.Item.Id, 0, result.Token, result.Signature,
                        s =>
                        {
                            // Consumption is requested only after the server accepts the purchase,
                            // so a failed report leaves the item unconsumed.
                            LanmeTiaBilling.Instance.RequestConsume(result.Item.Id);
                            ralviRenTouchBlockScreen.Destroy(touchBlock);
                            SaveManager.Instance.GainLife(amount);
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
