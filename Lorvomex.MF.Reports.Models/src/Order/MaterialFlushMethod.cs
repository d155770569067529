namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// How an order's materials are issued (MF.ProductionOrder.MaterialFlushMethod).
    /// </summary>
    public enum MaterialFlushMethod
    {
        Manually = 0,
        Automatically = 1
    }
}
