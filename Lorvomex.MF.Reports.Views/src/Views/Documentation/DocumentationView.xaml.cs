/*
 * Shows a stored attachment's bytes in the viewer that matches it and wires the view model's print
 * command to that viewer. The rich-text, image, spreadsheet and PDF handlers each call
 * SetPrintCommand with a command that first asks AskForPrinterSelection. On Yes it builds a
 * printer list with the default printer first and opens a selection view. On No it prints straight
 * to the default printer, and on Cancel it does nothing. The _isInitialized flag makes the
 * data-context and focus handlers ignore events raised while InitializeComponent runs. Images are
 * printed through an XtraReport built around the picture.
 */
using CommunityToolkit.Mvvm.Input;
using DevExpress.Pdf;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.PdfViewer;
using DevExpress.Xpf.RichEdit;
using DevExpress.Xpf.Spreadsheet;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpreadsheet.Printing;
using Microsoft.Win32;
using Lorvomex.MF.Reports.Common.Navigation;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Models.Attachment;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.User;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Styles;
using Lorvomex.MF.Reports.Styles.Controls;
using Lorvomex.MF.Reports.Views.ViewModels.Documentation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using WpfAnimatedGif;

namespace Lorvomex.MF.Reports.Views.Views.Documentation
{
    /// <summary>
    /// Interaction logic for DocumentationView.xaml
    /// </summary>
    public partial class DocumentationView : UserControl
    {
        /// <summary>
        /// True except while InitializeComponent runs; the handlers that check it return early
        /// during that window, so events raised while the XAML tree and its bindings are created
        /// are ignored.
        /// </summary>
        private bool _isInitialized = true;
        public DocumentationView()
        {
            // The view model comes from the global Ioc container and gets a back-reference to this
            // view before DataContext is set, so bindings created by InitializeComponent already
            // see it.
            var vm = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<DocumentationViewModel>();
            vm.View = this;
            DataContext = vm;
            _isInitialized = false;
            InitializeComponent();
            _isInitialized = true;
        }

        /// <summary>
        /// Loads the attachment held in the editor's Tag, choosing the reader by file extension.
        /// Extensions not listed leave the editor as it was. Any exception is reported through the
        /// dialog service with the localized error text, and the method does not rethrow.
        /// </summary>
        private void RichTextBox_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!_isInitialized) return;

