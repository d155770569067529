namespace Lorvomex.MF.Reports.Data
{
    /// <summary>
    /// Holds the connection string of the company database in use; it is set when a database is
    /// chosen and read by ProductionDbContext and the raw SQL queries.
    /// </summary>
    public static class DatabaseConnectionSupplier
    {
        public static string SAConnectionString { get; set; }
    }
}
