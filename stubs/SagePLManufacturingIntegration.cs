// Stand-in for the ERP's integration library (Sage.PL.Manufacturing.Integration): the ERP is a host
// this machine lacks, so nothing here writes to it.
namespace Sage.PL.Manufacturing.Integration.Services
{
    public class IntegrationService
    {
    }
}

namespace Sage.PL.Manufacturing.Integration.Model.Reservation
{
    public class ReservationDelivery
    {
        public int IdDW { get; set; }
        public double Qty { get; set; }
    }

    public class ResrvationInfoFromProduction
    {
        public int IdRz { get; set; }
        public int IdDw { get; set; }
        public int IdZp { get; set; }
        public int IdMz { get; set; }
        public double Qty { get; set; }
    }

    public class ReservationSalesOrder
    {
        public int Id { get; set; }
        public int IdZP { get; set; }
        public decimal Qty { get; set; }
    }
}
