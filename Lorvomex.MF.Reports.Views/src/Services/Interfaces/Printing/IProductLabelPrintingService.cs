using System.Threading.Tasks;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Models;

namespace Sage.PL.Reports.Services.Interfaces.Printing
{
    /// <summary>
    /// Product labels: the templates of MF.ProductionProductLabel, printed for receipt documents,
    /// their deliveries and the order's serial numbers.
    /// </summary>
    public interface IProductLabelPrintingService
    {
        /// <summary>
        /// The default label of the selected order's product group, or null when there is none.
        /// </summary>
        RepxItem GetDefaultProductLabel();

        /// <summary>
        /// Hands the active label templates to the document service for the documentation screen.
        /// </summary>
        Task LoadProductLabels();

        ProductionInventory GetInventoryDocumentByStockDockId(int stockDocumentId);

        /// <summary>
        /// typeSerialNumbers: 1 serial numbers (a label per unit), 2 lot numbers, 0 or -1 neither.
        /// </summary>
        Task PrintLableForDocument(ProductionInventory document, int orderId, int typeSerialNumbers);

        /// <summary>
        /// Prints a label for each selected document or delivery of the list.
        /// </summary>
        void PrintProductsForSelectedItems(object items);

        /// <summary>
        /// Prints a label for each selected serial number of the list.
        /// </summary>
        void PrintSerialNumbersLabel(object items);

        (bool EnableSerialNumbers, bool EnableLotNumbers) GetInfoAboutProduct(int orderId);
    }
}
