/*
 * Attachment for an optional OperationId, carrying Picture bytes with Extension and PictureType, a
 * Link string and a Description.
 */
namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOperationAttachments
	{
		public int ID { get; set; }
		public int? OperationId { get; set; }
		public string Description { get; set; }
		public byte[] Picture { get; set; }
		public string Extension { get; set; }
		public int? PictureType { get; set; }
		public string Link { get; set; }
	}
}
