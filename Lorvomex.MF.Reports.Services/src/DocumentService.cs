/*
 * Creates stock documents for production orders through the integration service, records their
 * links back in the production tables, and reads stock documents and attachments for display. All
 * four document-creating methods follow one pattern: look up the order's type with raw SQL,
 * resolve the stock document type with GetInventoryDocumentType, build an InventoryDocument, ask
 * the integration service to create it, and on success stamp the selected user on the new document
 * and move an order at status 0 to status 10. The receipt flow may then spread the new deliveries
 * over sales-order reservations, and the receipt correction first rewrites those reservations. The
 * service also keeps a mutable mode, _getDocumentationFor, and a Repx list. The Set methods write
 * them and DoesDocumentExists and the getters read them, so callers must set them before asking.
 * Every public method runs its body through Executor.ExecuteMethod with a DocumentServiceMethod
 * tag and its arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using Sage.PL.Manufacturing.Common;
using Sage.PL.Manufacturing.Integration.Model;
using Sage.PL.Manufacturing.Integration.Model.Enums;
using Sage.PL.Manufacturing.Integration.Model.Reservation;
using Sage.PL.Manufacturing.Integration.Services;
using Sage.PL.Manufacturing.Integration.Utils.Result;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Data;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IData;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Attachment;
using Lorvomex.MF.Reports.Models.Document;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Plan;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    /// Holds no database connection of its own. SQL-based methods open a new SqlConnection per
    /// query from DatabaseConnectionSupplier.SAConnectionString, and EF-based methods create and
    /// dispose a ProductionDbContext per call. Selection state comes from the injected
    /// repositories, chiefly _orderRepository.SelectedOrder and SelectedOperation and
    /// _userRepository.SelectedUser, which the document methods read rather than take as
    /// parameters.
    /// </summary>
    public class DocumentService : IDocumentService
    {
        /// <summary>
        /// Used by every public method below: each passes a lambda holding its body, the
        /// DocumentServiceMethod value naming the method, and the method's own arguments, and
        /// returns whatever ExecuteMethod returns.
        /// </summary>
        public MethodExecutor<DocumentServiceMethod> Executor { get; } = new MethodExecutor<DocumentServiceMethod>();

        /// <summary>
        /// Collaborators set once by the constructor. _inventoryService maps site ids to site
        /// codes, and _settingsService decides whether the worker code is written as ReceivedBy.
        /// _orderRepository and _userRepository supply the selected order, operation and user.
        /// _productsRepository prices receipts, and _mapper converts attachment entities.
        /// _unitOfWork loads the receipt whose ReceiptGroup is passed to the integration service.
        /// </summary>
        private readonly IInventoryService _inventoryService;
        private readonly IUserRepository _userRepository;
        private readonly ISettingsService _settingsService;
        private readonly IOrderRepository _orderRepository;
        private readonly IProductsRepository _productsRepository;
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Written by SetRepxDocuments and read back unchanged by GetRepxDocuments.
        /// </summary>
        public List<RepxItem> _repxDocuments;
        /// <summary>
        /// Selects which attachment source DoesDocumentExists checks. It is written by
        /// SetGetDocumentationFor and, as Repx, by SetRepxDocuments, and starts at the enum's zero
        /// value.
        /// </summary>
        public GetDocumentationFor _getDocumentationFor;

        /// <summary>
        /// Only stores the dependencies. No argument is checked, so a null dependency surfaces only
        /// when a method that uses it runs.
        /// </summary>
        public DocumentService(IInventoryService inventoryService, IUserRepository userRepository,
            ISettingsService settingsService, IOrderRepository orderRepository, IProductsRepository productsRepository,
            IMapper mapper, IUnitOfWork unitOfWork)
        {
            _inventoryService = inventoryService;
            _userRepository = userRepository;
            _settingsService = settingsService;
            _orderRepository = orderRepository;
            _productsRepository = productsRepository;
            _mapper = mapper;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Returns, for one production order and one item (idtw), the current state of each
        /// subtyp-74 document of that order, one row per mz position of the item on that state.
        /// Both integers are interpolated directly into the SQL text.
        /// </summary>
        public IEnumerable<DocumentInventory> GetDocumentsToCorrection(int orderId, int idtw)
        {
            return Executor.ExecuteMethod(() =>
            {
                // The inner query groups the order's subtyp-74 documents with their mz rows whose
                // superkoryg points at them for this item, and keeps groups whose summed ilosc is
                // not zero in absolute value. It then swaps each document for the dd row with the
                // highest id whose iddokkoryg equals it, or keeps it when there is none. Example:
                // document 100 with rows 105 and 110 carrying iddokkoryg 100 yields mgid 110. The
                // outer joins read that document's mz rows for the item with kompensata = 0,
                // reporting Qty as abs(ilosc).
                var sql = $@"select
                            mg.id as 'IdDocument',
                            mz.id as 'IdPosDocument',
                            mz.lp as 'PosDocumentLp',
                            mg.subtyp as 'TypeDocument',
                            mg.kod as 'Code',
                            mz.idtw as 'IdItem',
                            tw.nazwa as 'ItemName',
                            tw.kod as 'ItemCode',
                            mz.jm as 'ItemUom',
                            mg.magazyn as 'IdSite',
                            kh.nazwa as 'SiteName',
                            kh.kod as 'SiteCode',
                            abs(mz.ilosc) as 'Qty',
                            mg.createdDate as 'CreateDate',
                            mg.bufor as 'IsBuffer',
                            mg.ProductionOrderID as 'ProductionOrderId'
                            from
                            (select 
                            (case when exists(select top 1 dd.id from hm.mg dd where dd.iddokkoryg = mg.id  order by dd.id desc ) 
                            then (select top 1 dd.id from hm.mg dd where dd.iddokkoryg = mg.id  order by dd.id desc )
                            else mg.id end) as mgid
                            from hm.mg mg
                            join hm.mz mz on mz.superkoryg=mg.id and mz.idtw = {idtw}
                            where mg.subtyp=74 and mg.ProductionOrderID = {orderId} 
                            group by mg.id,mz.idtw,mg.magazyn having (abs(sum(mz.ilosc)) > 0)
                            ) as docs
                            left join hm.mg mg on mg.id = docs.mgid
                            left join hm.mz mz on mz.super=docs.mgid and mz.idtw={idtw} and mz.kompensata=0
                            left join hm.tw tw on tw.id=mz.idtw
                            left join hm.kh on mg.magazyn=kh.id";

                // Runs on a fresh connection. A null result is replaced by an empty list, so
                // callers can enumerate without a null check.
                var documents = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<DocumentInventory>(sql) ?? new List<DocumentInventory>();

                return documents;
            }, DocumentServiceMethod.GetDocumentsToCorrection, orderId, idtw);
        }

        /// <summary>
        /// Like GetDocumentsToCorrection, but reached from one reservation row (numberId) of the
        /// order instead of from the document subtype. The chain goes from
        /// ProductionDeliveryReservation to ProductionDeliveryPwRelation, then to the mz line
        /// stored there as InventoryDocumentId, and from that line's super to its mg document.
        /// These PwRelation rows are the ones CreateIncomeDocumentForSN inserts. Each row also
        /// carries parent document data, so a caller sees InitQty next to QtyAfterCorrection.
        /// </summary>
        public IEnumerable<DocumentInventory> GetDocumentsToCorrectionByNumber(int orderId, int idtw, int numberId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // Only mg rows with anulowany = 0 pass. The having clause drops documents whose
                // superkoryg rows, across all items, sum to zero or are missing; Isnull turns a
                // missing sum into 0. The parent columns and InitQty come from the chosen document
                // itself when its iddokkoryg is null, otherwise from the document that iddokkoryg
                // names, with InitQty taken from a top-1 mz row for idtw there. Example: chosen
                // document 110 with iddokkoryg 100 gives ParentDocumentId 100 and
                // QtyAfterCorrection from 110's own row.
                var sql = $@"Select 
                           case when (mg.iddokkoryg is null) then mg.id else mg.iddokkoryg end as 'ParentDocumentId',
                           case when (mg.iddokkoryg is null) then mg.kod else (select top 1 xd.kod from hm.mg xd where xd.id=mg.iddokkoryg) end as 'ParentDocumentCode',
                           mg.id as 'IdDocument',
                           mz.id as 'IdPosDocument',
                           mz.lp as 'PosDocumentLp',
                           mg.subtyp as 'TypeDocument',
                           mg.kod as 'Code',
                           mz.idtw as 'IdItem',
                           tw.nazwa as 'ItemName',
                           tw.kod as 'ItemCode',
                           mz.jm as 'ItemUom',
                           mg.magazyn as 'IdSite',
                           kh.nazwa as 'SiteName',
                           kh.kod as 'SiteCode',
                           case when (mg.iddokkoryg is null) then abs(mz.ilosc) else  (select top 1 abs(mmm.ilosc) from hm.mz mmm where super=(select top 1 rr.id from hm.mg rr where rr.id=mg.iddokkoryg) and idtw={idtw}) end as 'InitQty',
                           abs(mz.ilosc) as 'QtyAfterCorrection',
                           case when (mg.iddokkoryg is null) then mg.createdDate else (select top 1 xd.createdDate from hm.mg xd where xd.id=mg.iddokkoryg) end as 'CreateDateParent',
                           mg.createdDate as 'CreateDateCorrection',
                           mg.bufor as 'IsLastInBuffer',
                           mg.ProductionOrderID as 'ProductionOrderId'
                           FROM
                           (SELECT 
                           r.ID,(case when exists(select top 1 dd.id from hm.mg dd where dd.iddokkoryg = mg.id  order by dd.id desc ) 
                           then (select top 1 dd.id from hm.mg dd where dd.iddokkoryg = mg.id  order by dd.id desc )
                           else mg.id end) as mgid,
                           r.DeliveryName,r.OrderID
                           FROM MF.ProductionDeliveryReservation r
                           left join mf.ProductionDeliveryPwRelation d on r.id=d.DeliveryReservationId                          
                           left join hm.mg mg on mg.id = (select top 1 fff.super from hm.mz fff where fff.id =d.InventoryDocumentId)
                           left join hm.mz mz on mz.superkoryg = mg.id 
                           where r.OrderID={orderId} and r.ID={numberId} and mg.anulowany=0
                           group by r.ID,mg.id,r.DeliveryName,r.OrderID
                           having abs(Isnull(sum(mz.ilosc),0))>0
                           ) as docs
                           left join hm.mg mg on mg.id = docs.mgid
                           left join hm.mz mz on mz.super=docs.mgid and mz.idtw={idtw} and mz.kompensata=0 
                           left join hm.tw tw on tw.id=mz.idtw
                           left join hm.kh on mg.magazyn=kh.id";

                var documents = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<DocumentInventory>(sql) ?? new List<DocumentInventory>();

                return documents;
            }, DocumentServiceMethod.GetDocumentsToCorrectionByNumber, orderId, idtw, numberId);
        }

        /// <summary>
        /// Enriches each requested BOM line with order, item, site, stock and delivery data, and
        /// returns the results in input order. A line whose IdOrderBom matches no
        /// ProductionOrderBOM row yields nothing and is left out, so the result can be shorter than
        /// the input. An empty input gives an empty list.
        /// </summary>
        public IEnumerable<DocumentPosInventory> GetInfoAboutBom(List<InfoToDocument> itemsToDocument)
        {
            return Executor.ExecuteMethod(() =>
            {
                var documentPosInventories = new List<DocumentPosInventory>();
                // Each item opens its own connection and runs its own query, so n items cost n
                // round trips.
                foreach (var item in itemsToDocument)
                {
                    // The joined tables are fetched by the ids in InfoToDocument, not by BOM
                    // columns. OrderDocNumber follows IdOrder, item data IdItem, SourceSite*
                    // IdSite, SourceSiteState and SourceSiteStateTrade the SM row for IdItem at
                    // IdSite, and Delivery* IdDelivery. OrderId, by contrast, is the BOM row's own
                    // OrderID. The where clause on ob.ID keeps only rows that have the BOM line.
                    var sql = $@"select 
                               ob.ID as 'BomItemId',
                               ob.OrderID as 'OrderId',
                               o.DocNumber as 'OrderDocNumber',
                               ob.LP as 'BomLp',
                               ob.ItemID as 'ItemId',
                               ob.ItemUoM as 'ItemUom',
                               t.kod as 'ItemCode',
                               t.nazwa as 'ItemName',
                               s.id as 'SourceSiteId',
                               s.kod as 'SourceSiteCode',
                               s.nazwa as 'SourceSiteName',
                               i.stan as 'SourceSiteState',
                               i.stanHandl as 'SourceSiteStateTrade',
                               d.id as 'IdDelivery',
                               d.kod as 'DeliveryCode',
                               d.cena as 'DeliveryPrice'
                               from 
                               mf.ProductionOrderBOM ob 
                               full join mf.ProductionOrder o on o.id={item.IdOrder}
                               full join hm.TW  t on t.id={item.IdItem}
                               full join hm.kh s on s.id={item.IdSite}
                               full join hm.SM i on i.idtw={item.IdItem} and magazyn={item.IdSite}
                               full join hm.dw d on d.id={item.IdDelivery}
                               where ob.ID={item.IdOrderBom}";
                    var newDocumentPosInventory = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<DocumentPosInventory>(sql).FirstOrDefault();
                    // Qty is not read from the database. The caller's requested quantity
                    // overwrites it, and this is the quantity CreateIssueDocumentForSN issues.
                    if (newDocumentPosInventory != null)
                    {
                        newDocumentPosInventory.Qty = item.Qty;
                        documentPosInventories.Add(newDocumentPosInventory);
                    }
                }

                return documentPosInventories;
            }, DocumentServiceMethod.GetInfoAboutBom, itemsToDocument);
        }


        /// <summary>
        /// Issues the BOM materials in itemsToDocument for one serial number. Lines are enriched by
        /// GetInfoAboutBom and grouped by source site, and each site gets its own issue document.
        /// On success it returns true and the distinct ids of the created documents. The first
        /// failed creation returns (false, null) at once, and documents made for earlier sites stay
        /// created and linked. Order id, document number and contractor are taken from the first
        /// input item.
        /// </summary>
        public Tuple<bool, List<int>> CreateIssueDocumentForSN(List<InfoToDocument> itemsToDocument, int serialNumberId,
            string description, bool bufor)
        {
            return Executor.ExecuteMethod(() =>
            {
                var resultList = new List<int>();
                // The query yields one int: the order's OrderTypeID, or -1 when the order row or
                // its type is missing. The C# side already passes -1 for an empty list. The value
                // picks the configured issue document type.
                var sqlFindOrderType = $"select cast( IsNull((select  top 1 OrderTypeID from mf.ProductionOrder where id = {itemsToDocument.FirstOrDefault()?.IdOrder ?? -1}),-1) as int ) ";
                var orderType = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQueryStruct<int>(sqlFindOrderType);
                var documentType = GetInventoryDocumentType(DockType.Issue, orderType.FirstOrDefault());
                // Lines with an unknown BOM id drop out here, before grouping. Example: lines from
                // sites 3, 3 and 7 give two documents, one with two positions.
                var itemsInDocuments = GetInfoAboutBom(itemsToDocument);
                var groupedItems = itemsInDocuments.GroupBy(x => x.SourceSiteId);
                foreach (var item in groupedItems)
                {
                    // ReceivedBy is the selected user's code only when the show-worker-code
                    // setting is on, and an empty string otherwise. ContractorCode is looked up
                    // from the first item's order for every group.
                    var inventoryDocument = new InventoryDocument
                    {
                        InventoryCode = _inventoryService.GetErpSiteCodeById(item.Key),
                        DocumentType = documentType.Code,
                        ReceivedBy = _settingsService.GetSettingShowWorkerCodeOnDocuments() ? _userRepository.SelectedUser.Code : "",
                        ContractorCode = GetContractorCode(itemsToDocument.FirstOrDefault()?.IdOrder ?? -1)
                    };
                    foreach (var x in item)
                    {
                        var inventoryDocumentPosition = new InventoryDocumentPosition()
                        {
                            Quantity = x.Qty,
                            Price = x.DeliveryPrice,
                            ProductCode = x.ItemCode,
                            ProductName = x.ItemName,
                            ProductId = x.ItemId,
                            BOMLineID = x.BomItemId,
                            UnitOfMeasure = x.ItemUom,
                            Delivery = new IntegrationDelivery()
                            {
                                DeliveryId = x.IdDelivery,
                                DeliveryName = x.DeliveryCode,
                                Quantity = x.Qty,
                                Price = x.DeliveryPrice,
                                SiteId = item.Key
                            },
                        };
                        // The same IntegrationDelivery object is exposed both as Delivery and as
                        // the only entry of Deliveries. Each position therefore draws from exactly
                        // one delivery, at the requested quantity and the delivery price.
                        inventoryDocumentPosition.Deliveries = new List<IntegrationDelivery>();
                        inventoryDocumentPosition.Deliveries.Add(inventoryDocumentPosition.Delivery);
                        inventoryDocument.DocumentPositions.Add(inventoryDocumentPosition);
                    }

                    // The receipt group comes from the receipt of the repository's selected order,
                    // not from itemsToDocument. When Get returns null, the call below receives 0.
                    var receiptGroup = _unitOfWork.ProductionReceipts.Get(_orderRepository.SelectedOrder.ReceiptID ?? -1)?.ReceiptGroup;
                    var result = GlobalIntegration.IntegrationService.CreateIssueDocument(DatabaseConnectionSupplier.SAConnectionString,
                        inventoryDocument, item.FirstOrDefault()?.OrderId ?? -1, item.FirstOrDefault()?.OrderDocNumber, "PMF", bufor, 0, description, receiptGroup ?? 0);
                    // Only a Success whose ReturnValue is an IssueDocumentInfo counts. Any other
                    // result, including a Success carrying another type, ends the whole method
                    // with (false, null).
                    if (result is Success success && success.ReturnValue is DocumentsResultsInfo.IssueDocumentInfo resultInfo)
                    {
                        // Ids are added once each, so two groups that land in the same stock
                        // document contribute one id.
                        if (!resultList.Any(x => x == resultInfo.StockDocumentId)) resultList.Add(resultInfo.StockDocumentId);
                        using (SqlConnection connection = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString))
                        {
                            connection.Open();
                            var sqlInsertIntoRwHelper = string.Empty;
                            // One connection serves all follow-up statements for this document.
                            // For each entry's Item2, a ProductionDeliveryRwRelation row links the
                            // new line (DocumentPositionId) to the ProductionDeliveryBom row of
                            // this serialNumberId whose orderBomId equals the ProductionLineID on
                            // that mz line. When no such bom row exists, the subquery yields NULL
                            // for DeliveryReservationBomId.
                            foreach (var x in resultInfo.LpToPositionInfoList)
                            {
                                sqlInsertIntoRwHelper = $@"insert into mf.ProductionDeliveryRwRelation(DeliveryReservationBomId,InventoryDocumentId,OptimisticLockField)
                                    values((select top 1 Id from mf.ProductionDeliveryBom
                                    where orderBomId=(select top 1 ProductionLineID  from hm.MZ where id={x.Item2.DocumentPositionId})
                                    and DeliveryReservationId={serialNumberId}),{x.Item2.DocumentPositionId},0)";
                                using (SqlCommand commandRw = new SqlCommand(sqlInsertIntoRwHelper, connection))
                                {
                                    commandRw.ExecuteNonQuery();
                                }
                            }

                            // Writes the selected user's ERPUserID as both wystawil and createdBy
                            // on the new document. The IF EXISTS guard makes it a no-op when the
                            // id is not in HM.MG. The same statement follows every document
                            // creation in this class.
                            var sqlUpdateUserOnDocument = $@"IF EXISTS (SELECT * FROM [HM].[MG] WHERE [id] = {resultInfo.StockDocumentId} )" +
                                               $" BEGIN UPDATE [HM].[MG] SET [wystawil] = {_userRepository.SelectedUser.ERPUserID.Value}, [createdBy] = {_userRepository.SelectedUser.ERPUserID} WHERE [id] = {resultInfo.StockDocumentId} END";
                            using (SqlCommand commandUpdateUserOnDocument = new SqlCommand(sqlUpdateUserOnDocument, connection))
                            {
                                commandUpdateUserOnDocument.ExecuteNonQuery();
                            }

                            // Moves the order to OrderStatus 10 only while it is still 0, so
                            // repeating it after later documents changes nothing. The id is
                            // compared as a quoted string, which SQL Server converts for the
                            // comparison.
                            var sqlUpdateOrderStatus = $@"update mf.ProductionOrder
                              set OrderStatus=10
                              where ID='{itemsToDocument.FirstOrDefault()?.IdOrder ?? -1}' and OrderStatus=0";
                            using (SqlCommand commandUpdateOrderStatus = new SqlCommand(sqlUpdateOrderStatus, connection))
                            {
                                commandUpdateOrderStatus.ExecuteNonQuery();
                            }
                        }
                    }
                    else
                    {
                        return new Tuple<bool, List<int>>(false, null);
                    }
                }
                // An empty itemsToDocument, or one whose lines all miss in GetInfoAboutBom, has no
                // groups, so the method returns (true, empty list) without creating anything.
                return new Tuple<bool, List<int>>(true, resultList);
            }, DocumentServiceMethod.CreateIssueDocumentForSN, itemsToDocument, serialNumberId, description, bufor);
        }

        /// <summary>
        /// Receives the produced item of one serial number into the destination site as a
        /// single-position income document and links the new line to the serial number. For order
        /// types with LadderReservation set, it then reserves the received deliveries against
        /// sales-order demands of the plan. Returns (true, new document id) once the document
        /// exists, even when reservation steps stop early. Returns (false, -1) when the integration
        /// call fails or returns something other than IncomeDocumentInfo.
        /// </summary>
        public Tuple<bool, int> CreateIncomeDocumentForSN(DocumentIncome documentIncome, NumberSerial numberSerial,
            Order order, bool bufor, string countryOfOrygin = "")
        {
            return Executor.ExecuteMethod(() =>
            {
                DocumentsResultsInfo.IncomeDocumentInfo resultInfo;
                // Same order-type lookup as the issue path, here keyed by documentIncome.OrderId,
                // giving -1 when the order row is missing.
                var sqlFindOrderType = $"select cast( IsNull((select  top 1 OrderTypeID from mf.ProductionOrder where id = {documentIncome.OrderId}),-1) as int ) ";
                var orderType = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQueryStruct<int>(sqlFindOrderType);
                var documentType = GetInventoryDocumentType(DockType.Income, orderType.FirstOrDefault());

                // Created empty and handed to CreateIncomeDocument as is.
                var documentNumberInfo = new Sage.PL.Manufacturing.Integration.Utils.DocumentNumberInfo();
                var inventoryDocument = new InventoryDocument()
                {
                    InventoryCode = documentIncome.SiteDestCode,
                    DocumentType = documentType.Code,
                    ReceivedBy = _settingsService.GetSettingShowWorkerCodeOnDocuments() ? _userRepository.SelectedUser.Code : "",
                    ContractorCode = GetContractorCode(order.ID)
                };
                // The single position carries the full received quantity, priced by
                // GetUnitItemPriceWGForRecipt for the order. Unlike the issue path it sets no
                // delivery, so the deliveries of the new document are read back later through
                // GetDelivery.
                inventoryDocument.DocumentPositions.Add(
                 new InventoryDocumentPosition()
                 {
                     Quantity = documentIncome.IncomeQty,
                     Price = _productsRepository.GetUnitItemPriceWGForRecipt(documentIncome.OrderId),
                     UnitOfMeasure = documentIncome.ItemUom,
                     ProductCode = documentIncome.ItemCode,
                     ProductId = documentIncome.IdItem
                 }
                 );

                var receiptGroup = _unitOfWork.ProductionReceipts.Get(_orderRepository.SelectedOrder.ReceiptID ?? -1)?.ReceiptGroup;
                var result = GlobalIntegration.IntegrationService.CreateIncomeDocument(DatabaseConnectionSupplier.SAConnectionString,
                    inventoryDocument, documentIncome.OrderId, documentIncome.OrderDocNumber, documentNumberInfo, "PMF", bufor, numberSerial.Number, 0, documentIncome.Description, receiptGroup ?? 0, countryOfOrygin);
                if (result is Success resultInfoSuccess)
                {
                    if (resultInfoSuccess.ReturnValue is DocumentsResultsInfo.IncomeDocumentInfo)
                    {
                        resultInfo = resultInfoSuccess.ReturnValue as DocumentsResultsInfo.IncomeDocumentInfo;
                        using (SqlConnection connection = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString))
                        {
                            connection.Open();
                            // Ties the serial number's reservation (IdNumber) to the new document
                            // line (StockDocLineId). GetDocumentsToCorrectionByNumber follows
                            // exactly this link to find the document again, so it must be written
                            // for every successful receipt.
                            string sqlInsertIntoPwHelper = $@"insert into mf.ProductionDeliveryPwRelation (DeliveryReservationId,InventoryDocumentId,OptimisticLockField)
                                   values({numberSerial.IdNumber},{resultInfo.StockDocLineId},0)";
                            using (SqlCommand commandPw = new SqlCommand(sqlInsertIntoPwHelper, connection))
                            {
                                commandPw.ExecuteNonQuery();
                            }

                            var sqlUpdateUserOnDocument = $@"IF EXISTS (SELECT * FROM [HM].[MG] WHERE [id] = {resultInfo.StockDocumentId} )" +
                                               $" BEGIN UPDATE [HM].[MG] SET [wystawil] = {_userRepository.SelectedUser.ERPUserID.Value}, [createdBy] = {_userRepository.SelectedUser.ERPUserID} WHERE [id] = {resultInfo.StockDocumentId} END";

                            using (SqlCommand commandUpdateUserOnDocument = new SqlCommand(sqlUpdateUserOnDocument, connection))
                            {
                                commandUpdateUserOnDocument.ExecuteNonQuery();
                            }

                            var sqlUpdateOrderStatus = $@"update mf.ProductionOrder
                              set OrderStatus=10
                              where ID='{documentIncome.OrderId}' and OrderStatus=0";
                            using (SqlCommand commandUpdateOrderStatus = new SqlCommand(sqlUpdateOrderStatus, connection))
                            {
                                commandUpdateOrderStatus.ExecuteNonQuery();
                            }
                        }

                        // Reservation runs only when the order type's LadderReservation is
                        // non-zero and the order has both a plan and a plan detail. Otherwise the
                        // method returns the new id straight away.
                        if (order.OrderType.LadderReservation != 0 && order.Plan!=null && order.PlanDetail!=null)
                        {
                            var planDemands = new List<PlanDemand>();
                            // A top-level order (no ParentOrderLineID) takes the demands of its
                            // own plan detail. A child order takes those of the plan detail's
                            // master product, or none when that is null.
                            if (order.ParentOrderLineID == null)
                                planDemands = order.PlanDetail.PlanDemands.ToList();
                            else
                            {
                                if (order.PlanDetail.MasterProduct != null)
                                    planDemands = order.PlanDetail.MasterProduct.PlanDemands.ToList();
                            }
                            // Keeps demands tied to a sales order line and to the item of the
                            // selected order's product (HMID). The item comes from
                            // _orderRepository.SelectedOrder, not from the order parameter.
                            planDemands = planDemands.Where(x => x.SalesOrderLineID!=null && (x.ItemID != null && x.ItemID == _orderRepository.SelectedOrder?.ProductView?.HMID)).ToList();
                            var planDemandsWithReservation = new List<PlanDemand>();
                            foreach (var x in planDemands)
                            {
                                // Keeps only demands whose quantity reserved from production is
                                // still below the required quantity; a failed read (null) skips it.
                                if (GlobalIntegration.GetQtyReservationFromProduction(
                                        new SqlConnection(DatabaseConnectionSupplier.SAConnectionString), x.SalesOrderLineID ?? -1, order.ID) < x.QTYRequired)
                                    planDemandsWithReservation.Add(x);
                            }

                            // Taken from all matching demands, before the below-required filter.
                            var setCurrentReservation = planDemands.FirstOrDefault(x => x.IsCurrentReservation) != null;

                            // LadderReservation sets the order in which demands are served: 10 by
                            // earliest DueDate, 20 by highest Priority, and 30 by DueDate then
                            // highest Priority. Any other non-zero value keeps list order. LINQ
                            // sorts are stable, so the current-first sort below keeps this order
                            // inside the current and non-current groups. Example with 20:
                            // priorities 1, 5 and 3 are served 5, 3, 1.
                            if (order.OrderType.LadderReservation == 10)
                                planDemandsWithReservation = planDemandsWithReservation.OrderBy(x => x.DueDate).ToList();
                            if (order.OrderType.LadderReservation == 20)
                                planDemandsWithReservation = planDemandsWithReservation.OrderByDescending(x => x.Priority).ToList();
                            if (order.OrderType.LadderReservation == 30)
                                planDemandsWithReservation = planDemandsWithReservation.OrderBy(x => x.DueDate).ThenByDescending(x => x.Priority).ToList();
                            if (setCurrentReservation)
                                planDemandsWithReservation = planDemandsWithReservation.OrderByDescending(x => x.IsCurrentReservation).ToList();


                            if (planDemandsWithReservation.Count > 0)
                            {
                                var deliveries = GlobalIntegration.GetDelivery(new SqlConnection(DatabaseConnectionSupplier.SAConnectionString),
                                    resultInfo.StockDocumentId);
                                // When the new document has no deliveries to reserve, the receipt
                                // document already exists, so it is reported as created.
                                if (deliveries == null || deliveries.Count==0)
                                    return new Tuple<bool, int>(true, resultInfo.StockDocumentId);

                                // qtyToSet is the total still free across the new document's
                                // deliveries. It falls by the reserved amount after each
                                // successful demand, and the loop stops once it reaches 0 or
                                // below.
                                var qtyToSet = deliveries.Sum(x => x.Qty);
                                foreach (var x in planDemandsWithReservation)
                                {
                                    if (qtyToSet <= 0)
                                    {
                                        break;
                                    }

                                    // The reserved quantity is read again for each demand rather
                                    // than reused from the filter, and a null read skips the
                                    // demand.
                                    var qtyWithReservation = GlobalIntegration.GetQtyReservationFromProduction(
                                        new SqlConnection(DatabaseConnectionSupplier.SAConnectionString), x.SalesOrderLineID ?? -1, order.ID);
                                    if (qtyWithReservation == null)
                                        continue;
                                    // Reservation header: dated today and due seven days later,
                                    // for the produced item at the order's destination site. IdZP
                                    // is the demand's sales order line, IdZO comes from GetIdZO
                                    // for that line, and IdKH from GetIdKHFromZO for that IdZO.
                                    // TypeRz is fixed to 2.
                                    var reservation = new ReservationDocument();
                                    reservation.Date = DateTime.Now.Date;
                                    reservation.DueDate = DateTime.Now.AddDays(7).Date;
                                    reservation.Idtw = order.ProductView.HMID;
                                    reservation.IdSite = order.DestSiteID;
                                    reservation.IdZP = x.SalesOrderLineID ?? -1;
                                    reservation.IdZO = GlobalIntegration.GetIdZO(
                                        new SqlConnection(DatabaseConnectionSupplier.SAConnectionString),
                                        x.SalesOrderLineID ?? -1);
                                    reservation.TypeRz = 2;
                                    reservation.IdKH = GlobalIntegration.GetIdKHFromZO(new SqlConnection(DatabaseConnectionSupplier.SAConnectionString),
                                        reservation.IdZO);
                                    // The amount to reserve is what the demand still lacks, capped
                                    // by qtyToSet. Example: QTYRequired 10 with 4 already reserved
                                    // and 8 free gives 6; with only 5 free it gives 5.
                                    decimal? qtyToReservation = x.QTYRequired - qtyWithReservation;
                                    if (qtyToReservation > (decimal)qtyToSet)
                                        qtyToReservation = (decimal)qtyToSet;
                                    reservation.Deliveries = new List<ReservationDelivery>();
                                    // Deliveries are taken in list order until the reservation
                                    // reaches qtyToReservation, and the last one is cut to the
                                    // remainder. Example: target 6 with free deliveries of 5 and
                                    // 3. The 5 is not above 6, so it is taken whole; the 3 is
                                    // above the remaining 1, so only 1 is taken.
                                    foreach (var delivery in deliveries)
                                    {
                                        var deliveryInReservation=reservation.Deliveries.Sum(d => d.Qty);
                                        if (deliveryInReservation>=(double?) qtyToReservation)
                                        {
                                            break;
                                        }

                                        if (delivery.Qty>(double)qtyToReservation.Value-deliveryInReservation)
                                            reservation.Deliveries.Add(new ReservationDelivery()
                                            {
                                                IdDW = delivery.IdDW,
                                                Qty = (double)qtyToReservation.Value-deliveryInReservation
                                            });
                                        else
                                            reservation.Deliveries.Add(new ReservationDelivery()
                                            {
                                                IdDW = delivery.IdDW,
                                                Qty=delivery.Qty
                                            });
                                    }

                                    // setValue is the amount actually placed on the reservation,
                                    // which stays below the target when the deliveries run out.
                                    // The reservation id from GetIdRZ for the sales order line is
                                    // passed with it.
                                    var setValue = reservation.Deliveries.Sum(d => d.Qty);
                                    var reservationResult = GlobalIntegration.IntegrationService.CreateOrUpdateResrvation(
                                        DatabaseConnectionSupplier.SAConnectionString, reservation,
                                        GlobalIntegration.GetIdRZ(
                                            new SqlConnection(DatabaseConnectionSupplier.SAConnectionString),
                                            x.SalesOrderLineID ?? -1));
                                    // The reservation history row is written only when the
                                    // reservation call succeeds, and only then are the delivery
                                    // remainders and qtyToSet reduced. When the history row cannot
                                    // be written, no further demand is reserved.
                                    if (reservationResult is Success)
                                    {
                                        if (!GlobalIntegration.InsertInfoAboutResrvation(
                                            new SqlConnection(DatabaseConnectionSupplier.SAConnectionString),
                                            _orderRepository.SelectedOrder.ID,
                                            x.SalesOrderLineID ?? -1, (decimal)setValue, resultInfo.StockDocLineId))
                                            break;
                                    }
                                    else
                                        continue;
                                    // Consumes the reserved amounts from the in-memory deliveries,
                                    // so the next demand sees only what is left. Continuing the
                                    // example: delivery 5, reserved 5, is removed because it is
                                    // not above; delivery 3, reserved 1, keeps 2; and qtyToSet
                                    // drops from 8 to 2.
                                    foreach (var delivery in reservation.Deliveries)
                                    {
                                        var remainingDelivery= deliveries.FirstOrDefault(d => d.IdDW == delivery.IdDW);
                                        if (remainingDelivery != null)
                                        {
                                            if (remainingDelivery.Qty>delivery.Qty)
                                            {
                                                remainingDelivery.Qty = remainingDelivery.Qty - delivery.Qty;
                                            }
                                            else
                                            {
                                                deliveries.Remove(remainingDelivery);
                                            }
                                        }
                                    }

                                    qtyToSet -= setValue;
                                }
                            }
                        }
                        // Reached on success whether or not any reservation was made.
                        return new Tuple<bool, int>(true, resultInfo.StockDocumentId);
                    }
                    else
                    {
                        return new Tuple<bool, int>(false, -1);
                    }
                }

                // Any result that is not a Success lands here.
                return new Tuple<bool, int>(false, -1);
            }, DocumentServiceMethod.CreateIncomeDocumentForSN, documentIncome, numberSerial, order, bufor, countryOfOrygin);
        }


        /// <summary>
        /// Corrects one line of a receipt document. It first rewrites the reservations recorded for
        /// that line, then creates a correction document that changes the line's quantity. The
        /// reservation updates and the history reset run before the correction is requested, so
        /// when the integration call then fails they stay applied while the method returns (false,
        /// -1). Success returns (true, new document id).
        /// </summary>
        public Tuple<bool, int> CreateIncomeCorrectionDocumentForSN(DocumentIncomeCorrection documentIncomeCorrection, bool bufor)
        {
            return Executor.ExecuteMethod(() =>
            {
                // Reads the reservation history stored for the corrected line id.
                // CreateIncomeDocumentForSN records that history keyed by its new document line
                // id.
                var getAllDeliveries =
                   GlobalIntegration.GetInfoAboutResrvationFromProduction(new SqlConnection(DatabaseConnectionSupplier.SAConnectionString), documentIncomeCorrection.IdPosDocumentCorrection);
                // Each reservation recorded for the corrected line is updated with the quantity
                // stored for it. After that the history entry for the line is set to 0; when that
                // fails, no correction is created.
                foreach (var x in getAllDeliveries)
                {
                    var delivery = new ReservationDelivery()
                    {
                        IdDW = x.IdDw,
                        Qty = x.Qty
                    };
                    GlobalIntegration.IntegrationService.UpdateReservation(x.IdRz, delivery);
                }
                if (!GlobalIntegration.UpdateHistoryAboutReservation(new SqlConnection(DatabaseConnectionSupplier.SAConnectionString), documentIncomeCorrection.IdPosDocumentCorrection,
                      0))
                    return new Tuple<bool, int>(false, -1);

                DocumentsResultsInfo.IncomeDocumentInfo resultInfo;
                var sqlFindOrderType = $"select cast( IsNull((select  top 1 OrderTypeID from mf.ProductionOrder where id = {documentIncomeCorrection.OrderId}),-1) as int ) ";
                var orderType = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQueryStruct<int>(sqlFindOrderType);
                var documentType = GetInventoryDocumentType(DockType.IncomeCorrection, orderType.FirstOrDefault());
                // The target site comes from the line's IdSite through the inventory service, and
                // CorrectionToID names the document being corrected.
                var inventoryDocument = new InventoryDocument()
                {
                    InventoryCode = _inventoryService.GetErpSiteCodeById(documentIncomeCorrection.IdSite),
                    DocumentType = documentType.Code,
                    ContractorCode = GetContractorCode(documentIncomeCorrection.OrderId),
                    ReceivedBy = _settingsService.GetSettingShowWorkerCodeOnDocuments() ? _userRepository.SelectedUser.Code : "",
                    CorrectionToID = documentIncomeCorrection.IdDocumentCorrection
                };
                // The position is priced at 0 and marked IsAfterCorrection.Yes. OriginalQuantity
                // comes from Qty, while ToCorrectionQuantity and the correction quantity both come
                // from QtyToCorrection. CorrectionToLp points at PosDocumentLp on the corrected
                // document. Unlike the receipt, no PwRelation row is written for the correction.
                inventoryDocument.DocumentPositions.Add(
                    new InventoryDocumentPosition()
                    {
                        ProductId = documentIncomeCorrection.IdItem,
                        UnitOfMeasure = documentIncomeCorrection.ItemUom,
                        Price=0,
                        ProductCode = documentIncomeCorrection.ItemCode,
                        ProductName = documentIncomeCorrection.ItemName,
                        IDPoz = documentIncomeCorrection.IdDocumentCorrection,
                        IDPozKoryg = documentIncomeCorrection.IdPosDocumentCorrection,
                        OriginalQuantity=documentIncomeCorrection.Qty,
                        ToCorrectionQuantity = documentIncomeCorrection.QtyToCorrection,
                        PositionCorrectionInfo = new IntegrationPositionCorrectionInfo(IsAfterCorrection.Yes)
                        {
                            CorrectionToLp = documentIncomeCorrection.PosDocumentLp,
                            CorrectionType = CorrectionType.Document,
                            IsAfterCorrection = IsAfterCorrection.Yes,
                            Quantity = documentIncomeCorrection.QtyToCorrection,
                            Price = 0,
                            UnitOfMeasure = documentIncomeCorrection.ItemUom
                        }
                    }
                );

                var result = GlobalIntegration.IntegrationService.CreateIncomeCorrectionDocument(DatabaseConnectionSupplier.SAConnectionString,
                    inventoryDocument, documentIncomeCorrection.OrderId, "PMF", documentIncomeCorrection.OrderDocNumber, documentIncomeCorrection.IdDocumentCorrection, bufor, 0, documentIncomeCorrection.Description);
                if (result is Success resultInfoSuccess)
                {
                    if (resultInfoSuccess.ReturnValue is DocumentsResultsInfo.IncomeDocumentInfo)
                    {
                        resultInfo = resultInfoSuccess.ReturnValue as DocumentsResultsInfo.IncomeDocumentInfo;
                        using (SqlConnection connection = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString))
                        {
                            connection.Open();
                            var sqlUpdateUserOnDocument = $@"IF EXISTS (SELECT * FROM [HM].[MG] WHERE [id] = {resultInfo.StockDocumentId} )" +
                                               $" BEGIN UPDATE [HM].[MG] SET [wystawil] = {_userRepository.SelectedUser.ERPUserID.Value}, [createdBy] = {_userRepository.SelectedUser.ERPUserID} WHERE [id] = {resultInfo.StockDocumentId} END";

                            using (SqlCommand commandUpdateUserOnDocument = new SqlCommand(sqlUpdateUserOnDocument, connection))
                            {
                                commandUpdateUserOnDocument.ExecuteNonQuery();
                            }

                            var sqlUpdateOrderStatus = $@"update mf.ProductionOrder
                              set OrderStatus=10
                              where ID='{documentIncomeCorrection.OrderId}' and OrderStatus=0";
                            using (SqlCommand commandUpdateOrderStatus = new SqlCommand(sqlUpdateOrderStatus, connection))
                            {
                                commandUpdateOrderStatus.ExecuteNonQuery();
                            }
                        }
                        // Returns the new correction document id after stamping the user and
                        // updating the order status, as the other creation methods do.
                        return new Tuple<bool, int>(true, resultInfo.StockDocumentId);
                    }
                    else
                    {
                        return new Tuple<bool, int>(false, -1);
                    }
                }

                return new Tuple<bool, int>(false, -1);

            }, DocumentServiceMethod.CreateIncomeCorrectionDocumentForSN, documentIncomeCorrection, bufor);
        }

        /// <summary>
        /// Creates issue correction documents that carry negated quantities against positions of
        /// earlier issue documents, one correction per corrected document (DocumentId). Returns
        /// (true, distinct new ids). At the first failed creation it returns (false, null), and
        /// corrections made for earlier groups stay in place.
        /// </summary>
        public Tuple<bool, List<int>> CreateIssueDocumentCorrectionForSN(List<InfoToDocumentCorrection> itemsToDocument, int numerSerialId, string description, bool bufor)
        {
            return Executor.ExecuteMethod(() =>
            {
                var resultList = new List<int>();
                var sqlFindOrderType = $"select cast( IsNull((select  top 1 OrderTypeID from mf.ProductionOrder where id = {itemsToDocument.FirstOrDefault()?.IdOrder ?? -1}),-1) as int ) ";
                var orderType = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQueryStruct<int>(sqlFindOrderType);
                var documentType = GetInventoryDocumentType(DockType.IssueCorrection, orderType.FirstOrDefault());

                // Grouping by DocumentId makes each correction target exactly one original
                // document. The site comes from the first item of the group, while order and
                // contractor come from the first item of the whole list.
                var groupedItems = itemsToDocument.GroupBy(x => x.DocumentId);
                foreach (var item in groupedItems)
                {
                    var inventoryDocument = new InventoryDocument
                    {
                        InventoryCode = _inventoryService.GetErpSiteCodeById(item.FirstOrDefault()?.IdSite),
                        DocumentType = documentType.Code,
                        ReceivedBy = _settingsService.GetSettingShowWorkerCodeOnDocuments() ? _userRepository.SelectedUser.Code : "",
                        ContractorCode = GetContractorCode(itemsToDocument.FirstOrDefault()?.IdOrder ?? -1),
                        CorrectionToID = item.Key
                    };

                    foreach (var x in item)
                    {
                        // Reads the current ilosc of the corrected line as decimal; a missing row
                        // yields 0. ToCorrectionQuantity is that value minus the given Qty, while
                        // Quantity and OriginalQuantity are the negated Qty. Example: a line
                        // holding 10 with Qty 3 gives Quantity -3, OriginalQuantity -3 and
                        // ToCorrectionQuantity 7.
                        string sqlFindQty = $"select top 1  cast(ilosc as decimal(28,5)) from hm.mz where id={x.DocumentPosId}";
                        var qty = (new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQueryStruct<decimal>(sqlFindQty)).FirstOrDefault();
                        // Id on both the position and its correction info is set to the corrected
                        // document id, and IDPozKoryg to the corrected line. IsAfterCorrection is
                        // No here, the opposite of the receipt correction.
                        inventoryDocument.DocumentPositions.Add(new InventoryDocumentPosition()
                        {
                            Id=item.Key,
                            Quantity = -1 * x.Qty,
                            Price = x.ItemPrice,
                            ProductName = x.ItemName,
                            ProductCode = x.ItemCode,
                            UnitOfMeasure = x.ItemUom,
                            ProductId = x.IdItem,
                            BOMLineID = x.IdOrderBom,
                            OriginalQuantity = -1*x.Qty,
                            ToCorrectionQuantity = qty-x.Qty,
                            PositionCorrectionInfo = new IntegrationPositionCorrectionInfo(IsAfterCorrection.No)
                            {
                                Id = item.Key,
                                CorrectionToLp = x.DocumentPosLp,
                                CorrectionType = CorrectionType.Document,
                                Quantity = -1 * x.Qty
                            },
                            IDPozKoryg=x.DocumentPosId,
                        });
                    }

                    // Unlike the issue path, this writes no RwRelation rows and passes no receipt
                    // group.
                    var result = GlobalIntegration.IntegrationService.CreateIssueCorrectionDocument(DatabaseConnectionSupplier.SAConnectionString, inventoryDocument,
                        itemsToDocument.FirstOrDefault()?.IdOrder ?? -1, "PMF", itemsToDocument.FirstOrDefault()?.OrderDocNumber, item.Key, bufor, description);
                    if (result is Success success && success.ReturnValue is DocumentsResultsInfo.IssueDocumentInfo resultInfo)
                    {
                        if (!resultList.Any(x => x == resultInfo.StockDocumentId)) resultList.Add(resultInfo.StockDocumentId);
                        using (SqlConnection connection = new SqlConnection(DatabaseConnectionSupplier.SAConnectionString))
                        {
                            connection.Open();
                            var sqlUpdateUserOnDocument = $@"IF EXISTS (SELECT * FROM [HM].[MG] WHERE [id] = {resultInfo.StockDocumentId} )" +
                                          $" BEGIN UPDATE [HM].[MG] SET [wystawil] = {_userRepository.SelectedUser.ERPUserID.Value}, [createdBy] = {_userRepository.SelectedUser.ERPUserID} WHERE [id] = {resultInfo.StockDocumentId} END";
                            using (SqlCommand commandUpdateUserOnDocument = new SqlCommand(sqlUpdateUserOnDocument, connection))
                            {
                                commandUpdateUserOnDocument.ExecuteNonQuery();
                            }

                            var sqlUpdateOrderStatus = $@"update mf.ProductionOrder
                              set OrderStatus=10
                              where ID='{itemsToDocument.FirstOrDefault()?.IdOrder ?? -1}' and OrderStatus=0";
                            using (SqlCommand commandUpdateOrderStatus = new SqlCommand(sqlUpdateOrderStatus, connection))
                            {
                                commandUpdateOrderStatus.ExecuteNonQuery();
                            }
                        }
                    }
                    else
                    {
                        return new Tuple<bool, List<int>>(false, null);
                    }
                }

                return new Tuple<bool, List<int>>(true, resultList);
            }, DocumentServiceMethod.CreateIssueDocumentCorrectionForSN, itemsToDocument, numerSerialId, description, bufor);
        }
        /// <summary>
        /// The attachment readers share one pattern. Each opens a short-lived ProductionDbContext
        /// and applies a filter, then calls ToList so the rows load before the context is disposed.
        /// An AutoMapper map then turns them into a concrete document type upcast to DocumentBase.
        /// This one lists the attachments of one receipt.
        /// </summary>
        public ICollection<DocumentBase> GetReceiptDocuments(int? receiptId)
        {
            return Executor.ExecuteMethod(() =>
            {
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    var queryReceiptAttachment =
                        context.ProductionReceiptAttachments.Where(x => x.ReceiptID == receiptId).ToList();
                    var attachments = _mapper.Map<List<ProductionReceiptAttachments>, List<ReceiptDocument>>(queryReceiptAttachment)
                        .ToList<DocumentBase>();
                    return attachments;
                }
            }, DocumentServiceMethod.GetReceiptDocuments, receiptId);
        }

        /// <summary>
        /// Lists the attachments of one production order, mapped to OrderDocument.
        /// </summary>
        public ICollection<DocumentBase> GetOrderDocuments(int? orderId)
        {
            return Executor.ExecuteMethod(() =>
            {
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    var queryOrderAttachment =
                        context.ProductionOrderAttachments.Where(x => x.OrderID == orderId).ToList();
                    var attachments = _mapper.Map<List<ProductionOrderAttachments>, List<OrderDocument>>(queryOrderAttachment)
                        .ToList<DocumentBase>();
                    return attachments;
                }
            }, DocumentServiceMethod.GetOrderDocuments, orderId);
        }

        /// <summary>
        /// Accepts any predicate over operation-template attachments. Entity Framework applies it
        /// in the database query, so it must be translatable to SQL.
        /// </summary>
        public ICollection<DocumentBase> GetOperationDocuments(
            System.Linq.Expressions.Expression<Func<ProductionOperationAttachments, bool>> predicate)
        {
            return Executor.ExecuteMethod(() =>
            {
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    var queryOperationAttachment = context.ProductionOperationAttachments.Where(predicate).ToList();
                    var attachments = _mapper.Map<List<ProductionOperationAttachments>, List<OperationDocument>>(queryOperationAttachment)
                        .ToList<DocumentBase>();
                    return attachments;
                }
            }, DocumentServiceMethod.GetOperationDocuments, predicate);
        }

        /// <summary>
        /// Same as GetOperationDocuments, but over the order's own operation attachments, mapped to
        /// OrderOperationDocument.
        /// </summary>
        public ICollection<DocumentBase> GetOrderOperationDocuments(
            System.Linq.Expressions.Expression<Func<ProductionOrderOperationAttachments, bool>> predicate)
        {
            return Executor.ExecuteMethod(() =>
            {
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    var queryOperationAttachment = context.ProductionOrderOperationAttachments.Where(predicate).ToList();
                    var attachments =
                        _mapper.Map<List<ProductionOrderOperationAttachments>, List<OrderOperationDocument>>(queryOperationAttachment)
                            .ToList<DocumentBase>();
                    return attachments;
                }
            }, DocumentServiceMethod.GetOrderOperationDocuments, predicate);
        }

        /// <summary>
        /// Same pattern for receipt operation attachments, mapped to ReceiptOperationDocument.
        /// </summary>
        public ICollection<DocumentBase> GetReceiptOperationDocuments(
            System.Linq.Expressions.Expression<Func<ProductionReceiptOperationAttachments, bool>> predicate)
        {
            return Executor.ExecuteMethod(() =>
            {
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    var queryOperationAttachment = context.ProductionReceiptOperationAttachments.Where(predicate).ToList();
                    var attachments = _mapper
                        .Map<List<ProductionReceiptOperationAttachments>, List<ReceiptOperationDocument>>(queryOperationAttachment).ToList<DocumentBase>();
                    return attachments;
                }
            }, DocumentServiceMethod.GetReceiptOperationDocuments, predicate);
        }

        /// <summary>
        /// Tells whether any attachment exists for the current selection, using the mode in
        /// _getDocumentationFor. Receipt checks the selected order's receipt, Order checks the
        /// selected order, and OperationTemplate checks three sources in turn. Repx, any other
        /// mode, or a missing selection returns false.
        /// </summary>
        public bool DoesDocumentExists()
        {
            return Executor.ExecuteMethod(() =>
            {
                bool result = false;

                using (ProductionDbContext dbContext = new ProductionDbContext())
                {
                    switch (_getDocumentationFor)
                    {
                        case GetDocumentationFor.Receipt:
                            {
                                int? receiptId;
                                receiptId = _orderRepository.SelectedOrder?.ReceiptID;
                                if (receiptId != null)
                                {
                                    result = dbContext.ProductionReceiptAttachments.Any(x => x.ReceiptID == receiptId);
                                }
                            }
                            break;
                        case GetDocumentationFor.Order:
                            {
                                int? orderId;
                                orderId = _orderRepository.SelectedOrder?.ID;
                                if (orderId != null)
                                {
                                    result = dbContext.ProductionOrderAttachments.Any(x => x.OrderID == orderId);
                                }
                            }
                            break;
                        // Checks stop at the first hit: attachments of the operation template,
                        // then of the order's operation, then of the receipt's operation. Each
                        // break leaves the switch, so later checks do not run.
                        case GetDocumentationFor.OperationTemplate:
                            {
                                if (_orderRepository.SelectedOperation == null || _orderRepository.SelectedOrder == null ||
                                    _orderRepository.SelectedOperation.Operation == null)
                                {
                                    break;
                                }

                                //przylaczniki operacji
                                var selectedOperationExists = dbContext.ProductionOperationAttachments.Any(x =>
                                    x.OperationId == _orderRepository.SelectedOperation.Operation.Id);
                                if (selectedOperationExists)
                                {
                                    result = true;
                                    break;
                                }

                                //przylaczniki z operacji zlecenia
                                var selectedOrderOperationExists = dbContext.ProductionOrderOperationAttachments.Any(x =>
                                    x.OrderOperationId == _orderRepository.SelectedOperation.ID);
                                if (selectedOrderOperationExists)
                                {
                                    result = true;
                                    break;
                                }

                                //przylaczniki z operacji przyjecia
                                int? receiptOperationId = null;
                                // The receipt operation id is looked up with raw SQL by template
                                // operation and the selected order's receipt. An exception leaves
                                // it null and the result false. An empty result gives 0, because
                                // FirstOrDefault on int returns 0, and 0 is then used in the
                                // attachment check.
                                try
                                {
                                    receiptOperationId = dbContext.Database.SqlQuery<int>(
                                        $@"SELECT TOP (1) [ID]
  FROM [MF].[ProductionReceiptOperation] where OperationID = {_orderRepository.SelectedOperation.Operation.Id} and ReceiptID = {_orderRepository.SelectedOrder.ReceiptID}").FirstOrDefault();
                                }
                                catch (Exception e)
                                {
                                }

                                if (receiptOperationId != null)
                                {
                                    try
                                    {
                                        var receiptOperationExist = dbContext.ProductionReceiptOperationAttachments.Any(x =>
                                            x.ReceiptOperationId == receiptOperationId);
                                        if (receiptOperationExist)
                                        {
                                            result = true;
                                        }
                                        break;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }

                                break;
                            }
                    }
                }
                return result;
            }, DocumentServiceMethod.DoesDocumentExists);
        }
        /// <summary>
        /// Returns the mode last set by SetGetDocumentationFor or SetRepxDocuments.
        /// </summary>
        public GetDocumentationFor GetDocumentationForValue()
        {
            return Executor.ExecuteMethod(() =>
            {
                return _getDocumentationFor;
            }, DocumentServiceMethod.GetDocumentationForValue);
        }

        /// <summary>
        /// Changes the mode that DoesDocumentExists uses; the Repx list is left as it is.
        /// </summary>
        public void SetGetDocumentationFor(GetDocumentationFor value)
        {
            Executor.ExecuteMethod(() =>
            {
                _getDocumentationFor = value;
            }, DocumentServiceMethod.SetGetDocumentationFor, value);
        }

        /// <summary>
        /// Returns the id of the receipt operation that matches the selected operation's template
        /// and the selected order's receipt. It gives 0 when no row matches and -1 when anything in
        /// the try throws. A missing selected operation or order is covered by the -1 case, since
        /// the SQL text is built inside the try.
        /// </summary>
        public int GetReceiptOperationId()
        {
            return Executor.ExecuteMethod(() =>
            {

                try
                {
                    using (ProductionDbContext dbContext = new ProductionDbContext())
                    {
                        var receiptOperation = dbContext.Database.SqlQuery<int>(
                            $@"SELECT TOP (1) [ID]
  FROM [MF].[ProductionReceiptOperation] where OperationID = {_orderRepository.SelectedOperation.Operation.Id} and ReceiptID = {_orderRepository.SelectedOrder.ReceiptID}").FirstOrDefault();

                        return receiptOperation;
                    }
                }
                catch (Exception e)
                {
                    return -1;
                }

            }, DocumentServiceMethod.GetReceiptOperationId);
        }

        public List<RepxItem> GetRepxDocuments()
        {
            return Executor.ExecuteMethod(() =>
            {
                return _repxDocuments;
            }, DocumentServiceMethod.GetRepxDocuments);
        }

        /// <summary>
        /// Also switches the mode to Repx, so DoesDocumentExists answers false afterwards until
        /// another mode is set.
        /// </summary>
        public void SetRepxDocuments(List<RepxItem> repxItems)
        {
            Executor.ExecuteMethod(() =>
            {
                _getDocumentationFor = GetDocumentationFor.Repx;
                _repxDocuments = repxItems;
            }, DocumentServiceMethod.SetRepxDocuments, repxItems);
        }

        /// <summary>
        /// Returns false for an empty list. Otherwise it stamps the selected user on each HM.MG
        /// document named by a non-zero StockDocumentID, then moves a Started selected order to
        /// InProduction. The positions themselves are not inserted; only their StockDocumentID is
        /// read. Returns true when SaveChanges succeeds, and false on any exception from the status
        /// step.
        /// </summary>
        public bool AddDocumentToDatabase(List<ProductionInventory> documentPositions)
        {
            return Executor.ExecuteMethod(() =>
            {
                if (documentPositions.Count == 0)
                    return false;
                using (ProductionDbContext context = new ProductionDbContext())
                {
                    try
                    {
                        foreach (var item in documentPositions)
                        {
                            if (item.StockDocumentID != null && item.StockDocumentID != 0)
                            {
                                try
                                {
                                    // ExecuteSqlCommand runs immediately rather than inside
                                    // SaveChanges. A failure here is caught per document, and the
                                    // loop continues with the next one.
                                    string sqlUpdateUserOnDocument = $@"IF EXISTS (SELECT * FROM [HM].[MG] WHERE [id] = {item.StockDocumentID} )" +
                                               $" BEGIN UPDATE [HM].[MG] SET [wystawil] = {_userRepository.SelectedUser.ERPUserID.Value}, [createdBy] = {_userRepository.SelectedUser.ERPUserID} WHERE [id] = {item.StockDocumentID} END";
                                    context.Database.ExecuteSqlCommand(sqlUpdateUserOnDocument);
                                }
                                catch (Exception e)
                                {
                                }
                            }

                        }

                        bool started = _orderRepository.SelectedOrder.OrderStatus == OrderStatus.Started;
                        if (started)
                        {
                            // The database row and the cached selected order are both updated, so
                            // they stay in step. The cached status is set only once the
                            // SaveChanges below has saved the database change.
                            var itemToEdit = context.ProductionOrders.FirstOrDefault(d => d.Id == _orderRepository.SelectedOrder.ID);
                            itemToEdit.OrderStatus = (int)OrderStatus.InProduction;
                        }

                        context.SaveChanges();
                        if (started)
                            _orderRepository.SelectedOrder.OrderStatus = OrderStatus.InProduction;
                        return true;
                    }
                    catch (Exception e)
                    {
                        return false;
                    }
                }
            }, DocumentServiceMethod.AddDocumentToDatabase, documentPositions);
        }

        /// <summary>
        /// Resolves the stock document type for a document kind. When the
        /// ParametersGetDocTypeFromOrder setting is "1", base types come from the order type's
        /// IncomeTypeId, IncomeTrashTypeId or IssueTypeId; otherwise they come from the
        /// default-type system settings. Each correction kind takes its base type and uses that
        /// type's CorrectionID from VExtStockDocTypes. Receipt returns null, and so does any kind
        /// whose final id, such as -1, matches no VExtStockDocTypes row.
        /// </summary>
        public VExtStockDocTypes GetInventoryDocumentType(DockType dockType, int orderTypeId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // Created outside a using block and disposed in the finally, so it is released on
                // every return path, including the early Receipt returns.
                var dbContext = new ProductionDbContext();

                try
                {
                    ProductionSysSettings sysSetting = dbContext.ProductionSysSettings.FirstOrDefault(x =>
                        x.Key == Defs.ParametersGetDocTypeFromOrder);

                    var documentType = -1;
                    if (sysSetting?.Value == "1")
                    {
                        if (dockType == DockType.Income)
                            documentType =
                                dbContext.ProductionOrderTypes.FirstOrDefault(x => x.ID == orderTypeId).IncomeTypeId ??
                                -1;
                        // Example: an order type with IncomeTypeId 12, whose VExtStockDocTypes row
                        // has CorrectionID 15, gives 15. A missing type row or CorrectionID gives
                        // -1.
                        if (dockType == DockType.IncomeCorrection)
                            documentType =
                                dbContext.VExtStockDocTypes
                                    .FirstOrDefault(x =>
                                        x.Id == (dbContext.ProductionOrderTypes
                                            .FirstOrDefault(z => z.ID == orderTypeId).IncomeTypeId ?? -1))
                                    ?.CorrectionID ?? -1;
                        if (dockType == DockType.IncomeTrash)
                            documentType =
                                dbContext.ProductionOrderTypes.FirstOrDefault(x => x.ID == orderTypeId)
                                    .IncomeTrashTypeId ??
                                -1;
                        if (dockType == DockType.IncomeTrashCorrection)
                            documentType =
                                dbContext.VExtStockDocTypes
                                    .FirstOrDefault(x =>
                                        x.Id == (dbContext.ProductionOrderTypes
                                            .FirstOrDefault(z => z.ID == orderTypeId).IncomeTrashTypeId ?? -1))
                                    ?.CorrectionID ?? -1;

                        if (dockType == DockType.Issue)
                            documentType = dbContext.ProductionOrderTypes.FirstOrDefault(x => x.ID == orderTypeId)
                                               .IssueTypeId ?? -1;
                        if (dockType == DockType.IssueCorrection)
                            documentType = dbContext.VExtStockDocTypes
                                               .FirstOrDefault(x =>
                                                   x.Id == (dbContext.ProductionOrderTypes
                                                       .FirstOrDefault(z => z.ID == orderTypeId).IssueTypeId ?? -1))
                                               ?.CorrectionID ?? -1;
                        if (dockType == DockType.Receipt) 
                            return null;
                    }
                    else
                    {
                        // A setting value that does not parse leaves documentType at 0, the value
                        // TryParse writes on failure, and the final lookup then searches for id 0.
                        if (dockType == DockType.Income)
                            Int32.TryParse(dbContext.ProductionSysSettings.FirstOrDefault(x =>
                                x.Key == Defs.ParametersDefaultInventoryDocTypeIncome).Value, out documentType);
                        if (dockType == DockType.IncomeCorrection)
                        {
                            Int32.TryParse(dbContext.ProductionSysSettings.FirstOrDefault(x =>
                                x.Key == Defs.ParametersDefaultInventoryDocTypeIncome).Value, out documentType);
                            documentType = dbContext.VExtStockDocTypes
                                               .FirstOrDefault(x => x.Id == documentType)?.CorrectionID ?? -1;
                        }

                        if (dockType == DockType.IncomeTrash)
                            Int32.TryParse(dbContext.ProductionSysSettings.FirstOrDefault(x =>
                                x.Key == Defs.ParametersDefaultInventoryDocTypeIncomeTrash).Value,
                                out documentType);
                        if (dockType == DockType.IncomeTrashCorrection)
                        {
                            Int32.TryParse(dbContext.ProductionSysSettings.FirstOrDefault(x =>
                                x.Key == Defs.ParametersDefaultInventoryDocTypeIncomeTrash).Value,
                                out documentType);
                            documentType = dbContext.VExtStockDocTypes
                                               .FirstOrDefault(x => x.Id == documentType)?.CorrectionID ?? -1;
                        }

                        if (dockType == DockType.Issue)
                            Int32.TryParse(dbContext.ProductionSysSettings.FirstOrDefault(x =>
                                x.Key == Defs.ParametersDefaultInventoryDocTypeIssue).Value, out documentType);
                        if (dockType == DockType.IssueCorrection)
                        {
                            Int32.TryParse(dbContext.ProductionSysSettings.FirstOrDefault(x =>
                                x.Key == Defs.ParametersDefaultInventoryDocTypeIssue).Value, out documentType);
                            documentType = dbContext.VExtStockDocTypes
                                               .FirstOrDefault(x => x.Id == documentType)?.CorrectionID ?? -1;
                        }

                        if (dockType == DockType.Receipt)
                        {
                            return null;
                        }
                    }

                    return dbContext.VExtStockDocTypes.FirstOrDefault(x => x.Id == documentType);
                }
                finally
                {
                    if (dbContext != null) dbContext.Dispose();
                }
            }, DocumentServiceMethod.GetInventoryDocumentType, dockType, orderTypeId);
        }

        /// <summary>
        /// Delegates to GetContractorCodeFromSalesOrders on the integration service with the order
        /// id. The issue paths pass -1 when their item list is empty.
        /// </summary>
        public string GetContractorCode(int orderId)
        {
            return Executor.ExecuteMethod(() =>
            {
                var contractorCode = Sage.PL.Manufacturing.Common.GlobalIntegration.IntegrationService
                    .GetContractorCodeFromSalesOrders(DatabaseConnectionSupplier.SAConnectionString, orderId);
                return contractorCode;
            }, DocumentServiceMethod.GetContractorCode, orderId);
        }
    }
}
