namespace Lorvomex.MF.Reports.Models.Order
{
    using Lorvomex.MF.Reports.Models.Site;

    /// <summary>
    /// A BOM line of the selected order on the stock screens.
    /// </summary>
    public class BomItem
    {
        public Product Product { get; set; }
        public InventoryState SelectedInventory { get; set; }
        public double QuantityToRelease { get; set; }
    }
}
