namespace Lorvomex.MF.Reports.Models.Order
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// A free delivery of a product in a warehouse.
    /// </summary>
    public class BomDelivery : ObservableObject
    {
        private decimal _qty;
        private bool _isSelected;

        public int IdDelivery { get; set; }
        public int IdSite { get; set; }
        public string DeliveryCode { get; set; }

        /// <summary>
        /// Free quantity; the screens take off what is already in the basket.
        /// </summary>
        public decimal Qty { get => _qty; set => SetProperty(ref _qty, value); }

        /// <summary>
        /// The delivery chosen on the issue screen.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
