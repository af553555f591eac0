using System;

namespace JALDERO.DBModule
{
    /// <summary>
    /// 实体对应的表: TableName is the table, Guid the name of its key column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TableAttribute : Attribute
    {
        public string TableName { get; set; }

        public string Guid { get; set; }
    }
}
