/*
 * Note text limited to 100 characters by StringLength, linked to operations through
 * ProductionNotesOperation rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionNotes
	{
		public int Id { get; set; }
		[StringLength(100)]
		public string Note { get; set; }
		public virtual ICollection<ProductionNotesOperation> ProductionNotesOperations { get; set; }
	}
}
