using DevExpress.Xpf.Spreadsheet;

namespace Lorvomex.MF.Reports.Models.Utils
{
    /// <summary>
    /// A printer for the spreadsheet shown in a viewer.
    /// </summary>
    public class XlsPrinterOption : PrinterOption
    {
        public XlsPrinterOption(SpreadsheetControl spreadsheetControl, string printer, bool isDefaultPrinter) : base(printer, isDefaultPrinter)
        {
            SpreadsheetControl = spreadsheetControl;
        }

        public SpreadsheetControl SpreadsheetControl { get; }
    }
}
