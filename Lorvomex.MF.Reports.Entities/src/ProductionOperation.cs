/*
 * Operation definition with name, code and unit of measure; ProductionNotesOperations lists the
 * join rows that attach notes to it.
 */
using System.Collections.Generic;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOperation
	{
		public int Id { get; set; }
		public string OperationName { get; set; }
		public string OperationCode { get; set; }
		public string UoM { get; set; }
		public virtual ICollection<ProductionNotesOperation> ProductionNotesOperations { get; set; }
	}
}
