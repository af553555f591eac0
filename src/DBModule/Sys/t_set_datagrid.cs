/*
 * Maps rows of table t_set_datagrid, keyed by its Guid column id, to entities.
 */
using System;

namespace JALDERO.DBModule.Sys
{
    /// <summary>
    /// 表格配置
    /// </summary>
    [Table(TableName = "t_set_datagrid", Guid = "id")]
    public class t_set_datagrid : BaseEntity
    {
        public Guid id { get; set; }

        public string name { get; set; }

        public string entity { get; set; }
    }
}
