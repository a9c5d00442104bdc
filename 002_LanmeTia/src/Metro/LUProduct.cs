/*
 * Plain data holder for a product: a preformatted price string, a name, an id and a consumable
 * flag, all set by one constructor.
 */
namespace LanmeTia.Metro
{
    public class LUProduct
    {
        public string FormattedPrice;
        public string Name;
        public string ProductId;
        public bool Consumable;


        public LUProduct(string formattedPrice, string name, string productId, bool consumable)
        {
            FormattedPrice = formattedPrice;
            Name = name;
            ProductId = productId;
            Consumable = consumable;
        }
    }
}
