/*
 * Carries a traceable order as flat values for the serial-number screens: its planned, produced
 * and buffered quantities, its product, and its destination warehouse with that warehouse's stock
 * figures.
 */
namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// An order with traceability as the serial-number screens read it.
    /// </summary>
    public class OrderDCOD
    {
        public int Id { get; set; }
        public string DocNumber { get; set; }
        public int? OrderStatus { get; set; }
        public decimal QtyPlanned { get; set; }
        /// <summary>
        /// Nullable, unlike QtyPlanned, so a produced quantity that was never read stays apart from
        /// zero.
        /// </summary>
        public decimal? QtyProduced { get; set; }
        public decimal? QtyInBuffer { get; set; }
        public int IdItem { get; set; }
        public string ItemName { get; set; }
        public string ItemCode { get; set; }
        public string Uom { get; set; }
        public int IdDestSite { get; set; }
        public string SiteDestName { get; set; }
        public string SiteDestCode { get; set; }
        public decimal SiteDestState { get; set; }
        public decimal SiteDestStateTrading { get; set; }
    }
}
