/*
 * Generic data-access class for entities derived from BaseEntity. It holds one current entity plus
 * query settings (top count, sort column, direction, page index and page size) and turns them into
 * SQL. Write operations get a dialect for the entity and hand Save, Update or Delete to it. Reads
 * build a select, either from the dialect or by hand, and pass the text to ObjectMapper or
 * TObject, which run it and map the rows. The settings are object state, so set them before
 * calling a query; the paging methods also write a default back into Order. The SQL-running read
 * methods catch every exception and return null or default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace JALDERO.Bussiness
{
    public partial class BaseBussnies<TEntity> where TEntity : JALDERO.DBModule.BaseEntity
    {
        public BaseBussnies<TEntity> instance;
        /// <summary>
        /// Creates a new BaseBussnies&lt;TEntity&gt; on first read and caches it in the public
        /// instance field. That field is not static, so each object keeps its own cached instance,
        /// and the setter can replace it.
        /// </summary>
        public BaseBussnies<TEntity> Instance
        {
            get 
            {
                if (instance == null)
                    instance = new BaseBussnies<TEntity>();
                return instance; 
            }
            set { instance = value; }
        }

        private JALDERO.DBModule.BaseEntity _entity;
        /// <summary>
        /// The entity that the parameterless Insert, Update, Delete and CheckData overloads and the
        /// query methods work against. It is typed as BaseEntity rather than TEntity, so any entity
        /// type can be assigned.
        /// </summary>
        public JALDERO.DBModule.BaseEntity entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        /// <summary>
        /// When greater than zero, the list and DataTable queries rewrite the first 'select' into
        /// 'select top N'. The default of zero leaves queries unlimited.
        /// </summary>
        private int _iTop = 0;
        /// <summary>
        /// 前多少条取数据
        /// </summary>
        public virtual int iTop
        {
            get { return _iTop; }
            set { _iTop = value; }
        }
        private string _Order;
        /// <summary>
        /// Column text appended as ' Order by &lt;Order&gt;' to list queries. Null or empty means
        /// no ordering, except in the paging methods, which fall back to the entity key.
        /// </summary>
        public virtual string Order
        {
            get { return _Order; }
            set { _Order = value; }
        }
        private string _Desc;

        /// <summary>
        /// Only the exact, case-sensitive string "Yes" sorts descending. Null, "yes" or any other
        /// value sorts ascending.
        /// </summary>
        public virtual string Desc
        {
            get { return _Desc; }
            set { _Desc = value; }
        }

        private int _PageIndex = 0;
        /// <summary>
        /// Page number for the paging methods, used with PageSize: page 1 starts after row 0.
        /// </summary>
        public virtual int PageIndex
        {
            get { return _PageIndex; }
            set { _PageIndex = value; }
        }
        private int _PageSize = 0;

        public virtual int PageSize
        {
            get { return _PageSize; }
            set { _PageSize = value; }
        }
          public BaseBussnies()
        {

        }

        /// <summary>
        /// Stores the given entity so that the parameterless overloads and the queries target its
        /// table.
        /// </summary>
        public BaseBussnies(TEntity entitys)
        {
            entity = entitys;
        }

        /// <summary>
        /// The base version reports failure by returning false; subclasses override it to save.
        /// </summary>
        public virtual bool Save()
        {
            return false;
        }

        /// <summary>
        /// Resolves the SQL dialect from the given entity and lets it write the row. The bool
        /// result comes straight from the dialect.
        /// </summary>
        public virtual bool Insert(JALDERO.DBModule.BaseEntity entity)
        {
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.Dialects.GetDialect(entity);
            return dialect.Save();
          
        }

        public virtual string GetSqlCommand(JALDERO.DBModule.BaseEntity entity)
        {
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.Dialects.GetDialect(entity);
            return dialect.GetSqlCommand();
        }


        /// <summary>
        /// The parameterless overloads act on the entity property, so it must be set first.
        /// </summary>
        public virtual bool Insert()
        {
            return Insert(entity);
        }

        public virtual bool Update(JALDERO.DBModule.BaseEntity entity)
        {
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.Dialects.GetDialect(entity);
            return dialect.Update();
        }

        public virtual bool Update()
        {
            return Update(entity);
        }

        public virtual bool Delete(JALDERO.DBModule.BaseEntity entity)
        {
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.Dialects.GetDialect(entity);
            return dialect.Delete();
        }

        public virtual bool Delete()
        {
            return Delete(this.entity);
        }

        /// <summary>
        /// 带条件的批量删除
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public virtual bool Delete(string condition)
        {
            // The dialect is chosen from the current entity, which fixes the table; condition
            // picks the rows to remove.
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.Dialects.GetDialect(this.entity);
            return dialect.Delete(condition);
        }

        /// <summary>
        /// The base validation returns an empty string; subclasses override it to return a message.
        /// </summary>
        public virtual string CheckData(JALDERO.DBModule.BaseEntity entity)
        {
            return "";
        }

        public virtual string CheckData()
        {
            return CheckData(this.entity);
        }

        public virtual IList<TEntity> GetList()
        {
            return null;
        }

        /// <summary>
        /// 获取指定Id的对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual object GetEntityById(string id)
        {
            // A null or empty id returns null without touching the database. Any error while
            // building or running the select also returns null.
            if (id == "" || id == null)
                return null;
            try
            {
                JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.Dialects.GetDialect(entity);
                string sql = dialect.SelectCommand(id);
                
                return GetEntityBySqlComm(sql);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取指定Id的对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual TEntity GetEntityById<T>(int id)
        {
            // A throwaway T is created only to read its key field name. For id 42 the condition
            // becomes <key>='42', with the number quoted as text. T must derive from BaseEntity;
            // otherwise the cast yields null and the call throws.
            T t = Activator.CreateInstance<T>();
            
            return GetEntityByCondition<T>((t as JALDERO.DBModule.BaseEntity).GetTableKeyField() + "='" + id + "'");
        }

        /// <summary>
        /// 获取指定Id的对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual TEntity GetEntityById<T>(Guid id)
        {
            T t = Activator.CreateInstance<T>();
            // Works like the int overload; Guid.ToString() puts the hyphenated 36-character form
            // inside the quotes.
            return GetEntityByCondition<T>((t as JALDERO.DBModule.BaseEntity).GetTableKeyField() + "='" + id.ToString() + "'");
        }

        /// <summary>
        /// 获取指定Condition的对像
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public virtual object GetEntityByCondition(string Condition)
        {
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.Dialects.GetDialect(entity);
            // Condition is appended after ' where ' exactly as given, so it must be a non-empty
            // SQL predicate.
            return GetEntityBySqlComm(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// 获取指定Condition的对像
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public virtual TEntity GetEntityByCondition<T>(string Condition)
        {
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.DialectFactory.instance(entity);
            // The select comes from the entity property's table, and the mapped row is returned as
            // TEntity.
            return GetEntityBySqlComm<TEntity>(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// 获取数据表
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public virtual DataTable GetDataTableByCondition(string Condition)
        {
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.DialectFactory.instance(entity);
            return GetDataTableBySqlComm(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// 获取满足条件的集合
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns></returns>
        public virtual IList<TEntity> GetEntityListByCondition<T>(string Condition)
        {
            // A null or empty condition becomes 1=1, so the select returns every row, still
            // limited by iTop.
            Condition = string.IsNullOrEmpty(Condition) ? "1=1" : Condition;
            if (Condition == null || Condition == string.Empty)
                return null;
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.DialectFactory.instance(entity);
            return GetEntitysBySqlComm<T>(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// ObjectMapper runs SqlComm and maps the result onto the entity's type. Null or empty SQL
        /// and any exception both give null.
        /// </summary>
        public virtual object GetEntityBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
                return null;
            try
            {
                JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(entity);
                obj.SqlComm = SqlComm;
                return obj.DataTableToObject();
            }
            catch
            {
                return null;
            }
        }

        public virtual T GetEntityBySqlComm<T>(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
                return default(T);
            try
            {
                // A new T is the mapping target, and the result is cast back to T. A failed cast
                // lands in the catch and yields default(T).
                object entity = Activator.CreateInstance<T>();
                JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(entity, SqlComm);
                obj.SqlComm = SqlComm;
                return (T)obj.DataTableToObject();
            }
            catch
            {
                return default(T);
            }
        }
        public virtual DataTable GetDataBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
                return null;
            try
            {
                JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(entity);
                obj.SqlComm = SqlComm;
                return obj.GetDataBySqlComm();
            }
            catch
            {
                return null;
            }
        }
        public virtual IList<TEntity> GetEntitysBySqlComm<T>(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
                return null;
            try
            {
                // Worked example: with iTop 10, 'SELECT * FROM Orders where x' becomes 'select top
                // 10 * FROM Orders where x'. The count of 1 limits the change to the first match.
                SqlComm = (iTop > 0) ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop.ToString(), 1) : SqlComm;
                string orderString = ((this.Order == "") || (this.Order == null)) ? "" : " Order by " + this.Order;
                // Worked example: Order "Name" with Desc "Yes" gives ' Order by Name Desc '. With
                // no Order the string is a single space.
                orderString = (orderString == "") ? " " : orderString + ((this.Desc == "Yes") ? " Desc " : " Asc");
                JALDERO.SPL.ORM.TObject<TEntity> obj = new JALDERO.SPL.ORM.TObject<TEntity>(SqlComm);
                obj.SqlComm = SqlComm + " " + orderString;
                // The query runs on the entity's DataContext when an entity is set, and otherwise
                // on TObject's own DataContext.
                obj.DataContext = (entity != null) ? entity.DataContext : obj.DataContext;
                return obj.DatatableToObject<TEntity>();
            }
            catch
            {
                return null;
            }
        }

        public virtual DataTable GetDataTableBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
                return null;
            try
            {
                // Applies the same top and order handling as the list queries, but returns the raw
                // DataTable instead of mapped entities.
                SqlComm = (iTop > 0) ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop.ToString(), 1) : SqlComm;
                string orderString = ((this.Order == "") || (this.Order == null)) ? "" : " Order by " + this.Order;
                orderString = (orderString == "") ? " " : orderString + ((this.Desc == "Yes") ? " Desc " : " Asc");
                JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(SqlComm);
                obj.SqlComm = SqlComm + " " + orderString;
                return obj.GetDataBySqlComm();
            }
            catch
            {
                return null;
            }
        }

        public virtual IList<JALDERO.DBModule.BaseEntity> GetEntitysByCondition(string Condition)
        {
            JALDERO.SPL.Factory.DialectFactory dialect = JALDERO.SPL.Factory.Dialects.GetDialect(entity);
            return GetEntitysBySqlComm(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// Applies the same top and order handling as the generic overload. Here the mapping is
        /// driven by the entity property, and the items come back as BaseEntity.
        /// </summary>
        public virtual IList<JALDERO.DBModule.BaseEntity> GetEntitysBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
                return null;
            try
            {
                SqlComm = (iTop > 0) ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop.ToString(), 1) : SqlComm;
                string orderString = ((this.Order == "") || (this.Order == null)) ? "" : " Order by " + this.Order;
                orderString = (orderString == "") ? " " : orderString + ((this.Desc == "Yes") ? " Desc " : " Asc");
                JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(entity);
                obj.SqlComm = SqlComm + " " + orderString;
                return obj.DatatableToObject();
            }
            catch
            {
                return null;
            }
        }
 

        /// <summary>
        /// 获取条件的分页对象
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public virtual IList<JALDERO.DBModule.BaseEntity> GetEntitysSplitPage(string Condition)
        {
            // Writes the fallback back into Order, so the key column remains the sort order for
            // later queries on this object.
            Order = string.IsNullOrEmpty(Order) ? entity.getKey() : Order;
            string SqlComm = string.Empty;
            try
            {
                string orderString = string.IsNullOrEmpty(Order) ? "" : "( Order by " + this.Order + " ";
                orderString = string.IsNullOrEmpty(orderString) ? " " : orderString + ((this.Desc == "Yes") ? " Desc) " : " Asc) ");
                // Worked example: PageIndex 3 with PageSize 20 gives TOP 20 over RowNumber > 40,
                // which is rows 41 to 60. PageIndex 1 starts at RowNumber > 0, and an empty
                // Condition adds no where clause. ROW_NUMBER() OVER is SQL Server syntax.
                SqlComm = @"SELECT TOP " + PageSize + " * FROM  (  SELECT ROW_NUMBER() OVER"
                            + orderString + " AS RowNumber,* FROM " + entity.getTableName()
                            + (string.IsNullOrEmpty(Condition) ? "" : " where " + Condition)
                            + ") A WHERE RowNumber > " + ((PageIndex - 1) * PageSize);
                JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(entity);
                obj.SqlComm = SqlComm;
                return obj.DatatableToObject();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取条件的分页DataTable
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public virtual DataTable GetDataTableSplitPage(string Condition)
        {
            Order = string.IsNullOrEmpty(Order) ? entity.getKey() : Order;
            string SqlComm = string.Empty;
            try
            {
                string orderString = string.IsNullOrEmpty(Order) ? "" : "( Order by " + this.Order + "  ";
                orderString = string.IsNullOrEmpty(orderString) ? " " : orderString + ((this.Desc == "Yes") ? " Desc) " : " Asc) ");
                // When neither Order nor the entity key supplies a column, ordering falls back to
                // a column named id, descending. ROW_NUMBER() needs an ORDER BY.
                if (orderString == " ")
                {
                    orderString = "(order by id desc) ";
                }
                SqlComm = @"SELECT TOP " + PageSize + " * FROM  (  SELECT ROW_NUMBER() OVER"
                            + orderString + " AS RowNumber,* FROM " + entity.getTableName()
                            + (string.IsNullOrEmpty(Condition) ? "" : " where " + Condition)
                            + ") A WHERE RowNumber > " + ((PageIndex - 1) * PageSize);
                JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(entity);
                obj.SqlComm = SqlComm;
                return obj.GetDataBySqlComm();
            }
            catch
            {
                return null;
            }
        }

        public virtual DataTable GetDTByTable(string tableName)
        {
            // Passes null as the entity; the table is chosen only by tableName.
            JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(null);
            return obj.GetDataTableByTableName(tableName);
        }

        /// <summary>
        /// 获取指定表名的DataTable结构
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public virtual DataTable GetDTStuceByTable(string tableName)
        {
            JALDERO.SPL.ORM.ObjectMapper obj = new JALDERO.SPL.ORM.ObjectMapper(null);
            return obj.GetDTStrucByTableName(tableName);
        }

        public int RunSqlCommand(string SqlCommand)
        {
            // Runs the command on a DbSql created without arguments, not on the entity's
            // DataContext. It returns whatever int DbSql reports.
            return new JALDERO.DAL.DbSql().RunSqlCommand(SqlCommand);
        }

        public int GetRowCount(string Condition)
        {
            // Without an entity, a new TEntity supplies the table name and a default DbSql is
            // used. Otherwise the count uses the entity's own connection and database type.
            if (entity == null)
                return new JALDERO.DAL.DbSql().GetRowCount(Activator.CreateInstance<TEntity>().GetTableName(), Condition);
            return new JALDERO.DAL.DbSql(entity.DataContext.DbConnention, entity.DataContext.DbType).GetRowCount(entity.GetTableName(), Condition);
        }

        public JALDERO.DBModule.BaseEntity GetSum(string[] fieldArrary, string Condition)
        {
            // Worked example: ["Qty","Amount"] builds 'sum(Qty) as Qty,sum(Amount) as Amount', so
            // each sum keeps its field's name as the column alias.
            string fields = "";
            foreach (string field in fieldArrary)
            {
                if (fields == "")
                    fields = "sum(" + field + ") as " + field;
                else
                    fields += ",sum(" + field + ") as " + field;
            }
            // Goes through GetEntitysBySqlComm, so iTop and Order apply here too. The single
            // aggregate row comes back as the first item, or null if the query failed.
            IList<JALDERO.DBModule.BaseEntity> list = GetEntitysBySqlComm("select " + fields + " from " + entity.getTableName() + " where " + Condition);
            return list == null ? null : list.FirstOrDefault();
        }
    }
}
