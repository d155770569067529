namespace Lorvomex.MF.Reports.Models.Site
{
    /// <summary>
    /// A production warehouse; Id is the ERP warehouse id, Code and Name its ERP code and name.
    /// </summary>
    public class Site
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSelected { get; set; }
    }
}
