namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Lorvomex.MF.Reports.Entities;
    using Lorvomex.MF.Reports.Models;

    /// <summary>
    /// Products of the ERP, their units and prices.
    /// </summary>
    public interface IProductsRepository
    {
        /// <summary>
        /// Unit price of the order's product on its receipt: the recipe's unit price, else the
        /// product's price, else 0.
        /// </summary>
        decimal GetUnitItemPriceWGForRecipt(int orderId);

        /// <summary>
        /// The products the filter lets through, by name.
        /// </summary>
        IEnumerable<ProductionInventoryItem> GetProductsQueryable(Expression<Func<ProductionInventoryItem, bool>> predicate);

        /// <summary>
        /// The unit a receipt quantity is entered in: 1, 2 or 3 pick the product's UoMAdd1, UoMAdd2
        /// or UoMDef, anything else (or a unit without a name or converter) its own UoM.
        /// </summary>
        string GetSelectedUoM(int? uoMSelected, Product product);

        /// <summary>
        /// How many of the product's own unit one selected unit holds (1 for its own unit).
        /// </summary>
        decimal GetSelectedUoMConverter(int? uoMSelected, Product product);
    }
}
