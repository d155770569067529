/*
 * Sets up the AutoMapper maps from production entities to screen models. Members not configured
 * map by matching names. The ForMember calls rename members, flatten navigation properties, or use
 * Ignore to leave a member at its default while still passing configuration validation. In the
 * order map, a null status or flush-method code becomes the enum's 0 value, and the order's site
 * becomes a Site that carries only its id. Maps refer to one another by type, for example for
 * OrderType, Receipt and OrderOperations, and AutoMapper resolves them whatever order they are
 * created in.
 */
using AutoMapper;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Models;
using Lorvomex.MF.Reports.Models.AdditionalField;
using Lorvomex.MF.Reports.Models.Attachment;
using Lorvomex.MF.Reports.Models.Machine;
using Lorvomex.MF.Reports.Models.Operation;
using Lorvomex.MF.Reports.Models.Order;
using Lorvomex.MF.Reports.Models.Plan;
using Lorvomex.MF.Reports.Models.Site;
using Lorvomex.MF.Reports.Models.Trash;

namespace Lorvomex.MF.Reports.Services.AutoMapper
{
    /// <summary>
    /// Maps the production database's entities to the models the screens use.
    /// </summary>
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            // Code and Name are flattened from the KH navigation property.
            CreateMap<ProductionSite, Site>()
                .ForMember(x => x.Code, o => o.MapFrom(s => s.KH.Code))
                .ForMember(x => x.Name, o => o.MapFrom(s => s.KH.Name))
                .ForMember(x => x.IsSelected, o => o.Ignore());
            // The attachment maps copy members by name only.
            CreateMap<ProductionReceiptAttachments, ReceiptDocument>();
            CreateMap<ProductionOrderAttachments, OrderDocument>();
            CreateMap<ProductionOperationAttachments, OperationDocument>();
            CreateMap<ProductionOrderOperationAttachments, OrderOperationDocument>();
            CreateMap<ProductionReceiptOperationAttachments, ReceiptOperationDocument>();

            // The order and its graph (ProductionOrderRepository.GetOrderWithAllDependencies).
            CreateMap<ProductionOrder, Order>()
                .ForMember(x => x.ID, o => o.MapFrom(s => s.Id))
                .ForMember(x => x.OrderStatus, o => o.MapFrom(s => (OrderStatus)(s.OrderStatus ?? 0)))
                .ForMember(x => x.OrderType, o => o.MapFrom(s => s.ProductionOrderType))
                .ForMember(x => x.Receipt, o => o.MapFrom(s => s.ProductionReceipt))
                .ForMember(x => x.Plan, o => o.MapFrom(s => s.ProductionPlan))
                .ForMember(x => x.PlanDetail, o => o.MapFrom(s => s.ProductionPlanDetail))
                .ForMember(x => x.OrderOperations, o => o.MapFrom(s => s.ProductionOrderOperations))
                .ForMember(x => x.QtyProduced, o => o.Ignore())
                .ForMember(x => x.OperationHistory, o => o.Ignore())
                .ForMember(x => x.SelectedSite, o => o.MapFrom(s => new Site { Id = s.DestSiteID }))
                .ForMember(x => x.MaterialFlushMethod, o => o.MapFrom(s => (MaterialFlushMethod)(s.MaterialFlushMethod ?? 0)))
                .ForMember(x => x.BomItems, o => o.Ignore());
            CreateMap<ProductionInventoryItem, Product>();
            CreateMap<ProductionOrderType, OrderType>();
            CreateMap<ProductionReceipt, Receipt>()
                .ForMember(x => x.LotSize, o => o.Ignore());
            CreateMap<ProductionPlan, Plan>();
            CreateMap<ProductionPlanDetail, PlanDetail>();
            CreateMap<ProductionPlanDemand, PlanDemand>()
                .ForMember(x => x.SalesOrderLineID, o => o.MapFrom(s => s.SalesOrderLineID));
            CreateMap<ProductionOrderAdditionalFields, OrderAdditionalFields>();
            CreateMap<ProductionAdditionalFields, AdditionalField>();
            // Id becomes ID, and the operation's navigation properties become Order, Operation and
            // Machine through their own maps. The planned quantity comes from OutputQTY.
            CreateMap<ProductionOrderOperation, OrderOperation>()
                .ForMember(x => x.ID, o => o.MapFrom(s => s.Id))
                .ForMember(x => x.Order, o => o.MapFrom(s => s.ProductionOrder))
                .ForMember(x => x.Operation, o => o.MapFrom(s => s.ProductionOperation))
                .ForMember(x => x.Machine, o => o.MapFrom(s => s.ProductionMachine))
                .ForMember(x => x.QTYPlanned, o => o.MapFrom(s => s.OutputQTY));
            CreateMap<ProductionOperation, Operation>();
            // MachineCenterID maps to the differently cased MachineCenterId.
            CreateMap<ProductionMachine, Machine>()
                .ForMember(x => x.MachineCenterId, o => o.MapFrom(s => s.MachineCenterID));

            // The jobs: planned, started and finished (reported).
            CreateMap<ProductionOrderPlannedJob, PlannedJob>()
                .ForMember(x => x.JobStatus, o => o.MapFrom(s => JobStatusCodes.ToJobStatus(s, false)))
                .ForMember(x => x.StartedJob, o => o.Ignore());
            // Started jobs map by name only. Planned jobs, mapped above, instead take JobStatus
            // from JobStatusCodes.ToJobStatus and leave StartedJob unset.
            CreateMap<ProductionOrderStartedJob, StartedJob>();
            // OperationName follows the job's operation to its ProductionOperation. Because it is
            // an expression-based MapFrom, AutoMapper gives null if any link in that chain is
            // null.
            CreateMap<ProductionOrderJob, FinishedJob>()
                .ForMember(x => x.OperationName, o => o.MapFrom(s => s.OrderOperation.ProductionOperation.OperationName))
                .ForMember(x => x.LastNote, o => o.Ignore());

            // ItemId, ItemCode and ItemName are flattened from the Product navigation property,
            // and IncomeQuantity stays at its default.
            CreateMap<ProductionOrderTrash, Trash>()
                .ForMember(x => x.ItemId, o => o.MapFrom(s => s.Product.HMID))
                .ForMember(x => x.ItemCode, o => o.MapFrom(s => s.Product.ItemCode))
                .ForMember(x => x.ItemName, o => o.MapFrom(s => s.Product.ItemName))
                .ForMember(x => x.IncomeQuantity, o => o.Ignore());
        }
    }
}
