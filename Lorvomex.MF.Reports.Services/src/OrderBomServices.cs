/*
 * Reads production order, delivery reservation and bill-of-materials figures by building SQL text
 * with the arguments inlined, running it on a new SqlConnection from
 * DatabaseConnectionSupplier.SAConnectionString, and returning the rows as model objects. Every
 * public method hands its body to the shared Executor as a lambda, tagged with an
 * OrderBomServicesMethod value and its arguments. Reservation IDs returned by GetNumberSerial are
 * the IDs that GetInfoNumberSerial and both BOM queries filter on. Order and item IDs feed the
 * recipe, stock and BOM-line lookups. The class keeps no state besides the executor.
 */
using AutoMapper;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Data;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Services.AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace Lorvomex.MF.Reports.Services
{
    public class OrderBomServices : IOrderBomServices
    {
        /// <summary>
        /// Built once per instance and used by every method. The enum value passed with each call
        /// names the query, and the call's raw arguments follow it.
        /// </summary>
        public MethodExecutor<OrderBomServicesMethod> Executor { get; } = new MethodExecutor<OrderBomServicesMethod>();        

        /// <summary>
        /// Lists all delivery reservations of one order, each with its planned quantity and the
        /// quantity already received on it.
        /// </summary>
        public IEnumerable<NumberSerial> GetNumberSerial(int orderId)
        {
         
            // The lambda does the work. The method returns whatever ExecuteMethod returns for it.
            return Executor.ExecuteMethod(() =>
            {
                // Per reservation, the inner query follows each linked document line to its super
                // header, skips headers whose anulowany is not 0, and sums every line whose
                // superkoryg points at that header. Left joins keep reservations without
                // documents, and Isnull plus abs turns them into 0; lines of -5 and -3 give 8. The
                // order filter sits outside the aggregate.
                var sql = string.Format(@"Select 
                           xd.ID as 'IdNumber',
                           xd.OrderID as 'IdOrder',
                           xd.DeliveryName as 'Number',
                           xd.IsNumberSeries as 'IsNumberSeries',
                           xd.PlannedIncomeQuantity as 'QtyPlanned',
                           xd.przyjęte as 'QtyMaked' 
                           from (
                           SELECT r.ID,r.DeliveryName,r.OrderID,r.PlannedIncomeQuantity,r.IsNumberSeries,abs(Isnull(sum(mz.ilosc),0)) as przyjęte
                           FROM MF.ProductionDeliveryReservation r
                           left join mf.ProductionDeliveryPwRelation d on r.id=d.DeliveryReservationId                          
                           left join hm.mg mg on mg.id = (select top 1 fff.super from hm.mz fff where fff.id =d.InventoryDocumentId) and mg.anulowany=0
                           left join hm.mz mz on mz.superkoryg = mg.id
                           group by r.ID,r.DeliveryName,r.OrderID,r.PlannedIncomeQuantity,r.IsNumberSeries) as xd
                           join mf.ProductionOrder o on o.ID=xd.OrderID
                           where o.id={0}", orderId);

                // A null result from the query helper becomes an empty list, so callers can
                // enumerate without a null check.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<NumberSerial>(sql) ?? new List<NumberSerial>();
            }, OrderBomServicesMethod.GetNumberSerial, orderId);            
        }

        /// <summary>
        /// Fetches one reservation by its own ID, with the same columns and received-quantity rule
        /// as GetNumberSerial.
        /// </summary>
        public NumberSerial GetInfoNumberSerial(int numberSerialId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // Same query as GetNumberSerial except for the final filter on xd.ID, so a change
                // to the received-quantity logic belongs in both.
                var sql = string.Format(@"Select 
                           xd.ID as 'IdNumber',
                           xd.OrderID as 'IdOrder',
                           xd.DeliveryName as 'Number',
						   xd.IsNumberSeries as 'IsNumberSeries',
                           xd.PlannedIncomeQuantity as 'QtyPlanned',
                           xd.przyjete as 'QtyMaked' 
                           from (
                           SELECT r.ID,r.DeliveryName,r.OrderID,r.PlannedIncomeQuantity,r.IsNumberSeries,abs(Isnull(sum(mz.ilosc),0)) as przyjete
                           FROM MF.ProductionDeliveryReservation r
                           left join mf.ProductionDeliveryPwRelation d on r.id=d.DeliveryReservationId                          
                           left join hm.mg mg on mg.id = (select top 1 fff.super from hm.mz fff where fff.id =d.InventoryDocumentId) and mg.anulowany=0
                           left join hm.mz mz on mz.superkoryg = mg.id
                           group by r.ID,r.DeliveryName,r.OrderID,r.PlannedIncomeQuantity,r.IsNumberSeries) as xd
                           join mf.ProductionOrder o on o.ID=xd.OrderID
                           where xd.ID={0}", numberSerialId);

                // FirstOrDefault gives null when no reservation has this ID.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<NumberSerial>(sql).FirstOrDefault();
            }, OrderBomServicesMethod.GetInfoNumberSerial, numberSerialId);
        }

        /// <summary>
        /// Returns one order with its produced and buffered quantities, item and destination-site
        /// details, and that item's stock at the destination site.
        /// </summary>
        public OrderDCOD GetOrderInfo(int orderId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // QtyProduced sums, for the order's own item only, lines of subtyp 74 documents of
                // this order that are out of the buffer (bufor=0) and not cancelled. QtyInBuffer
                // sums those with bufor=1, without a cancel filter. Both are absolute values, so
                // -12 stored shows as 12. Stock defaults to 0 when hm.sm has no row.
                var sql = string.Format(@"select top 1
                            o.ID as 'Id',
                            o.DocNumber as 'DocNumber',
                            o.OrderStatus as 'OrderStatus',
                            o.QTYPlanned as 'QtyPlanned',
                            (select Isnull(abs(sum(ilosc)),0) from hm.mz where mz.superkoryg in( select id from hm.mg where ProductionOrderID=o.ID and subtyp=74 and bufor=0 and anulowany=0 )
                            group by idtw having idtw=o.ItemID) as 'QtyProduced',
                            (select Isnull(abs(sum(ilosc)),0) from hm.mz where mz.superkoryg in( select id from hm.mg where ProductionOrderID=o.ID and subtyp=74 and bufor=1)
                            group by idtw having idtw=o.ItemID) as 'QtyInBuffer',
                            t.id as 'IdItem',
                            t.nazwa as 'ItemName',
                            t.kod as 'ItemCode',
                            o.ItemUoM as 'Uom',
                            s.id as 'IdDestSite',
                            s.nazwa as 'SiteDestName',
                            s.kod as 'SiteDestCode',
                            Isnull(i.stan,0) as 'SiteDestState',
                            Isnull(i.stanHandl,0)  as 'SiteDestStateTrading'
                            from mf.ProductionOrder o
                            left join hm.tw t on t.id=o.ItemID
                            left join hm.kh s on s.id=o.DestSiteID
                            left join hm.sm i on i.magazyn=o.DestSiteID and i.idtw=o.ItemID
                            where o.ID={0}", orderId);

                // Null when no order has this ID.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<OrderDCOD>(sql).FirstOrDefault();
            }, OrderBomServicesMethod.GetOrderOneNumberSerial, orderId);
        }
                
        /// <summary>
        /// Lists the BOM lines attached to one delivery reservation, with the quantity planned for
        /// it and the quantity already collected.
        /// </summary>
        public IEnumerable<BomItemDCOD> GetBomInfoBySerialNumberId(int numberserialId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // QtyPlanned is the reservation's planned quantity times the item's recipe
                // quantity for the line's order: 10 and 2.5 give 25, and either missing gives 0.
                // For collected amounts, docs keeps linked documents whose lines total above 0 and
                // sums lines sharing each linked line's lp. It then adds these up per warehouse,
                // item, BOM line and order, and left-joins the result onto the reservation's BOM
                // rows. A line without documents shows 0; one with documents in two warehouses
                // appears twice.
                var sql = string.Format(@"select 
                           ob.ID as 'BomItemId',
                           ob.OrderID as 'OrderId',
                           ob.LP as 'BomLp',
                           ob.ItemID as 'ItemId',
                           ob.ItemUoM as 'ItemUom',
                           t.kod as 'ItemCode',
                           t.nazwa as 'ItemName',
                           result.QtyC as 'QtyCollected',
                           IsNUll((select top 1 ert.PlannedIncomeQuantity from mf.ProductionDeliveryReservation ert where ert.ID={0}),0) *
                           IsNUll((select top 1 ItemQTY from mf.ProductionReceiptBOM where ReceiptID=(select top 1 ttt.ReceiptID from mf.ProductionOrder ttt where ttt.id=ob.OrderID) and ItemID=ob.ItemID),0) 
                           as 'QtyPlanned',
                           ob.SourceSiteID as 'SourceSiteId',
                           s.kod as 'SourceSiteCode',
                           s.nazwa as 'SourceSiteName',
                           i.stan as 'SourceSiteState',
                           i.stanHandl as 'SourceSiteStateTrade'
                           from
                           (select pdb.OrderBomId,isNUll(r.QTYALL,0) as QTYC from mf.ProductionDeliveryBom pdb 
                           left join(select mg.magazyn,mz.idtw,docs.OrderBomId,docs.ProductionOrderID,sum(docs.QTY) as QTYALL
                           from (select  mg.id as mgid,mz.id as mzid,pdb.OrderBomId,mg.ProductionOrderID,(select isnull(sum(mzz.ilosc),0) from hm.mz mzz where mzz.superkoryg=mg.id and mzz.lp=mz.lp) as QTY
                           from mf.ProductionDeliveryRwRelation prw
                           left join hm.mz on mz.id=prw.InventoryDocumentId
                           left join mf.ProductionDeliveryBom pdb on pdb.Id=prw.DeliveryReservationBomId 
                           left join hm.mg on mg.id=mz.superkoryg
                           where pdb.DeliveryReservationId={1}
                           group by mg.id,mz.id,mz.lp,pdb.OrderBomId,mg.ProductionOrderID
                           having (select isnull(sum(mz.ilosc),0) from hm.mz where superkoryg=mg.id)>0) docs
                           left join hm.mz mz on mz.ID=docs.mzid
                           left join hm.mg mg on mg.ID=docs.mgid
                           group by mg.magazyn,mz.idtw,docs.OrderBomId,docs.ProductionOrderID ) r on r.OrderBomId=pdb.OrderBomId
                           where pdb.DeliveryReservationId={2}) as result
                           left join mf.ProductionOrderBOM ob on ob.ID=result.OrderBomId
                           left join hm.TW t on t.id=ob.ItemID
                           left join hm.KH s on s.id=ob.SourceSiteID
                           left join hm.SM i on i.magazyn=s.id and i.idtw=ob.ItemID", numberserialId, numberserialId, numberserialId);

                // The same ID fills all three placeholders.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<BomItemDCOD>(sql) ?? new List<BomItemDCOD>();
            }, OrderBomServicesMethod.GetBomInfoBySerialNumberId, numberserialId);
        }

        /// <summary>
        /// Lists, for one reservation, only the BOM lines that have qualifying linked documents,
        /// with amounts collected and the order's document number.
        /// </summary>
        public IEnumerable<BomItemToReturn> GetBomInfoToReturnBySerialNumberId(int numberserialId)
        {
            return Executor.ExecuteMethod(() =>
            {

                // Rows start from the document aggregate rather than the reservation's BOM rows,
                // so lines with nothing collected are absent instead of 0. The header join
                // requires anulowany=0. For a cancelled header mg.id is NULL, so its HAVING sum
                // over superkoryg=NULL is 0 and the line drops out. QtyPlanned follows the same
                // planned-times-recipe rule.
                var sql = String.Format(@"select  
                           ob.ID as 'BomItemId',
                           o.ID as 'OrderId',
                           o.DocNumber as 'OrderDocNumber',
                           ob.LP as 'BomLp',
                           ob.ItemID as 'ItemId',
                           ob.ItemUoM as 'ItemUom',
                           t.kod as 'ItemCode',
                           t.nazwa as 'ItemName',
                           r.QTYALL as 'QtyCollected',
                           IsNUll((select top 1 ert.PlannedIncomeQuantity from mf.ProductionDeliveryReservation ert where ert.ID={0}),0) *
                           IsNUll((select top 1 ItemQTY from mf.ProductionReceiptBOM where ReceiptID=(select top 1 ttt.ReceiptID from mf.ProductionOrder ttt where ttt.id=o.ID) and ItemID=ob.ItemID),0) 
                           as 'QtyPlanned',
                           ob.SourceSiteID as 'SourceSiteId',
                           s.kod as 'SourceSiteCode',
                           s.nazwa as 'SourceSiteName',
                           i.stan as 'SourceSiteState',
                           i.stanHandl as 'SourceSiteStateTrade'
                           from
                           (select mg.magazyn,mz.idtw,docs.OrderBomId,docs.ProductionOrderID,sum(docs.QTY) as QTYALL
                           from (select  mg.id as mgid,mz.id as mzid,pdb.OrderBomId,mg.ProductionOrderID,(select isnull(sum(mzz.ilosc),0) from hm.mz mzz where mzz.superkoryg=mg.id and mzz.lp=mz.lp) as QTY
                           from mf.ProductionDeliveryRwRelation prw
                           left join hm.mz on mz.id=prw.InventoryDocumentId
                           left join mf.ProductionDeliveryBom pdb on pdb.Id=prw.DeliveryReservationBomId 
                           left join hm.mg on mg.id=mz.superkoryg and mg.anulowany=0
                           where pdb.DeliveryReservationId={1}
                           group by mg.id,mz.id,mz.lp,pdb.OrderBomId,mg.ProductionOrderID
                           having (select isnull(sum(mz.ilosc),0) from hm.mz where superkoryg=mg.id)>0) docs
                           left join hm.mz mz on mz.ID=docs.mzid
                           left join hm.mg mg on mg.ID=docs.mgid and mg.aktywny=0
                           group by mg.magazyn,mz.idtw,docs.OrderBomId,docs.ProductionOrderID) as r
                           left join mf.ProductionOrderBOM ob on ob.ID=r.OrderBomId
                           left join mf.ProductionOrder o on o.ID=r.ProductionOrderID
                           left join hm.tw t on t.id=ob.ItemID
                           left join hm.KH s on s.id=ob.SourceSiteID
                           left join hm.SM i on i.magazyn=s.id and i.idtw=ob.ItemID", numberserialId, numberserialId);

                // Only {0} and {1} occur in the query, so the ID is passed twice; a null result
                // becomes an empty list.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<BomItemToReturn>(sql) ?? new List<BomItemToReturn>();
            }, OrderBomServicesMethod.GetBomInfoToReturnBySerialNumberId, numberserialId);
        }

        /// <summary>
        /// Returns an item's open deliveries at a site, with the total reserved for that item and
        /// site taken off their available quantities.
        /// </summary>
        public IEnumerable<BomDelivery> GetDeliveryInfoBySiteIdAndItemId(int siteId, int itemId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // Arguments go in as site, item, item, site, so {0} and {3} are the site. Typ 1
                // deliveries with iloscdosp above 0 fill @tabDelivery, and a copy serves as a work
                // queue. Each pass subtracts the smaller of the remaining reserved total and one
                // delivery's quantity, stops when nothing is left, and otherwise dequeues that
                // delivery. Deliveries of 5 and 8 with 7 reserved return 0 and 6. A reservation
                // above the total zeroes every row and its excess is ignored; zero reserved leaves
                // rows unchanged.
                var sql = string.Format(@"declare @tabDelivery table(IdDelivery int,IdSite int,DeliveryCode varchar(150),Qty float);
                           declare @tabDelivery2 table(IdDelivery int,IdSite int,DeliveryCode varchar(150),Qty float);
                           Insert Into @tabDelivery(IdDelivery,IdSite,DeliveryCode,Qty)
                           select 
                           d.id as 'IdDelivery',
                           d.magazyn as 'IdSite',
                           d.kod as 'DeliveryCode',
                           d.iloscdosp as 'Qty'
                           from hm.dw d
                           where d.magazyn={0} and d.idtw={1} and d.typ=1 and d.iloscdosp>0
                           declare @id_dw int,@qty float,@qtyToSub float;
                           declare @qtyRZ float = (select isnull(sum(rz.iloscrz),0) from hm.rz where rz.idtw={2} and rz.magazyn={3});
                           Insert Into @tabDelivery2(IdDelivery,IdSite,DeliveryCode,Qty) select * from @tabDelivery;
                           while exists(select 1 from @tabDelivery2)
                           	begin
                           		select top 1 @id_dw = IdDelivery from @tabDelivery2 
                           		select top 1 @qty = Qty from @tabDelivery2
                           
                           		if (@qtyRZ>@qty) 			
                           			set @qtyToSub = @qty 			
                           		else			
                           			set @qtyToSub=@qtyRZ	
                           
                           		set @qtyRZ=@qtyRZ-@qtyToSub
                           
                           		Update @tabDelivery
                           		set Qty=Qty-@qtyToSub
                           		where IdDelivery=@id_dw;
                           			
                           		if @qtyRZ<=0 break;
                           		delete from @tabDelivery2 where IdDelivery = @id_dw;
                           	end
                           
                           select * from @tabDelivery", siteId, itemId, itemId, siteId);

                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQuery<BomDelivery>(sql) ?? new List<BomDelivery>();
            }, OrderBomServicesMethod.GetDeliveryInfoBySiteIdAndItemId, siteId, itemId);
        }

        /// <summary>
        /// Looks up how much of an item the recipe of the given order calls for.
        /// </summary>
        public decimal GetItemQtyFromRecipeBom(int itemId,int orderId)
        {
            return Executor.ExecuteMethod(() =>
            {
                // The recipe comes from the order's ReceiptID. A NULL ItemQTY becomes 0, cast to
                // decimal(28,5) for the decimal result.
                var sql = String.Format(@"select top 1 cast(IsNull(ItemQTY,0) as decimal(28,5)) from mf.ProductionReceiptBOM rb where rb.ReceiptID=
                           (select top 1 o.ReceiptID from mf.ProductionOrder o where o.ID={0})
                           and rb.ItemID={1}", orderId, itemId);

                // With no recipe row for the item the query returns nothing and FirstOrDefault
                // gives 0.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQueryStruct<decimal>(sql).FirstOrDefault();
            }, OrderBomServicesMethod.GetItemQtyFromRecipeBom, itemId,orderId);
        }

        /// <summary>
        /// Returns the ID of the order's BOM line whose item code or name matches the text, or -1
        /// when none does.
        /// </summary>
        public int FindBomByCodeOrName(string codeOrNameBom,int idOrder)
        {
            return Executor.ExecuteMethod(() =>
            {
                // Doubling single quotes keeps the text inside its SQL literal, so ab'c is sent as
                // ab''c. A null argument stays null, and string.Format writes it as empty text.
                var escapedCodeOrNameBom = codeOrNameBom?.Replace("'", "''");
                // UPPER on both sides makes the match ignore case. Code and name are tried in one
                // condition, and with several matches top 1 picks one without an ORDER BY. ISNULL
                // turns no match into -1.
                var sql = String.Format(@"SELECT Cast(ISNULL(
                           (select top 1 ob.ID from mf.ProductionOrderBOM  ob 
                           left join hm.tw t on t.id=ob.ItemID  
                           where ob.OrderID={0} 
                           and (UPPER(t.kod) = UPPER('{1}') or UPPER(t.nazwa) = UPPER('{2}'))
                           ),-1) as int)", idOrder, escapedCodeOrNameBom, escapedCodeOrNameBom);

                // The outer SELECT always yields one row, so this is the found ID or -1.
                return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString).GetDataBySqlQueryStruct<int>(sql).FirstOrDefault();
            }, OrderBomServicesMethod.FindBomByCodeOrName, codeOrNameBom,idOrder);
        }

    }
}
