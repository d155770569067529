/*
 * Reservation row tied to an OrderId, with a DeliveryName, a decimal planned incoming quantity and
 * an IsNumberSeries flag.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionDeliveryReservation
	{
		public int Id { get; set; }
		public int OrderId { get; set; }
		public bool IsNumberSeries { get; set; }
		public decimal PlannedIncomeQuantity { get; set; }
		public string DeliveryName { get; set; }
	}
}
