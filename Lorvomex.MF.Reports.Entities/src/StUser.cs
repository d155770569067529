/*
 * User account with LoginName, a UserType string and a Hidden flag.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class StUser
	{
		public int Id { get; set; }
		public string LoginName { get; set; }
		public string UserType { get; set; }
		public bool Hidden { get; set; }
	}
}
