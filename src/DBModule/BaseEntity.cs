using System;

namespace JALDERO.DBModule
{
    /// <summary>
    /// 实体基类
    /// </summary>
    public class BaseEntity
    {
        private DataContext _dataContext;

        /// <summary>
        /// The connection the entity is read and written on, the default one unless set.
        /// </summary>
        public DataContext DataContext
        {
            get { return _dataContext ?? (_dataContext = DataContext.Default); }
            set { _dataContext = value; }
        }

        public virtual string GetTableName()
        {
            var table = GetTableAttribute();
            return table == null ? null : table.TableName;
        }

        public virtual string GetTableKeyField()
        {
            var table = GetTableAttribute();
            return table == null ? null : table.Guid;
        }

        private TableAttribute GetTableAttribute()
        {
            return Attribute.GetCustomAttribute(GetType(), typeof(TableAttribute)) as TableAttribute;
        }
    }
}
