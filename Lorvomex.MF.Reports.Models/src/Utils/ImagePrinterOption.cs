using DevExpress.XtraPrinting;

namespace Lorvomex.MF.Reports.Models.Utils
{
    /// <summary>
    /// A printer for a picture, held as the print tool of the report it is placed in.
    /// </summary>
    public class ImagePrinterOption : PrinterOption
    {
        public ImagePrinterOption(PrintToolBase report, string printer, bool isDefaultPrinter) : base(printer, isDefaultPrinter)
        {
            Report = report;
        }

        public PrintToolBase Report { get; }
    }
}
