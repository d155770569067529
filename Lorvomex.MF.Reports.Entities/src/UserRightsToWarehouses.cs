/*
 * Pairs a UserId with an InventoryId; the class has no Id.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class UserRightsToWarehouses
	{
		public int UserId { get; set; }
		public int InventoryId { get; set; }
	}
}
