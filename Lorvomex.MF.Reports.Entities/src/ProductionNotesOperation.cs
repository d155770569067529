/*
 * Join row linking one ProductionNotes to one ProductionOperation, carrying both foreign key
 * integers and navigation objects.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionNotesOperation
	{
		public int Id { get; set; }
		public int NotesId { get; set; }
		public ProductionNotes Notes { get; set; }
		public int OperationId { get; set; }
		public ProductionOperation Operation { get; set; }
	}
}
