namespace Lorvomex.MF.Reports.Models
{
    /// <summary>
    /// Status of a production order as stored in MF.ProductionOrder.OrderStatus.
    /// </summary>
    public enum OrderStatus
    {
        Started = 0,
        InProduction = 10,
        Finished = 20
    }
}
