namespace Lorvomex.MF.Reports.Interface.IServices
{
    using Lorvomex.MF.Reports.Models.Order;

    public interface IBomService
    {
        /// <summary>
        /// Whether stock issue documents were made for the order.
        /// </summary>
        bool AreIssueDocumentsExists(Order order);
    }
}
