/*
 * Reads products and an order's unit price through this instance's MethodExecutor, tagging each
 * call with its enum value and argument. It also picks a product's unit and converter from a
 * selector number. Each read opens its own context and materializes the results before disposing
 * it. Both unit methods share SelectedUnit, and when it gives no unit they fall back to the
 * product's own unit with converter 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Lorvomex.MF.Reports.Common;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Models;

namespace Lorvomex.MF.Reports.Repository.ObsoleteRepository
{
    /// <summary>
    /// Products of MF.ProductionInventoryItem, their units and the price of an order's product.
    /// </summary>
    public class ProductsRepository : IProductsRepository
    {
        public MethodExecutor<ProductsRepositoryMethod> Executor { get; } = new MethodExecutor<ProductsRepositoryMethod>();

        public decimal GetUnitItemPriceWGForRecipt(int orderId)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // The receipt's unit price wins over the product view's price. With no
                        // order of that id, or with neither price set, the result is 0.
                        return context.ProductionOrders
                            .Where(x => x.Id == orderId)
                            .Select(x => (decimal?)x.ProductionReceipt.UnitPrice ?? x.ProductView.Price)
                            .FirstOrDefault() ?? 0;
                    }
                },
                ProductsRepositoryMethod.GetUnitItemPriceWGForRecipt,
                orderId);

        public IEnumerable<ProductionInventoryItem> GetProductsQueryable(Expression<Func<ProductionInventoryItem, bool>> predicate)
            => Executor.ExecuteMethod(
                () =>
                {
                    using (var context = new ProductionDbContext())
                    {
                        // The predicate stays an expression, so the filter runs in the database. A
                        // null result from the executor is turned into an empty list.
                        return context.ProductionInventoryItems.AsNoTracking()
                            .Where(predicate)
                            .OrderBy(x => x.ItemName)
                            .ToList();
                    }
                },
                ProductsRepositoryMethod.GetProductsQueryable,
                predicate) ?? new List<ProductionInventoryItem>();

        /// <summary>
        /// Example: selector 2 with UoMAdd2 "box" and converter 12 gives "box". With converter 0
        /// the unit is rejected and product.UoM is returned instead. A null product gives null.
        /// </summary>
        public string GetSelectedUoM(int? uoMSelected, Product product)
            => SelectedUnit(uoMSelected, product)?.Item1 ?? product?.UoM;

        /// <summary>
        /// The same cases give 12 and 1. A null product or an unknown selector also gives 1.
        /// </summary>
        public decimal GetSelectedUoMConverter(int? uoMSelected, Product product)
            => SelectedUnit(uoMSelected, product)?.Item2 ?? 1;

        /// <summary>
        /// The further unit uoMSelected picks with its converter; null for the product's own unit
        /// or a unit without a name or converter.
        /// </summary>
        private static Tuple<string, decimal> SelectedUnit(int? uoMSelected, Product product)
        {
            if (product == null) return null;
            Tuple<string, decimal> unit;
            switch (uoMSelected)
            {
                case 1:
                    unit = Tuple.Create(product.UoMAdd1, product.UoMAdd1Converter);
                    break;
                case 2:
                    unit = Tuple.Create(product.UoMAdd2, product.UoMAdd2Converter);
                    break;
                case 3:
                    unit = Tuple.Create(product.UoMDef, product.UoMDefConverter);
                    break;
                default:
                    return null;
            }

            // A unit counts only when its name is non-empty and its converter is above zero, so
            // the converter handed out is never 0 or negative.
            return string.IsNullOrEmpty(unit.Item1) || unit.Item2 <= 0 ? null : unit;
        }
    }
}
