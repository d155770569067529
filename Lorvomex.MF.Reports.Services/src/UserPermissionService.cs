/*
 * Answers two permission questions for a worker. CheckPermission builds a SQL query that reads one
 * named permission column, cast to bit, from the worker's row, and runs it on a SqlConnection
 * built from the supplier's connection string. HasUserPermissionToInventory asks through Entity
 * Framework whether a ZZs link row of type 101 joins the inventory to the user. Both run through
 * the Executor with their method tag and arguments.
 */
namespace Lorvomex.MF.Reports.Services
{
    using Lorvomex.MF.Reports.Common;
    using Lorvomex.MF.Reports.Data;
    using Lorvomex.MF.Reports.Data.DbContext;
    using Lorvomex.MF.Reports.Interface.IServices;
    using System.Data.SqlClient;
    using System.Linq;

    public class UserPermissionService : IUserPermissionService
    {
        public bool CheckPermission(int userId, string namePermission)
          => Executor.ExecuteMethod(
                () =>
                {
                    // The name is wrapped in square brackets and each "]" is doubled. For example,
                    // Edit]X becomes [Edit]]X], and a null name becomes [].
                    var column = "[" + (namePermission ?? string.Empty).Replace("]", "]]") + "]";
                    // top 1 limits the result to one value. When the worker has no row,
                    // FirstOrDefault yields false.
                    var query = $"select top 1 cast({column} as bit) " +
                        $"from mf.ProductionWorkerPermissions p where p.WorkerId= {userId}  ";

                    return new SqlConnection(DatabaseConnectionSupplier.SAConnectionString)
                                .GetDataBySqlQueryStruct<bool>(query)
                            .FirstOrDefault();
                },
                UserPermissionServiceMethod.CheckPermission,
                userId,
                namePermission);

        public bool HasUserPermissionToInventory(int userId, int inventoryId)
           => Executor.ExecuteMethod(
                () =>
                {
                    using (var ctx = new ProductionDbContext())
                    {
                        // Access is granted when any row with Type 101 has Id1 equal to the
                        // inventory and Id2 equal to the user.
                        return ctx.ZZs
                        .Any(c => c.Type == 101
                        && c.Id1 == inventoryId
                        && c.Id2 == userId);
                    }
                },
                UserPermissionServiceMethod.HasUserPermissionToInventory,
                userId,
                inventoryId);

        public MethodExecutor<UserPermissionServiceMethod> Executor { get; }
           = new MethodExecutor<UserPermissionServiceMethod>();
    }
}
