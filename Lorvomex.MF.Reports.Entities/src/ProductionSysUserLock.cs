/*
 * Lock row for a user on a host, with optional worker and process ids, a required DateCreated, an
 * optional LastResponding time and a ModuleCode.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionSysUserLock
	{
		public int ID { get; set; }
		public int UserID { get; set; }
		public string HostID { get; set; }
		public int? WorkerID { get; set; }
		public int? ProcessID { get; set; }
		public DateTime DateCreated { get; set; }
		public DateTime? LastResponding { get; set; }
		public string ModuleCode { get; set; }
	}
}
