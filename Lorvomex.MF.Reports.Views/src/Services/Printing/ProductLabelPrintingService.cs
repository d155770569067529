/*
 * Each public method runs its work through Executor, tagged with a method identifier and its
 * arguments. A label comes either from an order's product group, through the private
 * GetDefaultProductLabel, or from the list of active templates handed to the document service, and
 * ToRepxItem loads each template's stored bytes into an XtraReport. The selection methods filter a
 * list down to its selected rows and pass them to PrintSelected, which uses the repository's
 * selected order. PrintLableForDocument instead uses the order it is given and repeats one
 * document as rows. Print then sets the rows as the report's data source and sends it to the
 * default printer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraReports.UI;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IDialogBox;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Delivery;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Sage.PL.Reports.Services.Interfaces.Printing;

namespace Sage.PL.Reports.Services.Services.Printing
{
    /// <summary>
    /// Prints product labels: the template is loaded into a report whose data source holds one row
    /// per label, and the report goes to the default printer.
    /// </summary>
    public class ProductLabelPrintingService : IProductLabelPrintingService
    {
        public MethodExecutor<ProductLabelPrintingServiceMethod> Executor { get; } = new MethodExecutor<ProductLabelPrintingServiceMethod>();

        private readonly IDocumentService _documentService;
        private readonly IOrderRepository _orderRepository;
        private readonly IDialogService _dialogService;
        private readonly ILanguageManager _languageManager;

        public ProductLabelPrintingService(IDocumentService documentService, IOrderRepository orderRepository,
            IDialogService dialogService, ILanguageManager languageManager)
        {
            _documentService = documentService;
            _orderRepository = orderRepository;
            _dialogService = dialogService;
            _languageManager = languageManager;
        }

        /// <summary>
        /// Null when no order is selected, when the order is not found, or when neither label
        /// lookup finds a template.
        /// </summary>
        public RepxItem GetDefaultProductLabel()
        {
            return Executor.ExecuteMethod(() =>
            {
                var order = _orderRepository.SelectedOrder;
                return order == null ? null : GetDefaultProductLabel(order.ID);
            }, ProductLabelPrintingServiceMethod.GetDefaultProductLabel);
        }

        public async Task LoadProductLabels()
        {
            var labels = await Task.Run(() => Executor.ExecuteMethod(() =>
            {
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    // The first ToList loads the entities, so ToRepxItem runs in memory rather
                    // than in the query; inactive labels and labels without a file are left out,
                    // and the rest are sorted by name.
                    return context.ProductionProductLabels
                        .Where(c => c.IsActive && c.File != null)
                        .OrderBy(c => c.Name)
                        .ToList()
                        .Select(ToRepxItem)
                        .ToList();
                }
            }, ProductLabelPrintingServiceMethod.LoadProductLabels));

            // A null list shows the error message; the document service still gets a list, which
            // is empty in that case.
            if (labels == null)
                _dialogService.ShowMessage(_languageManager.CommonManager.Error);

            _documentService.SetRepxDocuments(labels ?? new List<RepxItem>());
        }

        /// <summary>
        /// The order's line of the stock document, or null when the panel did not record it.
        /// </summary>
        public ProductionInventory GetInventoryDocumentByStockDockId(int stockDocumentId)
        {
            return Executor.ExecuteMethod(() =>
            {
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    // Read without tracking; when several rows share the stock document, the
                    // lowest Id is returned.
                    return context.ProductionInventories.AsNoTracking()
                        .Where(c => c.StockDocumentID == stockDocumentId)
                        .OrderBy(c => c.Id)
                        .FirstOrDefault();
                }
            }, ProductLabelPrintingServiceMethod.GetInventoryDocumentByStockDockId, stockDocumentId);
        }

        public Task PrintLableForDocument(ProductionInventory document, int orderId, int typeSerialNumbers)
        {
            return Task.Run(() => Executor.ExecuteMethod(() =>
            {
                // A null document prints nothing and shows no message.
                if (document == null)
                    return;

                // Serial numbers get a label per unit received, other products one for the document.
                int copies = typeSerialNumbers == 1 ? Math.Max(1, (int)Math.Round(document.QTY ?? 0)) : 1;
                // With typeSerialNumbers 1, QTY 3.6 gives 4 labels and QTY null or 0 still gives
                // 1, while 2.5 gives 2 because Math.Round rounds halves to even; any other type
                // gives 1 label. The same document object fills each row.
                Print(GetDefaultProductLabel(orderId), Enumerable.Repeat<object>(document, copies).ToList());
            }, ProductLabelPrintingServiceMethod.PrintLableForDocument, document?.StockDocumentID, orderId, typeSerialNumbers));
        }

        public void PrintProductsForSelectedItems(object items)
        {
            Executor.ExecuteMethod(() =>
            {
                // A list of inventory documents or deliveries is filtered to its selected rows;
                // any other value, null included, gives no rows and so the no-products message.
                IEnumerable<object> selected = items switch
                {
                    IEnumerable<InventoryDocumentDTO> documents => documents.Where(c => c.IsSelected),
                    IEnumerable<DeliveryDTO> deliveries => deliveries.Where(c => c.IsSelected),
                    _ => Enumerable.Empty<object>()
                };
                PrintSelected(selected.ToList());
            }, ProductLabelPrintingServiceMethod.PrintProductsForSelectedItems);
        }

        public void PrintSerialNumbersLabel(object items)
        {
            Executor.ExecuteMethod(() =>
            {
                // Null, or a list of another type, gives no rows and the same message as an empty
                // selection.
                var selected = (items as IEnumerable<NumberSerial>)?.Where(c => c.IsSelected) ?? Enumerable.Empty<NumberSerial>();
                PrintSelected(selected.Cast<object>().ToList());
            }, ProductLabelPrintingServiceMethod.PrintSerialNumbersLabel);
        }

        /// <summary>
        /// Both false when the order or its product is not found.
        /// </summary>
        public (bool EnableSerialNumbers, bool EnableLotNumbers) GetInfoAboutProduct(int orderId)
        {
            return Executor.ExecuteMethod(() =>
            {
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    var product = context.ProductionOrders
                        .Where(c => c.Id == orderId)
                        .Select(c => new { c.ProductView.EnableSerialNumbers, c.ProductView.EnableLotNumbers })
                        .FirstOrDefault();
                    return (product?.EnableSerialNumbers == true, product?.EnableLotNumbers == true);
                }
            }, ProductLabelPrintingServiceMethod.GetInfoAboutProduct, orderId);
        }

        /// <summary>
        /// The label set on the product's group; failing that, the active label marked default for a
        /// Group equal to the group's code.
        /// </summary>
        private static RepxItem GetDefaultProductLabel(int orderId)
        {
            using (ProductionDbContext context = new ProductionDbContext())
            {
                // One query reads the group's code and the group's own default label through the
                // order's product.
                var group = context.ProductionOrders
                    .Where(c => c.Id == orderId)
                    .Select(c => new { c.ProductView.ItemGroup.Code, c.ProductView.ItemGroup.DefaultProductLabel })
                    .FirstOrDefault();
                // No row means the order was not found, and no label is looked up.
                if (group == null)
                    return null;

                var label = group.DefaultProductLabel;
                // The group's own label is used only when it is active and has a file; otherwise
                // the first active default template for the group's code is taken, with no fixed
                // order when several match.
                if (label == null || !label.IsActive || label.File == null)
                    label = context.ProductionProductLabels
                        .FirstOrDefault(c => c.IsActive && c.IsDefaultForSelectedGroup && c.Group == group.Code && c.File != null);

                return label == null ? null : ToRepxItem(label);
            }
        }

        private void PrintSelected(List<object> rows)
        {
            // An empty selection is reported before any label is looked up.
            if (rows.Count == 0)
            {
                _dialogService.ShowMessage(_languageManager.CommonManager.NoProductsAreIndicated);
                return;
            }

            var order = _orderRepository.SelectedOrder;
            // Without a selected order the label is null, and Print shows the template-not-found
            // message.
            Print(order == null ? null : GetDefaultProductLabel(order.ID), rows);
        }

        private void Print(RepxItem label, List<object> rows)
        {
            // The label is checked before the rows, so a missing template is reported even when
            // there are no rows.
            if (label == null)
            {
                _dialogService.ShowMessage(_languageManager.CommonManager.DefaultLabelTemplateNotFoundInProductionManagement);
                return;
            }

            if (rows.Count == 0)
                return;

            label.XtraReport.DataSource = rows;
            // The print tool is disposed once Print returns.
            using (ReportPrintTool tool = new ReportPrintTool(label.XtraReport, false))
            {
                tool.Print();
            }
        }

        private static RepxItem ToRepxItem(ProductionProductLabel label)
        {
            var report = new XtraReport();
            // The layout is read from the template's stored bytes, and the same bytes are kept on
            // the RepxItem next to the loaded report.
            using (MemoryStream ms = new MemoryStream(label.File))
            {
                report.LoadLayout(ms);
            }

            return new RepxItem { Name = label.Name, Bytes = label.File, XtraReport = report };
        }
    }
}
