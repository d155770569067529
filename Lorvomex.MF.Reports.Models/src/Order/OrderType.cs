namespace Lorvomex.MF.Reports.Models.Order
{
    /// <summary>
    /// Type of a production order; LadderReservation 0 turns reservations off, 10 orders demands
    /// by due date, 20 by priority, 30 by due date then priority. An order type without a
    /// department is open to every user.
    /// </summary>
    public class OrderType
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public int LadderReservation { get; set; }
        public int? DepartmentID { get; set; }
    }
}
