namespace Sage.PL.Reports.Services.Services.Printing
{
    /// <summary>
    /// The method tags ProductLabelPrintingService hands to its MethodExecutor.
    /// </summary>
    public enum ProductLabelPrintingServiceMethod
    {
        GetDefaultProductLabel,
        GetInfoAboutProduct,
        GetInventoryDocumentByStockDockId,
        LoadProductLabels,
        PrintLableForDocument,
        PrintProductsForSelectedItems,
        PrintSerialNumbersLabel
    }
}
