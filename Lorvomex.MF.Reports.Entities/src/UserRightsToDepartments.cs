/*
 * Pairs a UserId with a DepartmentId; the class has no Id.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorvomex.MF.Reports.Entities
{
	public class UserRightsToDepartments
	{
		public int UserId { get; set; }
		public int DepartmentId { get; set; }
	}
}
