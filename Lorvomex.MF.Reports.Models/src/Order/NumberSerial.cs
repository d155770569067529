namespace Lorvomex.MF.Reports.Models.Order
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// A serial number (delivery reservation) of an order with its planned and received quantity.
    /// </summary>
    public class NumberSerial : ObservableObject
    {
        private bool _isSelected;
        private bool _isAvailable;

        public int IdNumber { get; set; }
        public int IdOrder { get; set; }
        public string Number { get; set; }
        public bool IsNumberSeries { get; set; }
        public decimal QtyPlanned { get; set; }
        public decimal QtyMaked { get; set; }

        /// <summary>
        /// Picked for label printing.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        /// <summary>
        /// Can be chosen on the serial-number choice screens (set by the screen when it loads).
        /// </summary>
        public bool IsAvailable { get => _isAvailable; set => SetProperty(ref _isAvailable, value); }
    }
}
