/*
 * Line of an order's Bom, numbered by Lp, with item, source site, price, planned and real
 * quantities.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderBom
	{
		public int Id { get; set; }
		public int Lp { get; set; }
		public int SourceSiteId { get; set; }
		public int OrderId { get; set; }
		public int ItemId { get; set; }
		public decimal? UnitPrice { get; set; }
		public string ItemUoM { get; set; }
		public string Comments { get; set; }
		public int ItemType { get; set; }
		/// <summary>
		/// UnitQTY starts at 1 rather than 0, so a new line reads UnitQTY 1 while QTYPlanned and
		/// QTYReal read 0 until assigned.
		/// </summary>
		public decimal UnitQTY { get; set; } = 1;
		public decimal QTYPlanned { get; set; }
		public decimal QTYReal { get; set; }
		public int OptimisticLockField { get; set; }
	}
}
