/*
 * Describes an extra field by Caption and Type; ProductionOrderAdditionalFields references it and
 * stores each order's value.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionAdditionalFields
	{
		public int Id { get; set; }

		public string Caption { get; set; }

		public string Type { get; set; }
	}
}
