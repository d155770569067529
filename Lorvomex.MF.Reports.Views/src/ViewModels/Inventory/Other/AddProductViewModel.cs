/*
 * Lets the user pick a product to attach to the bill of materials of the currently selected order.
 * Loaded fills Products with candidates the order does not already use, then sizes the margins and
 * the search panel from the keyboard and mouse settings. Choosing an item runs AddProduct, which
 * asks the BOM repository whether the attach is allowed and then opens a quantity dialog. The
 * dialog's callback performs the attach and navigates back. Every step reads the order from
 * _orderRepository.SelectedOrder, and Loaded does not check it for null, so an order must be
 * selected before the view loads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Sage.PL.Reports.DialogBox.Services;
using Sage.PL.Reports.Keyboard.Interfaces;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.ILocator;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.DialogBox;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Views.Views.Inventory.Other;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.Inventory.Other;
public class AddProductViewModel : ObservableObject
{
    private readonly IBomRepository _bomRepository;
    private readonly IOrderRepository _orderRepository;
    private readonly IProductsRepository _productsRepository;
    private readonly Sage.PL.Reports.Keyboard.Interfaces.INumericKeyboardServices _numericKeyboardServices;
    private readonly Interface.IDialogBox.IDialogService _dialogService;
    private readonly INavigationService _navigationService;
    private readonly IUserRepository _userRepository;
    public AddProductView View;
    /// <summary>
    /// Both margins start at 5 on every side until Loaded replaces them from the settings.
    /// </summary>
    private Thickness _gridMargin = new Thickness(5);
    private Thickness _buttonMargin = new Thickness(5);
    private double _searchPanelHeight;

    private ObservableCollection<ProductionInventoryItem> _products;
    public ICommand LoadedCommand { get; set; }
    public ICommand UnloadedCommand { get; set; }
    public ICommand AddProductCommand { get; set; }
    public ICommand OpenKeyboardCommand { get; set; }
    public IKeyboardServices KeyboardServices { get; }
    public ISettingsService SettingsService { get; }
    public ILanguageManager LanguageManager { get; }

    public Thickness GridMargin
    {
        get => _gridMargin;
        set
        {
            _gridMargin = value;
            OnPropertyChanged();
        }
    }
    public Thickness ButtonMargin
    {
        get => _buttonMargin;
        set
        {
            _buttonMargin = value;
            OnPropertyChanged();
        }
    }


    public double SearchPanelHeight
    {
        get => _searchPanelHeight;
        set
        {
            _searchPanelHeight = value;
            OnPropertyChanged();
        }
    }

    public AddProductViewModel(IProductsRepository productsRepository, IKeyboardServices keyboardServices, ISettingsService settingsService,
        IBomRepository bomRepository, IOrderRepository orderRepository, ILanguageManager languageManager,
        Sage.PL.Reports.Keyboard.Interfaces.INumericKeyboardServices numericKeyboardServices, Interface.IDialogBox.IDialogService dialogService, INavigationService navigationService, IUserRepository userRepository)
    {
        _orderRepository = orderRepository;
        _bomRepository = bomRepository;
        SettingsService = settingsService;
        LanguageManager = languageManager;
        KeyboardServices = keyboardServices;
        _productsRepository = productsRepository;
        _numericKeyboardServices = numericKeyboardServices;
        _navigationService = navigationService;
        _userRepository = userRepository;
        LoadedCommand = new RelayCommand(Loaded);
        UnloadedCommand = new RelayCommand(Unloaded);
        AddProductCommand = new RelayCommand<object>(AddProduct);
        _dialogService = dialogService;
        OpenKeyboardCommand = new RelayCommand(() => { KeyboardServices.ShowKeyboard(); });
    }


    /// <summary>
    /// Loaded replaces the whole collection, and the setter raises change notification so the bound
    /// list picks up the new instance.
    /// </summary>
    public ObservableCollection<ProductionInventoryItem> Products
    {
        get => _products;
        set
        {
            _products = value;
            OnPropertyChanged();
        }
    }

    public void Loaded()
    {
        // Collects the HMIDs of products already in the order's BOM items, skipping items without
        // a product. For example, BOM products 3 and 7 with order product 9 drop 3, 7 and 9 from
        // the candidates but keep product 5.
        var idList = _orderRepository.SelectedOrder.BomItems.Where(x => x.Product != null).Select(c => c.Product.HMID);
        Products = new ObservableCollection<ProductionInventoryItem>(_productsRepository.GetProductsQueryable(x => !idList.Contains(x.HMID) && x.HMID != _orderRepository.SelectedOrder.ProductView.HMID));

        // Without an external keyboard the on-screen keyboard is shown, and the 280 bottom margin
        // keeps the grid above it.
        if (SettingsService.GetSettingWorkWithExternalKeyboard())
        {
            GridMargin = new Thickness(5);
        }
        else
        {
            GridMargin = new Thickness { Left = 5, Right = 5, Bottom = 280, Top = 0 };
            KeyboardServices.ShowKeyboard();
        }

        // Mouse mode uses a 50-high search panel and tight button margins. Touch mode uses a
        // 70-high panel and wider margins around the buttons.
        if (SettingsService.GetSettingWorkWithMouse())
        {
            SearchPanelHeight = 50;
            ButtonMargin = new Thickness(3);
        }
        else
        {
            SearchPanelHeight = 70;
            ButtonMargin = new Thickness(25, 20, 25, 20);
        }
    }

    /// <summary>
    /// Closes whichever keyboard is still open so that neither stays on screen after the view is
    /// gone.
    /// </summary>
    private void Unloaded()
    {
        if (KeyboardServices.IsKeyboardOpen)
            KeyboardServices.CloseKeyboard();
        if (_numericKeyboardServices.IsNumericKeyboardOpen)
            _numericKeyboardServices.Close();

    }

    /// <summary>
    /// Does nothing unless the argument is a ProductionInventoryItem and an order is selected. If
    /// CanAttachProductToOrderBom returns false, the click is ignored without any message.
    /// </summary>
    private void AddProduct(object arg)
    {
        if (arg is ProductionInventoryItem productionInventoryItem && _orderRepository.SelectedOrder != null)
        {
            var addProductToBomResult = _bomRepository.CanAttachProductToOrderBom(_orderRepository.SelectedOrder.ID, productionInventoryItem.HMID);
            if (addProductToBomResult)
            {
                // Closes the text keyboard before the quantity dialog opens, because that dialog
                // is given the numeric keyboard command instead.
                KeyboardServices.CloseKeyboard();
                ShowAttachProductDialog(_orderRepository.SelectedOrder.ID, productionInventoryItem.HMID);
            }

        }

    }
    private void ShowAttachProductDialog(int orderId, int productId)
    {
        // Reuses the first BOM item of the order that is in the New state, or creates one and adds
        // it, so each call creates at most one new item.
        var newBomItem = _orderRepository.SelectedOrder.BomItems.FirstOrDefault(x => x.BomItemState == BomItemState.New);
        if (newBomItem == null)
        {
            newBomItem = new BomItem { BomItemState = BomItemState.New };
            _orderRepository.SelectedOrder.BomItems.Add(newBomItem);
        }


        // Runs only when the dialog hands back a ReturnParameters. Text that does not parse as a
        // double gives a quantity of 0: "12" gives 12 and "abc" gives 0.
        var operation = new RelayCommand<object>((x) =>
        {
            if (x is ReturnParameters result)
            {
                double qtyToInputToProduct = 0;
                if (double.TryParse(result.TextValue, out double qtyResult))
                {
                    qtyToInputToProduct = qtyResult;
                }
                // AttachProduct returns a pair, where Item1 is success and Item2 is the message
                // shown on failure. The user code is null when no user is selected. Navigation
                // back happens whether or not the attach succeeded.
                var attachResult = _bomRepository.AttachProduct(orderId, productId, newBomItem, qtyToInputToProduct, _userRepository.SelectedUser?.Code);
                if (!attachResult.Item1)
                    _dialogService.ShowMessage(attachResult.Item2);
                _navigationService.ReturnCommand.Execute(true);
            }
        });
        // The dialog receives the attach callback, the numeric keyboard command and the focus
        // command to use while the quantity is edited.
        _dialogService.ShowDialogForProperty(new DialogParams { DialogButtons = DialogButtons.YesNo, YesButtonText = "Ok", TextLength = 7, WindowMargin = new Thickness { Right = 1000, Bottom = 1000 }, LabelVisibility = Visibility.Visible,
            LabelText = LanguageManager.CommonManager.QuantityToGet
        }, operation, _numericKeyboardServices.ShowNumericKeyboardCommand, KeyboardServices.SetFocusedControlCommand);

    }
}