            try
            {
                // The document is read from Tag, not from the event's new value, so Tag must
                // already hold a DocumentBase when the data context changes.
                if (sender is MyRichEditControl richEdit && richEdit.Tag is DocumentBase documentBase)
                {
                    if (documentBase?.Picture != null)
                    {
                        var ms = ByteArrayToStream(documentBase.Picture);
                        // Rewinds to the start so LoadDocument reads the whole buffer.
                        ms.Seek(0, SeekOrigin.Begin);
                        // ToUpper makes the match case-insensitive, so ".docx" and ".DOCX" both
                        // reach the OpenXml case. Extension must include the leading dot.
                        switch (documentBase.Extension.ToUpper())
                        {
                            case ".TXT":
                            case ".INI":
                                richEdit.LoadDocument(ms, DocumentFormat.PlainText);
                                break;

                            // DOC content is the binary Word format, with its own reader.
                            case ".DOC":
                            {
                                richEdit.LoadDocument(ms, DocumentFormat.Doc);
                                break;
                            }

                            case ".DOCX":
                                richEdit.LoadDocument(ms, DocumentFormat.OpenXml);
                                break;

                            case ".RTF":
                                richEdit.LoadDocument(ms, DocumentFormat.Rtf);
                                break;

                            // XML is loaded as plain text, so the markup is shown as written
                            // rather than interpreted.
                            case ".XML":
                                richEdit.LoadDocument(ms, DocumentFormat.PlainText);
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<IDialogService>()?.ShowMessage((DataContext as DocumentationViewModel)?.LanguageManager.CommonManager.Error);
            }
        }

        /// <summary>
        /// Once a document has loaded into the rich editor, this installs a print command bound to
        /// that editor. It does so only if the editor area is not collapsed and a document is
        /// selected. Exceptions raised while installing it are swallowed.
        /// </summary>
        private void MyRichEditControlV_OnDocumentLoaded(object sender, EventArgs e)
        {
            try
            {
                if (sender is MyRichEditControl editControl)
                {
                    if (DataContext is DocumentationViewModel documentationViewModel)
                    {
                        if (documentationViewModel.RichTextBoxVisibility != Visibility.Collapsed)
                        {
                            if (documentationViewModel.SelectedDocumentBase != null)
                            {
                                // The command captures editControl, so it prints whatever the
                                // editor holds when the command runs, not when it was created.
                                documentationViewModel.SetPrintCommand<bool>(new AsyncRelayCommand(async () =>
                                {
                                    var result = documentationViewModel.AskForPrinterSelection();
                                    switch (result)
                                    {
                                        case DialogResult.Yes:

                                            List<DocPrinterOption> printers = new();

                                            var printer = new PrinterSettings();
                                            // Every installed printer except the default is added
                                            // in enumeration order, and the default is then
                                            // inserted at index 0. For example, installed A, B, C
                                            // with default B gives B (marked default), A, C.
                                            foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
                                            {
                                                if (installedPrinter == printer?.PrinterName) continue;
                                                printers.Add(new DocPrinterOption(editControl, installedPrinter, false));
                                            }

                                            // printer.IsDefaultPrinter is passed so the first
                                            // option can be marked as the default.
                                            printers.Insert(0, new DocPrinterOption(editControl, printer.PrinterName, printer.IsDefaultPrinter));

                                            // The current view is captured before navigation and
                                            // handed to the selection view's factory.
                                            var naviageteView = documentationViewModel.NavigationService.SelectedView;
                                            // ConfigureAwait(true) resumes on the UI thread after
                                            // the selection view completes.
                                            await documentationViewModel.NavigationService.ShowSelectionView<DocPrinterOption>(
                                                new(c => naviageteView)
                                                {
                                                    ItemSource = printers,
                                                    SelectionButtonTemplate =
                                                        Application.Current.FindResource("PrinterSelectionDataTemplate") as
                                                            DataTemplate
                                                }, true, true).ConfigureAwait(true);
                                            break;

                                        case DialogResult.No:
                                            // QuickPrint sends the document to the default printer
                                            // without showing a dialog.
                                            editControl.CommandProvider.QuickPrint.Execute(null);
                                            break;

                                        case DialogResult.Cancel:
                                            break;
                                    };
                                }), x => x.AttachmentPrinting);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Instead of letting the rich editor keep keyboard focus, this returns focus to the
        /// element that had it and marks the event handled. Exceptions from Focus are written to
        /// the console. When there was no previous focus, the event is only marked handled. The
        /// handler is skipped during construction.
        /// </summary>
        private void RichEdit_OnGotKeyboarFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!_isInitialized) return;

            if (e.OldFocus != null)
            {
                try
                {
                    e.OldFocus.Focus();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// For the listed raster extensions, this decodes the attachment bytes into a BitmapImage
        /// and gives it to WpfAnimatedGif as the image's source. Other extensions and null pictures
        /// leave the image untouched, and any exception is swallowed.
        /// </summary>
        private void ImageV_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!_isInitialized) return;

                if (sender is System.Windows.Controls.Image imageV)
                {
                    if (imageV.Tag is DocumentBase documentBase)
                    {
                        if (documentBase?.Picture != null)
                        {
                            switch (documentBase.Extension.ToUpper())
                            {
                                case ".BMP":
                                case ".JPG":
                                case ".PNG":
                                case ".GIF":
                                case ".TIF":
                                case ".TIFF":
                                {
                                    var animatedImg = new System.Windows.Media.Imaging.BitmapImage();
                                    animatedImg.BeginInit();
                                    // The stream must be assigned between BeginInit and EndInit;
                                    // EndInit decodes it.
                                    animatedImg.StreamSource = ByteArrayToStream(documentBase.Picture);
                                    animatedImg.EndInit();
                                    ImageBehavior.SetAnimatedSource(imageV, animatedImg);
                                    ImageBehavior.SetRepeatBehavior(imageV, new RepeatBehavior(0.0));
                                    // Of the two repeat settings, this later one is the value that
                                    // stays in effect.
                                    ImageBehavior.SetRepeatBehavior(imageV, RepeatBehavior.Forever);

                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Async void: failures cannot reach the caller, so the catch below reports them to the user.
        /// </summary>
        private async static void PrintImage(DocumentationViewModel documentationViewModel)
        {
            try
            {
                // The report is built before the dialog, so an unreadable image throws here and
                // only the error is shown. The tool is released once printing or the selection ends.
                using var tool = PrepareImageToPrint(documentationViewModel);
                var result = documentationViewModel.AskForPrinterSelection();
                switch (result)
                {
                    case DialogResult.Yes:

                        List<ImagePrinterOption> printers = new();

                        var printer = new PrinterSettings();
                        foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
                        {
                            if (installedPrinter == printer?.PrinterName) continue;
                            // Each option shares the same print tool, which is disposed when
                            // PrintImage leaves its using scope.
                            printers.Add(new ImagePrinterOption(tool, installedPrinter, false));
                        }

                        printers.Insert(0, new ImagePrinterOption(tool, printer.PrinterName, printer.IsDefaultPrinter));

                        var naviageteView = documentationViewModel.NavigationService.SelectedView;
                        await documentationViewModel.NavigationService.ShowSelectionView<ImagePrinterOption>(
                            new(c => naviageteView)
                            {
                                ItemSource = printers,
                                SelectionButtonTemplate =
                                    Application.Current.FindResource("PrinterSelectionDataTemplate") as
                                        DataTemplate
                            }, true, true);
                        break;

                    case DialogResult.No:
                        // Print with no arguments sends the report to the default printer without
                        // a dialog.
                        tool.Print();
                        break;

                    case DialogResult.Cancel:
                        break;
                };
            }
            catch (Exception)
            {
                CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<IDialogService>()?.ShowMessage(documentationViewModel.LanguageManager.CommonManager.Error);
            }
        }

        /// <summary>
        /// Builds a one-picture report from the selected document's bytes. The picture box fills
        /// the page area inside the margins and zooms the image to fit, with 30-unit header and
        /// footer bands. If the page were 850 by 1100 with margins of 100 on every side, the box
        /// would be 650 by 900.
        /// </summary>
        private static ReportPrintTool PrepareImageToPrint(DocumentationViewModel documentationViewModel)
        {
            XRPictureBox pictureBox = new XRPictureBox();
            // This throws if no document is selected or the bytes are not a decodable image. The
            // exception reaches PrintImage's catch, so the user sees the error before any dialog.
            pictureBox.Image = System.Drawing.Image.FromStream(ByteArrayToStream(documentationViewModel.SelectedDocumentBase.Picture));
            DetailBand detailBand = new ();
            PageHeaderBand xrPageHeader = new();
            PageFooterBand xrPageFooter = new();
            XtraReport report = new ();
            xrPageHeader.HeightF = 30;
            xrPageFooter.HeightF = 30;
            pictureBox.Sizing = ImageSizeMode.ZoomImage;
            pictureBox.WidthF = report.PageWidth - report.Margins.Left - report.Margins.Right;
            pictureBox.HeightF = report.PageHeight - report.Margins.Top - report.Margins.Bottom;
            detailBand.Controls.Add(pictureBox);
            // The header and footer bands reserve space above and below the picture on the printed
            // page.
            report.Bands.AddRange(new Band[] { detailBand, xrPageHeader, xrPageFooter });
            return new ReportPrintTool(report, false);
        }

        /// <summary>
        /// Installs a command that calls PrintImage on every execution, so the report is rebuilt
        /// each time from whatever document is selected then. Unlike the data-context handlers,
        /// this one does not check _isInitialized.
        /// </summary>
        private void ImageV_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is DocumentationViewModel documentationViewModel)
            {
                if (documentationViewModel.SelectedDocumentBase != null)
                {
                    // A RelayCommand is used because PrintImage is async void; the command returns
                    // at once, and errors are reported inside PrintImage.
                    documentationViewModel.SetPrintCommand<bool>(new RelayCommand<object>(c => { PrintImage(documentationViewModel); }), (x => x.AttachmentPrinting));
                }
            }
        }

        /// <summary>
        /// Installs the same Yes/No/Cancel print flow for the spreadsheet control once a workbook
        /// has loaded. Unlike the rich editor, it installs the command without checking visibility
        /// or a selected document. Exceptions while installing it are swallowed.
        /// </summary>
        private void SpreadsheetControlV_OnDocumentLoaded(object sender, EventArgs e)
        {
            try
            {
                if (sender is SpreadsheetControl spreadsheetControl)
                {
                    if (DataContext is DocumentationViewModel documentationViewModel)
                    {
                        // The command parameter x is not used; the command always prints the
                        // captured spreadsheetControl.
                        documentationViewModel.SetPrintCommand<bool>(new AsyncRelayCommand<object>(async x =>
                        {
                            var result = documentationViewModel.AskForPrinterSelection();
                            switch (result)
                            {
                                case DialogResult.Yes:

                                    List<XlsPrinterOption> printers = new();

                                    var printer = new PrinterSettings();
                                    foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
                                    {
                                        if (installedPrinter == printer?.PrinterName) continue;
                                        // Options list the non-default printers first here, and
                                        // the default one is then placed at index 0 below.
                                        printers.Add(new XlsPrinterOption(spreadsheetControl, installedPrinter, false));
                                    }

                                    printers.Insert(0, new XlsPrinterOption(spreadsheetControl, printer.PrinterName, printer.IsDefaultPrinter));

                                    var naviageteView = documentationViewModel.NavigationService.SelectedView;
                                    await documentationViewModel.NavigationService.ShowSelectionView<XlsPrinterOption>(
                                        new(c => naviageteView)
                                        {
                                            ItemSource = printers,
                                            SelectionButtonTemplate =
                                                Application.Current.FindResource("PrinterSelectionDataTemplate") as
                                                    DataTemplate
                                        }, true, true);
                                    break;

                                case DialogResult.No:
                                    // QuickPrint prints the workbook to the default printer
                                    // without a dialog.
                                    spreadsheetControl.CommandProvider.QuickPrint.Execute(null);
                                    break;

                                case DialogResult.Cancel:
                                    break;
                            };
                        }), x => x.AttachmentPrinting);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the PDF viewer loads, binds the print command to it; the flow matches the other
        /// viewers, and No prints at once on the default printer.
        /// </summary>
        private void PdfViewerV_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is PdfViewerControl pdfViewer && DataContext is DocumentationViewModel documentationViewModel)
            {
                documentationViewModel.SetPrintCommand<bool>(new AsyncRelayCommand(async () =>
                {
                    // Only Yes and No are handled; any other result, including Cancel, falls
                    // through the switch and does nothing.
                    switch (documentationViewModel.AskForPrinterSelection())
                    {
                        case DialogResult.Yes:
                            var printer = new PrinterSettings();
                            // The default printer is placed first when the list is created, and
                            // the loop then appends the others, giving the same order as the other
                            // viewers.
                            List<PdfPrinterOption> printers = new() { new PdfPrinterOption(pdfViewer, printer.PrinterName, printer.IsDefaultPrinter) };
                            foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
                            {
                                if (installedPrinter != printer.PrinterName)
                                    printers.Add(new PdfPrinterOption(pdfViewer, installedPrinter, false));
                            }

                            var naviageteView = documentationViewModel.NavigationService.SelectedView;
                            await documentationViewModel.NavigationService.ShowSelectionView<PdfPrinterOption>(new(c => naviageteView)
                            {
                                ItemSource = printers,
                                SelectionButtonTemplate = Application.Current.FindResource("PrinterSelectionDataTemplate") as DataTemplate
                            }, true, true);
                            break;

                        case DialogResult.No:
                            // A new PrinterSettings names the default printer, and
                            // PdfPrinterSettings wraps it for the viewer's Print call.
                            pdfViewer.Print(new PdfPrinterSettings(new PrinterSettings()));
                            break;
                    }
                }), x => x.AttachmentPrinting);
            }
        }

        /// <summary>
        /// Wraps the array in a MemoryStream over the same buffer, so the stream reads the
        /// attachment bytes directly. A null array makes the constructor throw, and that exception
        /// is rethrown to the caller.
        /// </summary>
        private static Stream ByteArrayToStream(byte[] bytesArr)
        {
            try
            {
                return new MemoryStream(bytesArr);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
