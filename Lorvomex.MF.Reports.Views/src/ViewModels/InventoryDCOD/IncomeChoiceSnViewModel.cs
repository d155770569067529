/*
 * Drives a screen that lists the serial numbers of the currently selected order and sends the
 * chosen one to either the receipt screen or the receipt-correction screen. On load it fetches the
 * serials, marks each one available or not under the rule for the current mode, puts available
 * ones first, and wraps them in a CollectionViewSource that is filtered by the search text. Item
 * sizes are computed from the attached view's actual size, so View must be assigned, and
 * IsCorrectionView set, before Loaded runs. Picking a serial hands it to the target view model and
 * then switches the view.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    public class IncomeChoiceSnViewModel : ObservableObject
    {
        private readonly IOrderRepository _orderRepository;
        private readonly INavigationService _navigationService;
        private readonly IKeyboardServices _keyboardServices;
        private readonly IOrderBomServices _orderBomServices;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Assigned from outside the view model; CalcWidth and CalcHeight read its ActualWidth and
        /// GridItem, so it must be set before Loaded or ChangeColumnCount runs.
        /// </summary>
        public IncomeChoiceSnView View;

        /// <summary>
        /// Read at load time to choose the availability rule and the header text, and again on
        /// selection to choose the destination screen.
        /// </summary>
        public bool IsCorrectionView;

        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand ChangeColumnCountCommand { get; set; }
        public ICommand OpenConfigCommand { get; set; }
        public ICommand ShowKeyboardCommand { get; set; }
        public ICommand GoToIncomeInventoryViewCommand { get; set; }

        private double _widthItemInList;
        private double _heightItemInList;
        private bool _isConfigOpen;
        private bool _isEnabledView;
        private string _changeTextSearch;
        private string _textHeaderInfo;

        private CollectionViewSource _numberSerialCollection { get; set; }
        public CollectionViewSource NumberSerialCollection { get => _numberSerialCollection; set { _numberSerialCollection = value; OnPropertyChanged(nameof(NumberSerialCollection)); } }
        public double WidthItemInList { get => _widthItemInList; set { _widthItemInList = value; OnPropertyChanged(nameof(WidthItemInList)); } }
        public double HeightItemInList { get => _heightItemInList; set { _heightItemInList = value; OnPropertyChanged(nameof(HeightItemInList)); } }
        public bool IsConfigOpen { get => _isConfigOpen; set { _isConfigOpen = value; OnPropertyChanged(nameof(IsConfigOpen)); } }
        public bool IsEnabledView { get => _isEnabledView; set { _isEnabledView = value; OnPropertyChanged(nameof(IsEnabledView)); } }
        /// <summary>
        /// Refreshing the view re-runs SerialNumberFilter on every item, so the list narrows as the
        /// text changes; this relies on Loaded having already created NumberSerialCollection.
        /// </summary>
        public string ChangeTextSearch { get => _changeTextSearch; set { _changeTextSearch = value; NumberSerialCollection.View.Refresh(); OnPropertyChanged(nameof(ChangeTextSearch)); } }
        public string TextHeaderInfo { get => _textHeaderInfo; set { _textHeaderInfo = value; OnPropertyChanged(nameof(TextHeaderInfo)); } }

        public IncomeChoiceSnViewModel(IOrderRepository orderRepository,
                                       INavigationService navigationService,
                                       IKeyboardServices keyboardServices,
                                       IOrderBomServices orderBomServices,
                                       IDialogService dialogService)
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
            GoToIncomeInventoryViewCommand = new RelayCommand<object>(GoToIncomeInventoryView);
        }

        private void Loaded()
        {
            // Replaces the navigation service's return action on every load, so the back action
            // from this screen opens GetOrderBomView.
            _navigationService.ReturnCommand = new RelayCommand(() => { _navigationService.SetViewCommand.Execute("GetOrderBomView"); });

            // The success flag from loading decides whether SetConfigurationView enables the
            // screen or shows the empty state.
            SetConfigurationView(SetDataFromApi());
        }

        private void Unloaded()
        {
            if (_keyboardServices.IsKeyboardOpen) _keyboardServices.CloseKeyboard();
        }

        private void ChangeColumnCount(object arg)
        {
            // The view passes the column count as a string, for example "3"; a non-string or
            // non-numeric argument leaves the width unchanged.
            if (arg is string columnCount && int.TryParse(columnCount, out int value)) WidthItemInList = CalcWidth(value);
        }

        private void OpenConfig()
        {
            IsConfigOpen = !IsConfigOpen;
        }

        private void ShowKeyboard()
        {
            _keyboardServices.ShowKeyboard();
        }

        private void GoToIncomeInventoryView(object arg)
        {
            // The serial is handed to the target view model obtained from the container before the
            // view is switched, because that view model's load step reads NumberSerial.
            if (arg is NumberSerial item)
            {
                if (IsCorrectionView)
                {
                    IncomeCorrectionInventoryViewModel vm = Ioc.Default.GetRequiredService<IncomeCorrectionInventoryViewModel>();
                    vm.NumberSerial = item;
                    _navigationService.SetViewCommand.Execute("IncomeCorrectionInventoryView");
                }
                else 
                {
                    IncomeInventoryViewModel vm = Ioc.Default.GetRequiredService<IncomeInventoryViewModel>();
                    vm.NumberSerial = item;
                    _navigationService.SetViewCommand.Execute("IncomeInventoryView");
                }
            }
        }

        private bool SetDataFromApi()
        {
            // A fresh source with the filter attached is built on every load, so the list from an
            // earlier order is not kept.
            NumberSerialCollection = new CollectionViewSource();
            NumberSerialCollection.Filter += SerialNumberFilter;

            IEnumerable<NumberSerial> result = _orderBomServices.GetNumberSerial(_orderRepository.SelectedOrder.ID);

            // A null result shows an error message and reports failure; an empty result still
            // counts as success.
            if (result is null)
            {
                _dialogService.ShowMessage("Błąd łądowania danych");
                return false;
            }
            else
            {
                foreach (var item in result ?? new List<NumberSerial>())
                {
                    if (!IsCorrectionView)
                    {
                        // In receipt mode a serial stays available while less has been made than
                        // planned, for example planned 5 and made 5 gives unavailable.
                        if (item.QtyMaked >= item.QtyPlanned) item.IsAvailable = false; else item.IsAvailable = true;
                    }
                    else
                    {
                        // In correction mode a serial is available only if some quantity has been
                        // made, because there is nothing to correct at zero.
                        if (item.QtyMaked is 0m) item.IsAvailable = false; else item.IsAvailable = true;
                    }
                }
                // Descending order on a bool puts true first; because LINQ ordering is stable,
                // serials keep their original order within each group.
                result = result.OrderByDescending(x => x.IsAvailable);
                NumberSerialCollection.Source = new ObservableCollection<NumberSerial>(result);
                return true;
            }
        }

        private void SetConfigurationView(bool isCorrectLoadData)
        {
            // Every load resets the layout to a closed configuration panel, two columns and four
            // rows, whatever the user chose before.
            IsConfigOpen = false;
            WidthItemInList = CalcWidth(2);
            HeightItemInList = CalcHeight(4);

            // On failure the list is replaced with an empty collection and the screen is disabled,
            // so nothing can be picked.
            if (!isCorrectLoadData)
            {
                IsEnabledView = false;
                NumberSerialCollection.Source = new ObservableCollection<NumberSerial>();
                TextHeaderInfo = "Brak numerów do wyboru";
            }
            else
            {
                IsEnabledView = true;
                if (IsCorrectionView) TextHeaderInfo = $"Dla zlecenia: {_orderRepository?.SelectedOrder?.DocNumber} wybierz numer dla którego chcesz dokonać korekty przyjęcia";
                else TextHeaderInfo = $"Dla zlecenia: {_orderRepository?.SelectedOrder?.DocNumber} wybierz numer dla którego chcesz dokonać przyjęcie";
            }
        }

        /// <summary>
        /// Subtracts 100 and 10 for each gap between columns, divides, then truncates to a whole
        /// number; for example, a width of 1000 with 2 columns gives (1000 - 100 - 10) / 2 = 445.
        /// </summary>
        private double CalcWidth(int columnCount) => (int)((View.ActualWidth - (100) - ((columnCount - 1) * 10)) / columnCount);
        /// <summary>
        /// Adds 28, subtracts 10 per gap between rows, and truncates; for example, a grid 600 high
        /// with 4 rows gives (600 + 28 - 30) / 4 = 149.5, stored as 149.
        /// </summary>
        private double CalcHeight(int rowCount) => (int)((View.GridItem.ActualHeight + 28 - ((rowCount - 1) * 10)) / rowCount);

        /// <summary>
        /// Accepts everything when the search is empty and any item that is not a NumberSerial;
        /// otherwise it matches case-insensitively anywhere in Number, so "ab" matches "XAB12".
        /// </summary>
        private void SerialNumberFilter(object sender, FilterEventArgs e)
        {
            if (string.IsNullOrEmpty(ChangeTextSearch))
            {
                e.Accepted = true;
                return;
            }
            if (e.Item is not NumberSerial numberSerial) 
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
