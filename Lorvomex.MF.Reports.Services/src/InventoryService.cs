using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Data;
using Lorvomex.MF.Reports.Models.Site;
using Lorvomex.MF.Reports.Models.Utils;
using Lorvomex.MF.Reports.Interface.IData;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models.Order;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    ///     Serwis logiki biznesowej dla magazynów.
    /// </summary>
    public class InventoryService : IInventoryService
    {
        /// <summary>
        ///     Metoda opakowujaca akutalnie wykonywane metody w blok try catch.
        /// </summary>
        public MethodExecutor<InventoryServiceMethod> Executor { get; } = new MethodExecutor<InventoryServiceMethod>();

        /// <summary>
        /// Inicjalizuje klasę <see cref="InventoryService" />.
        /// </summary>
        /// <param name="mapper">Implementacja pakietu AutoMapper dostarczana za pomocą DI.</param>
        /// <param name="unitOfWork">Implementacja wzorca UnitOfWork dostarczana za pomocą DI.</param>
        public InventoryService(IMapper mapper, IUnitOfWork unitOfWork)
        {
            _mapper = mapper;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        ///     Implementacja pakietu AutoMapper dostarczana za pomocą DI.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        ///     Implementacja wzorca UnitOfWork dostarczana za pomocą DI.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;        

        /// <summary>
        ///     Sprawdza poprawność identyfikatora
        /// </summary>
        /// <param name="inventoryId">Identyfikator sprawdzanego obiektu</param>
        /// <returns>Poprawność identyfikatora</returns>
        public bool IsInventoryValid(int inventoryId)
        {
            // A warehouse is valid when a production site with this id exists.
            return Executor.ExecuteMethod(() =>
            {
                return _unitOfWork.ProductionSites.Any(x => x.Id == inventoryId);
            }, InventoryServiceMethod.IsInventoryValid, inventoryId);
        }

        /// <summary>
        ///     Pobiera listę magazynów do produkcji wraz z powiązanymi danymi.
        /// </summary>
        /// <returns>Lista magazynów</returns>
        public IEnumerable<Site> GetSites()
        {
            return Executor.ExecuteMethod(() =>
            {
                // The predicate x => true loads every site with its dependencies before mapping.
                return _mapper.Map<List<Site>>(_unitOfWork.ProductionSites.GetSitesWithAllDependencies(x => true).ToList());
            }, InventoryServiceMethod.GetSites);
        }

        /// <summary>
        ///     Pobiera magazyn do produkcji według podanego identyfikatora razem z wszystkimi połączonymi danymi.
        /// </summary>
        /// <param name="siteId">Identyfikator magazynu produkcyjnego</param>
        /// <returns>Magazyn produkcyjny</returns>
        public Site GetSiteById(int siteId)
        {
            return Executor.ExecuteMethod(() =>
            {
                return _mapper.Map<Site>(_unitOfWork.ProductionSites.GetSiteWithAllDependencies(siteId));
            }, InventoryServiceMethod.GetSiteById, siteId);
        }
        
        /// <summary>
        /// Returns the code of the KH linked to the production site, or null.
        /// </summary>
        public string GetErpSiteCodeById(int? inventoryId)
        {
            return Executor.ExecuteMethod(
                () =>
                {
                    // A null id is replaced by -1, so a null id is looked up as -1 instead of
                    // being passed on. When the site or its KH is missing, null is returned.
                    return _unitOfWork.ProductionSites.GetSiteWithAllDependencies(inventoryId ?? -1)?.KH?.Code;
                },
                InventoryServiceMethod.GetErpSiteCodeById,
                inventoryId);
        }

        /// <summary>
        /// Pobiera magazyny produkcyjne wraz ze stanami magazynowymi wskazanego towaru
        /// </summary>
        public IEnumerable<BomSite> GetSitesByIdtw(int idtw)
        {
            return Executor.ExecuteMethod(() =>
            {
                // One row comes back per production site, because both joins are left joins. A
                // site with no stock record for the item gets 0 for both stock values instead of
                // being dropped. The item id is placed straight into the SQL text.
                string query = $@"select
                                      k.id as 'Id',
                                      k.nazwa as 'SiteName',
                                      k.kod as 'SiteCode', 
                                      isnull(sm.stan,0) as 'SiteState', 
                                      isnull(sm.stanHandl,0) as 'SiteStateTrading'
                                      from mf.ProductionSites s
                                      left  join hm.sm sm on sm.magazyn=s.ExtSiteID and sm.idtw={idtw}
                                      left  join hm.kh k on k.id=s.ExtSiteID ";
                
                // A null result is replaced by an empty list, so callers always get a sequence.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<BomSite>(query) ?? new List<BomSite>();
            }, InventoryServiceMethod.GetSitesByIdtw, idtw);

        }

        /// <summary>
        /// Returns issued materials for a BOM item and delivery reservation that can still be
        /// returned.
        /// </summary>
        public IEnumerable<DeliveryToReturn> GetDeliveryWithQtyToReturnByBomIdAndSerialNumberId(int bomitemId, int serialNumberId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // Lists the issued document lines for this delivery and BOM item whose correction
                // documents still sum to more than zero. QtyCollected is the sum of quantities on
                // lines with the same lp under the same correction document, and 0 when there are
                // none. The ids are placed straight into the SQL text.
                string query = $@"select
                                       mz.super as 'DocumentId',
                                       mz.id as 'DocumentPosId',
                                       mg.kod as 'DocumentCode',
                                       s.id as 'Id',
                                       s.nazwa as 'SiteName',
                                       s.kod as 'SiteCode',
                                       docs.QTY as 'QtyCollected',
                                       mz.idtw as 'ItemId',
                                       t.kod as 'ItemCode',
                                       t.nazwa as 'ItemName',
                                       mz.jm as 'ItemUom',
                                       mz.cena as 'ItemPrice',
                                       mz.lp as 'DocumentPosLp'
                                       from
                                       (
                                       select  mg.id as mgid,mz.id as mzid,pdb.OrderBomId,mg.ProductionOrderID,(select isnull(sum(mzz.ilosc),0) from hm.mz mzz where mzz.superkoryg=mg.id and mzz.lp=mz.lp) as QTY
                                       from mf.ProductionDeliveryRwRelation prw
                                       left join hm.mz on mz.id=prw.InventoryDocumentId
                                       left join mf.ProductionDeliveryBom pdb on pdb.Id=prw.DeliveryReservationBomId 
                                       left join hm.mg on mg.id=mz.superkoryg
                                       where pdb.DeliveryReservationId={serialNumberId}
                                       group by mg.id,mz.id,mz.lp,pdb.OrderBomId,mg.ProductionOrderID
                                       having OrderBomId={bomitemId} and (select isnull(sum(mz.ilosc),0) from hm.mz where superkoryg=mg.id)>0) docs
                                       left join hm.mz mz on mz.ID=docs.mzid
                                       left join hm.mg mg on mg.ID=docs.mgid
                                       left join mf.ProductionOrderBOM ob on ob.ID=docs.OrderBomId
                                       left join mf.ProductionOrder o on o.ID=docs.ProductionOrderID
                                       left join hm.tw t on t.id=ob.ItemID
                                       left join hm.KH s on s.id=ob.SourceSiteID
                                       left join hm.SM i on i.magazyn=s.id and i.idtw=ob.ItemID";

                // A null result becomes an empty list, as in GetSitesByIdtw.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<DeliveryToReturn>(query) ?? new List<DeliveryToReturn>();
            }, InventoryServiceMethod.GetDeliveryWithQtyToReturnByBomIdAndSerialNumberId, bomitemId, serialNumberId);
        }

        /// <summary>
        /// Spradzenie czy magazyn wybrany w czasie rekonfiguracji ma wystarczajacy stan ilosciowy produktow
        /// i wyswietlenie komunikatu w przypadku gdy jest mniejszy niz ilasc do wydania
        /// </summary>
        public FeedbackMessage ValidInventoryStates(IEnumerable<BomItem> bomItems, int inventoryId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // Only items whose selected inventory is the given warehouse are checked. The
                // others are skipped and keep their current State.
                foreach (var bomitem in bomItems.Where(x => x.SelectedInventory.InventoryID == inventoryId))
                {
                    // Takes the first row whose Id equals the chosen warehouse; with no such row the
                    // stock is 0. The value used is the trading stock, not the total stock.
                    var state = GetSitesByIdtw(bomitem.Product.HMID).FirstOrDefault(x => x.Id == inventoryId)?.SiteStateTrading ?? 0;
                    // Writes the fetched stock back onto the caller's item. The caller sees the
                    // updated State even when validation fails partway through.
                    bomitem.SelectedInventory.State = state;
                    // The check is strict: stock equal to the quantity to release passes. For
                    // example, 5 in stock and 5 to release passes, but 4.5 in stock fails. The
                    // decimal stock is cast to double because QuantityToRelease is compared as a
                    // double.
                    if ((double)bomitem.SelectedInventory.State < bomitem.QuantityToRelease)
                    {
                        // Returns on the first item short of stock, so items after it are neither
                        // checked nor updated.
                        return new FeedbackMessage(false, $@"Stan magazynowy produktu:{Environment.NewLine}{bomitem.Product.ItemName}{Environment.NewLine}jest mniejszy od ilości do wydania.");
                    }
                }
                // Also returned when no item matches the warehouse or the sequence is empty.
                return new FeedbackMessage(true);
            }, InventoryServiceMethod.ValidInventoryStates, bomItems, inventoryId);
        }
    }
}
