namespace Lorvomex.MF.Reports.Models.User
{
    /// <summary>
    /// A shop-floor worker (MF.ProductionWorker) and the ERP user documents are written for.
    /// </summary>
    public class User
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? ERPUserID { get; set; }
    }
}
