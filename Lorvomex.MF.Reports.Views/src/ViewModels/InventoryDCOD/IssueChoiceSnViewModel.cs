/*
 * Lets the user pick one serial number of the selected order from a searchable grid of tiles, then
 * passes that choice to either the issue screen or the issue-correction screen. When the view
 * loads, it sets the navigation return command, fetches the serial numbers through the BOM service
 * and sizes the tiles from the attached view's current size, so View must be assigned before
 * Loaded runs. IsCorrectionView is set from outside and decides which serial numbers are listed,
 * the header text and the target screen. Each change to the search text refreshes the collection
 * view, which runs the filter again on every item.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;
using Sage.PL.Reports.Keyboard.Interfaces;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    public class IssueChoiceSnViewModel : ObservableObject
    {

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand ChangeColumnCountCommand { get; set; }
        public ICommand OpenConfigCommand { get; set; }
        public ICommand ShowKeyboardCommand { get; set; }
        public ICommand GoToIssueInventoryViewCommand { get; set; }
        private readonly IOrderRepository _orderRepository;
        private readonly INavigationService _navigationService;
        private readonly IKeyboardServices _keyboardServices;
        private readonly IOrderBomServices _orderBomServices;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Read by CalcWidth and CalcHeight, so it must be set before Loaded or ChangeColumnCount
        /// runs, or those calls throw a NullReferenceException.
        /// </summary>
        public IssueChoiceSnView View;
        public bool IsCorrectionView;

        public IssueChoiceSnViewModel(IOrderRepository orderRepository, INavigationService navigationService, IKeyboardServices keyboardServices, IOrderBomServices orderBomServices, IDialogService dialogService)
        {
            _orderRepository = orderRepository;
            _navigationService = navigationService;
            _keyboardServices = keyboardServices;
            _orderBomServices = orderBomServices;
            _dialogService = dialogService;
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            ChangeColumnCountCommand = new RelayCommand<object>(ChangeColumnCount);
            OpenConfigCommand = new RelayCommand(OpenConfig);
            ShowKeyboardCommand = new RelayCommand(ShowKeyboard);
            GoToIssueInventoryViewCommand = new RelayCommand<object>(GoToIssueInventoryView);
        }

        private CollectionViewSource _numberSerialCollection { get; set; }
        public CollectionViewSource NumberSerialCollection
        {
            get => _numberSerialCollection;
            set
            {
                _numberSerialCollection = value;
                OnPropertyChanged(nameof(NumberSerialCollection));
            }
        }

        private double _widthItemInList;
        public double WidthItemInList
        {
            get => _widthItemInList;
            set
            {
                _widthItemInList = value;
                OnPropertyChanged(nameof(WidthItemInList));
            }
        }

        private double _heightItemInList;
        public double HeightItemInList
        {
            get => _heightItemInList;
            set
            {
                _heightItemInList = value;
                OnPropertyChanged(nameof(HeightItemInList));
            }
        }

        private bool _isConfigOpen;
        public bool IsConfigOpen
        {
            get => _isConfigOpen;
            set
            {
                _isConfigOpen = value;
                OnPropertyChanged(nameof(IsConfigOpen));
            }
        }

        private bool _isEnabledView;
        public bool IsEnabledView
        {
            get => _isEnabledView;
            set
            {
                _isEnabledView = value;
                OnPropertyChanged(nameof(IsEnabledView));
            }
        }

        private string _changeTextSearch;
        public string ChangeTextSearch
        {
            get => _changeTextSearch;
            set
            {
                _changeTextSearch = value;
                // Refresh applies SerialNumberFilter again to each item; NumberSerialCollection is
                // only created in SetDataFromApi, so setting this before the first load throws.
                NumberSerialCollection.View.Refresh();
                OnPropertyChanged(nameof(ChangeTextSearch));
            }
        }

        private string _textHeaderInfo;
        public string TextHeaderInfo
        {
            get => _textHeaderInfo;
            set
            {
                _textHeaderInfo = value;
                OnPropertyChanged(nameof(TextHeaderInfo));
            }
        }

        private void Loaded()
        {
            // Replaces the shared return command on every load, so going back from here opens the
            // order BOM view.
            _navigationService.ReturnCommand = new RelayCommand(() => { _navigationService.SetViewCommand.Execute("GetOrderBomView"); });
            // SetDataFromApi returns false only when the fetch fails, and SetConfigurationView
            // then shows the disabled, empty state.
            SetConfigurationView(SetDataFromApi());
        }

        private void Unloaded()
        {
            // Closes the on-screen keyboard only if it is open, so none is left showing after this
            // view is gone.
            if (_keyboardServices.IsKeyboardOpen) _keyboardServices.CloseKeyboard();
        }

        private void ChangeColumnCount(object arg)
        {
            // Non-string or non-numeric arguments are ignored and the width stays as it is; "3" on
            // a view 1000 wide gives (1000 - 100 - 20) / 3 = 293.33, stored as 293.
            if (arg is string columnCount && int.TryParse(columnCount, out var parseColumnCount)) WidthItemInList = CalcWidth(parseColumnCount);
        }

        private void OpenConfig()
        {
            IsConfigOpen = !IsConfigOpen;
        }

        private void ShowKeyboard()
        {
            _keyboardServices.ShowKeyboard();
        }

        private void GoToIssueInventoryView(object arg)
        {
            // Ignores anything that is not a NumberSerial or is not available; SetDataFromApi
            // marks every loaded item available.
            if (arg is NumberSerial numberSerial && numberSerial.IsAvailable)
            {
                if (IsCorrectionView)
                {
                    // The chosen serial is put on the target view model, taken from the container,
                    // before the navigation command runs.
                    IssueCorrectionInventoryViewModel issueCorrectionInventoryViewModel = Ioc.Default.GetRequiredService<IssueCorrectionInventoryViewModel>();
                    issueCorrectionInventoryViewModel.NumberSerial = numberSerial;
                    _navigationService.SetViewCommand.Execute("IssueCorrectionInventoryView");
                }
                else
                {
                    IssueInventoryViewModel issueInventoryViewModel = Ioc.Default.GetRequiredService<IssueInventoryViewModel>();
                    issueInventoryViewModel.NumberSerial = numberSerial;
                    _navigationService.SetViewCommand.Execute("IssueInventoryView");
                }
            }
        }

        private bool SetDataFromApi()
        {
            // A new source is built on every load and the filter is attached before any Source is
            // set; it is created even when the fetch fails, so SetConfigurationView can still give
            // it an empty Source.
            NumberSerialCollection = new CollectionViewSource();
            NumberSerialCollection.Filter += SerialNumberFilter;
            var numberSerialList = _orderBomServices.GetNumberSerial(_orderRepository.SelectedOrder.ID);
            // Only a null result counts as a load error: a message is shown and false is returned.
            // An empty list goes on as a successful load.
            if (numberSerialList == null)
            {
                _dialogService.ShowMessage("Błąd ładowania danych");
                return false;
            }

            foreach (var numberSerial in numberSerialList) numberSerial.IsAvailable = true;
            // Normal mode sorts ascending by QtyMaked. Correction mode keeps the service order and
            // keeps only serials that have at least one BOM item to return, with one service call
            // per serial.
            if (!IsCorrectionView) numberSerialList = numberSerialList.OrderBy(x => x.QtyMaked).ToList();
            else
            {
                numberSerialList = numberSerialList.Where(x => _orderBomServices.GetBomInfoToReturnBySerialNumberId(x.IdNumber).Count() > 0).ToList();
            }
            NumberSerialCollection.Source = numberSerialList.ToObservableCollection();
            return true;
        }

        /// <summary>
        /// Closes the config panel and sizes the tiles for two columns and four rows before the
        /// load result is checked, so both paths get the same layout.
        /// </summary>
        private void SetConfigurationView(bool isCorrectLoadData)
        {
            IsConfigOpen = false;
            WidthItemInList = CalcWidth(2);
            HeightItemInList = CalcHeight(4);
            if (!isCorrectLoadData)
            {
                IsEnabledView = false;
                // Gives the grid an empty collection and disables the view, so nothing can be
                // picked.
                NumberSerialCollection.Source = new System.Collections.ObjectModel.ObservableCollection<NumberSerial>();
                TextHeaderInfo = "Brak numerów do wyboru";
                return;
            }
            IsEnabledView = true;
            // The null-conditional chain leaves the order number out of the header, rather than
            // throwing, when no order is selected.
            if (IsCorrectionView) TextHeaderInfo = "Dla zlecenia: " + _orderRepository?.SelectedOrder?.DocNumber + " wybierz numer dla którego chcesz dokonać korekty pobrania";
            else TextHeaderInfo = "Dla zlecenia: " + _orderRepository?.SelectedOrder?.DocNumber + " wybierz numer dla którego chcesz dokonać pobrania";
        }

        /// <summary>
        /// Takes a fixed 100 margin and 10 for each gap between columns from the view width,
        /// divides by the column count and truncates; 1000 wide with 2 columns gives (1000 - 100 -
        /// 10) / 2 = 445.
        /// </summary>
        private double CalcWidth(int columnCount) => (int)((View.ActualWidth - 100 - (columnCount - 1) * 10) / columnCount);

        /// <summary>
        /// Adds 28 to the grid height, takes 10 for each gap between rows, divides by the row count
        /// and truncates; a grid 600 high with 4 rows gives (600 + 28 - 30) / 4 = 149.5, stored as
        /// 149.
        /// </summary>
        private double CalcHeight(int rowCount) => (int)((View.GridItem.ActualHeight + 28 - (rowCount - 1) * 10) / rowCount);

        /// <summary>
        /// An empty search accepts every item, and so does any item that is not a NumberSerial;
        /// otherwise the match is a case-insensitive substring test done by upper-casing both
        /// sides, so "ab" accepts "XAB12".
        /// </summary>
        private void SerialNumberFilter(object sender, FilterEventArgs e)
        {
            if (string.IsNullOrEmpty(ChangeTextSearch))
            {
                e.Accepted = true;
                return;
            }
            if (!(e.Item is NumberSerial numberSerial))
            {
                e.Accepted = true;
                return;
            }
            if (numberSerial.Number.ToUpper().Contains(ChangeTextSearch.ToUpper()))
            {
                e.Accepted = true;
                return;
            }
            e.Accepted = false;
        }
    }
}
