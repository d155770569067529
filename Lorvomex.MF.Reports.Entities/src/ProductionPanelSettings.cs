/*
 * Name, Type, Value and Description strings for one panel setting, with no Id.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionPanelSettings
	{
		public string Name { get; set; }
		public string Type { get; set; }
		public string Value { get; set; }
		public string Description { get; set; }
	}
}
