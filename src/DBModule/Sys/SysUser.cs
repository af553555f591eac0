using System;
using System.Reflection;

namespace JALDERO.DBModule.Sys
{
    /// <summary>
    /// 系统用户
    /// </summary>
    public class SysUser
    {
        public Guid id { get; set; }

        /// <summary>
        /// Loads the assembly of that name and creates the type with those arguments.
        /// </summary>
        public object CreateInstance(string typeName, string assemblyName, object[] args)
        {
            var type = Assembly.Load(assemblyName).GetType(typeName, true);
            return Activator.CreateInstance(type, args);
        }
    }
}
