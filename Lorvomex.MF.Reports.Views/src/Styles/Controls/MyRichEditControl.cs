using DevExpress.Xpf.RichEdit;

namespace Lorvomex.MF.Reports.Styles.Controls
{
    /// <summary>
    /// The panel's viewer of text documents (TXT, DOC, DOCX, RTF, XML).
    /// </summary>
    public class MyRichEditControl : RichEditControl
    {
    }
}
