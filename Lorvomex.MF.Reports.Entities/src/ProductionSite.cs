/*
 * Site keyed by Id through IEntity<int>, with Description, a required ExtSiteID, one KH object and
 * a collection of SM records.
 */
using System.Collections.Generic;
using Lorvomex.MF.Reports.Entities.Interface;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionSite : IEntity<int>
	{
		public int Id { get; set; }
		public string Description { get; set; }
		public int ExtSiteID { get; set; }
		public KH KH { get; set; }
		public virtual ICollection<SM> SMs { get; set; }
	}
}
