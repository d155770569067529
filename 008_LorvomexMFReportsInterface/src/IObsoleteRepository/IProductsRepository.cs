namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    /// <summary>
    /// Products of the ERP and their prices.
    /// </summary>
    public interface IProductsRepository
    {
        decimal GetUnitItemPriceWGForRecipt(int orderId);
    }
}
