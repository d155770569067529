/*
 * Builds Entity Framework queries against ProductionDbContext and inspects the SQL they translate
 * to, without ever reaching a database. The static constructor installs a configuration that
 * supplies the SQL Server provider and a fixed manifest token before any context is created, and
 * points the context's connection string at an unreachable host. Each test then calls ToString on
 * a query, which yields the generated SQL without executing it, and asserts on table and column
 * names.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.Linq;
using Lorvomex.MF.Reports.Data;
using Lorvomex.MF.Reports.Data.DbContext;
using Xunit;

namespace Lorvomex.MF.Reports.Tests.Data
{
    public class ProductionDbContextTests
    {
        /// <summary>
        /// Gives EF the SQL Server provider and a fixed manifest token, so the model and the SQL
        /// are built without opening a connection.
        /// </summary>
        private class OfflineConfiguration : DbConfiguration
        {
            public OfflineConfiguration()
            {
                // Registers the SQL Server provider in code, so no provider entry in the
                // application config file is needed.
                SetProviderServices(SqlProviderServices.ProviderInvariantName, SqlProviderServices.Instance);
                // Without this resolver EF would open the connection to ask the server its version
                // before it could build the model.
                SetManifestTokenResolver(new FixedTokenResolver());
            }
        }

        private class FixedTokenResolver : IManifestTokenResolver
        {
            public string ResolveManifestToken(DbConnection connection) => "2012";
        }

        static ProductionDbContextTests()
        {
            // SetConfiguration must run before the first context is used in the AppDomain, and EF
            // refuses a different configuration afterwards, so this sits in the type initializer
            // that runs before any test here.
            DbConfiguration.SetConfiguration(new OfflineConfiguration());
            // The .invalid host and one-second timeout make any accidental connection attempt fail
            // quickly instead of hanging the run.
            DatabaseConnectionSupplier.SAConnectionString = "Data Source=brak-serwera.invalid;Initial Catalog=Firma;Integrated Security=True;Connect Timeout=1";
        }

        [Fact]
        public void OrderWithAllDependencies_TranslatesToSqlOverTheMappedTables()
        {
            using (var ctx = new ProductionDbContext())
            {
                // Reading MetadataWorkspace forces the model to be built from the mappings, so a
                // broken mapping fails here before any SQL is generated.
                Assert.NotNull(((IObjectContextAdapter)ctx).ObjectContext.MetadataWorkspace);
                // Every Include path must resolve to mapped navigation properties or EF throws
                // while composing the query; the assertions then look for one table from several
                // branches.
                string sql = ctx.ProductionOrders
                    .AsNoTracking()
                    .Include(x => x.ProductionOrderOperations.Select(c => c.ProductionMachine.MachineCenter))
                    .Include(x => x.ProductionOrderType)
                    .Include(x => x.ProductionOrderOperations.Select(c => c.ProductionOperation))
                    .Include(x => x.ProductionReceipt)
                    .Include(x => x.ProductionPlan.PlanDemands)
                    .Include(x => x.ProductionPlanDetail.MasterProduct.PlanDemands)
                    .Include(x => x.ProductionPlanDetail.PlanDemands)
                    .Include(c => c.AdditionalFields.Select(x => x.AdditionalField))
                    .Include(c => c.ProductView.ItemGroup)
                    .Where(x => x.Id == 1)
                    .ToString();

                Assert.Contains("[MF].[ProductionOrder]", sql);
                Assert.Contains("[MF].[ProductionOrderOperation]", sql);
                Assert.Contains("[MF].[ProductionPlanDemand]", sql);
                Assert.Contains("[MF].[ProductionInventoryItem]", sql);
            }
        }

        [Fact]
        public void SiteWithAllDependencies_JoinsKhAndSmOnTheErpWarehouseId()
        {
            using (var ctx = new ProductionDbContext())
            {
                string sql = ctx.ProductionSites
                    .AsNoTracking()
                    .Include(x => x.KH)
                    .Include(x => x.SMs)
                    .Where(x => x.Id == 1)
                    .ToString();

                Assert.Contains("[MF].[ProductionSites]", sql);
                Assert.Contains("[HM].[KH]", sql);
                Assert.Contains("[HM].[SM]", sql);
                // The site's join to the external tables is expected to use these two columns, so
                // both names must appear in the SQL.
                Assert.Contains("[ExtSiteID]", sql);
                Assert.Contains("[magazyn]", sql);
            }
        }

        [Fact]
        public void DocumentationAttachments_TranslateToSqlOverTheMfTables_FilteredByTheirOwnersId()
        {
            // The filter values are captured locals, not literals, so EF emits them as parameters;
            // that is why each generated filter compares against @p__linq__0.
            int? receiptId = 1, orderId = 2, operationId = 3;
            int orderOperationId = 4, receiptOperationId = 5;
            using (var ctx = new ProductionDbContext())
            {
                AssertFiltered(ctx.ProductionReceiptAttachments.Where(x => x.ReceiptID == receiptId), "ProductionReceiptAttachments", "ReceiptID");
                AssertFiltered(ctx.ProductionOrderAttachments.Where(x => x.OrderID == orderId), "ProductionOrderAttachments", "OrderID");
                AssertFiltered(ctx.ProductionOperationAttachments.Where(x => x.OperationId == operationId), "ProductionOperationAttachments", "OperationId");
                AssertFiltered(ctx.ProductionOrderOperationAttachments.Where(x => x.OrderOperationId == orderOperationId), "ProductionOrderOperationAttachments", "OrderOperationId");
                AssertFiltered(ctx.ProductionReceiptOperationAttachments.Where(x => x.ReceiptOperationId == receiptOperationId), "ProductionReceiptOperationAttachments", "ReceiptOperationId");
            }
        }

        private static void AssertFiltered(IQueryable query, string table, string column)
        {
            string sql = query.ToString();
            // Extent1 is the alias EF gives the first table in a translated query, so the FROM
            // clause and the filter can be matched as exact text.
            Assert.Contains($"FROM [MF].[{table}] AS [Extent1]", sql);
            Assert.Contains($"[Extent1].[{column}] = @p__linq__0", sql);
        }
    }
}
