/*
 * Declares two permission checks for a user: one by permission name, one for a given inventory id.
 */
namespace Lorvomex.MF.Reports.Interface.IServices
{
    public interface IUserPermissionService
    {
        bool CheckPermission(int userId, string namePermission);
        bool HasUserPermissionToInventory(int userId, int inventoryId);
    }
}
