/*
 * Attachment for an optional OrderOperationId, holding Picture bytes with Extension and
 * PictureType, a Link and a Description.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrderOperationAttachments
	{
		public int ID { get; set; }
		public int? OrderOperationId { get; set; }
		public string Description { get; set; }
		public byte[] Picture { get; set; }
		public string Extension { get; set; }
		public int? PictureType { get; set; }
		public string Link { get; set; }
	}
}
