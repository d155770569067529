/*
 * Declares reads for serial-numbered orders: an order's serial numbers, their BOM lines to issue
 * or to return, a product's deliveries in one warehouse, and recipe quantities.
 */
namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models.Order;

    public interface IOrderBomServices
    {
        IEnumerable<NumberSerial> GetNumberSerial(int orderId);
        NumberSerial GetInfoNumberSerial(int numberSerialId);
        OrderDCOD GetOrderInfo(int orderId);
        IEnumerable<BomItemDCOD> GetBomInfoBySerialNumberId(int numberserialId);
        IEnumerable<BomItemToReturn> GetBomInfoToReturnBySerialNumberId(int numberserialId);
        IEnumerable<BomDelivery> GetDeliveryInfoBySiteIdAndItemId(int siteId, int itemId);
        decimal GetItemQtyFromRecipeBom(int itemId, int orderId);
        /// <summary>
        /// Searches one order by code or name text and gives an int.
        /// </summary>
        int FindBomByCodeOrName(string codeOrNameBom, int idOrder);
    }
}
