using System.Data.SqlClient;
using System.Linq;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models.Order;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    /// The stock documents of an order's bill of materials.
    /// </summary>
    public class BomService : IBomService
    {
        public MethodExecutor<BomServiceMethod> Executor { get; } = new MethodExecutor<BomServiceMethod>();

        /// <summary>
        /// An issue document is a stock document of the order, not cancelled and not a receipt of
        /// the product, with a line of an item of the order's bill of materials.
        /// </summary>
        public bool AreIssueDocumentsExists(Order order)
            => Executor.ExecuteMethod(
                () =>
                {
                    if (order == null) return false;
                    using (var context = new ProductionDbContext())
                    {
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
    }
}
