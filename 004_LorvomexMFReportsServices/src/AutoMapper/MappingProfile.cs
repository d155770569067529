using AutoMapper;
using Lorvomex.MF.Reports.Entities;
using Lorvomex.MF.Reports.Models.Attachment;
using Lorvomex.MF.Reports.Models.Site;

namespace Lorvomex.MF.Reports.Services.AutoMapper
{
    /// <summary>
    /// Maps the production database's entities to the models the screens use.
    /// </summary>
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<ProductionSite, Site>()
                .ForMember(x => x.Code, o => o.MapFrom(s => s.KH.Code))
                .ForMember(x => x.Name, o => o.MapFrom(s => s.KH.Name))
                .ForMember(x => x.IsSelected, o => o.Ignore());
            CreateMap<ProductionReceiptAttachments, ReceiptDocument>();
            CreateMap<ProductionOrderAttachments, OrderDocument>();
            CreateMap<ProductionOperationAttachments, OperationDocument>();
            CreateMap<ProductionOrderOperationAttachments, OrderOperationDocument>();
            CreateMap<ProductionReceiptOperationAttachments, ReceiptOperationDocument>();
        }
    }
}
