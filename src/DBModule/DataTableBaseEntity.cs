using System;
using System.Collections.Generic;
using System.Data;
using JALDERO.Common;
using JALDERO.DAL;

namespace JALDERO.DBModule
{
    /// <summary>
    /// 表实体: an entity for a table known only by its name. Its values are kept by column name in
    /// GetFieldValueList().
    /// </summary>
    public class DataTableBaseEntity : BaseEntity
    {
        private readonly Dictionary<string, object> _fieldValueList = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string TableName { get; set; }

        public string TableKeyField { get; set; }

        public override string GetTableName()
        {
            return TableName;
        }

        public override string GetTableKeyField()
        {
            return TableKeyField;
        }

        /// <summary>
        /// The entity's values by column name.
        /// </summary>
        public Dictionary<string, object> GetFieldValueList()
        {
            return _fieldValueList;
        }

        /// <summary>
        /// Fills the field list with the table's columns, read from V_TableInfoStruc, each with the
        /// default value of its type; the primary key column becomes TableKeyField.
        /// </summary>
        public void CreateDT()
        {
            var columns = new DbSql(DataContext.DbConnention, DataContext.DbType).GetDataTable(
                "select ColName, CType, PKey from V_TableInfoStruc where TableName=@TableName",
                new Dictionary<string, object> { { "TableName", TableName } });
            foreach (DataRow column in columns.Rows)
            {
                var type = Globals.CovertDBType(column["CType"] as string);
                _fieldValueList[(string)column["ColName"]] = type.IsValueType ? Activator.CreateInstance(type) : null;
                if ((string)column["PKey"] == "Y")
                {
                    TableKeyField = (string)column["ColName"];
                }
            }
        }

        /// <summary>
        /// Uses the connection string of that name when the config file has one, else keeps the
        /// default connection.
        /// </summary>
        public void SetConn(string name)
        {
            var dataContext = DataContext.FromConfig(name);
            if (dataContext != null)
            {
                DataContext = dataContext;
            }
        }
    }
}
