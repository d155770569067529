/*
 * Lists the company databases on one SQL Server, reads each one's tax id, and caches the list on
 * first read. The server comes from the SqlServer connection string in the configuration, which
 * must be present. A catalog query picks the databases. For each one, a connection with that
 * database as its initial catalog is built, used once to read the tax id, and kept closed in the
 * Database model. SelectedDatabase is only stored here, for others to set and read.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Models;

namespace Lorvomex.MF.Reports.Repository.ObsoleteRepository
{
    /// <summary>
    /// The company databases with the production module on the SQL Server that the connection
    /// string "SqlServer" of App.config names.
    /// </summary>
    public class DatabaseRepository : IDatabaseRepository
    {
        private List<Database> _databases;

        /// <summary>
        /// The list is built on first read and then reused, so databases added or removed on the
        /// server later are not seen by this instance.
        /// </summary>
        public List<Database> Databases => _databases ??= GetDatabases();

        public Database SelectedDatabase { get; set; }

        private static List<Database> GetDatabases()
        {
            var result = new List<Database>();
            var server = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString);
            var names = new List<string>();
            // Ids 1 to 4 are the system databases and state 0 is online. HAS_DBACCESS keeps only
            // the databases this login can open, and the OBJECT_ID test keeps only those that hold
            // the MF.ProductionOrder table.
            using (var connection = new SqlConnection(server.ConnectionString))
            using (var command = new SqlCommand("select name from sys.databases where database_id > 4 and state = 0 and HAS_DBACCESS(name) = 1" +
                " and OBJECT_ID(QUOTENAME(name) + N'.MF.ProductionOrder') is not null order by name", connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read()) names.Add(reader.GetString(0));
                }
            }

            // All names are read and the catalog connection is closed before any per-database
            // connection is opened. The order by name carries through to the result.
            foreach (var name in names)
            {
                var builder = new SqlConnectionStringBuilder(server.ConnectionString) { InitialCatalog = name };
                var connection = new SqlConnection(builder.ConnectionString);
                result.Add(new Database { Name = name, Nip = GetNip(connection), DbConnection = connection });
            }

            return result;
        }

        /// <summary>
        /// The company's tax id, kept in the ERP's settings table under the key NIP; null when the
        /// database holds none.
        /// </summary>
        private static string GetNip(SqlConnection connection)
        {
            using (var command = new SqlCommand("select top 1 Info from MF.INIFILE where [Key] = @key", connection))
            {
                command.Parameters.AddWithValue("@key", "NIP");
                try
                {
                    // The connection is opened only for this one query and closed again in
                    // finally. An SqlException, for example when the database has no MF.INIFILE
                    // table, gives null. A value that is not a string, or a DBNull, also gives
                    // null.
                    connection.Open();
                    return command.ExecuteScalar() as string;
                }
                catch (SqlException)
                {
                    return null;
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
