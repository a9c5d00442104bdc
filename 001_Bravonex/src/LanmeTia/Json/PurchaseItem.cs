/*
 * One product of api_purchase_list. item_type "consumable" marks a consumable product; kind is
 * "point" (jewels, point = amount) or "passport" (point = character id, 100 or more = every
 * character).
 */
namespace LanmeTia.Json
{
    public class PurchaseItem
    {
        public string product_id;
        public string item_type;
        public string kind;
        public int point;
        public string body;
    }
}
