/*
 * Holds File, Section, Key and Info strings, each null until assigned.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class INIFILE
	{
		public string File { get; set; }
		public string Section { get; set; }
		public string Key { get; set; }
		public string Info { get; set; }
	}
}
