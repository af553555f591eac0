using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALDERO.DAL;
using JALDERO.DBModule;

namespace JALDERO.SPL.Factory
{
    /// <summary>
    /// The SQL of one entity: its table, its key and its columns, which are the entity's public
    /// read/write properties (BaseEntity's own left out), or the field list of a DataTableBaseEntity.
    /// Values go to the database as parameters.
    /// </summary>
    public class DialectFactory
    {
        private readonly BaseEntity _entity;

        private DialectFactory(BaseEntity entity)
        {
            _entity = entity;
        }

        public static DialectFactory instance(BaseEntity entity)
        {
            return new DialectFactory(entity);
        }

        public static DialectFactory instance<T>()
        {
            return new DialectFactory(Activator.CreateInstance<T>() as BaseEntity);
        }

        private string TableName
        {
            get { return _entity.GetTableName(); }
        }

        private string KeyField
        {
            get { return _entity.GetTableKeyField(); }
        }

        /// <summary>
        /// The INSERT that Save() runs.
        /// </summary>
        public string GetSqlCommand()
        {
            var columns = GetValues().Keys;
            return "insert into " + TableName + " (" + string.Join(",", columns.Select(Quote)) + ") values ("
                   + string.Join(",", columns.Select(c => "@" + c)) + ")";
        }

        /// <summary>
        /// Inserts the entity; an empty Guid key gets a new Guid first. True when a row was inserted.
        /// </summary>
        public bool Save()
        {
            if (GetValue(KeyField) is Guid key && key == Guid.Empty)
            {
                SetValue(KeyField, Guid.NewGuid());
            }

            return Run(GetSqlCommand(), GetValues());
        }

        /// <summary>
        /// Updates the entity's row, found by its key. True when a row changed.
        /// </summary>
        public bool Update()
        {
            var values = GetValues();
            var columns = values.Keys.Where(c => !string.Equals(c, KeyField, StringComparison.OrdinalIgnoreCase));
            return Run("update " + TableName + " set " + string.Join(",", columns.Select(c => Quote(c) + "=@" + c)) + KeyCondition(), values);
        }

        /// <summary>
        /// Deletes the entity's row, found by its key. True when a row was deleted.
        /// </summary>
        public bool Delete()
        {
            return Run("delete from " + TableName + KeyCondition(), new Dictionary<string, object> { { KeyField, GetValue(KeyField) } });
        }

        /// <summary>
        /// Deletes the rows where the condition holds. True when a row was deleted.
        /// </summary>
        public bool Delete(string condition)
        {
            return Run("delete from " + TableName + " where " + condition, null);
        }

        public string SelectAllCommand()
        {
            return "select * from " + TableName;
        }

        public string SelectCommand(string id)
        {
            return SelectAllCommand() + " where " + Quote(KeyField) + "='" + id.Replace("'", "''") + "'";
        }

        private string KeyCondition()
        {
            return " where " + Quote(KeyField) + "=@" + KeyField;
        }

        private bool Run(string sql, IDictionary<string, object> values)
        {
            return new DbSql(_entity.DataContext.DbConnention, _entity.DataContext.DbType).RunSqlCommand(sql, values) > 0;
        }

        private static string Quote(string column)
        {
            return "[" + column + "]";
        }

        /// <summary>
        /// The entity's values by column name.
        /// </summary>
        private Dictionary<string, object> GetValues()
        {
            var table = _entity as DataTableBaseEntity;
            if (table != null)
            {
                return new Dictionary<string, object>(table.GetFieldValueList(), StringComparer.OrdinalIgnoreCase);
            }

            return GetColumns().ToDictionary(p => p.Name, p => p.GetValue(_entity), StringComparer.OrdinalIgnoreCase);
        }

        private object GetValue(string column)
        {
            object value;
            return GetValues().TryGetValue(column ?? "", out value) ? value : null;
        }

        private void SetValue(string column, object value)
        {
            var table = _entity as DataTableBaseEntity;
            if (table != null)
            {
                table.GetFieldValueList()[column] = value;
            }
            else
            {
                GetColumns().First(p => string.Equals(p.Name, column, StringComparison.OrdinalIgnoreCase)).SetValue(_entity, value);
            }
        }

        private IEnumerable<PropertyInfo> GetColumns()
        {
            return _entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.DeclaringType != typeof(BaseEntity) && p.GetIndexParameters().Length == 0);
        }
    }
}
