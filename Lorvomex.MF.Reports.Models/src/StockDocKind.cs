namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// Kind of stock document a stock screen asks BomService.MakeInventoryDocument for.
    /// </summary>
    public enum StockDocKind
    {
        /// <summary>Issue of materials to the order.</summary>
        IN,
        /// <summary>Return of issued materials (issue correction).</summary>
        InventoryCorrect,
        /// <summary>Receipt of the order's product.</summary>
        INVENTORY_RECEIPT,
        /// <summary>Correction of a receipt of the product.</summary>
        InventoryIncomeCorrection,
        /// <summary>Receipt of an order's scrap.</summary>
        PZM
    }
}
