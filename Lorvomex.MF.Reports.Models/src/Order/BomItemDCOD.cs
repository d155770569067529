namespace Lorvomex.MF.Reports.Models.Order
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// A BOM line of a serial number with its planned and issued quantity.
    /// </summary>
    public class BomItemDCOD : ObservableObject
    {
        private bool _isSelected;
        private decimal _qtyToRelease;
        private int? _selectedSiteId;

        public int BomItemId { get; set; }
        public int OrderId { get; set; }
        public int BomLp { get; set; }
        public int ItemId { get; set; }
        public string ItemUom { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public decimal QtyCollected { get; set; }
        public decimal QtyPlanned { get; set; }

        /// <summary>
        /// The line's source warehouse; 0 when the line has none.
        /// </summary>
        public int SourceSiteId { get; set; }
        public string SourceSiteCode { get; set; }
        public string SourceSiteName { get; set; }
        public decimal? SourceSiteState { get; set; }
        public decimal? SourceSiteStateTrade { get; set; }

        /// <summary>
        /// The line chosen on the issue screen.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        /// <summary>
        /// Quantity put in the basket to issue.
        /// </summary>
        public decimal QtyToRelease { get => _qtyToRelease; set => SetProperty(ref _qtyToRelease, value); }

        /// <summary>
        /// A warehouse chosen for the line instead of its source warehouse, if any.
        /// </summary>
        public int? SelectedSiteId { get => _selectedSiteId; set => SetProperty(ref _selectedSiteId, value); }
    }
}
