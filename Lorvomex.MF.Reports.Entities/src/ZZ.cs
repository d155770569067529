/*
 * Data record with Base1 and Id1, Base2 and Id2, short Type, Flag and Subtyp codes, and double
 * Ilosc, Ilosc2 and Cena amounts. Kod1, Kod2, Waluta and Opis start as empty strings, so a new
 * instance holds no null text.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ZZ
	{
		public int Id { get; set; }
		public short Type { get; set; }
		public short Base1 { get; set; }
		public int Id1 { get; set; }
		public short Base2 { get; set; }
		public int Id2 { get; set; }
		public short Flag { get; set; }
		public short Subtyp { get; set; }
		public double Ilosc { get; set; }
		public double Ilosc2 { get; set; }
		public double Cena { get; set; }
		public string Kod1 { get; set; } = "";
		public string Kod2 { get; set; } = "";
		public string Waluta { get; set; } = "";
		public short Baza3 { get; set; }
		public int Magazyn { get; set; }
		public string Opis { get; set; } = "";
	}
}
