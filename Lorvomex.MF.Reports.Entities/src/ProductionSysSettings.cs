/*
 * Key, Value and Type strings for one system setting; the class has no numeric Id.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionSysSettings
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public string Type { get; set; }
	}
}
