namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using System;
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models.Document;
    using Lorvomex.MF.Reports.Models.Order;
    using Lorvomex.MF.Reports.Models.Site;

    /// <summary>
    /// The BOM lines of an order with their stock, issued quantities and free deliveries.
    /// </summary>
    public interface IBomRepository
    {
        /// <summary>
        /// The order's BOM lines by LP, each with its stock in every production warehouse, the
        /// quantity issued from there, its source warehouse selected and that warehouse's free
        /// deliveries.
        /// </summary>
        IEnumerable<BomItem> GetBomItems(int orderId);

        /// <summary>
        /// Reads the stock, issued quantities and deliveries of the lines again, keeping the
        /// selected warehouse and what is entered to issue from each delivery.
        /// </summary>
        void GetValuesForItems(IEnumerable<BomItem> items);

        void SetInventory(BomItem item, InventoryState inventoryState);

        /// <summary>
        /// Fills the line's Deliveries with the free deliveries of its product in the warehouse.
        /// </summary>
        void GetDeliveries(BomItem item, int inventoryId);

        /// <summary>
        /// The issue document lines of the order (MF.ProductionInventory), corrections included.
        /// </summary>
        IEnumerable<InventoryDocumentDTO> GetIssueDocummentsForOrder(Order order);

        /// <summary>
        /// Whether the product may be added to the order's BOM: it exists, is not the order's
        /// product and is not on the BOM yet.
        /// </summary>
        bool CanAttachProductToOrderBom(int orderId, int productId);

        /// <summary>
        /// Adds the product to the order's BOM with the planned quantity and makes newBomItem that
        /// line; (false, the reason) when it cannot.
        /// </summary>
        Tuple<bool, string> AttachProduct(int orderId, int productId, BomItem newBomItem, double qty, string workerCode);
    }
}
