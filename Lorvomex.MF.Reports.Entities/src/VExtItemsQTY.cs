/*
 * Decimal State of one ItemID in one InventoryID, with no Id.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class VExtItemsQTY
	{
		public int ItemID { get; set; }
		public int InventoryID { get; set; }
		public decimal State { get; set; }
	}
}
