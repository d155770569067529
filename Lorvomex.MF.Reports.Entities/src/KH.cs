/*
 * Data record with an integer Id, short Type and Flag codes, and Name and Code strings.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class KH
	{
		public int Id { get; set; }
		public short Type { get; set; }
		public string Name { get; set; }
		public string Code { get; set; }
		public short Flag { get; set; }
	}
}
