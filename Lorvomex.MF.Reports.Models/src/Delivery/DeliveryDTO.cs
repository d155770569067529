namespace Lorvomex.MF.Reports.Models.Delivery
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using Lorvomex.MF.Reports.Models.Document;

    /// <summary>
    /// A delivery (HM.DW) a receipt line made, e.g. one serial number, picked for label printing.
    /// </summary>
    public class DeliveryDTO : ObservableObject
    {
        private bool _isSelected;

        public int Id { get; set; }
        public string Code { get; set; }
        public decimal Quantity { get; set; }
        public InventoryDocumentDTO Document { get; set; }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
