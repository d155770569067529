// Stand-in for DevExpress (WinForms layout, editors and XPO; reports, printing and the WPF document
// viewers), which no registry here serves: plain classes with the members the code calls, doing no
// drawing; a report or a viewer prints nothing.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.XtraLayout
{
    public enum TextAlignModeItem { CustomSize }

    public enum SizeConstraintsType { Custom }

    public class LayoutControlItem
    {
        public TextAlignModeItem TextAlignMode { get; set; }
        public int TextToControlDistance { get; set; }
        public Size TextSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public Size MaxSize { get; set; }
        public Size MinSize { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum SearchMode { AutoComplete }

    public class LookUpColumnInfo
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.XtraEditors.Controls;

    public class LookUpEdit
    {
        public LookUpEditProperties Properties { get; } = new LookUpEditProperties();
    }

    public class LookUpEditProperties
    {
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }
        public List<LookUpColumnInfo> Columns { get; } = new List<LookUpColumnInfo>();
        public object DataSource { get; set; }
        public SearchMode SearchMode { get; set; }
        public void BestFit() { }
    }
}

namespace DevExpress.Xpo
{
    public class UnitOfWork
    {
        public IDbConnection Connection { get; set; }
    }
}

namespace DevExpress.XtraPrinting
{
    public enum ImageSizeMode { ZoomImage }

    /// <summary>
    /// A print tool; printing does nothing.
    /// </summary>
    public class PrintToolBase
    {
        /// <summary>
        /// Prints to the default printer.
        /// </summary>
        public void Print()
        {
        }

        public void Print(string printerName)
        {
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    using System.Drawing.Printing;
    using DevExpress.XtraPrinting;

    /// <summary>
    /// A report; its layout is a .repx template. Loading reads nothing and nothing is drawn.
    /// </summary>
    public class XtraReport
    {
        public object DataSource { get; set; }
        public float PageWidth { get; set; } = 850;
        public float PageHeight { get; set; } = 1100;
        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);
        public List<Band> Bands { get; } = new List<Band>();

        public void LoadLayout(Stream stream)
        {
        }
    }

    public class XRControl
    {
        public float WidthF { get; set; }
        public float HeightF { get; set; }
    }

    public class XRPictureBox : XRControl
    {
        public System.Drawing.Image Image { get; set; }
        public ImageSizeMode Sizing { get; set; }
    }

    public class Band : XRControl
    {
        public List<XRControl> Controls { get; } = new List<XRControl>();
    }

    public class DetailBand : Band
    {
    }

    public class PageHeaderBand : Band
    {
    }

    public class PageFooterBand : Band
    {
    }

    public class ReportPrintTool : PrintToolBase, IDisposable
    {
        /// <summary>
        /// The flag the callers pass (false) changes nothing here.
        /// </summary>
        public ReportPrintTool(XtraReport report, bool flag)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace DevExpress.Pdf
{
    /// <summary>
    /// The printer settings a PDF is printed with.
    /// </summary>
    public class PdfPrinterSettings
    {
        public PdfPrinterSettings(PrinterSettings settings)
        {
        }
    }
}

// The WPF document viewers: plain controls that show nothing and print nothing.
namespace DevExpress.Xpf.PdfViewer
{
    using DevExpress.Pdf;

    /// <summary>
    /// A PDF viewer: DocumentSource holds the file's bytes; it draws and prints nothing.
    /// </summary>
    public class PdfViewerControl : Control
    {
        public static readonly System.Windows.DependencyProperty DocumentSourceProperty =
            System.Windows.DependencyProperty.Register(nameof(DocumentSource), typeof(object), typeof(PdfViewerControl));

        public object DocumentSource
        {
            get => GetValue(DocumentSourceProperty);
            set => SetValue(DocumentSourceProperty, value);
        }

        public void Print(PdfPrinterSettings settings)
        {
        }
    }
}

namespace DevExpress.Xpf.Spreadsheet
{
    using System.Windows;
    using DevExpress.Xpf.RichEdit;

    /// <summary>
    /// A spreadsheet viewer: setting DocumentSource (the file's bytes) only raises DocumentLoaded;
    /// nothing is read or drawn.
    /// </summary>
    public class SpreadsheetControl : Control
    {
        public static readonly DependencyProperty DocumentSourceProperty = DependencyProperty.Register(
            nameof(DocumentSource), typeof(object), typeof(SpreadsheetControl),
            new PropertyMetadata(null, (d, e) => ((SpreadsheetControl)d).DocumentLoaded?.Invoke(d, EventArgs.Empty)));

        public event EventHandler DocumentLoaded;

        public object DocumentSource
        {
            get => GetValue(DocumentSourceProperty);
            set => SetValue(DocumentSourceProperty, value);
        }

        public ViewerCommands CommandProvider { get; } = new ViewerCommands();

        public void Print(PrinterSettings settings)
        {
        }
    }
}

namespace DevExpress.Xpf.RichEdit
{
    using DevExpress.XtraRichEdit;

    /// <summary>
    /// A text document viewer: LoadDocument only raises DocumentLoaded; the document is not read.
    /// </summary>
    public class RichEditControl : Control
    {
        public event EventHandler DocumentLoaded;

        public ViewerCommands CommandProvider { get; } = new ViewerCommands();

        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Print(PrinterSettings settings)
        {
        }
    }

    /// <summary>
    /// The viewers' commands; quick printing prints nothing.
    /// </summary>
    public class ViewerCommands
    {
        public ICommand QuickPrint { get; } = new NoCommand();

        private class NoCommand : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter)
            {
            }
        }
    }
}

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { PlainText, OpenXml, Rtf, Doc }
}

// Namespaces the code imports but calls nothing from: only the namespace stands in.
namespace DevExpress.Utils.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.XtraRichEdit.Fields.Expression
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Bars
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.XtraSpreadsheet.Printing
{
    internal static class NamespaceMarker
    {
    }
}
