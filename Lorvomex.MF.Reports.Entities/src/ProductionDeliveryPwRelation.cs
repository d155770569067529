/*
 * Links a delivery reservation Id to an inventory document Id, both required integers.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionDeliveryPwRelation
	{
		public int Id { get; set; }
		public int DeliveryReservationId { get; set; }
		public int InventoryDocumentId { get; set; }
	}
}
