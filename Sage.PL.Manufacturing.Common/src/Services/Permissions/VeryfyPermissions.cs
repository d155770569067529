/*
 * Looks up the operation for operationCode through FEKOperations.GetOperation and passes its id
 * and the user to FOPermissions.VerifyAccess. An unknown code or any exception yields false.
 */
using System;
using Lorvomex.Common.Users;
using Lorvomex.Common.Defs;

namespace Sage.PL.Manufacturing.Common.Services.Permissions
{
    public class VeryfyPermissions
    {
        public static Boolean CheckPermissions(IIdentifier UserId, String operationCode)
        {
            Boolean result = false;
            try
            {
                IOperation operation;
                FEKOperations.GetOperation(operationCode, out operation);
                if (operation != null)
                {

                    FOPermissions.VerifyAccess(UserId,
                       out result,
                       operation.Id);
                    return result;
                }
            }
            catch { }
            return result;
        }
    }

}
