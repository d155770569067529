// Stand-in for the ERP's common library (Lorvomex.Common): a small working cache base, and the ERP's
// permission system, a host this machine lacks, which knows no operation and refuses every access.
using System.Collections.Generic;

namespace Lorvomex.Common.Defs
{
    public class MemoryCache<TKey, TValue>
    {
        protected Dictionary<TKey, TValue> cache = new Dictionary<TKey, TValue>();
    }

    public interface IOperation
    {
        int Id { get; }
    }

    public static class FEKOperations
    {
        public static void GetOperation(string operationCode, out IOperation operation)
        {
            operation = null;
        }
    }
}

namespace Lorvomex.Common.Users
{
    public interface IIdentifier
    {
    }

    public static class FOPermissions
    {
        public static void VerifyAccess(IIdentifier user, out bool result, int operationId)
        {
            result = false;
        }
    }
}
