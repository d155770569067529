namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// Type of a production order; LadderReservation 0 turns reservations off, 10 orders demands
    /// by due date, 20 by priority, 30 by due date then priority.
    /// </summary>
    public class OrderType
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public int LadderReservation { get; set; }
    }
}
