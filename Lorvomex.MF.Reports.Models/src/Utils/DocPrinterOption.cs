using DevExpress.Xpf.RichEdit;

namespace Lorvomex.MF.Reports.Models.Utils
{
    /// <summary>
    /// A printer for the text document shown in an editor.
    /// </summary>
    public class DocPrinterOption : PrinterOption
    {
        public DocPrinterOption(RichEditControl richEditControl, string printer, bool isDefaultPrinter) : base(printer, isDefaultPrinter)
        {
            RichEditControl = richEditControl;
        }

        public RichEditControl RichEditControl { get; }
    }
}
