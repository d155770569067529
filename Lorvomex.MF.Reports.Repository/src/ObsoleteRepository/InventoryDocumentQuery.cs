/*
 * Turns a query of stock document lines into display rows. It left-joins each line to its product
 * and its warehouse and runs the whole thing as one database query. The caller supplies both the
 * context and the lines, and the lines must be built on that same context for the joins to
 * translate into one query.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Models.Document;

namespace Lorvomex.MF.Reports.Repository.ObsoleteRepository
{
    /// <summary>
    /// Reads stock document lines of MF.ProductionInventory as the stock screens show them.
    /// </summary>
    public static class InventoryDocumentQuery
    {
        /// <summary>
        /// The lines with their product's code and name and their warehouse's code, oldest first.
        /// </summary>
        public static List<InventoryDocumentDTO> ToDocuments(ProductionDbContext context, IQueryable<ProductionInventory> lines)
        {
            // Both joins are left joins. A line whose ItemID or InventoryID is null, or matches no
            // row, is kept, with a null product code and name or a null warehouse code. Rows come
            // ordered by document id, then by position within the document.
            return (from line in lines
                    join product in context.ProductionInventoryItems on line.ItemID equals (int?)product.HMID into products
                    from product in products.DefaultIfEmpty()
                    join site in context.KHs on line.InventoryID equals (int?)site.Id into sites
                    from site in sites.DefaultIfEmpty()
                    orderby line.StockDocumentID, line.DocumentLP
                    select new InventoryDocumentDTO
                    {
                        StockDocumentID = line.StockDocumentID,
                        StockDocLineID = line.StockDocLineID,
                        DocumentNumber = line.DocumentNumber,
                        DocumentLP = line.DocumentLP,
                        DocumentDate = line.DocumentDate,
                        IsCorrection = line.IsCorrection == true,
                        BomLineID = line.BOMLineID,
                        TrashLine = line.TrashLine,
                        ItemID = line.ItemID,
                        ItemCode = product.ItemCode,
                        ItemName = product.ItemName,
                        UoM = line.UoM,
                        ItemPrice = line.ItemPrice,
                        QTY = line.QTY,
                        InventoryID = line.InventoryID,
                        InventoryCode = site.Code
                    })
                .ToList();
        }
    }
}
