/*
 * Reads an order's BOM lines and fills each with per-warehouse stock, the quantity already issued
 * to it and the free deliveries of its selected warehouse; it also adds products to an order's
 * BOM. GetBomItems, GetValuesForItems and AttachProduct all end in ReadValues, which builds a
 * line's warehouse list and carries over quantities entered on deliveries read earlier.
 * ReadDeliveries takes reservations off the oldest deliveries first. Each public method opens its
 * own ProductionDbContext, and the fallbacks after ExecuteMethod give callers an empty list or an
 * error tuple instead of null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Delivery;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Site;

namespace Lorvomex.MF.Reports.Repository.ObsoleteRepository
{
    /// <summary>
    /// The BOM lines of an order (view MF.vMFPanelsOrderBom) with the stock of their products in
    /// the warehouses (MF.vExtItemsQTY), the quantity issued to each line (HM.MZ lines of the
    /// order's documents pointing at it, corrections included) and the free deliveries (HM.DW less
    /// the reservations of HM.RZ).
    /// </summary>
    public class BomRepository : IBomRepository
    {
        // Free deliveries and reservations; {0} is a filter on idtw/magazyn.
        private const string DeliverySql =
            @"select id as Id, idtw as ProductId, magazyn as InventoryId, kod as Code, data as DeliveryDate,
              cast(iloscdosp as float) as ProductState, cast(cena as decimal(28, 6)) as Price
              from HM.DW where typ = 1 and iloscdosp > 0 and {0} order by data, id";
        /// <summary>
        /// Summed per product and warehouse so that ReadDeliveries can take one total off that
        /// pair's deliveries.
        /// </summary>
        private const string ReservedSql =
            @"select idtw as ProductId, magazyn as InventoryId, cast(sum(iloscrz) as float) as Quantity
              from HM.RZ where {0} group by idtw, magazyn";
        /// <summary>
        /// Both filters are formatted into DeliverySql and ReservedSql alike, so they may name only
        /// idtw, magazyn and their own parameters; this one covers every product on the order's BOM
        /// in every warehouse.
        /// </summary>
        private const string OrderItemsFilter = "idtw in (select ob.ItemID from MF.ProductionOrderBOM ob where ob.OrderID = @orderId)";
        /// <summary>
        /// Narrows both queries to one product in one warehouse, for GetDeliveries.
        /// </summary>
        private const string ItemFilter = "idtw = @itemId and magazyn = @inventoryId";

        private readonly ILanguageManager _languageManager;

        /// <summary>
        /// Every public method except SetInventory runs its body through this executor, tagged with
        /// a BomRepositoryMethod value and its arguments.
        /// </summary>
        public MethodExecutor<BomRepositoryMethod> Executor { get; } = new MethodExecutor<BomRepositoryMethod>();

        public BomRepository(ILanguageManager languageManager)
        {
            _languageManager = languageManager;
        }

        /// <summary>
        /// Lines come in LP order; the null fallback leaves callers an empty list when the executor
        /// returns nothing.
        /// </summary>
        public IEnumerable<BomItem> GetBomItems(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // Rows are only mapped, never saved, hence AsNoTracking; the includes
                        // bring the product and the operation name with the lines.
                        var lines = context.VMFPanelsOrderBoms.AsNoTracking()
                            .Include(x => x.Product)
                            .Include(x => x.ProductionOrderOperation.ProductionOperation)
                            .Where(x => x.OrderId == orderId)
                            .OrderBy(x => x.LP)
                            .ToList();
                        var items = lines
                            .Select(x => new BomItem
                            {
                                Id = x.Id,
                                LP = x.LP,
                                Product = ToProduct(x.Product),
                                ItemUoM = x.ItemUoM,
                                UnitQTY = x.UnitQTY,
                                QTYPlanned = x.QTYPlanned,
                                ChildOrderDocNumber = x.ChildOrderDocNumber,
                                Status = x.Status,
                                Comments = x.Comments,
                                Operation = x.ProductionOrderOperation?.ProductionOperation?.OperationName
                            })
                            .ToList();
                        // Keyed by line Id, so line Ids must be unique within the order or
                        // ToDictionary throws; each line starts on the warehouse the view gives
                        // it.
                        var sourceSites = lines.ToDictionary(x => x.Id, x => x.InventoryId);
                        ReadValues(context, orderId, items, item => sourceSites[item.Id]);
                        return items;
                    }
                },
                BomRepositoryMethod.GetBomItems,
                orderId) ?? new List<BomItem>();

        public void GetValuesForItems(IEnumerable<BomItem> items)
            => Executor.ExecuteMethod(
                () =>
                {
                    // Lines without a product are skipped, and the rest are the caller's own
                    // objects, so ReadValues updates them in place; a null or empty input reads
                    // nothing.
                    var list = items?.Where(x => x.Product != null).ToList() ?? new List<BomItem>();
                    if (list.Count == 0) return;
                    using (var context = new ProductionDbContext())
                    {
                        // The order is found from the first line alone, so every line passed must
                        // belong to one order; an unknown line id yields order id 0.
                        var lineId = list[0].Id;
                        var orderId = context.ProductionOrderBoms.Where(x => x.Id == lineId).Select(x => x.OrderId).FirstOrDefault();
                        // Passing the current selection keeps the warehouse set by SetInventory,
                        // rather than the source warehouse GetBomItems starts a line on.
                        ReadValues(context, orderId, list, item => item.SelectedInventory?.InventoryID);
                    }
                },
                BomRepositoryMethod.GetValuesForItems,
                items);

        public void SetInventory(BomItem item, InventoryState inventoryState)
        {
            // Only moves the selection; the line's Deliveries stay those of the previous warehouse
            // until GetDeliveries or GetValuesForItems reads them again.
            if (item != null) item.SelectedInventory = inventoryState;
        }

        public void GetDeliveries(BomItem item, int inventoryId)
            => Executor.ExecuteMethod(
                () =>
                {
                    // A line without a product has no HMID to look up, so its deliveries are left
                    // as they are.
                    if (item?.Product == null) return;
                    using (var context = new ProductionDbContext())
                    {
                        var deliveries = ReadDeliveries(context, ItemFilter,
                            () => new[] { new SqlParameter("@itemId", item.Product.HMID), new SqlParameter("@inventoryId", inventoryId) });
                        // Indexing the lookup with a product that has no free delivery yields an
                        // empty sequence; unlike ReadValues, quantities entered on the old
                        // deliveries are not carried over.
                        item.Deliveries = new ObservableCollection<Delivery>(deliveries[item.Product.HMID]);
                    }
                },
                BomRepositoryMethod.GetDeliveries,
                item,
                inventoryId);

        public IEnumerable<InventoryDocumentDTO> GetIssueDocummentsForOrder(Order order)
            => Executor.ExecuteMethod(
                () =>
                {
                    if (order == null) return new List<InventoryDocumentDTO>();
                    using (var context = new ProductionDbContext())
                    {
                        // Keeps the order's stock lines that point at a BOM line and a stock
                        // document, leaving out waste lines; IsTrash != true also lets rows with a
                        // null IsTrash through.
                        var lines = context.ProductionInventories.Where(x =>
                            x.OrderID == order.ID && x.BOMLineID != null && x.TrashLine == null && x.IsTrash != true && x.StockDocumentID != null);
                        return InventoryDocumentQuery.ToDocuments(context, lines);
                    }
                },
                BomRepositoryMethod.GetIssueDocummentsForOrder,
                order) ?? new List<InventoryDocumentDTO>();

        public bool CanAttachProductToOrderBom(int orderId, int productId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        return CanAttach(context, orderId, productId);
                    }
                },
                BomRepositoryMethod.CanAttachProductToOrderBom,
                orderId,
                productId);

        /// <summary>
        /// The line is taken from the warehouse newBomItem has selected, else from the source
        /// warehouse of the order's first line, else from the order's destination warehouse; its
        /// quantity for one unit of the product is qty over the order's planned quantity. The
        /// worker's code goes to the line's comments.
        /// </summary>
        public Tuple<bool, string> AttachProduct(int orderId, int productId, BomItem newBomItem, double qty, string workerCode)
            => Executor.ExecuteMethod(
                () =>
                {
                    // A zero or negative quantity is refused before any database work.
                    if (qty <= 0)
                        return Tuple.Create(false, _languageManager.CommonManager.EnterTheQuantity);

                    using (var context = new ProductionDbContext())
                    {
                        // Checked again inside the attach, so a product that became ineligible
                        // after CanAttachProductToOrderBom is still refused; passing it also means
                        // the order and product exist for the First calls below.
                        if (!CanAttach(context, orderId, productId))
                            return Tuple.Create(false, _languageManager.CommonManager.TheProductCannotBeAddedToTheBillOfMaterials);

                        // Only the planned quantity and destination warehouse are read.
                        var order = context.ProductionOrders.Where(x => x.Id == orderId).Select(x => new { x.QTYPlanned, x.DestSiteID }).First();
                        var product = context.ProductionInventoryItems.AsNoTracking().First(x => x.HMID == productId);
                        // Left as a query; Max and the first-line lookup below each run against
                        // the database before the new line is added.
                        var lines = context.ProductionOrderBoms.Where(x => x.OrderId == orderId);
                        // Rounded to six decimals, e.g. 2.3456789 becomes 2.345679.
                        var quantity = Math.Round((decimal)qty, 6);
                        // Lp is one past the highest on the BOM, or 1 on an empty BOM. UnitQTY is
                        // the quantity per planned unit: qty 12.5 on an order planned at 5 gives
                        // QTYPlanned 12.5 and UnitQTY 2.5; without a positive planned quantity,
                        // UnitQTY equals the quantity.
                        var line = new ProductionOrderBom
                        {
                            OrderId = orderId,
                            Lp = (lines.Max(x => (int?)x.Lp) ?? 0) + 1,
                            ItemId = productId,
                            ItemUoM = product.UoM,
                            UnitPrice = product.Price,
                            SourceSiteId = newBomItem?.SelectedInventory?.InventoryID
                                           ?? lines.OrderBy(x => x.Lp).Select(x => (int?)x.SourceSiteId).FirstOrDefault()
                                           ?? order.DestSiteID,
                            QTYPlanned = quantity,
                            UnitQTY = order.QTYPlanned > 0 ? Math.Round(quantity / order.QTYPlanned.Value, 6) : quantity,
                            Comments = workerCode
                        };
                        context.ProductionOrderBoms.Add(line);
                        // SaveChanges fills line.Id with the new key, which the tile below takes
                        // on.
                        context.SaveChanges();

                        // The tile is turned into an existing line in place, so whoever holds it
                        // sees the new line's values.
                        if (newBomItem != null)
                        {
                            newBomItem.Id = line.Id;
                            newBomItem.LP = line.Lp;
                            newBomItem.BomItemState = BomItemState.Existing;
                            newBomItem.Product = ToProduct(product);
                            newBomItem.ItemUoM = line.ItemUoM;
                            newBomItem.UnitQTY = line.UnitQTY;
                            newBomItem.QTYPlanned = line.QTYPlanned;
                            newBomItem.Comments = line.Comments;
                            // Its warehouse list is read with the line's stored source warehouse
                            // selected.
                            ReadValues(context, orderId, new List<BomItem> { newBomItem }, item => line.SourceSiteId);
                        }

                        return Tuple.Create(true, string.Empty);
                    }
                },
                BomRepositoryMethod.AttachProduct,
                orderId,
                productId,
                newBomItem,
                qty,
                workerCode) ?? Tuple.Create(false, _languageManager.CommonManager.Error);

        /// <summary>
        /// The product exists, is not the order's own product and is not on the order's BOM yet.
        /// </summary>
        private static bool CanAttach(ProductionDbContext context, int orderId, int productId)
        {
            // Only the product id is projected; a missing order makes the whole check false.
            var order = context.ProductionOrders.Where(x => x.Id == orderId).Select(x => new { x.ItemId }).FirstOrDefault();
            // E.g. the order's own product, an HMID absent from ProductionInventoryItems, or a
            // product already on the BOM each give false.
            return order != null
                   && order.ItemId != productId
                   && context.ProductionInventoryItems.Any(x => x.HMID == productId)
                   && !context.ProductionOrderBoms.Any(x => x.OrderId == orderId && x.ItemId == productId);
        }

        /// <summary>
        /// Gives each line its stock and issued quantity in every production warehouse (and in any
        /// other warehouse it is taken from or was issued from), selects the warehouse
        /// selectedSite names (the first one when it names none of them) and reads that
        /// warehouse's free deliveries, keeping what was entered for a delivery read before.
        /// </summary>
        private static void ReadValues(ProductionDbContext context, int orderId, List<BomItem> items, Func<BomItem, int?> selectedSite)
        {
            // Distinct ids, so lines sharing a product read its stock once.
            var itemIds = items.Where(x => x.Product != null).Select(x => x.Product.HMID).Distinct().ToList();
            var stock = context.VExtItemsQTYs.AsNoTracking().Where(x => itemIds.Contains(x.ItemID)).ToList();
            // Signed quantities are summed per BOM line and warehouse before abs, so rows of
            // opposite sign net out: -10 and 3 sum to -7, reported as 7. The join on ItemID counts
            // only rows whose product matches their BOM line, from documents of this order with
            // anulowany 0.
            var collected = context.Database.SqlQuery<CollectedRow>(
                    @"select mz.ProductionLineID as BomLineId, mg.magazyn as InventoryId, cast(abs(sum(mz.ilosc)) as decimal(28, 6)) as Quantity
                      from HM.MZ mz
                      join HM.MG mg on mg.id = mz.super
                      join MF.ProductionOrderBOM ob on ob.ID = mz.ProductionLineID and ob.ItemID = mz.idtw
                      where ob.OrderID = @orderId and mg.ProductionOrderID = @orderId and mg.anulowany = 0
                      group by mz.ProductionLineID, mg.magazyn",
                    new SqlParameter("@orderId", orderId))
                .ToList();
            // One read covers every product of the order's BOM in every warehouse; each line then
            // keeps its own warehouse's part.
            var deliveries = ReadDeliveries(context, OrderItemsFilter, () => new[] { new SqlParameter("@orderId", orderId) });

            // Every production warehouse, plus any selected or issued-from warehouse outside that
            // list, so such a warehouse still shows for the line.
            var siteIds = context.ProductionSites.Select(x => x.Id).ToList()
                .Concat(items.Select(selectedSite).Where(x => x != null).Select(x => x.Value))
                .Concat(collected.Where(x => x.InventoryId != null).Select(x => x.InventoryId.Value))
                .Distinct()
                .ToList();
            // Sorting by code fixes the order of InventoryStates and makes the first code the
            // fallback selection.
            var sites = context.KHs.AsNoTracking().Where(x => siteIds.Contains(x.Id)).OrderBy(x => x.Code).ToList();

            // Lines without a product keep their earlier states, selection and deliveries.
            foreach (var item in items.Where(x => x.Product != null))
            {
                // The sums give 0 where a warehouse has no stock row or no issue for the line.
                var states = sites
                    .Select(site => new InventoryState
                    {
                        InventoryID = site.Id,
                        InventoryCode = site.Code,
                        InventoryName = site.Name,
                        State = stock.Where(x => x.ItemID == item.Product.HMID && x.InventoryID == site.Id).Sum(x => x.State),
                        QtyCollected = collected.Where(x => x.BomLineId == item.Id && x.InventoryId == site.Id).Sum(x => x.Quantity)
                    })
                    .ToList();
                var siteId = selectedSite(item);
                // Falls back to the first warehouse by code when the wanted one is null or absent;
                // with no warehouses at all, selected is null and no delivery matches.
                var selected = states.FirstOrDefault(x => x.InventoryID == siteId) ?? states.FirstOrDefault();

                // Entered values are copied onto deliveries with the same id, so a refresh keeps
                // what was typed; entries for deliveries no longer free are dropped.
                var previous = item.Deliveries ?? new ObservableCollection<Delivery>();
                var itemDeliveries = deliveries[item.Product.HMID].Where(x => x.InventoryId == selected?.InventoryID).ToList();
                foreach (var delivery in itemDeliveries)
                {
                    var entered = previous.FirstOrDefault(x => x.Id == delivery.Id);
                    if (entered == null) continue;
                    delivery.QuantityToRelease = entered.QuantityToRelease;
                    delivery.IsSelected = entered.IsSelected;
                }

                item.InventoryStates = states;
                item.SelectedInventory = selected;
                item.Deliveries = new ObservableCollection<Delivery>(itemDeliveries);
            }
        }

        /// <summary>
        /// The deliveries, by product, with a free quantity left once the product's reservations in
        /// the warehouse are taken off its deliveries, oldest first.
        /// </summary>
        private static ILookup<int, Delivery> ReadDeliveries(ProductionDbContext context, string filter, Func<SqlParameter[]> parameters)
        {
            // parameters() is called once per query because one SqlParameter cannot sit in two
            // commands' collections; the filter text is formatted in, while the values stay
            // parameters.
            var rows = context.Database.SqlQuery<DeliveryRow>(string.Format(DeliverySql, filter), parameters()).ToList();
            var reserved = context.Database.SqlQuery<ReservedRow>(string.Format(ReservedSql, filter), parameters()).ToList();

            var result = new List<KeyValuePair<int, Delivery>>();
            // Grouping keeps the SQL date-and-id order within each product and warehouse, so
            // reservations are taken from the oldest delivery first.
            foreach (var group in rows.GroupBy(x => new { x.ProductId, x.InventoryId }))
            {
                // The pair's whole reservation; a null sum counts as 0.
                var toTake = reserved.Where(x => x.ProductId == group.Key.ProductId && x.InventoryId == group.Key.InventoryId).Sum(x => x.Quantity ?? 0);
                foreach (var row in group)
                {
                    // E.g. free deliveries of 5 then 8 with 7 reserved: the first gives up 5 and
                    // is dropped, the second gives up 2 and shows 6, and later ones keep
                    // everything. Reservations beyond the pair's total leave no delivery.
                    var taken = Math.Min(toTake, row.ProductState);
                    toTake -= taken;
                    if (row.ProductState - taken <= 0) continue;
                    var delivery = new Delivery
                    {
                        Id = row.Id,
                        Code = row.Code,
                        InventoryId = row.InventoryId,
                        DeliveryDate = row.DeliveryDate,
                        Price = row.Price ?? 0,
                        ProductState = row.ProductState - taken
                    };
                    // Keyed by product, since callers index the result by HMID.
                    result.Add(new KeyValuePair<int, Delivery>(row.ProductId, delivery));
                }
            }

            return result.ToLookup(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Null in, null out, so a line whose product did not load keeps Product null and
        /// ReadValues skips it.
        /// </summary>
        private static Product ToProduct(ProductionInventoryItem product)
            => product == null
                ? null
                : new Product
                {
                    HMID = product.HMID,
                    ItemCode = product.ItemCode,
                    ItemName = product.ItemName,
                    UoM = product.UoM,
                    UoMAdd1 = product.UoMAdd1,
                    UoMAdd1Converter = product.UoMAdd1Converter,
                    UoMAdd2 = product.UoMAdd2,
                    UoMAdd2Converter = product.UoMAdd2Converter,
                    UoMDef = product.UoMDef,
                    UoMDefConverter = product.UoMDefConverter
                };

        /// <summary>
        /// Property names and types must match the SQL column aliases and casts, e.g. decimal for
        /// the decimal(28, 6) cast, for Database.SqlQuery to map the rows.
        /// </summary>
        private class CollectedRow
        {
            public int? BomLineId { get; set; }
            public int? InventoryId { get; set; }
            public decimal Quantity { get; set; }
        }

        /// <summary>
        /// ProductState is double because the query casts it to float.
        /// </summary>
        private class DeliveryRow
        {
            public int Id { get; set; }
            public int ProductId { get; set; }
            public int InventoryId { get; set; }
            public string Code { get; set; }
            public DateTime? DeliveryDate { get; set; }
            public double ProductState { get; set; }
            public decimal? Price { get; set; }
        }

        /// <summary>
        /// Quantity is nullable because SUM yields null over rows whose quantities are all null.
        /// </summary>
        private class ReservedRow
        {
            public int? ProductId { get; set; }
            public int? InventoryId { get; set; }
            public double? Quantity { get; set; }
        }
    }
}
