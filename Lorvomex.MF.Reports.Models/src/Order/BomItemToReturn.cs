namespace Lorvomex.MF.Reports.Models.Order
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// A BOM line of a serial number whose issued materials can be returned.
    /// </summary>
    public class BomItemToReturn : ObservableObject
    {
        private bool _isSelected;
        private decimal _qtyCollected;
        private decimal _qtyToReturn;

        public int BomItemId { get; set; }
        public int OrderId { get; set; }
        public string OrderDocNumber { get; set; }
        public int BomLp { get; set; }
        public int ItemId { get; set; }
        public string ItemUom { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }

        /// <summary>
        /// Issued quantity still on the order; lowered as quantities are put to return.
        /// </summary>
        public decimal QtyCollected { get => _qtyCollected; set => SetProperty(ref _qtyCollected, value); }
        public decimal QtyPlanned { get; set; }
        public int? SourceSiteId { get; set; }
        public string SourceSiteCode { get; set; }
        public string SourceSiteName { get; set; }
        public decimal? SourceSiteState { get; set; }
        public decimal? SourceSiteStateTrade { get; set; }

        /// <summary>
        /// The line chosen on the return screen.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        /// <summary>
        /// Quantity put to return.
        /// </summary>
        public decimal QtyToReturn { get => _qtyToReturn; set => SetProperty(ref _qtyToReturn, value); }
    }
}
