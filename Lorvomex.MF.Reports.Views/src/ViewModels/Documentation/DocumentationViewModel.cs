/*
 * Shows, eight to a page, the attachments or label templates that IDocumentService names for this
 * screen, each attachment in the viewer its extension calls for. Loaded rebuilds the list and
 * paging and selects the first item. Selecting a label template gives the shell's shared print
 * button a print command, if ProductLabelPrinting is permitted. Selecting a file that no viewer
 * shows clears the button, and Unloaded clears it too.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.PaginationBase;
using Lorvomex.MF.Reports.Common.PaginationBase.Commands;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Attachment;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.User;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Views.ViewModels.Inventory;
using Lorvomex.MF.Reports.Views.Views.Documentation;

namespace Lorvomex.MF.Reports.Views.ViewModels.Documentation
{
    /// <summary>
    /// The documentation screen: the attachments of the kind the document service holds (the
    /// receipt's, the order's or the selected operation's), or the label templates, a page at a
    /// time, the chosen one shown in its viewer and printed through the shell's print button.
    /// </summary>
    public class DocumentationViewModel : PageViewModelBase
    {
        private readonly IDocumentService _documentService;
        private readonly IOrderRepository _orderRepository;
        private readonly IUserRepository _userRepository;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// SelectDocument sets this and _selectedRepxItem from the same item by casting, so an item
        /// of neither type leaves both null.
        /// </summary>
        private DocumentBase _selectedDocumentBase;
        private RepxItem _selectedRepxItem;
        private Visibility _richTextBoxVisibility = Visibility.Collapsed;
        private Visibility _imageVisibility = Visibility.Collapsed;
        private Visibility _spreadsheetVisibility = Visibility.Collapsed;
        private Visibility _pdfVisibility = Visibility.Collapsed;
        public DocumentationView View;

        public DocumentationViewModel(IDocumentService documentService, IOrderRepository orderRepository, IUserRepository userRepository,
            IDialogService dialogService, INavigationService navigationService, ILanguageManager languageManager)
        {
            _documentService = documentService;
            _orderRepository = orderRepository;
            _userRepository = userRepository;
            _dialogService = dialogService;
            NavigationService = navigationService;
            LanguageManager = languageManager;
            // The paging commands get this view model, whose CurrentPage, TotalPages and
            // PreviousPageEnabled Loaded resets on every load.
            NextPageCommand = new NextPageCommand(this);
            PreviousPageCommand = new PreviousPageCommand(this);
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            SelectDocumentCommand = new RelayCommand<object>(SelectDocument);
        }

        public INavigationService NavigationService { get; }
        public ILanguageManager LanguageManager { get; }
        public ICommand LoadedCommand { get; }
        public ICommand UnloadedCommand { get; }
        public ICommand SelectDocumentCommand { get; }

        public DocumentBase SelectedDocumentBase
        {
            get => _selectedDocumentBase;
            set
            {
                // Upper-casing makes the match ignore case: an Extension of ".pdf" becomes ".PDF"
                // and only PdfVisibility turns Visible, while a null document or extension matches
                // no list and collapses all four.
                var extension = value?.Extension?.ToUpper();
                RichTextBoxVisibility = Show(extension, ".TXT", ".INI", ".DOC", ".DOCX", ".RTF", ".XML");
                ImageVisibility = Show(extension, ".BMP", ".JPG", ".PNG", ".GIF", ".TIF", ".TIFF");
                SpreadsheetVisibility = Show(extension, ".XLS", ".XLSX", ".CSV");
                PdfVisibility = Show(extension, ".PDF");
                // Raised after the viewers' visibilities, so the viewer that loads the document sees its own.
                SetProperty(ref _selectedDocumentBase, value);
            }
        }

        public RepxItem SelectedRepxItem { get => _selectedRepxItem; set => SetProperty(ref _selectedRepxItem, value); }
        public Visibility RichTextBoxVisibility { get => _richTextBoxVisibility; set => SetProperty(ref _richTextBoxVisibility, value); }
        public Visibility ImageVisibility { get => _imageVisibility; set => SetProperty(ref _imageVisibility, value); }
        public Visibility SpreadsheetVisibility { get => _spreadsheetVisibility; set => SetProperty(ref _spreadsheetVisibility, value); }
        public Visibility PdfVisibility { get => _pdfVisibility; set => SetProperty(ref _pdfVisibility, value); }

        /// <summary>
        /// Makes the shell's print button run the command, when the worker may print attachments
        /// (the selector, e.g. AttachmentPrinting).
        /// </summary>
        public void SetPrintCommand<T>(ICommand command, Func<WorkerPermissions, T> selector)
        {
            // A denied worker leaves the shell with a null command and a disabled button, so a
            // command set earlier by another screen does not stay active.
            var allowed = _userRepository.IsPermitted(selector, false);
            var shell = Ioc.Default.GetRequiredService<IShellViewModel>();
            shell.PrintCommand = allowed ? command : null;
            shell.IsPrinterEnabled = allowed;
        }

        /// <summary>
        /// Asks the worker how to print: Yes chooses a printer, No prints at once on the default
        /// one, Cancel prints nothing.
        /// </summary>
        public DialogResult AskForPrinterSelection()
        {
            return _dialogService.ShowDialog(new DialogParams
            {
                DialogButtons = DialogButtons.YesNoCancel,
                Text = LanguageManager.MainManager.HowToPrint,
                YesButtonText = LanguageManager.MainManager.ChoosePrinter,
                NoButtonText = LanguageManager.MainManager.QuickPrint
            });
        }

        private void Loaded()
        {
            // The screen starts from its first document; the previous one stays until now, so a
            // viewer handed to the printer list still holds it when the chosen printer prints.
            SelectedDocumentBase = null;
            SelectedRepxItem = null;
            // The kind chooses the query; the order and operation are whatever the order
            // repository has selected now, and a null order passes a null id to the service.
            var kind = _documentService.GetDocumentationForValue();
            var order = _orderRepository.SelectedOrder;
            var operation = _orderRepository.SelectedOperation;
            IEnumerable<object> items;
            switch (kind)
            {
                case GetDocumentationFor.Receipt:
                    items = _documentService.GetReceiptDocuments(order?.ReceiptID);
                    break;
                case GetDocumentationFor.Order:
                    items = _documentService.GetOrderDocuments(order?.ID);
                    break;
                // Without a selected operation this case does not match and control falls to
                // default, giving an empty list.
                case GetDocumentationFor.OperationTemplate when operation != null:
                    var operationId = operation.Operation?.Id;
                    var receiptOperationId = _documentService.GetReceiptOperationId();
                    // Attachments of the operation itself, of the order's operation and of the
                    // receipt's operation are joined; each null result becomes an empty list so
                    // Concat does not throw, and the joined sequence stays lazy until ToList
                    // below.
                    items = (_documentService.GetOperationDocuments(x => x.OperationId == operationId) ?? new List<DocumentBase>())
                        .Concat(_documentService.GetOrderOperationDocuments(x => x.OrderOperationId == operation.ID) ?? new List<DocumentBase>())
                        .Concat(_documentService.GetReceiptOperationDocuments(x => x.ReceiptOperationId == receiptOperationId) ?? new List<DocumentBase>());
                    break;
                case GetDocumentationFor.Repx:
                    items = _documentService.GetRepxDocuments();
                    break;
                default:
                    items = null;
                    break;
            }

            // ToList runs the queries once, so the count used for paging and the items shown come
            // from the same snapshot; a null result gives an empty list and an empty screen.
            var list = (items ?? new List<object>()).ToList();
            // A new CollectionViewSource on each load, so the Filter handler added below is
            // attached once per instance rather than piling up.
            ViewList = new CollectionViewSource { Source = list };
            CurrentPage = 1;
            ItemPerPage = 8;
            TotalPages = CalculateTotalPages(list.Count);
            ViewList.Filter += View_Filter;
            PreviousPageEnabled = false;
            NextPageCommand.CanExecute(null);
            // On an empty list this passes null: all viewers collapse, no template is selected,
            // and the shell's print button is cleared.
            SelectDocument(list.FirstOrDefault());
        }

        private void Unloaded()
        {
            // Leaving the screen removes its print command from the shell, so the shared print
            // button cannot print this screen's document from another screen.
            ClearPrintCommand();
        }

        private void SelectDocument(object item)
        {
            // This assignment sets the visibilities first, so the check below sees the viewers for
            // the new item; e.g. a .PDF attachment leaves the print command as it is, while an
            // extension in no list, such as .ZIP, clears it.
            SelectedDocumentBase = item as DocumentBase;
            SelectedRepxItem = item as RepxItem;
            if (SelectedRepxItem != null)
                SetPrintCommand(new RelayCommand(PrintRepx), x => x.ProductLabelPrinting);
            // An attachment that no viewer shows has nothing to print; the viewers set their own command.
            else if (new[] { RichTextBoxVisibility, ImageVisibility, SpreadsheetVisibility, PdfVisibility }.All(x => x != Visibility.Visible))
                ClearPrintCommand();
        }

        /// <summary>
        /// Resets the shared print button to its empty, disabled state.
        /// </summary>
        private static void ClearPrintCommand()
        {
            var shell = Ioc.Default.GetRequiredService<IShellViewModel>();
            shell.PrintCommand = null;
            shell.IsPrinterEnabled = false;
        }

        /// <summary>
        /// Prints the chosen label template, on a printer the worker chooses or at once.
        /// </summary>
        private async void PrintRepx()
        {
            // Taken before the dialog and the await, so the template printed is the one chosen
            // when printing started.
            var repx = SelectedRepxItem;
            // The No path prints through the income inventory screen's PrinterSelectedCommand,
            // resolved from the Ioc container.
            var printerSelected = Ioc.Default.GetRequiredService<IncomeInventoryViewModel>().PrinterSelectedCommand;
            var defaultPrinter = new PrinterSettings();
            switch (AskForPrinterSelection())
            {
                case DialogResult.Yes:
                    // The default printer is listed first with its own default flag, and the loop
                    // skips its name so it is not listed twice.
                    var printers = new List<RepxPrinterOption> { new RepxPrinterOption(repx, defaultPrinter.PrinterName, defaultPrinter.IsDefaultPrinter) };
                    foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
                    {
                        if (installedPrinter != defaultPrinter.PrinterName)
                            printers.Add(new RepxPrinterOption(repx, installedPrinter, false));
                    }

                    // Captured before navigating, so the selection view's return delegate, which
                    // ignores its argument, leads back to this screen.
                    var returnView = NavigationService.SelectedView;
                    await NavigationService.ShowSelectionView<RepxPrinterOption>(new SelectionParam(_ => returnView)
                    {
                        ItemSource = printers,
                        SelectionButtonTemplate = Application.Current.FindResource("PrinterSelectionDataTemplate") as DataTemplate
                    }, true, true);
                    break;
                case DialogResult.No:
                    // Quick print: the default printer, marked as default, with no list shown.
                    printerSelected.Execute(new RepxPrinterOption(repx, defaultPrinter.PrinterName, true));
                    break;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match, which is why the setter upper-cases the extension first; a
        /// null extension matches nothing and gives Collapsed.
        /// </summary>
        private static Visibility Show(string extension, params string[] extensions)
        {
            return extensions.Contains(extension) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
