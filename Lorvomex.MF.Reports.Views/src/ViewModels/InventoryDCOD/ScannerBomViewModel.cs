/*
 * Lets a user release a quantity of one BOM item from a scanned delivery into a shared basket of
 * InfoToDocument lines. The caller fills View, NumberSerial, InfoToDocument, ShoppingCart and Step
 * before the view loads; Loaded takes a snapshot of the basket and opens the requested step. Step
 * 1 loads the BOM item and a delivery through IOrderBomServices, a Return in the scanner box
 * switches to the delivery whose code was scanned, and step 2 proposes the outstanding quantity.
 * Delivery.Qty is kept as what is left after the basket's lines for that delivery. Each accepted
 * change to QtyToRelease is passed to AddQty or SubQty, which shift the amount between
 * Delivery.Qty and the matching basket line.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Views.Views.InventoryDCOD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Lorvomex.MF.Reports.Views.ViewModels.InventoryDCOD
{
    /// <summary>
    /// Two-step dialog: step 1 loads the BOM item and its current delivery, step 2 takes a quantity
    /// for the scanned delivery. ShoppingCart is edited directly, and TmpShoppingCart holds copies
    /// of its entries from load so a cancel can put them back.
    /// </summary>
    public class ScannerBomViewModel : ObservableObject
    {
        #region Services
        private readonly IDialogService _dialogService;
        private readonly IOrderBomServices _orderBomServices;

        #endregion

        #region Views

        public ScannerBomView View;

        #endregion

        #region Commands

        public ICommand LoadedCommand { get; set; }

        public ICommand UnloadedCommand { get; set; }
        public ICommand CloseCommand { get; set; }


        public ICommand ClearSerachFiledCommand { get; set; }
        public ICommand ScannerTextChangedCommand { get; set; }
        public ICommand ChangeStepCommand { get; set; }
        public ICommand AddQtyCommand { get; set; }
        public ICommand SubQtyCommand { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Serial whose BOM entries step 1 searches; its IdOrder goes on new basket lines.
        /// </summary>
        public NumberSerial NumberSerial { get; set; }
        /// <summary>
        /// Basket line the dialog was opened for; its IdOrderBom picks the BOM item, and its
        /// IdDelivery picks the first delivery.
        /// </summary>
        public InfoToDocument InfoToDocument { get; set; }
        public List<InfoToDocument> ShoppingCart { get; set; }
        /// <summary>
        /// Filled in Loaded with copies of the basket entries; step 1, a cancel and a failed
        /// confirm all rebuild ShoppingCart from it.
        /// </summary>
        public List<InfoToDocument> TmpShoppingCart { get; set; }

        /// <summary>
        /// Set by the caller to choose the opening step (2 opens straight on the quantity); it
        /// raises no change notification.
        /// </summary>
        public int Step { get; set; }

        private StepForScannerBom _step1;
        public StepForScannerBom Step1
        {
            get => _step1;
            set
            {
                _step1 = value;
                OnPropertyChanged(nameof(Step1));
            }
        }

        private StepForScannerBom _step2;
        public StepForScannerBom Step2
        {
            get => _step2;
            set
            {
                _step2 = value;
                OnPropertyChanged(nameof(Step2));
            }
        }

        private String _changeTextSearch;

        public String ChangeTextSearch
        {
            get => _changeTextSearch;
            set
            {
                _changeTextSearch = value;
                OnPropertyChanged(nameof(ChangeTextSearch));
            }
        }

        private decimal _qtyToRelease;
        public decimal QtyToRelease
        {
            get => _qtyToRelease;
            set
            {
                // A change is taken only for a non-negative value while a delivery is loaded and
                // its remaining Qty is not negative. An increase must fit within Delivery.Qty, or
                // it is dropped without notification; a decrease is always taken. Example: with 3
                // held and Delivery.Qty 5, setting 6 passes 3 to AddQty (Delivery.Qty becomes 2,
                // field 6). Setting 10 next needs 4, which is more than 2, so it is ignored.
                // Setting 1 then passes 5 to SubQty (Delivery.Qty becomes 7, field 1).
                if (value >= 0 && Delivery != null && Delivery.Qty >= 0)
                {
                    if (value > _qtyToRelease && value - _qtyToRelease <= Delivery.Qty)
                    {
                        // The difference goes as text because AddQty and SubQty take a string
                        // argument and parse it.
                        AddQty((value - _qtyToRelease).ToString());
                        _qtyToRelease = value;
                        OnPropertyChanged(nameof(QtyToRelease));
                    }
                    else if (value < _qtyToRelease)
                    {
                        SubQty((_qtyToRelease - value).ToString());
                        _qtyToRelease = value;
                        OnPropertyChanged(nameof(QtyToRelease));
                    }
                }
            }
        }

        private BomItemDCOD _bom;
        public BomItemDCOD Bom
        {
            get => _bom;
            set { _bom = value; OnPropertyChanged(nameof(Bom)); }
        }
        private BomDelivery _delivery;
        public BomDelivery Delivery
        {
            get => _delivery;
            set { _delivery = value; OnPropertyChanged(nameof(Delivery)); }
        }
        #endregion

        #region Constructor

        public ScannerBomViewModel(IDialogService dialogService, IOrderBomServices orderBomServices)
        {
            _dialogService = dialogService;
            _orderBomServices = orderBomServices;

            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            CloseCommand = new RelayCommand<object>(Close);

            ClearSerachFiledCommand = new RelayCommand(ClearSerachFiled);
            ScannerTextChangedCommand = new RelayCommand<object>(ScannerTextChanged);
            ChangeStepCommand = new RelayCommand<object>(ChangeStep);
            // +1/-1 go through QtyToRelease, so the box shows what the basket line got and the
            // line never goes below 0.
            AddQtyCommand = new RelayCommand(() => QtyToRelease += 1);
            SubQtyCommand = new RelayCommand(() => QtyToRelease = Math.Max(0, QtyToRelease - 1));
        }
        #endregion

        #region Pivate methods
        private void Loaded()
        {
            // Focus goes to the scanner box first so scanned text lands there.
            View.TB_Text_Scanner.Focus();

            // Without the line or the serial nothing can be looked up, so the dialog ends with a
            // false result and no snapshot is taken.
            if (InfoToDocument == null || NumberSerial == null)
            {
                _dialogService.ShowMessage("Brak informacji o pozycji");
                View.DialogResult = false;
                return;
            }

            // Snapshot of the cart taken before any edits. It holds copies, because the dialog
            // changes quantities on the cart's own entries; a restore puts copies of these back.
            TmpShoppingCart = new List<InfoToDocument>();
            foreach (var item in ShoppingCart)
            {
                TmpShoppingCart.Add(Copy(item));
            }

            // Step 2 needs the Bom and Delivery that only step 1 loads, so step 1 runs first; it
            // also rebuilds the basket from the snapshot just taken.
            if (Step == 2)
            {
                ChangeStep(1);
                ChangeStep(2);
            }
            else
            {
                ChangeStep(Step);
            }

        }

        private void Unloaded()
        {
            // Clearing Delivery makes the next step 1 take its delivery from InfoToDocument rather
            // than the last one used.
            Delivery = null;
            Bom = null;
            NumberSerial = null;
            InfoToDocument = null;
            ShoppingCart = null;
            TmpShoppingCart = null;
            // The field is reset, not QtyToRelease: the setter would change the cart (or, with
            // Delivery null, ignore the reset), and the next dialog must start from 0.
            _qtyToRelease = 0;
        }
        private void Close(object arg)
        {
            // "yes" is accepted only when a BOM item and a delivery with non-negative remaining
            // Qty are loaded. Otherwise, as with "no", the basket is rebuilt from the snapshot and
            // the result is false. Any other argument closes the view and keeps the basket edits.
            var str = arg as string;
            if (str != null)
            {
                if (str == "yes")
                {
                    if (Bom == null || Delivery == null || Delivery.Qty < 0)
                    {
                        ShoppingCart.Clear();
                        foreach (var item in TmpShoppingCart)
                        {
                            ShoppingCart.Add(Copy(item));
                        }
                        View.DialogResult = false;
                        _dialogService.ShowMessage("Błędnie uzupełnione dane");
                        return;
                    }
                    View.DialogResult = true;
                }
                if (str == "no")
                {
                    ShoppingCart.Clear();
                    foreach (var item in TmpShoppingCart)
                    {
                        ShoppingCart.Add(Copy(item));
                    }
                    View.DialogResult = false;
                }
            }
            View.Close();
        }

        private void ClearSerachFiled()
        {
            // Clearing both the bound text and the box, then refocusing it, readies the box for
            // the next scan.
            if (View != null && View.TB_Text_Scanner != null)
            {
                ChangeTextSearch = string.Empty;
                View.TB_Text_Scanner.Clear();
                View.TB_Text_Scanner.Focus();
            }
        }

        private void ScannerTextChanged(object arg)
        {
            if (arg != null)
            {
                var keyArgs = arg as KeyEventArgs;
                // Only a Return key with text in the box starts a lookup; other keys do nothing
                // here.
                if (keyArgs != null && !string.IsNullOrEmpty(ChangeTextSearch) && ChangeTextSearch.Length > 0)
                {

                    if (keyArgs.Key == Key.Return)
                    {
                        // The code is copied first because ClearSerachFiled empties
                        // ChangeTextSearch.
                        var fecthCode = ChangeTextSearch;
                        ClearSerachFiled();
                        // Codes are compared in upper case on both sides, and deliveries without a
                        // code never match. The search covers only deliveries for Bom's site and
                        // item, so step 1 must have set Bom.
                        BomDelivery fecth = _orderBomServices.GetDeliveryInfoBySiteIdAndItemId(Bom.SourceSiteId, Bom.ItemId).FirstOrDefault(x => x.DeliveryCode?.ToUpper() == fecthCode.ToUpper());

                        if (fecth == null)
                        {
                            _dialogService.ShowMessage("Nie znaleziono dostawy");
                            return;

                        }
                        Delivery = fecth;
                        // The scanned delivery's Qty is lowered by the basket's lines on it, so it
                        // shows what is left to release.
                        Delivery.Qty -=
                            ShoppingCart.Where(x => x.IdDelivery == Delivery.IdDelivery).Select(x => x.Qty).Aggregate(0.0m, (a, b) => a + b);
                        // Step 2 then fetches this delivery again by its id and proposes a
                        // quantity.
                        Step = 2;
                        ChangeStep(Step);
                    }
                }
            }
        }

        /// <summary>
        /// The amount is capped at QtyToRelease and returned to Delivery.Qty. The input is the
        /// difference that the QtyToRelease setter formats in the current culture.
        /// </summary>
        private void SubQty(object arg)
        {
            if (arg != null)
            {
                var str = arg as string;
                decimal qty;
                if (str != null && Decimal.TryParse(str, out qty) && Delivery != null && Delivery.Qty >= 0)
                {
                    if (qty > QtyToRelease)
                        qty = QtyToRelease;
                    Delivery.Qty += qty;
                    // The basket line is matched on delivery and BOM item; when no line exists,
                    // only Delivery.Qty changes.
                    var shCartInfo = ShoppingCart.FirstOrDefault(x => x.IdDelivery == Delivery.IdDelivery && x.IdOrderBom == Bom.BomItemId);
                    if (shCartInfo != null)
                        shCartInfo.Qty -= qty;
                }
            }
        }

        private void AddQty(object arg)
        {
            if (arg != null)
            {
                var str = arg as string;
                decimal qty;
                // Like SubQty, it takes the difference the setter formatted. Nothing is added when
                // the delivery has nothing left, and the amount is capped at Delivery.Qty.
                if (str != null && Decimal.TryParse(str, out qty) && Delivery != null && Delivery.Qty > 0)
                {
                    if (qty > Delivery.Qty)
                        qty = Delivery.Qty;
                    Delivery.Qty -= qty;

                    var shCartInfo = ShoppingCart.FirstOrDefault(x => x.IdDelivery == Delivery.IdDelivery && x.IdOrderBom == Bom.BomItemId);
                    // An existing line for this delivery and BOM item grows; otherwise a new line
                    // is built from the delivery, the BOM item and the serial's order.
                    if (shCartInfo != null)
                        shCartInfo.Qty += qty;
                    else
                        ShoppingCart.Add(new InfoToDocument
                        {
                            IdDelivery = Delivery.IdDelivery,
                            IdSite = Delivery.IdSite,
                            IdItem = Bom.ItemId,
                            IdOrder = NumberSerial.IdOrder,
                            IdOrderBom = Bom.BomItemId,
                            Qty = qty
                        });
                }
            }
        }

        /// <summary>
        /// Command form: a string such as "1" or "2" from the view is stored in Step and run; text
        /// that is not an integer is ignored.
        /// </summary>
        private void ChangeStep(object arg)
        {
            if (arg != null)
            {
                var str = arg as string;
                int step;
                if (str != null && int.TryParse(str, out step))
                {
                    Step = step;
                    ChangeStep(Step);
                }
            }
        }

        /// <summary>
        /// Step 1 resets the step markers, the basket and the quantity, then reloads Bom and
        /// Delivery. Step 2 reloads the delivery and proposes a quantity. Any other number changes
        /// nothing here.
        /// </summary>
        private void ChangeStep(int step)
        {
            if (step == 1)
            {
                Step1 = new StepForScannerBom()
                {
                    IsActive = true,
                    IsOk = null,
                    VisibilityContent = Visibility.Visible
                };

                Step2 = new StepForScannerBom()
                {
                    IsActive = false,
                    IsOk = null,
                    VisibilityContent = Visibility.Collapsed
                };
                // Going back to step 1 drops changes made in this dialog by restoring the
                // snapshot, and with them the quantity released so far.
                ShoppingCart.Clear();
                foreach (var item in TmpShoppingCart)
                {
                    ShoppingCart.Add(Copy(item));
                }
                _qtyToRelease = 0;
                OnPropertyChanged(nameof(QtyToRelease));

                // The BOM item is the serial's entry whose BomItemId equals the line's IdOrderBom;
                // if none is found, the dialog ends as a cancel.
                Bom = _orderBomServices.GetBomInfoBySerialNumberId(NumberSerial.IdNumber).FirstOrDefault(x => x.BomItemId == InfoToDocument.IdOrderBom);

                if (Bom == null)
                {
                    _dialogService.ShowMessage("Brak informacji o pozycji");
                    Close("no");
                    return;
                }

                // The first pass uses the line's own delivery; after a scan, the current delivery
                // id is kept and its data is fetched again.
                if (Delivery == null)
                    Delivery = _orderBomServices.GetDeliveryInfoBySiteIdAndItemId(Bom.SourceSiteId, Bom.ItemId).FirstOrDefault(x => x.IdDelivery == InfoToDocument.IdDelivery);
                else
                    Delivery =
                        _orderBomServices.GetDeliveryInfoBySiteIdAndItemId(Bom.SourceSiteId, Bom.ItemId).FirstOrDefault(x => x.IdDelivery == Delivery.IdDelivery);

                // Remaining is the fetched Qty less every basket line on that delivery, whatever
                // its BOM item. For example, Qty 10 with lines of 3 and 2 leaves 5.
                if (Delivery != null)
                    Delivery.Qty -= ShoppingCart.Where(x => x.IdDelivery == Delivery.IdDelivery).Select(x => x.Qty).Aggregate(0.0m, (a, b) => a + b);
            }

            if (step == 2)
            {
                Step1 = new StepForScannerBom()
                {
                    IsActive = false,

                };
                if (Delivery != null)
                {
                    Step1.IsOk = true;
                    // The delivery is fetched again by id and reduced by the basket's lines on it,
                    // as in step 1.
                    Delivery = _orderBomServices.GetDeliveryInfoBySiteIdAndItemId(Bom.SourceSiteId, Bom.ItemId).FirstOrDefault(x => x.IdDelivery == Delivery.IdDelivery);
                    if (Delivery != null)
                        Delivery.Qty -=
                            ShoppingCart.Where(x => x.IdDelivery == Delivery.IdDelivery).Select(x => x.Qty).Aggregate(0.0m, (a, b) => a + b);

                    // The first assignment brings any held quantity back to 0, so the second one
                    // is an increase that goes through AddQty. The proposal is planned less
                    // collected, floored at 0: planned 8 and collected 3 give 5. If only 4 remain
                    // on the delivery, the increase is refused and QtyToRelease stays 0.
                    QtyToRelease = 0.0m;
                    QtyToRelease = (Bom.QtyPlanned - Bom.QtyCollected) < 0 ? 0.0m : (Bom.QtyPlanned - Bom.QtyCollected);
                }
                else
                { Step1.IsOk = false;
                    QtyToRelease = 0.0m;
                }
                Step1.VisibilityContent = Visibility.Collapsed;

                Step2 = new StepForScannerBom()
                {
                    IsActive = true,
                    IsOk = null,
                    VisibilityContent = Visibility.Visible
                };
            }
        }


        /// <summary>
        /// Copies all six members into a new object, so snapshot entries and basket entries are
        /// separate and a Qty edit on one does not reach the other.
        /// </summary>
        private static InfoToDocument Copy(InfoToDocument item) => new InfoToDocument
        {
            IdOrder = item.IdOrder,
            IdOrderBom = item.IdOrderBom,
            IdItem = item.IdItem,
            IdSite = item.IdSite,
            IdDelivery = item.IdDelivery,
            Qty = item.Qty
        };

        #endregion
    }
    /// <summary>
    /// State of one step marker: IsActive marks the current step, IsOk stays null until the step
    /// has a result (true once a delivery is set), and VisibilityContent shows or hides the step's
    /// content. Each setter raises its own change notification.
    /// </summary>
    public class StepForScannerBom : ObservableObject
    {
        private bool _isActive;

        public bool IsActive
        {
            get => _isActive;
            set { _isActive = value; OnPropertyChanged(nameof(IsActive)); }
        }

        private bool? _isOk;

        public bool? IsOk
        {
            get => _isOk;
            set { _isOk = value; OnPropertyChanged(nameof(IsOk)); }
        }

        private Visibility _visibilityContent;

        public Visibility VisibilityContent
        {
            get => _visibilityContent;
            set { _visibilityContent = value; OnPropertyChanged(nameof(VisibilityContent)); }
        }
    }
}
