namespace Lorvomex.MF.Reports.Models.Site
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// Stock of a BOM line's product in one production warehouse (InventoryID the ERP warehouse
    /// id) and the quantity already issued from there to the line (corrections deducted).
    /// </summary>
    public class InventoryState : ObservableObject
    {
        private bool _isSelected;

        public int InventoryID { get; set; }
        public string InventoryCode { get; set; }
        public string InventoryName { get; set; }
        public decimal State { get; set; }
        public decimal QtyCollected { get; set; }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
