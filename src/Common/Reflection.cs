using System;
using System.Reflection;

namespace JALDERO.Common
{
    /// <summary>
    /// 反射
    /// </summary>
    public static class Reflection
    {
        /// <summary>
        /// A new instance of the type, from the assembly of that name.
        /// </summary>
        public static object CreateInstance(string assembly, string type)
        {
            return Activator.CreateInstance(Assembly.Load(assembly).GetType(type, true));
        }
    }
}
