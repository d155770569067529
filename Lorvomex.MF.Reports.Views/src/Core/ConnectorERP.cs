using System.Data.SqlClient;
using CommunityToolkit.Mvvm.DependencyInjection;
using Lorvomex.MF.Reports.Data;
using Lorvomex.MF.Reports.Interface.IViewModel;
using Lorvomex.MF.Reports.Models;
using Sage.PL.Manufacturing.Common;
using Sage.PL.Manufacturing.Integration.Session;

namespace Lorvomex.MF.Reports.Core
{
    /// <summary>
    /// Joins the panel to the company database chosen at login and to the ERP session on it.
    /// </summary>
    public static class ConnectorERP
    {
        public const string IntegrationOpenColor = "#1EB100";
        public const string IntegrationClosedColor = "#FF1E00";

        public static void DeinitializeSessionPMF()
        {
            ErpSession.Deinitialize();
        }

        public static void NewSessionPMF()
        {
            ErpSession.Initialize();
        }

        /// <summary>
        /// Makes the chosen database's connection, password included, the one the data layer uses.
        /// </summary>
        public static void SetConnecitonStringBySqlConnection(SqlConnection connection)
        {
            DatabaseConnectionSupplier.SAConnectionString = GlobalIntegration.SqlConnectionToConnectionString(connection);
        }

        /// <summary>
        /// Opens the ERP integration on the database; the shell's integration icon shows whether it
        /// opened.
        /// </summary>
        public static void UseHMF(Database database)
        {
            bool opened = database?.DbConnection != null
                && ErpSession.Open(GlobalIntegration.SqlConnectionToConnectionString(database.DbConnection));
            Ioc.Default.GetRequiredService<IShellViewModel>().IntegrationIconBackground = opened ? IntegrationOpenColor : IntegrationClosedColor;
        }
    }
}
