using System.Collections.Generic;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Delivery;
using Lorvomex.MF.Reports.Models.Order;

namespace Lorvomex.MF.Reports.Interface.IViewModel
{
    /// <summary>
    /// The material issue screen: the BOM line chosen, what the screen shows of it, and the ways
    /// to fill the quantities to issue.
    /// </summary>
    public interface IInventoryIssueViewModel
    {
        BomItem SelectedItem { get; set; }
        Delivery SelectedDelivery { get; }
        InventoryIssueViewState InventoryIssueViewState { get; set; }
        PresentationBomItem ModePresentation { get; set; }
        List<object> LastDocumentInfo { get; set; }
        void AddSet();
        void FillBom();
        void FillBomItemDeliveries(BomItem item, bool forSelected = false);
        void FillBomItemsDeliveries(IEnumerable<BomItem> bomItems, bool forSelected = false);
    }
}
