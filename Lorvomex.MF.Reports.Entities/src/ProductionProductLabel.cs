/*
 * Label stored as File bytes with Code, Name, Group, a Comment, and IsDefaultForSelectedGroup and
 * IsActive flags.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionProductLabel
	{
		public int Id { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public byte[] File { get; set; }
		public string Group { get; set; }
		public bool IsDefaultForSelectedGroup { get; set; }
		public string Comment { get; set; }
		public bool IsActive { get; set; }
	}
}
