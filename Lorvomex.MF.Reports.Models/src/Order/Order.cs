namespace Lorvomex.MF.Reports.Models.Order
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using CommunityToolkit.Mvvm.ComponentModel;
    using Lorvomex.MF.Reports.Models.AdditionalField;
    using Lorvomex.MF.Reports.Models.Operation;
    using Lorvomex.MF.Reports.Models.Site;

    /// <summary>
    /// A production order with what the screens and documents read of it; the receipt screen
    /// shows the warehouse and the received quantity, which are set after the order is shown.
    /// </summary>
    public class Order : ObservableObject
    {
        private Site _selectedSite;
        private decimal? _qtyProduced;

        public int ID { get; set; }
        public string DocNumber { get; set; }
        public OrderStatus OrderStatus { get; set; }
        public int? ReceiptID { get; set; }
        public int? ParentOrderLineID { get; set; }
        public int DestSiteID { get; set; }

        /// <summary>
        /// The warehouse the product is received into; the order's destination warehouse at first.
        /// </summary>
        public Site SelectedSite { get => _selectedSite; set => SetProperty(ref _selectedSite, value); }
        public MaterialFlushMethod MaterialFlushMethod { get; set; }
        public decimal? QTYPlanned { get; set; }
        public string ItemUoM { get; set; }
        public string Comments { get; set; }
        public DateTime? DueDate { get; set; }
        public bool Traceability { get; set; }
        public bool? EnableSerialNumbers { get; set; }
        public bool? EnableLotNumbers { get; set; }
        public bool ReservationOfOrderDeliveryNumber { get; set; }
        public Product ProductView { get; set; }
        public OrderType OrderType { get; set; }
        public Receipt Receipt { get; set; }
        public Plan Plan { get; set; }
        public PlanDetail PlanDetail { get; set; }
        public List<OrderOperation> OrderOperations { get; set; } = new List<OrderOperation>();
        public List<OrderAdditionalFields> AdditionalFields { get; set; } = new List<OrderAdditionalFields>();

        /// <summary>
        /// Received quantity of the product (confirmed receipt documents); set by SetQtyProduced.
        /// </summary>
        public decimal? QtyProduced { get => _qtyProduced; set => SetProperty(ref _qtyProduced, value); }

        /// <summary>
        /// Finished jobs of the order, filled when the history screen opens.
        /// </summary>
        public ObservableCollection<FinishedJob> OperationHistory { get; set; }

        /// <summary>
        /// BOM lines as the stock screens hold them, loaded when the first of them opens.
        /// </summary>
        public ObservableCollection<BomItem> BomItems { get; set; }
    }
}
