namespace Lorvomex.MF.Reports.Models.Site
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// A production warehouse with the stock of one product.
    /// </summary>
    public class BomSite : ObservableObject
    {
        private decimal _siteStateTrading;
        private bool _isSelected;
        private bool _isAvailable;

        public int Id { get; set; }
        public string SiteName { get; set; }
        public string SiteCode { get; set; }
        public decimal SiteState { get; set; }

        /// <summary>
        /// Trading stock; the issue screen takes off what is already in the basket.
        /// </summary>
        public decimal SiteStateTrading { get => _siteStateTrading; set => SetProperty(ref _siteStateTrading, value); }

        /// <summary>
        /// The warehouse chosen on the screen.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        /// <summary>
        /// Can be chosen on the screen (set by the screen from the user's permissions).
        /// </summary>
        public bool IsAvailable { get => _isAvailable; set => SetProperty(ref _isAvailable, value); }
    }
}
