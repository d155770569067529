namespace Lorvomex.MF.Reports.Models.Order
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using CommunityToolkit.Mvvm.ComponentModel;
    using Lorvomex.MF.Reports.Models.Site;

    /// <summary>
    /// A BOM line of the selected order on the stock screens (MF.ProductionOrderBOM, Id its id), or
    /// the New tile that adds a product to the BOM.
    /// </summary>
    public class BomItem : ObservableObject
    {
        private bool _isSelected;
        private double _quantityToRelease;
        private double _qtyToCorrection;
        private InventoryState _selectedInventory;
        private int _inventoryStatesGreaterThenZero;
        private ObservableCollection<Delivery.Delivery> _deliveries = new ObservableCollection<Delivery.Delivery>();

        public int Id { get; set; }
        public int LP { get; set; }
        public BomItemState BomItemState { get; set; }
        public Product Product { get; set; }
        public string ItemUoM { get; set; }

        /// <summary>
        /// Quantity of the material for one unit of the order's product (one set).
        /// </summary>
        public decimal UnitQTY { get; set; }
        public decimal QTYPlanned { get; set; }
        public string ChildOrderDocNumber { get; set; }
        public string Status { get; set; }
        public string Comments { get; set; }

        /// <summary>
        /// Name of the order operation the material is for, if any.
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// The line's stock in each production warehouse, with what was issued from there.
        /// </summary>
        public List<InventoryState> InventoryStates { get; set; } = new List<InventoryState>();

        /// <summary>
        /// The warehouse the material is issued from; its source warehouse at first.
        /// </summary>
        public InventoryState SelectedInventory { get => _selectedInventory; set => SetProperty(ref _selectedInventory, value); }

        /// <summary>
        /// Free deliveries of the material in the selected warehouse.
        /// </summary>
        public ObservableCollection<Delivery.Delivery> Deliveries { get => _deliveries; set => SetProperty(ref _deliveries, value); }

        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        /// <summary>
        /// Quantity to issue.
        /// </summary>
        public double QuantityToRelease { get => _quantityToRelease; set => SetProperty(ref _quantityToRelease, value); }

        /// <summary>
        /// Quantity to return from the selected warehouse's issues.
        /// </summary>
        public double QtyToCorrection { get => _qtyToCorrection; set => SetProperty(ref _qtyToCorrection, value); }

        public int InventoryStatesGreaterThenZero { get => _inventoryStatesGreaterThenZero; set => SetProperty(ref _inventoryStatesGreaterThenZero, value); }
    }
}
