/*
 * Flat record of a production inventory document line, keyed by Id through IEntity<int>. Almost
 * every column is nullable, so readers must handle missing values; Id and StockDocKind are the
 * only non-nullable value types. IsCorrection sits beside CorrectionToLp, CorrectionToLineID,
 * CorrectionToNr, CorrectionToId and CorrectionType, so correction data spans six fields that are
 * read together.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Lorvomex.MF.Reports.Entities.Interface;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionInventory : IEntity<int>
	{
		public int Id { get; set; }
		public int? ParentDocId { get; set; }
		public int? OrderID { get; set; }
		public string DocumentNumber { get; set; }
		public string ExternalType { get; set; }
		public bool? IsCorrection { get; set; }
		public string InternalDocID { get; set; }
		public bool? IsTrash { get; set; }
		public int? ItemID { get; set; }
		public decimal? ItemPrice { get; set; }
		public decimal? QTY { get; set; }
		public int? BOMLineID { get; set; }
		public DateTime? DocumentDate { get; set; }
		public DateTime? CreateDate { get; set; }
		public string CreatedBy { get; set; }
		public int? DocumentLP { get; set; }
		/// <summary>
		/// StockDocKind is a required short, so a new instance reads 0 until it is assigned.
		/// </summary>
		public short StockDocKind { get; set; }
		public int? Status { get; set; }
		public int? InventoryID { get; set; }
		public int? DeliveryID { get; set; }
		public int? TrashLine { get; set; }
		public string InfoMessage { get; set; }
		public int? StockDocumentID { get; set; }
		public int? StockDocLineID { get; set; }
		public int? CorrectionToLp { get; set; }
		public int? CorrectionToLineID { get; set; }
		public int? CorrectionType { get; set; }
		public decimal? DocLineValue { get; set; }
		public string Attribute1 { get; set; }
		public string Attribute2 { get; set; }
		public string UoM { get; set; }
		public string OrderNumber { get; set; }
		public string CorrectionToNr { get; set; }
		public int? CorrectionToId { get; set; }
		public int? TypeSerialNumbers { get; set; }
		/// <summary>
		/// OptimisticLockField is nullable here, unlike the non-nullable int of the same name in
		/// ProductionOrderBom and ProductionOrderJob.
		/// </summary>
		public int? OptimisticLockField { get; set; }
	}
}
