/*
 * Reply of api_purchase_list: the products the shop offers.
 */
namespace LanmeTia.Json
{
    public class DataPurchase : DataDefault
    {
        public PurchaseItem[] items;
    }
}
