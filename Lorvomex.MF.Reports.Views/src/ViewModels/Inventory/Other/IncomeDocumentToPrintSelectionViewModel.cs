/*
 * Lets the user choose income documents of the selected order, or single deliveries for
 * serial-numbered products, and print product labels for them. While the page is loaded it
 * registers its print command with the shell view model and enables the printer button, and
 * unloading clears the title, the command and the button. Loaded fetches documents either by the
 * selected serial number or by serial-number type, computes quantities after correction, attaches
 * each document's deliveries and keeps documents whose quantity is unknown or positive. The
 * serial-number type decides whether selecting a document toggles it or opens its deliveries, and
 * CheckAll and printing act on whatever list ViewList.Source holds.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Services.Interfaces.Printing;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.PaginationBase;
using Lorvomex.MF.Reports.Common.PaginationBase.Commands;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Views.Views.Inventory.Other;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory.Other;

public class IncomeDocumentToPrintSelectionViewModel : PageViewModelBase
{
    private readonly INavigationService _navigationService;
    private readonly Interface.IDialogBox.IDialogService _dialogService;
    private readonly IProductLabelPrintingService _productLabelPrintingService;
    public IncomeDocumentToPrintSelectionView View;
    public IBomService BomService { get; }
    public IOrderRepository OrderRepository { get; }
    public ILanguageManager LanguageManager { get; }

    public IncomeDocumentToPrintSelectionViewModel(INavigationService navigationService, IBomService bomService, IOrderRepository orderRepository, Interface.IDialogBox.IDialogService dialogService, ILanguageManager languageManager,
        IProductLabelPrintingService productLabelPrintingService)
    {
        _navigationService = navigationService;
        _productLabelPrintingService = productLabelPrintingService;
        this.BomService = bomService;
        OrderRepository = orderRepository;
        _dialogService = dialogService;
        LanguageManager = languageManager;
        NextPageCommand = new NextPageCommand(this);
        PreviousPageCommand = new PreviousPageCommand(this);
        PreviousPageEnabled = false;
        CheckAllCommand = new RelayCommand(CheckAll);
        LoadedCommand = new RelayCommand(Loaded);
        SelectItemCommand = new RelayCommand<object>(SelectItem);
        // Undoes what Loaded set on the shell, so the print button stops pointing at this page's
        // command.
        UnloadedCommand = new RelayCommand(() =>
        {
            _navigationService.Title = "";
            var shellService = Ioc.Default.GetService<IShellViewModel>();
            shellService.PrintCommand = null;
            shellService.IsPrinterEnabled = false;
        });
        // Prints from ViewList.Source, which holds the documents or, after the user opens a
        // document, that document's deliveries.
        PrintProductForSelectedItemsCommand = new RelayCommand(() => _productLabelPrintingService.PrintProductsForSelectedItems(ViewList.Source));
    }
    /// <summary>
    /// Current state of the check-all toggle. It is reset to false on load and whenever a
    /// document's deliveries are opened.
    /// </summary>
    bool _checkAll;

    public ICommand LoadedCommand { get; set; }
    public ICommand UnloadedCommand { get; set; }
    public ICommand SelectItemCommand { get; set; }
    public ICommand CheckAllCommand { get; set; }
    public ICommand PrintProductForSelectedItemsCommand { get; set; }

    private void Loaded()
    {
        try
        {
            var shellService = Ioc.Default.GetService<IShellViewModel>();
            shellService.PrintCommand = PrintProductForSelectedItemsCommand;
            shellService.IsPrinterEnabled = true;
            _checkAll = false;

            // Both branches of the inner condition end the same way: SelectDocument when serial
            // numbers are enabled, otherwise ChooseYourDocuments, or an empty string when that is
            // null.
            _navigationService.Title = OrderRepository.SelectedOrder.EnableSerialNumbers == true ? OrderRepository.SelectedOrder.EnableSerialNumbers == true ? LanguageManager.CommonManager.SelectDocument 
                : LanguageManager.CommonManager.ChooseYourDocuments ?? ""
                : LanguageManager.CommonManager.ChooseYourDocuments ?? "";
            var typeSerialNumbersId = GetInfoAboutTypeSerialNumbers(OrderRepository.SelectedOrder.ID);

            List<InventoryDocumentDTO> documentList;
            // A selected serial number id is used only for orders with traceability or delivery
            // number reservation. Otherwise documents are fetched by serial-number type.
            if ((OrderRepository.SelectedOrder.Traceability || OrderRepository.SelectedOrder.ReservationOfOrderDeliveryNumber) && OrderRepository.SelectedNumberSerialId != null)
                documentList = BomService
                    .GetIncomeDocumentByTypeSerialNumberId(OrderRepository.SelectedOrder.ID,
                        OrderRepository.SelectedNumberSerialId.Value).ToList();
            else
                documentList = BomService
                    .GetIncomeDocumentByTypeSerialNumber(OrderRepository.SelectedOrder.ID,
                        typeSerialNumbersId).ToList();
            BomService.GetQuantityAfterCorrection(documentList);

            // Each delivery gets a back reference to its document, and the document gets its
            // deliveries, so SelectItem can switch the list to them without another query.
            foreach (var inventoryDocumentDto in documentList)
            {
                var deliveries = BomService.GetDeliveriesByRwDocumentPosition(inventoryDocumentDto.StockDocLineID);
                foreach (var deliveryDto in deliveries)
                {
                    deliveryDto.Document = inventoryDocumentDto;
                }
                inventoryDocumentDto.Deliveries = new ObservableCollection<Models.Delivery.DeliveryDTO>(deliveries);
            }

            // Filtering happens after deliveries are attached and keeps documents whose quantity
            // after correction is null or above zero.
            documentList = documentList.Where(c => c.QtyAfterCorrection is null or > 0).ToList();


            ViewList.Source = new ObservableCollection<InventoryDocumentDTO>(documentList);
            CurrentPage = 1;
            ItemPerPage = 14;
            TotalPages = CalculateTotalPages(documentList.Count());
            ViewList.Filter += View_Filter;
            PreviousPageEnabled = default;
            NextPageCommand.CanExecute(default);
        }
        catch
        {
            // Any failure during loading shows only the generic error text, without the details of
            // the exception.
            _dialogService.ShowMessage(LanguageManager.CommonManager.Error);
        }

    }
    private void CheckAll()
    {
        // Each call flips the toggle, so pressing twice selects everything and then clears it.
        _checkAll = !_checkAll;
        if (ViewList.Source is IEnumerable<InventoryDocumentDTO> documentDtos)
        {
            var serialNumberType = GetInfoAboutTypeSerialNumbers(OrderRepository.SelectedOrder.ID);
            // Documents are bulk-toggled only for type 0 or 2. For type 1 the document list is
            // left as it is and only the toggle flips.
            if (serialNumberType == 0 || serialNumberType == 2)
            Parallel.ForEach(documentDtos, dto => dto.IsSelected = _checkAll);
        }
        else if (ViewList.Source is ObservableCollection<Models.Delivery.DeliveryDTO> deliveryDtos)
        {
            // This branch handles the delivery list shown after a document is opened, and every
            // delivery takes the toggle value.
            foreach (var item in deliveryDtos)
            {
                item.IsSelected = _checkAll;
            }
        }
    }


    private void SelectItem(object arg)
    {
        if (arg is InventoryDocumentDTO dataGridItem)
        {
            // For type 1, the list is replaced by the document's deliveries starting on page one,
            // and Next is enabled only when there is more than one page.
            if (GetInfoAboutTypeSerialNumbers(OrderRepository.SelectedOrder.ID) == 1)
            {
                CurrentPage = 1;
                ViewList.Source = dataGridItem.Deliveries;
                TotalPages = CalculateTotalPages(dataGridItem.Deliveries.Count());
                if (TotalPages > 1)
                {
                    NextPageEnabled = true;
                }
                _navigationService.Title = LanguageManager.CommonManager.SelectADelivery ?? "";
                _checkAll = false;
            }
            else
            {
                // For the other types, a click simply toggles the document's selection.
                dataGridItem.IsSelected = !dataGridItem.IsSelected;
            }
        }
        // A click on a delivery toggles its selection.
        if (arg is Models.Delivery.DeliveryDTO deliveryItem)
        {
            deliveryItem.IsSelected = !deliveryItem.IsSelected;
        }
    }

    /// <summary>
    /// Maps the product flags from GetInfoAboutProduct to a type: neither flag gives 0, serial
    /// numbers only give 1 and lot numbers only give 2. With both flags set no branch matches, so
    /// the result stays 0.
    /// </summary>
    private int GetInfoAboutTypeSerialNumbers(int orderId)
    {
        var (enableSerialNumbers, enableLotNumbers) = _productLabelPrintingService.GetInfoAboutProduct(orderId);

        var typeSerialNumbers = 0;

        if (!enableSerialNumbers && !enableLotNumbers)
        {
            typeSerialNumbers = 0;
        }
        if (enableSerialNumbers && !enableLotNumbers)
        {
            typeSerialNumbers = 1;
        }
        if (!enableSerialNumbers && enableLotNumbers)
        {
            typeSerialNumbers = 2;
        }

        return typeSerialNumbers;
    }
}
