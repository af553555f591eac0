using JALDERO.DBModule;
using Jint;

namespace JALDERO.RuleEngine.Core
{
    /// <summary>
    /// 规则引擎: runs a rule script in JavaScript.
    /// </summary>
    public static class RoleRuntimeHost
    {
        /// <summary>
        /// Runs the script with entity and page set (a DataTableBaseEntity as its field list), and
        /// returns its msg, "" when the script leaves it unset or undefined.
        /// </summary>
        public static string CheckData(BaseEntity entity, string script, object page)
        {
            var table = entity as DataTableBaseEntity;
            var engine = new Engine()
                .SetValue("entity", table == null ? (object)entity : table.GetFieldValueList())
                .SetValue("page", page);
            engine.Execute(script);
            var msg = engine.GetValue("msg");
            return msg.IsUndefined() || msg.IsNull() ? "" : msg.ToString();
        }
    }
}
