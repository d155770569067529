/*
 * Builds the stock documents of the selected production order: issues of its BOM lines, returns of
 * issued quantities, receipts of its product or of a scrap line, and corrections of receipts.
 * MakeInventoryDocument picks a maker by kind. Each maker fills a heading from NewDocument, adds
 * positions, and mirrors each position in a ProductionInventory line from NewLine. Only after the
 * integration accepts a document are the returned document and line ids copied onto those lines,
 * and then Finish hands them to the document service. The read methods turn recorded lines back
 * into DTOs, and the correction makers first refresh QtyAfterCorrection so they know how much of
 * each earlier line remains.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Sage.PL.Manufacturing.Common;
using Sage.PL.Manufacturing.Integration.Model;
using Sage.PL.Manufacturing.Integration.Model.Enums;
using Sage.PL.Manufacturing.Integration.Utils;
using Sage.PL.Manufacturing.Integration.Utils.Result;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Data;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Delivery;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Trash;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Repository.ObsoleteRepository;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    /// The stock documents of an order: issues of its BOM lines, returns of them, receipts of its
    /// product and scrap, and corrections of receipts. Documents are written by the ERP integration;
    /// the panel reads their lines back from MF.ProductionInventory and their quantities after
    /// corrections from HM.MZ.
    /// </summary>
    public class BomService : IBomService
    {
        /// <summary>
        /// The source the integration records on the documents the panel writes.
        /// </summary>
        private const string Source = "PMF";

        /// <summary>
        /// Assigned once in the constructor and never changed. _orderRepository supplies the
        /// selected order that every document is made for, and _userRepository supplies the
        /// selected user whose code goes on headings and lines.
        /// </summary>
        private readonly IOrderRepository _orderRepository;
        private readonly IUserRepository _userRepository;
        private readonly IProductsRepository _productsRepository;
        private readonly IDocumentService _documentService;
        private readonly IInventoryService _inventoryService;
        private readonly ISettingsService _settingsService;
        private readonly ILanguageManager _languageManager;

        /// <summary>
        /// Every public method runs its body through this executor, tagged with its
        /// BomServiceMethod value and its arguments. Where the executor yields null, the callers
        /// put an empty list or a generic error result in its place.
        /// </summary>
        public MethodExecutor<BomServiceMethod> Executor { get; } = new MethodExecutor<BomServiceMethod>();

        public BomService(IOrderRepository orderRepository, IUserRepository userRepository, IProductsRepository productsRepository,
            IDocumentService documentService, IInventoryService inventoryService, ISettingsService settingsService, ILanguageManager languageManager)
        {
            _orderRepository = orderRepository;
            _userRepository = userRepository;
            _productsRepository = productsRepository;
            _documentService = documentService;
            _inventoryService = inventoryService;
            _settingsService = settingsService;
            _languageManager = languageManager;
        }

        /// <summary>
        /// Read on each use rather than stored, so messages always come from the manager's current
        /// CommonManager.
        /// </summary>
        private CommonLanguage Language => _languageManager.CommonManager;

        /// <summary>
        /// An issue document is a stock document of the order, not cancelled and not a receipt of
        /// the product, with a line of an item of the order's bill of materials.
        /// </summary>
        public bool AreIssueDocumentsExists(Order order)
            => Executor.ExecuteMethod(
                () =>
                {
                    // A null order answers false without opening a context.
                    if (order == null) return false;
                    using (var context = new ProductionDbContext())
                    {
                        // Counts live HM.MG headings of the order whose subtyp is not
                        // OrderService.ReceiptSubtyp and that have an HM.MZ line (mz.super =
                        // mg.id) for an item on the same order's MF.ProductionOrderBOM.
                        // FirstOrDefault gives 0 when no row comes back, so any count above zero
                        // means true.
                        return context.Database.SqlQuery<int>(
                                @"select count(*) from HM.MG mg
                                  where mg.ProductionOrderID = @orderId and mg.subtyp <> @receiptSubtyp and mg.anulowany = 0
                                  and exists (select 1 from HM.MZ mz
                                              join MF.ProductionOrderBOM ob on ob.ItemID = mz.idtw and ob.OrderID = mg.ProductionOrderID
                                              where mz.super = mg.id)",
                                new SqlParameter("@orderId", order.ID),
                                new SqlParameter("@receiptSubtyp", OrderService.ReceiptSubtyp))
                            .FirstOrDefault() > 0;
                    }
                },
                BomServiceMethod.AreIssueDocumentsExists,
                order);

        /// <summary>
        /// When the integration refuses a document, its message is given and nothing of that
        /// document is recorded; documents written before it (an issue writes one a warehouse, a
        /// return one an issue document) stay recorded.
        /// </summary>
        public Tuple<FeedbackMessage, List<object>> MakeInventoryDocument(MakeInventoryDocumentParam param)
            => Executor.ExecuteMethod(
                () =>
                {
                    // The order comes from the repository's selection, not from param. Param
                    // supplies only the kind and, depending on the kind, the BOM items, documents,
                    // trash item or quantity.
                    var order = _orderRepository.SelectedOrder;
                    if (order == null) return Result(false, Language.NoOrderSelected);
                    // With a null param, param?.Kind is null and falls to default, which gives the
                    // generic error. MakeIssue reads nothing else from param, so an IN request
                    // needs only Kind.
                    switch (param?.Kind)
                    {
                        case StockDocKind.IN:
                            return MakeIssue(order);
                        case StockDocKind.InventoryCorrect:
                            return MakeIssueCorrection(order, param);
                        case StockDocKind.INVENTORY_RECEIPT:
                        // Scrap receipts share MakeReceipt, which reads param.TrashItem only when
                        // the kind is PZM.
                        case StockDocKind.PZM:
                            return MakeReceipt(order, param);
                        case StockDocKind.InventoryIncomeCorrection:
                            return MakeReceiptCorrection(order, param);
                        default:
                            return Result(false, Language.Error);
                    }
                },
                BomServiceMethod.MakeInventoryDocument,
                param) ?? Result(false, Language.Error);

        public List<InventoryDocumentDTO> GetTrashDocuments(Trash trash)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        return InventoryDocumentQuery.ToDocuments(context, TrashReceipts(context, trash.OrderId).Where(x => x.TrashLine == trash.Id));
                    }
                },
                BomServiceMethod.GetTrashDocuments,
                trash) ?? new List<InventoryDocumentDTO>();

        /// <summary>
        /// Same as the overload above, but returns every scrap receipt line of the order rather
        /// than those of one scrap line.
        /// </summary>
        public List<InventoryDocumentDTO> GetTrashDocuments(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        return InventoryDocumentQuery.ToDocuments(context, TrashReceipts(context, orderId));
                    }
                },
                BomServiceMethod.GetTrashDocuments,
                orderId) ?? new List<InventoryDocumentDTO>();

        /// <summary>
        /// Receipt lines of the order's product, each with QtyAfterCorrection filled in so that a
        /// correction can be offered against what remains.
        /// </summary>
        public IEnumerable<InventoryDocumentDTO> GetIncomeDocumentForCorrection(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    List<InventoryDocumentDTO> documents;
                    using (var context = new ProductionDbContext())
                    {
                        // The context is closed before GetQuantityAfterCorrection runs, because
                        // that method opens its own context.
                        documents = InventoryDocumentQuery.ToDocuments(context, Receipts(context, orderId));
                    }

                    // Fills QtyAfterCorrection on the DTOs in place; the list returned is the same
                    // list.
                    GetQuantityAfterCorrection(documents);
                    return documents;
                },
                BomServiceMethod.GetIncomeDocumentForCorrection,
                orderId) ?? new List<InventoryDocumentDTO>();

        /// <summary>
        /// The quantity of the line's number on the document and on its corrections (HM.MZ lines
        /// whose superkoryg is the document), cancelled documents left out.
        /// </summary>
        public void GetQuantityAfterCorrection(IEnumerable<InventoryDocumentDTO> documents)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // A null sequence is treated as empty, so nothing is queried.
                        foreach (var document in documents ?? Enumerable.Empty<InventoryDocumentDTO>())
                        {
                            // A DTO without a document id or line id is skipped, and its
                            // QtyAfterCorrection keeps whatever value it had.
                            if (document.StockDocumentID == null || document.StockDocLineID == null) continue;
                            document.QtyAfterCorrection = context.Database.SqlQuery<decimal>(
                                    @"select cast(abs(isnull(sum(mz.ilosc), 0)) as decimal(28, 6)) from HM.MZ mz
                                      join HM.MG mg on mg.id = mz.super and mg.anulowany = 0
                                      where mz.superkoryg = @documentId and mz.lp = (select lp from HM.MZ where id = @lineId)",
                                    new SqlParameter("@documentId", document.StockDocumentID.Value),
                                    new SqlParameter("@lineId", document.StockDocLineID.Value))
                                .FirstOrDefault();
                        }
                    }
                },
                BomServiceMethod.GetQuantityAfterCorrection,
                documents);

        /// <summary>
        /// Keeps the receipt lines that a ProductionDeliveryPwRelations row ties to the given
        /// reservation id. The relation's InventoryDocumentId is compared with the line's
        /// StockDocLineID. The Any test is part of the same query, so the filtering runs in the
        /// database.
        /// </summary>
        public IEnumerable<InventoryDocumentDTO> GetIncomeDocumentByTypeSerialNumberId(int orderId, int serialNumberId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        var lines = Receipts(context, orderId).Where(x => context.ProductionDeliveryPwRelations
                            .Any(r => r.DeliveryReservationId == serialNumberId && r.InventoryDocumentId == x.StockDocLineID));
                        return InventoryDocumentQuery.ToDocuments(context, lines);
                    }
                },
                BomServiceMethod.GetIncomeDocumentByTypeSerialNumberId,
                orderId,
                serialNumberId) ?? new List<InventoryDocumentDTO>();

        public IEnumerable<InventoryDocumentDTO> GetIncomeDocumentByTypeSerialNumber(int orderId, int typeSerialNumbers)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // Lines with no TypeSerialNumbers pass for any requested type, as well as
                        // lines whose type matches exactly.
                        var lines = Receipts(context, orderId).Where(x => x.TypeSerialNumbers == null || x.TypeSerialNumbers == typeSerialNumbers);
                        return InventoryDocumentQuery.ToDocuments(context, lines);
                    }
                },
                BomServiceMethod.GetIncomeDocumentByTypeSerialNumber,
                orderId,
                typeSerialNumbers) ?? new List<InventoryDocumentDTO>();

        public List<DeliveryDTO> GetDeliveriesByRwDocumentPosition(int? stockDocLineId)
            => Executor.ExecuteMethod(
                () =>
                {
                    // Without a line id there is nothing to look up, and an empty list is returned
                    // without opening a context.
                    if (stockDocLineId == null) return new List<DeliveryDTO>();
                    var lineId = stockDocLineId.Value;
                    using (var context = new ProductionDbContext())
                    {
                        // The first ToList runs the joined query, ordered by delivery code. The
                        // DTOs are then built in memory, where the cast and Math.Abs turn a stored
                        // quantity of -2.5 into 2.5.
                        return (from pw in context.PWs
                                join dw in context.DWs on pw.DeliveryId equals dw.Id
                                where pw.InventoryDocumentPositionId == lineId
                                orderby dw.Code
                                select new { dw.Id, dw.Code, pw.Quantity })
                            .ToList()
                            .Select(x => new DeliveryDTO { Id = x.Id, Code = x.Code, Quantity = (decimal)Math.Abs(x.Quantity) })
                            .ToList();
                    }
                },
                BomServiceMethod.GetDeliveriesByRwDocumentPosition,
                stockDocLineId) ?? new List<DeliveryDTO>();

        /// <summary>
        /// One issue document a warehouse for the BOM lines with a quantity to issue. A line's
        /// quantity is issued from its deliveries when what is entered for them adds up to it;
        /// otherwise the ERP picks the deliveries. Issued lines start again from zero.
        /// </summary>
        private Tuple<FeedbackMessage, List<object>> MakeIssue(Order order)
        {
            // A null BomItems counts as empty. Lines in state New, and lines without a product, a
            // selected warehouse or a positive QuantityToRelease, are left out.
            var items = (order.BomItems ?? Enumerable.Empty<BomItem>())
                .Where(x => x.BomItemState != BomItemState.New && x.Product != null && x.SelectedInventory != null && x.QuantityToRelease > 0)
                .ToList();
            // When no line qualifies, no document is written and nothing is recorded.
            if (items.Count == 0) return Result(false, Language.NoProductsAreIndicated);

            // Collects the lines of every warehouse's document. Each early return passes it to
            // Finish, so documents already written for earlier warehouses are still recorded.
            var created = new List<ProductionInventory>();
            // One document is made per warehouse, in the order each warehouse first appears. For
            // example, with items in warehouses 5, 7 and 5, the document for warehouse 5 is
            // written first and holds two items, then the document for warehouse 7.
            foreach (var site in items.GroupBy(x => x.SelectedInventory.InventoryID))
            {
                // All items in the group share InventoryID, so the first item's warehouse code
                // stands for the whole group.
                var document = NewDocument(order, DockType.Issue, site.First().SelectedInventory.InventoryCode);
                if (document == null) return Finish(created, false, Language.TheStockDocumentTypeWasNotFound);

                var lines = new List<ProductionInventory>();
                foreach (var item in site)
                {
                    // Each part becomes one position and one line. A BOM line issued from two
                    // deliveries therefore gives two positions.
                    foreach (var part in IssueParts(item))
                    {
                        var delivery = part.Item1;
                        // The price comes from the delivery, or is 0 when the ERP is left to pick
                        // the deliveries.
                        var position = new InventoryDocumentPosition
                        {
                            Quantity = part.Item2,
                            Price = delivery?.Price ?? 0,
                            ProductCode = item.Product.ItemCode,
                            ProductName = item.Product.ItemName,
                            ProductId = item.Product.HMID,
                            BOMLineID = item.Id,
                            UnitOfMeasure = item.ItemUoM ?? item.Product.UoM
                        };
                        // The position's single Delivery and its Deliveries list hold the same
                        // object, with the part's quantity and the group's warehouse id.
                        if (delivery != null)
                        {
                            position.Delivery = new IntegrationDelivery
                            {
                                DeliveryId = delivery.Id,
                                DeliveryName = delivery.Code,
                                Quantity = part.Item2,
                                Price = delivery.Price,
                                SiteId = site.Key
                            };
                            position.Deliveries = new List<IntegrationDelivery> { position.Delivery };
                        }
                        document.DocumentPositions.Add(position);

                        // Lines are added in the same order as the positions. SetStockDocument
                        // relies on this order, giving the i-th line the written position numbered
                        // i + 1.
                        var line = NewLine(order, StockDocKind.IN, item.Product.HMID, position.UnitOfMeasure, part.Item2, position.Price, site.Key);
                        line.BOMLineID = item.Id;
                        line.DeliveryID = delivery?.Id;
                        lines.Add(line);
                    }
                }

                // The buffer flag comes from the issue setting, and the receipt group is 0 when
                // the order has no receipt.
                var result = GlobalIntegration.IntegrationService.CreateIssueDocument(DatabaseConnectionSupplier.SAConnectionString, document,
                    order.ID, order.DocNumber, Source, _settingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_ISSUETOBUFOR), 0, string.Empty,
                    order.Receipt?.ReceiptGroup ?? 0);
                // Success alone is not enough: the return value must also be an IssueDocumentInfo.
                // Any other result stops the loop, and its message is passed to Finish.
                if (!(result is Success success && success.ReturnValue is DocumentsResultsInfo.IssueDocumentInfo info))
                    return Finish(created, false, MessageOf(result));

                // The ids are set before the lines join created, so Finish records them with the
                // document's ids.
                SetStockDocument(lines, info);
                created.AddRange(lines);
                // Quantities are reset only after this warehouse's document succeeds. If a later
                // warehouse fails, it keeps its entered quantities while earlier warehouses are
                // already at zero.
                foreach (var item in site)
                {
                    item.QuantityToRelease = 0;
                    foreach (var delivery in item.Deliveries ?? Enumerable.Empty<Delivery>())
                        delivery.QuantityToRelease = 0;
                }
            }

            return Finish(created, true, Language.DocumentHasBeenCreated);
        }

        /// <summary>
        /// Returns each line's QtyToCorrection from its issue lines in its selected warehouse, the
        /// latest first, with one correction document an issue document.
        /// </summary>
        private Tuple<FeedbackMessage, List<object>> MakeIssueCorrection(Order order, MakeInventoryDocumentParam param)
        {
            // Works on param.BomItems, not on the order's items. Only lines with a positive
            // QtyToCorrection and a product and warehouse take part.
            var items = param.BomItems
                .Where(x => x.BomItemState != BomItemState.New && x.Product != null && x.SelectedInventory != null && x.QtyToCorrection > 0)
                .ToList();
            if (items.Count == 0) return Result(false, Language.NoProductsAreIndicated);

            // Only plain issue lines that carry both ids can be returned against. Corrections are
            // excluded.
            var issued = param.Documents.Where(x => !x.IsCorrection && x.StockDocumentID != null && x.StockDocLineID != null).ToList();
            // Refreshes the remaining quantity of each issue line before it is split.
            GetQuantityAfterCorrection(issued);

            var parts = new List<Tuple<BomItem, InventoryDocumentDTO, decimal>>();
            foreach (var item in items)
            {
                // QtyToCorrection is a double, rounded to six decimal places as in Quantity.
                var left = Quantity(item.QtyToCorrection);
                // Matches lines by BOM line and warehouse. The newest document is taken first, and
                // within a document the highest lp is taken first.
                var itemLines = issued
                    .Where(x => x.BomLineID == item.Id && x.InventoryID == item.SelectedInventory.InventoryID)
                    .OrderByDescending(x => x.StockDocumentID)
                    .ThenByDescending(x => x.DocumentLP);
                foreach (var issuedLine in itemLines)
                {
                    // Takes what remains of each line, using QtyAfterCorrection and falling back
                    // to QTY. For example, to return 5 from lines with 3 (newer) and 4 remaining,
                    // the parts are 3 and 2. Any further line gets Math.Min(0, …) = 0 and is
                    // skipped.
                    var quantity = Math.Min(left, issuedLine.QtyAfterCorrection ?? issuedLine.QTY ?? 0);
                    if (quantity <= 0) continue;
                    parts.Add(Tuple.Create(item, issuedLine, quantity));
                    left -= quantity;
                }

                // This check runs for every item before any document is written, so a single item
                // that cannot be covered stops everything with nothing sent.
                if (left > 0) return Result(false, $"{Language.TheQuantityToReturnIsGreaterThanTheQuantityIssued} {item.Product.ItemName}");
            }

            var created = new List<ProductionInventory>();
            // One correction document is made per issue document. Value is safe because the issued
            // lines were filtered to those with a StockDocumentID.
            foreach (var issuedDocument in parts.GroupBy(x => x.Item2.StockDocumentID.Value))
            {
                // The heading takes the warehouse code of the first part's item, and it points at
                // the issue document being corrected.
                var document = NewDocument(order, DockType.IssueCorrection, issuedDocument.First().Item1.SelectedInventory.InventoryCode, issuedDocument.Key);
                if (document == null) return Finish(created, false, Language.TheStockDocumentTypeWasNotFound);

                var lines = new List<ProductionInventory>();
                foreach (var part in issuedDocument)
                {
                    var item = part.Item1;
                    var issuedLine = part.Item2;
                    // The quantity is negative, and ToCorrectionQuantity is what stays on the
                    // issue line afterwards. For example, with 4 remaining and 2 returned,
                    // Quantity is -2 and ToCorrectionQuantity is 2.
                    var position = new InventoryDocumentPosition
                    {
                        Id = issuedDocument.Key,
                        Quantity = -part.Item3,
                        Price = issuedLine.ItemPrice ?? 0,
                        ProductCode = item.Product.ItemCode,
                        ProductName = item.Product.ItemName,
                        ProductId = item.Product.HMID,
                        BOMLineID = item.Id,
                        UnitOfMeasure = issuedLine.UoM ?? item.ItemUoM,
                        OriginalQuantity = -part.Item3,
                        ToCorrectionQuantity = (issuedLine.QtyAfterCorrection ?? issuedLine.QTY ?? 0) - part.Item3,
                        IDPozKoryg = issuedLine.StockDocLineID,
                        PositionCorrectionInfo = new IntegrationPositionCorrectionInfo(IsAfterCorrection.No)
                        {
                            Id = issuedDocument.Key,
                            CorrectionToLp = issuedLine.DocumentLP ?? 0,
                            CorrectionType = CorrectionType.Document,
                            Quantity = -part.Item3
                        }
                    };
                    document.DocumentPositions.Add(position);

                    // The recorded line carries the negative quantity in the issue line's
                    // warehouse and is linked to that line by MarkCorrection.
                    var line = NewLine(order, StockDocKind.InventoryCorrect, item.Product.HMID, position.UnitOfMeasure, -part.Item3, position.Price, issuedLine.InventoryID);
                    line.BOMLineID = item.Id;
                    MarkCorrection(line, issuedLine);
                    lines.Add(line);
                }

                var result = GlobalIntegration.IntegrationService.CreateIssueCorrectionDocument(DatabaseConnectionSupplier.SAConnectionString, document,
                    order.ID, Source, order.DocNumber, issuedDocument.Key, _settingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_ISSUECORRECTIONTOBUFOR), string.Empty);
                // The correction result is also read as an IssueDocumentInfo. Documents already
                // written for earlier issue documents stay in created and are recorded by Finish.
                if (!(result is Success success && success.ReturnValue is DocumentsResultsInfo.IssueDocumentInfo info))
                    return Finish(created, false, MessageOf(result));

                SetStockDocument(lines, info);
                created.AddRange(lines);
            }

            return Finish(created, true, Language.DocumentHasBeenCreated);
        }

        /// <summary>
        /// A receipt of the order's product into its selected warehouse at the recipe's unit
        /// price, or of the scrap line (StockDocKind.PZM) into the scrap's warehouse at its price.
        /// </summary>
        private Tuple<FeedbackMessage, List<object>> MakeReceipt(Order order, MakeInventoryDocumentParam param)
        {
            // The trash item is read only for PZM. An INVENTORY_RECEIPT ignores any TrashItem
            // passed in.
            var trash = param.Kind == StockDocKind.PZM ? param.TrashItem : null;
            if (param.Kind == StockDocKind.PZM && trash == null) return Result(false, Language.NoWasteWasSelectedForAcceptance);
            // Checked before the document type is looked up, so a quantity of zero or less never
            // reaches the integration.
            if (param.Quantity <= 0) return Result(false, Language.TheAcceptableQuantityMustBeGreaterThanZero);

            // The warehouse is the scrap's destination, then the order's selected site, then the
            // order's DestSiteID. For example, with no scrap and no selected site, a DestSiteID of
            // 3 is used.
            var siteId = trash?.DestSiteId ?? order.SelectedSite?.Id ?? order.DestSiteID;
            // The integration takes a warehouse code, so the site id is converted through the
            // inventory service.
            var document = NewDocument(order, trash == null ? DockType.Income : DockType.IncomeTrash, _inventoryService.GetErpSiteCodeById(siteId));
            if (document == null) return Result(false, Language.TheStockDocumentTypeWasNotFound);

            var position = trash == null
                ? new InventoryDocumentPosition
                {
                    ProductId = order.ProductView.HMID,
                    ProductCode = order.ProductView.ItemCode,
                    ProductName = order.ProductView.ItemName,
                    UnitOfMeasure = order.ItemUoM ?? order.ProductView.UoM,
                    Price = _productsRepository.GetUnitItemPriceWGForRecipt(order.ID)
                }
                : new InventoryDocumentPosition
                {
                    ProductId = trash.ItemId,
                    ProductCode = trash.ItemCode,
                    ProductName = trash.ItemName,
                    UnitOfMeasure = trash.ItemUoM,
                    Price = trash.UnitPrice
                };
            // Set once after the branch, so both kinds of position get param.Quantity.
            position.Quantity = param.Quantity;
            document.DocumentPositions.Add(position);

            // The line records param.Kind and the chosen site id, so it can later be found as a
            // product or scrap receipt.
            var line = NewLine(order, param.Kind, position.ProductId, position.UnitOfMeasure, position.Quantity, position.Price, siteId);
            // IsTrash follows param.IsTrashIncome, independent of the kind, while TrashLine is set
            // only for scrap. Receipts excludes both kinds of line, and TrashReceipts selects
            // lines by TrashLine.
            line.IsTrash = param.IsTrashIncome;
            line.TrashLine = trash?.Id;
            // When the country of origin setting is missing, an empty string is sent.
            var countryOfOrigin = _settingsService.GetProductionSetting(Defs.ParametersCountryOfOrigin)?.Value ?? string.Empty;

            // SendIncome calls the integration and records the line only when it succeeds.
            return SendIncome(
                () => GlobalIntegration.IntegrationService.CreateIncomeDocument(DatabaseConnectionSupplier.SAConnectionString, document,
                    order.ID, order.DocNumber, new DocumentNumberInfo(), Source, _settingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_INCOMETOBUFOR),
                    string.Empty, 0, string.Empty, order.Receipt?.ReceiptGroup ?? 0, countryOfOrigin),
                line);
        }

        /// <summary>
        /// Brings the receipt line to param.Quantity, which must be below its quantity now. The
        /// correction is made to the document's latest correction, as the ERP requires.
        /// </summary>
        private Tuple<FeedbackMessage, List<object>> MakeReceiptCorrection(Order order, MakeInventoryDocumentParam param)
        {
            var corrected = param.Document;
            // A correction needs both ids of the receipt line, since both the quantity query and
            // the search for the latest correction use them.
            if (corrected?.StockDocumentID == null || corrected.StockDocLineID == null)
                return Result(false, Language.TheDocumentToBeCorrectedHasNotBeenSelected);

            GetQuantityAfterCorrection(new[] { corrected });
            // For example, with QtyAfterCorrection null and QTY 10, the current quantity is 10.
            var current = corrected.QtyAfterCorrection ?? corrected.QTY ?? 0;
            // Allowed targets run from 0 up to just below the current quantity. With 10 now, 7 or
            // 0 is accepted, while 10 or 12 is refused.
            if (param.Quantity < 0 || param.Quantity >= current)
                return Result(false, Language.TheQuantityAfterCorrectionMustBeLessThanTheCorrectedQuantity);

            // The new correction points at the newest live correction of this line, or at the
            // receipt itself when there is none.
            var latest = LatestCorrection(corrected);
            // The warehouse code comes from the DTO, or is looked up from its warehouse id when
            // the DTO has none.
            var document = NewDocument(order, DockType.IncomeCorrection,
                corrected.InventoryCode ?? _inventoryService.GetErpSiteCodeById(corrected.InventoryID), latest.DocumentId);
            if (document == null) return Result(false, Language.TheStockDocumentTypeWasNotFound);

            // The position names the latest document and line rather than the original receipt.
            // OriginalQuantity is the current quantity, and the quantity after correction is the
            // target.
            document.DocumentPositions.Add(new InventoryDocumentPosition
            {
                ProductId = corrected.ItemID ?? 0,
                ProductCode = corrected.ItemCode,
                ProductName = corrected.ItemName,
                UnitOfMeasure = corrected.UoM,
                Price = 0,
                IDPoz = latest.DocumentId,
                IDPozKoryg = latest.LineId,
                OriginalQuantity = current,
                ToCorrectionQuantity = param.Quantity,
                PositionCorrectionInfo = new IntegrationPositionCorrectionInfo(IsAfterCorrection.Yes)
                {
                    CorrectionToLp = latest.Lp,
                    CorrectionType = CorrectionType.Document,
                    IsAfterCorrection = IsAfterCorrection.Yes,
                    Quantity = param.Quantity,
                    Price = 0,
                    UnitOfMeasure = corrected.UoM
                }
            });

            // The recorded quantity is the change. For example, going from 10 to 7 records -3 at
            // the receipt's own price.
            var line = NewLine(order, param.Kind, corrected.ItemID ?? 0, corrected.UoM, param.Quantity - current, corrected.ItemPrice ?? 0, corrected.InventoryID);
            // The line is linked to the original receipt line, not to the latest correction the
            // document was made against.
            MarkCorrection(line, corrected);

            return SendIncome(
                () => GlobalIntegration.IntegrationService.CreateIncomeCorrectionDocument(DatabaseConnectionSupplier.SAConnectionString, document,
                    order.ID, Source, order.DocNumber, latest.DocumentId, _settingsService.CanDocBuffor(Defs.SETTINGS_MANUFACTURE_INCOMECORRECTIONTOBUFOR),
                    0, string.Empty),
                line);
        }

        /// <summary>
        /// The stock document heading: warehouse, the document type of the order's type, the
        /// worker when the setting shows workers on documents and the customer of the order's sales
        /// orders. Null when there is no document type.
        /// </summary>
        private InventoryDocument NewDocument(Order order, DockType dockType, string inventoryCode, int? correctionToId = null)
        {
            // An order without a type looks the document type up with -1.
            var documentType = _documentService.GetInventoryDocumentType(dockType, order.OrderType?.ID ?? -1);
            if (documentType == null) return null;
            // ReceivedBy is an empty string when the setting is off, and follows the selected
            // user's code when it is on.
            return new InventoryDocument
            {
                InventoryCode = inventoryCode,
                DocumentType = documentType.Code,
                ReceivedBy = _settingsService.GetSettingShowWorkerCodeOnDocuments() ? _userRepository.SelectedUser?.Code : string.Empty,
                ContractorCode = _documentService.GetContractorCode(order.ID),
                CorrectionToID = correctionToId
            };
        }

        /// <summary>
        /// Lines start as neither correction nor trash and without document ids. The callers set
        /// those later, and the ids are only set after the integration succeeds. Both dates are
        /// local times taken by separate calls.
        /// </summary>
        private ProductionInventory NewLine(Order order, StockDocKind kind, int itemId, string uoM, decimal quantity, decimal price, int? inventoryId)
            => new ProductionInventory
            {
                OrderID = order.ID,
                OrderNumber = order.DocNumber,
                StockDocKind = (short)kind,
                IsCorrection = false,
                IsTrash = false,
                ItemID = itemId,
                UoM = uoM,
                QTY = quantity,
                ItemPrice = price,
                InventoryID = inventoryId,
                DocumentDate = DateTime.Now,
                CreateDate = DateTime.Now,
                CreatedBy = _userRepository.SelectedUser?.Code
            };

        /// <summary>
        /// Copies the corrected line's document id, line id, lp and document number, so the
        /// recorded correction can be traced to the line it changes.
        /// </summary>
        private static void MarkCorrection(ProductionInventory line, InventoryDocumentDTO corrected)
        {
            line.IsCorrection = true;
            line.CorrectionToId = corrected.StockDocumentID;
            line.CorrectionToLineID = corrected.StockDocLineID;
            line.CorrectionToLp = corrected.DocumentLP;
            line.CorrectionToNr = corrected.DocumentNumber;
        }

        /// <summary>
        /// The written document's id on its lines, with each line's id found by its number.
        /// </summary>
        private static void SetStockDocument(List<ProductionInventory> lines, DocumentsResultsInfo.IssueDocumentInfo info)
        {
            // The written positions are assumed to be numbered from 1 in the order the lines were
            // built. A line whose number has no matching entry gets a null StockDocLineID.
            for (var i = 0; i < lines.Count; i++)
            {
                lines[i].StockDocumentID = info.StockDocumentId;
                lines[i].DocumentLP = i + 1;
                lines[i].StockDocLineID = info.LpToPositionInfoList.FirstOrDefault(x => x.Item1 == i + 1)?.Item2?.DocumentPositionId;
            }
        }

        /// <summary>
        /// Used for receipts and receipt corrections, which have one line each, so the line always
        /// gets lp 1. On failure Finish is not called, so nothing is recorded.
        /// </summary>
        private Tuple<FeedbackMessage, List<object>> SendIncome(Func<IResult> send, ProductionInventory line)
        {
            var result = send();
            if (!(result is Success success && success.ReturnValue is DocumentsResultsInfo.IncomeDocumentInfo info))
                return Result(false, MessageOf(result));

            line.StockDocumentID = info.StockDocumentId;
            line.StockDocLineID = info.StockDocLineId;
            line.DocumentLP = 1;
            return Finish(new List<ProductionInventory> { line }, true, Language.DocumentHasBeenCreated);
        }

        /// <summary>
        /// Stamps the worker on the documents written and moves a started order into production.
        /// </summary>
        private Tuple<FeedbackMessage, List<object>> Finish(List<ProductionInventory> created, bool isSuccess, string message)
        {
            // An empty list is not passed to the document service, but on failure the lines of
            // documents already written still are.
            if (created.Count > 0) _documentService.AddDocumentToDatabase(created);
            return Result(isSuccess, message, created.Cast<object>().ToList());
        }

        /// <summary>
        /// Gives the generic error for a Success with the wrong return value, for a null result, or
        /// for an empty message. Otherwise the integration's own message is used.
        /// </summary>
        private string MessageOf(IResult result)
            => result is Success || string.IsNullOrEmpty(result?.Message) ? Language.Error : result.Message;

        /// <summary>
        /// A missing list becomes an empty one, so callers always receive a list.
        /// </summary>
        private static Tuple<FeedbackMessage, List<object>> Result(bool isSuccess, string message, List<object> lines = null)
            => Tuple.Create(new FeedbackMessage(isSuccess, message), lines ?? new List<object>());

        /// <summary>
        /// What is issued from each delivery: the deliveries with a quantity entered when these add
        /// up to the line's quantity, else the line's quantity with no delivery.
        /// </summary>
        private static List<Tuple<Delivery, decimal>> IssueParts(BomItem item)
        {
            // Only deliveries with a positive entered quantity count, and a null Deliveries counts
            // as none.
            var chosen = item.Deliveries?.Where(x => x.QuantityToRelease > 0).ToList() ?? new List<Delivery>();
            // The doubles are compared within 0.00001. For example, a line of 10 with deliveries
            // of 4 and 6 gives two parts, while deliveries of 4 and 5 give one part of 10 with no
            // delivery.
            if (chosen.Count > 0 && Math.Abs(chosen.Sum(x => x.QuantityToRelease) - item.QuantityToRelease) < 0.00001)
                return chosen.Select(x => Tuple.Create(x, Quantity(x.QuantityToRelease))).ToList();
            return new List<Tuple<Delivery, decimal>> { Tuple.Create((Delivery)null, Quantity(item.QuantityToRelease)) };
        }

        /// <summary>
        /// Rounds to six decimal places, the scale of the decimal(28, 6) used in the queries.
        /// Math.Round uses banker's rounding, and casting a double outside the decimal range throws
        /// OverflowException.
        /// </summary>
        private static decimal Quantity(double value) => Math.Round((decimal)value, 6);

        /// <summary>
        /// The lines of receipts of the order's product, corrections left out.
        /// </summary>
        private static IQueryable<ProductionInventory> Receipts(ProductionDbContext context, int orderId)
        {
            // The order's product, or the default value when no order row matches, in which case
            // lines are matched against that default.
            var productId = context.ProductionOrders.Where(x => x.Id == orderId).Select(x => x.ItemId).FirstOrDefault();
            // Receipt lines are told apart from issue and scrap lines by having no BOM line and no
            // scrap line and not being marked trash. Lines not yet written (no StockDocumentID)
            // are excluded.
            return context.ProductionInventories.Where(x =>
                x.OrderID == orderId && x.ItemID == productId && x.BOMLineID == null && x.TrashLine == null && x.IsTrash != true
                && x.IsCorrection != true && x.StockDocumentID != null);
        }

        /// <summary>
        /// The lines of the order's scrap receipts, corrections left out.
        /// </summary>
        private static IQueryable<ProductionInventory> TrashReceipts(ProductionDbContext context, int orderId)
            => context.ProductionInventories.Where(x => x.OrderID == orderId && x.TrashLine != null && x.IsCorrection != true && x.StockDocumentID != null);

        /// <summary>
        /// The document's latest correction (HM.MG.iddokkoryg) not cancelled and its line of the
        /// same number, or the document itself when it has none.
        /// </summary>
        private static LineRef LatestCorrection(InventoryDocumentDTO document)
        {
            // Runs outside any caller's context, so a caller must not depend on it seeing unsaved
            // changes.
            using (var context = new ProductionDbContext())
            {
                // Among the document and the headings whose iddokkoryg is the document, live ones
                // with mz.kompensata = 0, the highest mg.id is taken as the latest. Only its line
                // with the same lp as the corrected line is used. With no row, the fallback uses
                // the DTO's own ids and lp.
                return context.Database.SqlQuery<LineRef>(
                           @"select top 1 mg.id as DocumentId, mz.id as LineId, cast(mz.lp as int) as Lp
                             from HM.MG mg join HM.MZ mz on mz.super = mg.id
                             where (mg.id = @documentId or mg.iddokkoryg = @documentId) and mg.anulowany = 0 and mz.kompensata = 0
                             and mz.lp = (select lp from HM.MZ where id = @lineId)
                             order by mg.id desc",
                           new SqlParameter("@documentId", document.StockDocumentID.Value),
                           new SqlParameter("@lineId", document.StockDocLineID.Value))
                       .FirstOrDefault()
                       ?? new LineRef { DocumentId = document.StockDocumentID.Value, LineId = document.StockDocLineID.Value, Lp = document.DocumentLP ?? 0 };
            }
        }

        /// <summary>
        /// The query's column aliases match these property names, which is how SqlQuery fills them.
        /// </summary>
        private class LineRef
        {
            public int DocumentId { get; set; }
            public int LineId { get; set; }
            public int Lp { get; set; }
        }
    }
}
