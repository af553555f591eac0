// A plain stand-in for the application's Sys module (assembly JALDERO.Bussiness.Sys), which the
// application deploys beside this library and which is not part of it. It has only what
// BaseBussnies.GetUserFunctionDataRightCondition calls: a user's data-right condition keeps the user
// to the rows that the user created.
using System;
using JALDERO.DBModule.Sys;

namespace JALDERO.Bussiness.Sys
{
    public class BUser
    {
        public BUser(SysUser user)
        {
        }

        public string GetUserFunctionDataRightCondition(Guid userId, Guid functionId, string entityName)
        {
            return "create_user='" + userId + "'";
        }
    }
}
