using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using JALDERO.Common;
using JALDERO.DAL;
using JALDERO.DBModule;

namespace JALDERO.SPL.ORM
{
    /// <summary>
    /// 对象映射: runs SqlComm on the entity's connection (the default one when the entity is not a
    /// BaseEntity) and turns the rows into objects of the entity's type.
    /// </summary>
    public class ObjectMapper
    {
        private readonly object _entity;

        public ObjectMapper(object entity)
        {
            _entity = entity;
        }

        public ObjectMapper(object entity, string sql)
            : this(entity)
        {
            SqlComm = sql;
        }

        public string SqlComm { get; set; }

        private DataContext DataContext
        {
            get
            {
                var entity = _entity as BaseEntity;
                return entity == null ? DataContext.Default : entity.DataContext;
            }
        }

        public DataTable GetDataBySqlComm()
        {
            return GetDataTable(SqlComm);
        }

        /// <summary>
        /// The first row as a new object of the entity's type, null when there is none.
        /// </summary>
        public object DataTableToObject()
        {
            var rows = GetDataBySqlComm().Rows;
            return rows.Count == 0 ? null : ToObject(rows[0], _entity, DataContext);
        }

        /// <summary>
        /// Every row as a new object of the entity's type.
        /// </summary>
        public IList<BaseEntity> DatatableToObject()
        {
            var dataContext = DataContext;
            return GetDataBySqlComm().Rows.Cast<DataRow>().Select(row => (BaseEntity)ToObject(row, _entity, dataContext)).ToList();
        }

        public DataTable GetDataTableByTableName(string tableName)
        {
            return GetDataTable("select * from " + tableName);
        }

        /// <summary>
        /// The table's columns, with no rows.
        /// </summary>
        public DataTable GetDTStrucByTableName(string tableName)
        {
            return GetDataTable("select * from " + tableName + " where 1=0");
        }

        /// <summary>
        /// The result of SqlComm as XML.
        /// </summary>
        public string BuildXmlFile()
        {
            var dataSet = new DataSet();
            dataSet.Tables.Add(GetDataBySqlComm());
            return dataSet.GetXml();
        }

        private DataTable GetDataTable(string sql)
        {
            var dataContext = DataContext;
            return new DbSql(dataContext.DbConnention, dataContext.DbType).GetDataTable(sql);
        }

        /// <summary>
        /// A new object like the template from one row: each column's value goes to the property of
        /// the same name, as the property's type. For a DataTableBaseEntity it goes to the field of
        /// the same name, as the type of the template's value.
        /// </summary>
        internal static object ToObject(DataRow row, object template, DataContext dataContext)
        {
            var table = template as DataTableBaseEntity;
            var result = table == null ? Activator.CreateInstance(template.GetType()) : new DataTableBaseEntity { TableName = table.TableName, TableKeyField = table.TableKeyField };
            var entity = result as BaseEntity;
            if (entity != null)
            {
                entity.DataContext = dataContext;
            }

            foreach (DataColumn column in row.Table.Columns)
            {
                var value = row.IsNull(column) ? null : row[column];
                if (table != null)
                {
                    object field;
                    if (table.GetFieldValueList().TryGetValue(column.ColumnName, out field))
                    {
                        ((DataTableBaseEntity)result).GetFieldValueList()[column.ColumnName] = field == null ? value : Globals.ChangeType(value, field.GetType());
                    }

                    continue;
                }

                var property = result.GetType().GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite && value != null)
                {
                    property.SetValue(result, Globals.ChangeType(value, property.PropertyType));
                }
            }

            return result;
        }
    }
}
