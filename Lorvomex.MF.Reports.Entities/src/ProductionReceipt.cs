/*
 * Receipt keyed by Id through IEntity<int>, with a required UnitPrice, optional QTYPrecision,
 * UoMSelected and ReceiptGroup integers, and Comments.
 */
using System.ComponentModel.DataAnnotations;
using Lorvomex.MF.Reports.Entities.Interface;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionReceipt : IEntity<int>
	{
		public int Id { get; set; }
		public decimal UnitPrice { get; set; }
		public int? QTYPrecision { get; set; }
		public string Comments { get; set; }
		public int? UoMSelected { get; set; }
		public int? ReceiptGroup { get; set; }
	}
}
