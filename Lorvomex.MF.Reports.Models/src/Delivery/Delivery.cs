namespace Lorvomex.MF.Reports.Models.Delivery
{
    using System;
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// A free delivery (HM.DW) of a BOM line's product in a warehouse: ProductState is its free
    /// quantity, QuantityToRelease what is to be issued from it.
    /// </summary>
    public class Delivery : ObservableObject
    {
        private bool _isSelected;
        private double _quantityToRelease;

        public int Id { get; set; }
        public string Code { get; set; }
        public int InventoryId { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public decimal Price { get; set; }
        public double ProductState { get; set; }
        public double QuantityToRelease { get => _quantityToRelease; set => SetProperty(ref _quantityToRelease, value); }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
