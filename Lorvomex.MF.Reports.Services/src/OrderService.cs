/*
 * Serves production orders through a ProductionDbContext opened in each call, the unit of work's
 * order repository and AutoMapper. Reads return mapped models, or tuples whose bool and message
 * the caller acts on. Writes go through UpdateOrder, which loads the tracked order row, applies a
 * change and saves it. The receipt check and the produced quantity run raw SQL on HM.MG and HM.MZ
 * filtered by ReceiptSubtyp. Every public method runs through Executor, and the tuple-returning
 * checks return a fixed tuple carrying the Error message when that call yields null.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Interface.IData;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Interface.IServices;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Trash;

namespace Lorvomex.MF.Reports.Services
{
    /// <summary>
    /// Reads production orders with their graph and changes their due date and status.
    /// </summary>
    public class OrderService : IOrderService
    {
        /// <summary>
        /// HM.MG.subtyp of a receipt of the product (the given SQL counts the produced quantity
        /// from these).
        /// </summary>
        public const int ReceiptSubtyp = 74;

        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IUserRepository _userRepository;
        private readonly ILanguageManager _languageManager;

        /// <summary>
        /// Every public method below hands its body, its OrderServiceMethod member and its
        /// arguments to this executor.
        /// </summary>
        public MethodExecutor<OrderServiceMethod> Executor { get; } = new MethodExecutor<OrderServiceMethod>();

        public OrderService(IMapper mapper, IUnitOfWork unitOfWork, IUserRepository userRepository, ILanguageManager languageManager)
        {
            _mapper = mapper;
            _unitOfWork = unitOfWork;
            _userRepository = userRepository;
            _languageManager = languageManager;
        }

        public Order GetOrderWithAllDependencies(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    // The whole graph comes from the unit of work's repository; an unknown id
                    // gives null.
                    var entity = _unitOfWork.ProductionOrders.GetOrderWithAllDependencies(orderId);
                    if (entity == null) return null;

                    var order = _mapper.Map<Order>(entity);
                    // Each operation points back at this order, whatever the untracked query set.
                    order.OrderOperations = order.OrderOperations.OrderBy(x => x.ID).ToList();
                    foreach (var operation in order.OrderOperations)
                        operation.Order = order;
                    return order;
                },
                OrderServiceMethod.GetOrderWithAllDependencies,
                orderId);

        public Order GetOrderByNumber(string docNumber)
            => Executor.ExecuteMethod(
                () =>
                {
                    if (string.IsNullOrWhiteSpace(docNumber)) return null;

                    // The lookup ignores surrounding spaces and letter case, because both sides
                    // are upper-cased. For example, " ab-1 " matches a stored "AB-1".
                    var number = docNumber.Trim().ToUpper();
                    int? orderId;
                    using (var context = new ProductionDbContext())
                    {
                        // When several orders share the number, the one with the lowest Id wins.
                        orderId = context.ProductionOrders
                            .Where(x => x.DocNumber.ToUpper() == number)
                            .OrderBy(x => x.Id)
                            .Select(x => (int?)x.Id)
                            .FirstOrDefault();
                    }

                    // The full graph is loaded by a second call through
                    // GetOrderWithAllDependencies, which runs through the executor again.
                    return orderId == null ? null : GetOrderWithAllDependencies(orderId.Value);
                },
                OrderServiceMethod.GetOrderByNumber,
                docNumber);

        public List<Order> GetOrdersToSelect()
            => Executor.ExecuteMethod(
                () =>
                {
                    var finished = (int)OrderStatus.Finished;
                    using (var context = new ProductionDbContext())
                    {
                        // Finished orders are excluded and orders with no status are kept. Only
                        // Id, DocNumber, DueDate and the product's item name are read, and the
                        // Order objects built from them carry nothing else.
                        return context.ProductionOrders.AsNoTracking()
                            .Where(x => x.OrderStatus == null || x.OrderStatus != finished)
                            .OrderBy(x => x.DocNumber)
                            .Select(x => new { x.Id, x.DocNumber, x.DueDate, x.ProductView.ItemName })
                            .ToList()
                            .Select(x => new Order { ID = x.Id, DocNumber = x.DocNumber, DueDate = x.DueDate, ProductView = new Product { ItemName = x.ItemName } })
                            .ToList();
                    }
                },
                OrderServiceMethod.GetOrdersToSelect) ?? new List<Order>();

        /// <summary>
        /// An order can be worked on while it is started or in production; an order without a
        /// status counts as started.
        /// </summary>
        public Tuple<bool, string> CheckOrderStatus(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        var order = context.ProductionOrders.AsNoTracking()
                            .Where(x => x.Id == orderId)
                            .Select(x => new { x.OrderStatus })
                            .FirstOrDefault();
                        if (order == null)
                            return Tuple.Create(false, _languageManager.CommonManager.OrderStateIncorrect);

                        // A missing status is read as Started. Example: null gives (true, ""),
                        // Finished gives (false, completed message), and any other code gives
                        // (false, incorrect-state message). An unknown order also gets the
                        // incorrect-state message.
                        var status = order.OrderStatus ?? (int)OrderStatus.Started;
                        if (status == (int)OrderStatus.Started || status == (int)OrderStatus.InProduction)
                            return Tuple.Create(true, string.Empty);
                        if (status == (int)OrderStatus.Finished)
                            return Tuple.Create(false, _languageManager.CommonManager.TheOrderHasBeenCompleted);
                        return Tuple.Create(false, _languageManager.CommonManager.OrderStateIncorrect);
                    }
                },
                OrderServiceMethod.CheckOrderStatus,
                orderId) ?? Tuple.Create(false, _languageManager.CommonManager.Error);

        /// <summary>
        /// Needs the worker's permission ChangeOrderDueDate; a refusal is shown to the worker.
        /// </summary>
        public bool ChangeDueDate(int orderId, DateTime? dueDate)
            => Executor.ExecuteMethod(
                () =>
                {
                    // Without the permission, the method returns false and the order is not
                    // touched.
                    if (!_userRepository.IsPermitted(p => p.ChangeOrderDueDate, true))
                        return false;

                    // A null dueDate clears the date. The result is false when the order does not
                    // exist.
                    return UpdateOrder(orderId, order => order.DueDate = dueDate);
                },
                OrderServiceMethod.ChangeDueDate,
                orderId,
                dueDate);

        /// <summary>
        /// Returns the raw stored status code from the repository, null included.
        /// </summary>
        public int? GetOrderStatus(int orderId)
            => Executor.ExecuteMethod(
                () => _unitOfWork.ProductionOrders.GetOrderStatus(orderId),
                OrderServiceMethod.GetOrderStatus,
                orderId);

        public bool ChangeOrderStatus(int orderId, OrderStatus orderStatus)
            => Executor.ExecuteMethod(
                () => UpdateOrder(orderId, order => order.OrderStatus = (int)orderStatus),
                OrderServiceMethod.ChangeOrderStatus,
                orderId,
                orderStatus);

        /// <summary>
        /// Counts the receipt documents of the order that are not cancelled, posted or in the
        /// buffer.
        /// </summary>
        public Tuple<bool, string> CheckIncomDocExists(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // Counts HM.MG rows with this ProductionOrderID, ReceiptSubtyp and
                        // anulowany = 0, passing the values as SQL parameters.
                        var count = context.Database.SqlQuery<int>(
                                "select count(*) from HM.MG where ProductionOrderID = @orderId and subtyp = @subtyp and anulowany = 0",
                                new SqlParameter("@orderId", orderId),
                                new SqlParameter("@subtyp", ReceiptSubtyp))
                            .FirstOrDefault();
                        // The bool is inverted: true means no such document and comes with a
                        // message. For example, a count of 2 gives (false, ""), and 0 gives (true,
                        // no-income-document message). The null fallback also reports true.
                        return count > 0
                            ? Tuple.Create(false, string.Empty)
                            : Tuple.Create(true, _languageManager.CommonManager.TheOrderHasNoIncomeDocument);
                    }
                },
                OrderServiceMethod.CheckIncomDocExists,
                orderId) ?? Tuple.Create(true, _languageManager.CommonManager.Error);

        /// <summary>
        /// A started job of the order's operations without an end blocks finishing the order.
        /// </summary>
        public Tuple<bool, string> CheckFinishedStartedJobExist(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // Any planned job's start without DateEnd, across all of the order's
                        // operations, is enough.
                        var started = context.ProductionOrderStartedJobs
                            .Any(x => x.DateEnd == null && x.PlannedJob.OrderOperation.OrderId == orderId);
                        // Here true means an open start exists, and the null fallback reports true
                        // as well.
                        return started
                            ? Tuple.Create(true, _languageManager.CommonManager.ThereAreStartedOperationsOnTheOrder)
                            : Tuple.Create(false, string.Empty);
                    }
                },
                OrderServiceMethod.CheckFinishedStartedJobExist,
                orderId) ?? Tuple.Create(true, _languageManager.CommonManager.Error);

        /// <summary>
        /// Reads the planned quantity and the received quantity of the product: its lines on the
        /// order's posted, not cancelled receipt documents, corrections included.
        /// </summary>
        public void SetQtyProduced(Order order)
            => Executor.ExecuteMethod(
                () =>
                {
                    // The result is written into the given order object and nothing is saved; a
                    // null order, or an id with no row, leaves it unchanged.
                    if (order == null) return;
                    using (var context = new ProductionDbContext())
                    {
                        var row = context.ProductionOrders.AsNoTracking()
                            .Where(x => x.Id == order.ID)
                            .Select(x => new { x.QTYPlanned, x.ItemId })
                            .FirstOrDefault();
                        if (row == null) return;

                        // QTYPlanned is refreshed from the database together with the produced
                        // quantity.
                        order.QTYPlanned = row.QTYPlanned;
                        // Sums the product's HM.MZ lines whose superkoryg is one of the order's
                        // HM.MG rows with ReceiptSubtyp, bufor = 0 and anulowany = 0, then takes
                        // the absolute value of the total. For example, lines -10 and +2 give
                        // abs(-8) = 8, and no lines give 0 through isnull.
                        order.QtyProduced = context.Database.SqlQuery<decimal>(
                                @"select cast(isnull(abs(sum(mz.ilosc)), 0) as decimal(28, 6)) from HM.MZ mz
                                  where mz.idtw = @itemId and mz.superkoryg in
                                  (select mg.id from HM.MG mg where mg.ProductionOrderID = @orderId and mg.subtyp = @subtyp and mg.bufor = 0 and mg.anulowany = 0)",
                                new SqlParameter("@itemId", row.ItemId ?? -1),
                                new SqlParameter("@orderId", order.ID),
                                new SqlParameter("@subtyp", ReceiptSubtyp))
                            .FirstOrDefault();
                    }
                },
                OrderServiceMethod.SetQtyProduced,
                order);

        public IEnumerable<Trash> GetOrderTrashes(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // Product is included for the mapping, and rows are ordered by LP.
                        var trashes = context.ProductionOrderTrashes.AsNoTracking()
                            .Include(x => x.Product)
                            .Where(x => x.OrderId == orderId)
                            .OrderBy(x => x.LP)
                            .ToList();
                        return _mapper.Map<List<Trash>>(trashes);
                    }
                },
                OrderServiceMethod.GetOrderTrashes,
                orderId);

        /// <summary>
        /// Changes the order row; false when there is no such order.
        /// </summary>
        private static bool UpdateOrder(int orderId, Action<Entities.ProductionOrder> change)
        {
            // Each call uses its own context and loads the row with tracking, so the change made
            // by the callback is written by SaveChanges.
            using (var context = new ProductionDbContext())
            {
                var order = context.ProductionOrders.FirstOrDefault(x => x.Id == orderId);
                // An unknown id returns false and saves nothing.
                if (order == null) return false;

                change(order);
                context.SaveChanges();
                return true;
            }
        }
    }
}
