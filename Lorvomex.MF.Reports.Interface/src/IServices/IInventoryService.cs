/*
 * Declares warehouse lookups: validity, site lists and codes, the sites of a product, deliveries
 * to return for a serial number, and a check of BOM lines against one warehouse.
 */
namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models.Order;
    using Lorvomex.MF.Reports.Models.Site;
    using Lorvomex.MF.Reports.Models.Utils;

    public interface IInventoryService
    {
        bool IsInventoryValid(int inventoryId);
        IEnumerable<Site> GetSites();
        Site GetSiteById(int siteId);
        /// <summary>
        /// Takes a nullable id.
        /// </summary>
        string GetErpSiteCodeById(int? inventoryId);
        IEnumerable<BomSite> GetSitesByIdtw(int idtw);
        IEnumerable<DeliveryToReturn> GetDeliveryWithQtyToReturnByBomIdAndSerialNumberId(int bomitemId, int serialNumberId);
        FeedbackMessage ValidInventoryStates(IEnumerable<BomItem> bomItems, int inventoryId);
    }
}
