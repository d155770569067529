/*
 * Lists the income documents of the selected order that can still be corrected, paged 14 per page,
 * and passes the chosen one to the income correction screen. Loaded queries BomService and keeps
 * the documents whose quantity after correction is unknown or positive. It then lets the service
 * compute the quantities after correction for those documents and sets up the paged view.
 * SelectItem stores the choice on an IncomeCorrectionInventoryViewModel obtained from the
 * container and navigates back.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common.PaginationBase;
using Lorvomex.MF.Reports.Common.PaginationBase.Commands;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Views.Views.Inventory.Other;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory.Other;
public class IncomeDocumentToCorrectSelectionViewModel : PageViewModelBase
{
    private readonly INavigationService _navigationService;

    public IncomeDocumentToCorrectSelectionView View;
    public IBomService BomService { get; }
    public IOrderRepository OrderRepository { get; }
    public IncomeDocumentToCorrectSelectionViewModel(INavigationService navigationService, IBomService bomService, IOrderRepository orderRepository)
    {
        _navigationService = navigationService;
        this.BomService = bomService;
        OrderRepository = orderRepository;

        // Paging starts on the first page, so going back stays disabled until the page changes.
        NextPageCommand = new NextPageCommand(this);
        PreviousPageCommand = new PreviousPageCommand(this);
        PreviousPageEnabled = false;
        LoadedCommand = new AsyncRelayCommand(Loaded);
        SelectItemCommand = new RelayCommand<object>(SelectItem);
    }
    public ICommand LoadedCommand { get; set; }
    public ICommand SelectItemCommand { get; set; }

    private async Task Loaded()
    {
        // Keeps a document when QtyAfterCorrection is null or greater than zero, and drops it when
        // the value is zero or negative.
        var filterInventoryDocuments = BomService.GetIncomeDocumentForCorrection(OrderRepository.SelectedOrder.ID)
            .Where(x => x.QtyAfterCorrection is null or > 0).ToList();
        BomService.GetQuantityAfterCorrection(filterInventoryDocuments);

        ViewList.Source = new ObservableCollection<InventoryDocumentDTO>(filterInventoryDocuments);
        CurrentPage = 1;
        ItemPerPage = 14;
        TotalPages = CalculateTotalPages(filterInventoryDocuments.Count());
        ViewList.Filter += View_Filter;
        PreviousPageEnabled = default;
        NextPageCommand.CanExecute(default);

    }

    /// <summary>
    /// Ignores anything that is not an InventoryDocumentDTO. The return command is executed with
    /// default, which is null.
    /// </summary>
    private void SelectItem(object arg)
    {
        if (arg is InventoryDocumentDTO dataGridItem)
        {
            // The document reaches the correction screen only if the container returns the same
            // view model instance that the screen uses.
            Ioc.Default.GetRequiredService<IncomeCorrectionInventoryViewModel>().SelectedDocument = dataGridItem;
            _navigationService.ReturnCommand.Execute(default);
        }
    }
}
