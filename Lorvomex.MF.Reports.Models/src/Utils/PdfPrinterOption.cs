using DevExpress.Xpf.PdfViewer;

namespace Lorvomex.MF.Reports.Models.Utils
{
    /// <summary>
    /// A printer for the PDF shown in a viewer.
    /// </summary>
    public class PdfPrinterOption : PrinterOption
    {
        public PdfPrinterOption(PdfViewerControl pdfViewer, string printer, bool isDefaultPrinter) : base(printer, isDefaultPrinter)
        {
            PdfViewer = pdfViewer;
        }

        public PdfViewerControl PdfViewer { get; }
    }
}
