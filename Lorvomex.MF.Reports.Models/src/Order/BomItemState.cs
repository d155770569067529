namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// Existing: a line of the order's BOM; New: the tile that adds a product to the BOM.
    /// </summary>
    public enum BomItemState
    {
        Existing,
        New
    }
}
