/*
 * Attachment for an optional OrderID, holding Picture bytes with Extension and PictureType, a Link
 * and a Description.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderAttachments
	{
		public int ID { get; set; }
		public int? OrderID { get; set; }
		public string Description { get; set; }
		public byte[] Picture { get; set; }
		public string Extension { get; set; }
		public int? PictureType { get; set; }
		public string Link { get; set; }
	}
}
