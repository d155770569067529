namespace Lorvomex.MF.Reports.Models.Site
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// An issued document line that can still be returned.
    /// </summary>
    public class DeliveryToReturn : ObservableObject
    {
        private decimal _qtyCollected;
        private bool _isSelected;

        public int DocumentId { get; set; }
        public int DocumentPosId { get; set; }
        public string DocumentCode { get; set; }
        public int Id { get; set; }
        public string SiteName { get; set; }
        public string SiteCode { get; set; }

        /// <summary>
        /// Quantity of the line still to return; lowered as quantities are put to return.
        /// </summary>
        public decimal QtyCollected { get => _qtyCollected; set => SetProperty(ref _qtyCollected, value); }
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public string ItemCode { get; set; }
        public string ItemUom { get; set; }
        public decimal ItemPrice { get; set; }
        public int DocumentPosLp { get; set; }

        /// <summary>
        /// The line chosen on the return screen.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
