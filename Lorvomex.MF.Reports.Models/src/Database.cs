namespace Lorvomex.MF.Reports.Models
{
    using System.Data.SqlClient;

    /// <summary>
    /// A company database of the ERP on the configured SQL Server, with its tax id (Nip).
    /// </summary>
    public class Database
    {
        public string Name { get; set; }
        public string Nip { get; set; }
        public SqlConnection DbConnection { get; set; }
    }
}
