/*
 * Backs a paged list of serial numbers for the currently selected order, from which the user picks
 * which ones to print as labels. On load, it points the navigation return action at the order BOM
 * view, registers a print command on the shell view model, and fills the inherited ViewList and
 * paging state from the order BOM service. On unload, it removes the print command and clears the
 * title. Selection lives on each NumberSerial's IsSelected flag, which SelectItem toggles one item
 * at a time and CheckAll sets for all items together.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.Services.Interfaces.Printing;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Common.PaginationBase;
using Lorvomex.MF.Reports.Common.PaginationBase.Commands;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD.Other;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD.Other
{
    public class SerialNumberToPrintSelectionViewModel : PageViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IProductLabelPrintingService _productLabelPrintingService;
        private readonly IOrderBomServices _orderBomServices;
        private readonly IOrderRepository _orderRepository;
        private readonly ILanguageManager _languageManager;
        public SerialNumberToPrintSelectionView View;

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }

        public ICommand SelectItemCommand { get; set; }

        public ICommand CheckAllCommand { get; set; }

        /// <summary>
        /// Holds the last state applied by CheckAll, not whether every item is actually selected;
        /// individual toggles do not update it.
        /// </summary>
        private bool _checkAll = false;

        public SerialNumberToPrintSelectionViewModel(INavigationService navigationService, IDialogService dialogService,
            IProductLabelPrintingService productLabelPrintingService, ILanguageManager languageManager, IOrderBomServices orderBomServices,
            IOrderRepository orderRepository)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _productLabelPrintingService = productLabelPrintingService;
            _orderBomServices = orderBomServices;
            _orderRepository = orderRepository;
            _languageManager = languageManager;

            NextPageCommand = new NextPageCommand(this);
            PreviousPageCommand = new PreviousPageCommand(this);

            // The list always opens on page 1, so going back is disabled from the start.
            PreviousPageEnabled = false;

            CheckAllCommand = new RelayCommand(CheckAll);
            LoadedCommand = new RelayCommand(Loaded);
            SelectItemCommand = new RelayCommand<object>(SelectItem);
            UnloadedCommand = new RelayCommand(Unloaded);
        }

        private void Loaded()
        {
            try
            {
                // The shell's return action now leads back to the order BOM view for as long as
                // this page is the one that set it.
                _navigationService.ReturnCommand = new RelayCommand(() =>
                {
                    _navigationService.SetViewCommand.Execute("GetOrderBomView");
                });

                IShellViewModel vm = Ioc.Default.GetService<IShellViewModel>()!;

                // The lambda reads ViewList.Source only when print is pressed. It hands the
                // service the collection loaded below, with each item's IsSelected state as it is
                // at that moment.
                vm.PrintCommand = new RelayCommand(() => _productLabelPrintingService.PrintSerialNumbersLabel(ViewList.Source));
                vm.IsPrinterEnabled = true;
                // Reset so the first CheckAll after entering the page selects every item.
                _checkAll = false;
                _navigationService.Title = _languageManager.MainManager.SerialNumberToPrintSelection;

                // With the null-forgiving operator, a missing selected order throws here. The
                // catch below turns that into the generic error message.
                var numberSerials = _orderBomServices.GetNumberSerial(_orderRepository.SelectedOrder!.ID);
                // A null result shows a fixed message and returns. The return action and print
                // command registered above stay in place, but the list is not filled.
                if (numberSerials is null)
                {
                    _dialogService.ShowMessage("Błąd łądowania danych");
                    return;
                }
                ViewList.Source = new ObservableCollection<NumberSerial>(numberSerials);
                CurrentPage = 1;
                // The page size is set before TotalPages is computed, since the page count depends
                // on it together with the total item count.
                ItemPerPage = 14;

                TotalPages = CalculateTotalPages(numberSerials.Count());

                ViewList.Filter += View_Filter;

                PreviousPageEnabled = false;
                NextPageCommand.CanExecute(null);
            }
            catch
            {
                _dialogService.ShowMessage(_languageManager.CommonManager.Error);
            }
        }

        /// <summary>
        /// Reverses the shell changes made in Loaded, so no other page inherits this page's print
        /// command or title.
        /// </summary>
        private void Unloaded()
        {
            _navigationService.Title = "";
            IShellViewModel vm = Ioc.Default.GetService<IShellViewModel>()!;

            vm.PrintCommand = null;
            vm.IsPrinterEnabled = false;
        }

        /// <summary>
        /// Applies to every item in the source, not only the visible page. For example, the first
        /// call selects all items, and the second clears all of them, even if items were toggled
        /// one by one in between.
        /// </summary>
        private void CheckAll()
        {
            _checkAll = !_checkAll;
            if (ViewList.Source is IEnumerable<NumberSerial> serials)
            {
                foreach (NumberSerial ns in serials)
                    ns.IsSelected = _checkAll;
            }
        }

        /// <summary>
        /// Arguments that are not a NumberSerial are ignored. A toggle here leaves _checkAll as it
        /// was.
        /// </summary>
        private void SelectItem(object arg)
        {
            if (arg is NumberSerial numberSerial)
            {
                numberSerial.IsSelected = !numberSerial.IsSelected;
            }
        }
    }
}
