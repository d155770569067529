/*
 * Data record with Id, nullable Idtw and Magazyn ints, and double Stan and StanHandl values.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class SM
	{
		public int Id { get; set; }
		public int? Idtw { get; set; }
		public int? Magazyn { get; set; }
		public double Stan { get; set; }
		public double StanHandl { get; set; }
	}
}
