namespace Lorvomex.MF.Reports.Models.Utils
{
    /// <summary>
    /// A printer for a label template.
    /// </summary>
    public class RepxPrinterOption : PrinterOption
    {
        public RepxPrinterOption(RepxItem repxItem, string printer, bool isDefaultPrinter) : base(printer, isDefaultPrinter)
        {
            RepxItem = repxItem;
        }

        public RepxItem RepxItem { get; }
    }
}
