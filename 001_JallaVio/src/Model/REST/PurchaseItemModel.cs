/*
 * Describes a purchasable item; the price is an already formatted string.
 */
namespace JallaVio.Model.REST
{
    public class PurchaseItemModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
    }
}
