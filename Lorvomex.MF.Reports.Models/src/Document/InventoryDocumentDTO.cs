namespace Lorvomex.MF.Reports.Models.Document
{
    using System;
    using System.Collections.ObjectModel;
    using CommunityToolkit.Mvvm.ComponentModel;
    using Lorvomex.MF.Reports.Models.Delivery;

    /// <summary>
    /// A stock document line of an order as MF.ProductionInventory records it (an issue, receipt
    /// or scrap receipt line, or a correction of one), with its quantity after corrections in the
    /// ERP.
    /// </summary>
    public class InventoryDocumentDTO : ObservableObject
    {
        private bool _isSelected;

        public int? StockDocumentID { get; set; }
        public int? StockDocLineID { get; set; }
        public string DocumentNumber { get; set; }
        public int? DocumentLP { get; set; }
        public DateTime? DocumentDate { get; set; }
        public bool IsCorrection { get; set; }
        public int? BomLineID { get; set; }
        public int? TrashLine { get; set; }
        public int? ItemID { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string UoM { get; set; }
        public decimal? ItemPrice { get; set; }
        public decimal? QTY { get; set; }
        public int? InventoryID { get; set; }
        public string InventoryCode { get; set; }

        /// <summary>
        /// The line's quantity with every correction of it taken into account; null until read.
        /// </summary>
        public decimal? QtyAfterCorrection { get; set; }

        public ObservableCollection<DeliveryDTO> Deliveries { get; set; } = new ObservableCollection<DeliveryDTO>();
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
