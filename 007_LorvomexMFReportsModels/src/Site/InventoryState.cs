namespace Lorvomex.MF.Reports.Models.Site
{
    /// <summary>
    /// Stock of a BOM line's product in one warehouse.
    /// </summary>
    public class InventoryState
    {
        public int InventoryID { get; set; }
        public decimal State { get; set; }
    }
}
