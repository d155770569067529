/*
 * Production order header keyed by Id through IEntity<int>. Each optional link is held twice, as a
 * nullable id and a navigation object: plan, order type, receipt, product (ItemId with
 * ProductView) and plan detail. DocNumber is stored beside Prefix, Number and Sufix. Operation
 * steps and additional field values hang off the two collections at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Lorvomex.MF.Reports.Entities.Interface;

namespace Lorvomex.MF.Reports.Entities
{
	public class ProductionOrder : IEntity<int>
	{
		public int Id { get; set; }
		public int? PlanId { get; set; }
		public ProductionPlan ProductionPlan { get; set; }
		public int? OrderTypeID { get; set; }
		public ProductionOrderType ProductionOrderType { get; set; }
		public string Prefix { get; set; }
		public int? Number { get; set; }
		public string Sufix { get; set; }
		public string DocNumber { get; set; }
		public int? OrderStatus { get; set; }
		public int? ParentOrderLineID { get; set; }
		public int? ReceiptID { get; set; }
		public ProductionReceipt ProductionReceipt { get; set; }
		public int? ItemId { get; set; }
		public ProductionInventoryItem ProductView { get; set; }
		public decimal? QTYPlanned { get; set; }
		public string ItemUoM { get; set; }
		/// <summary>
		/// DestSiteID is required, unlike most links here, so a new order reads 0 until it is set.
		/// </summary>
		public int DestSiteID { get; set; }
		public int? MaterialFlushMethod { get; set; }
		public int? PriceCalculateType { get; set; }
		public string Comments { get; set; }
		public DateTime? CreateDate { get; set; }
		public DateTime? DueDate { get; set; }
		/// <summary>
		/// AdditionalDate through AdditionalNum2 give two slots of each type; AdditionalFields
		/// holds further values as strings tied to ProductionAdditionalFields definitions.
		/// </summary>
		public DateTime? AdditionalDate { get; set; }
		public DateTime? AdditionalDate2 { get; set; }
		public string AdditionalString1 { get; set; }
		public string AdditionalString2 { get; set; }
		public bool? AdditionalBool1 { get; set; }
		public bool? AdditionalBool2 { get; set; }
		public string AdditionalCmbValue1 { get; set; }
		public string AdditionalCmbValue2 { get; set; }
		public decimal? AdditionalNum1 { get; set; }
		public decimal? AdditionalNum2 { get; set; }
		public int? PlanDetailID { get; set; }
		public ProductionPlanDetail ProductionPlanDetail { get; set; }
		public int? OptimisticLockField { get; set; }
		/// <summary>
		/// These five fields match ProductionInventoryItem's fields in both name and type.
		/// </summary>
		public bool? EnableSerialNumbers { get; set; }
		public bool? EnableLotNumbers { get; set; }
		public string SequencePattern { get; set; }
		public bool Traceability { get; set; }
		public bool ReservationOfOrderDeliveryNumber { get; set; }
		public virtual ICollection<ProductionOrderOperation> ProductionOrderOperations { get; set; }
		public virtual ICollection<ProductionOrderAdditionalFields> AdditionalFields { get; set; }
	}
}
