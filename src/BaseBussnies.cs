using JALDERO.DAL;
using JALDERO.DBModule;
using JALDERO.DBModule.Sys;
using JALDERO.Log;
using JALDERO.Lite;
using JALDERO.SPL.Factory;
using JALDERO.SPL.ORM;
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;

namespace JALDERO.Bussiness
{
    using System.Collections.Generic;
    using System.Linq;
    using JALDERO.Common;

    /// <summary>
    ///     承接一些基本功能
    /// </summary>
    public class BaseBussnies
    {
        /// <summary>
        /// Held for subclasses; the base class code never reads or writes _entity except through
        /// the entity property.
        /// </summary>
        private BaseEntity _entity;

        /// <summary>
        /// A value above zero makes both GetEntitysBySqlComm overloads rewrite their query to
        /// select top that many rows; zero or below leaves the query text unchanged.
        /// </summary>
        private int _iTop;

        /// <summary>
        ///     排序字段
        /// </summary>
        /// <value>The order.</value>
        public virtual string Order { get; set; }

        /// <summary>
        ///     顺序降序
        /// </summary>
        /// <value>The desc.</value>
        public virtual string Desc { get; set; }

        /// <summary>
        ///     页索引
        /// </summary>
        /// <value>The index of the page.</value>
        public virtual int PageIndex { get; set; }

        /// <summary>
        ///     页大小
        /// </summary>
        /// <value>The size of the page.</value>
        public virtual int PageSize { get; set; }

        /// <summary>
        ///     Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>
        public string token { get; set; }

        /// <summary>
        ///     Gets or sets the i top.
        /// </summary>
        /// <value>The i top.</value>
        public virtual int iTop
        {
            get
            {
                return this._iTop;
            }

            set
            {
                this._iTop = value;
            }
        }

        /// <summary>
        ///     Gets the check data.
        /// </summary>
        /// <returns></returns>
        public virtual string CheckData()
        {
            return "";
        }

        /// <summary>
        ///     编辑
        /// </summary>
        /// <returns></returns>
        public virtual string EditCheckData()
        {
            return "";
        }

        /// <summary>
        ///     删除
        /// </summary>
        /// <returns></returns>
        public virtual string DeleteCheckData()
        {
            return "";
        }

        /// <summary>
        ///     与实体有关的方法写在这个地方
        /// </summary>
        /// <value>The entity.</value>
        public BaseEntity entity
        {
            get
            {
                return this._entity;
            }

            set
            {
                this._entity = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseBussnies"/> class.
        /// </summary>
        /// <param name="entitys">The entitys.</param>
        public BaseBussnies(BaseEntity entitys)
        {
            entity = entitys;
        }

        /// <summary>
        ///     Creates the bussniess.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <returns></returns>
        public BaseBussnies CreateBussniess(string entityName)
        {
            return CreateInstance(entityName);
        }

        /// <summary>
        ///     获取一个业务逻辑对象
        /// </summary>
        /// <returns></returns>
        public BaseBussnies CreateBussniess()
        {
            // Looks up by the CLR type name, so a DataTableBaseEntity always resolves by its class
            // name, never by its TableName, unlike RunScript.
            return CreateInstance(entity.GetType().Name);
        }

        /// <summary>
        /// Factory Method Of Instance  反射一个实例
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        public static BaseBussnies CreateInstance(string entityName)
        {
            var b = new BaseBussnies();
            // The name is quoted by doubling single quotes, and null is looked up as an empty
            // name.
            var entityConfig = b.GetEntityByCondition<t_set_entity>("name='" + (entityName ?? "").Replace("'", "''") + "'");
            if (entityConfig != null && entityConfig.bussiness_config != null)
            {
                try
                {
                    // bussiness_config holds two comma-separated parts, passed in order as the two
                    // arguments of Reflection.CreateInstance; a missing second part throws and
                    // falls back to a plain instance.
                    string[] dllFile = entityConfig.bussiness_config.Split(',');
                    // The as cast yields null, not the fallback, when the created object is not a
                    // BaseBussnies.
                    return Reflection.CreateInstance(dllFile[0], dllFile[1]) as BaseBussnies;
                }
                catch
                {
                    return new BaseBussnies();
                }
            }

            return new BaseBussnies();
        }

        public BaseBussnies()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseBussnies"/> class.
        /// </summary>
        /// <param name="entity">实体名</param>
        public BaseBussnies(string entity)
        {
            // The table name is used both to shape the DataTable and to choose the connection.
            var de = new DataTableBaseEntity { TableName = entity };
            de.CreateDT();

            de.SetConn(entity);
            this.entity = de;
        }

        /// <summary>
        /// Inserts the specified entitys.
        /// </summary>
        /// <param name="entitys">The entitys.</param>
        public virtual bool Insert(object entitys)
        {
            var dialect = Dialects.GetDialect(entitys);

            return dialect.Save();
        }

        /// <summary>
        /// Inserts the specified entitys.
        /// </summary>
        /// <param name="entitys">The entitys.</param>
        /// <param name="msg">The MSG.</param>
        /// <returns>
        ///   <c>true</c> if [is valid] [the specified entitys]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Insert(object entitys, out string msg)
        {
            // msg stays empty whenever no exception is thrown, including when the save itself
            // returns false.
            msg = "";
            try
            {
                return this.Insert(entitys);
            }
            catch (Exception e)
            {
                msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 插入实体
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the specified entitys is valid; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Insert()
        {
            // Goes through the virtual Insert(object), so a subclass override of that overload
            // also applies here.
            return this.Insert(this.entity);
        }

        /// <summary>
        /// Afters the insert.
        /// </summary>
        public virtual void afterInsert()
        {
        }

        /// <summary>
        /// Inserts the specified MSG.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns>
        /// 
        ///   <c>true</c> if the specified MSG is valid; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Insert(out string msg)
        {
            return this.Insert(this.entity, out msg);
        }

        /// <summary>
        /// Updates the specified entitys.
        /// </summary>
        /// <param name="entitys">The entitys.</param>
        public virtual bool Update(object entitys)
        {
            var dialect = Dialects.GetDialect(entitys);

            return dialect.Update();
        }

        /// <summary>
        /// Updates the specified entitys.
        /// </summary>
        /// <param name="entitys">The entitys.</param>
        /// <param name="msg">The MSG.</param>
        /// <returns>
        ///   <c>true</c> if [is valid] [the specified entitys]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Update(object entitys, out string msg)
        {
            msg = "";
            try
            {
                return this.Update(entitys);
            }
            catch (Exception e)
            {
                msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 修改实体
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the specified entitys is valid; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Update()
        {
            return this.Update(this.entity);
        }

        /// <summary>
        /// Updates the specified MSG.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns>
        /// 
        ///   <c>true</c> if the specified MSG is valid; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Update(out string msg)
        {
            return this.Update(this.entity, out msg);
        }

        /// <summary>
        /// Deletes the specified entitys.
        /// </summary>
        /// <param name="entitys">The entitys.</param>
        public virtual bool delete(object entitys)
        {
            var dialect = Dialects.GetDialect(entitys);
            return dialect.Delete();
        }

        /// <summary>
        /// Deletes the specified entitys.
        /// </summary>
        /// <param name="entitys">The entitys.</param>
        /// <param name="msg">The MSG.</param>
        /// <returns>
        ///   <c>true</c> if [is valid] [the specified entitys]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool delete(object entitys, out string msg)
        {
            msg = "";
            try
            {
                return this.delete(entitys);
            }
            catch (Exception e)
            {
                msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the specified entitys is valid; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool delete()
        {
            return this.delete(this.entity);
        }

        #region 删除

        /// <summary>
        /// 删除数据记录 with Condition
        /// </summary>
        /// <param name="condition">删除条件.</param>
        public virtual bool delete(string condition)
        {
            var dialect = Dialects.GetDialect(entity);

            return dialect.Delete(condition);
        }

        #endregion 删除

        #region 获取实体列表

        /// <summary>
        /// Gets the entity by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public virtual BaseEntity GetEntityById(string id)
        {
            // Null or empty ids return null without querying; any failure also returns null, so a
            // missing row and an error look the same to callers.
            if (id == "" || id == null)
            {
                return null;
            }

            try
            {
                var dialect = Dialects.GetDialect(entity);
                var sql = dialect.SelectCommand(id);
                return GetEntityBySqlComm(sql) as BaseEntity;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the entity by id.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public virtual T GetEntityById<T>(int id)
        {
            var entity = Activator.CreateInstance<T>() as BaseEntity;

            // T must derive from BaseEntity, otherwise the as cast gives null and the next call
            // throws. The int key is appended unquoted, while the Guid overload quotes it.
            return GetEntityByCondition<T>(entity.GetTableKeyField() + "=" + id);
        }

        /// <summary>
        ///     List split page
        /// </summary>
        /// <param name="Condition">The condition.</param>
        /// <returns></returns>
        public virtual DataTable GetDataTableSplitPage(string Condition)
        {
            // The defaulted key is written back to Order, so later calls on this object reuse it.
            this.Order = string.IsNullOrEmpty(this.Order) ? EntityExtend.getKey(this.entity) : this.Order;
            var result = string.Empty;
            try
            {
                // For example, Order "name" with Desc "Yes" gives "( Order by name   Desc) ". Only
                // the exact text "Yes" sorts descending; anything else sorts ascending.
                var orderString = string.IsNullOrEmpty(Order) ? "" : "( Order by " + this.Order + "  ";
                orderString = string.IsNullOrEmpty(orderString) ? " " : orderString + (Desc == "Yes" ? " Desc) " : " Asc) ");
                // Reached only when both Order and the entity key are empty; the fallback assumes
                // the table has an id column.
                if (orderString == " ")
                {
                    orderString = "(order by id desc) ";
                }

                // PageIndex is one-based: PageIndex 3 and PageSize 20 give RowNumber > 40 with TOP
                // 20, that is rows 41 to 60. PageIndex 1 or less starts at the first row.
                // Condition is inserted verbatim after where. Unlike GetEntitysSplitPage(string),
                // no outer order by RowNumber is added.
                result = "SELECT TOP " + this.PageSize + " * FROM  (  " + "SELECT ROW_NUMBER() OVER" + orderString + " AS RowNumber,* FROM "
                         + EntityExtend.getTableName(this.entity) + (string.IsNullOrEmpty(Condition) ? string.Empty : " where " + Condition) + ") A WHERE RowNumber > "
                         + ((this.PageIndex - 1) * this.PageSize);
                return new ObjectMapper(this.entity) { SqlComm = result }.GetDataBySqlComm();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="SqlComm">SQL语句</param>
        /// <returns>实体</returns>
        public virtual object GetEntityBySqlComm(string SqlComm)
        {
            // Null or empty SQL and any mapping failure both return null.
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }

            try
            {
                return new ObjectMapper(this.entity) { SqlComm = SqlComm }.DataTableToObject();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="id">记录编号 <see cref="System.Guid"/></param>
        /// <returns>实体</returns>
        public virtual T GetEntityById<T>(Guid id)
        {
            var entity = Activator.CreateInstance<T>() as BaseEntity;
            return this.GetEntityByCondition<T>(entity.GetTableKeyField() + "='" + id + "'");
        }

        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="SqlComm">SQL语句</param>
        /// <returns>实体</returns>
        public virtual T GetEntityBySqlComm<T>(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return default(T);
            }

            try
            {
                object entity = Activator.CreateInstance<T>();

                // Any exception, including a failed cast of the mapped object to T, returns
                // default(T).
                return (T)new ObjectMapper(entity, SqlComm) { SqlComm = SqlComm }.DataTableToObject();
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Gets the SQL command.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public virtual string GetSqlCommand(BaseEntity entity)
        {
            var dialect = Dialects.GetDialect(entity);
            return dialect.GetSqlCommand();
        }

        /// <summary>
        /// 获取实体列表
        /// </summary>
        /// <param name="SqlComm">SQL语句</param>
        /// <returns>实体列表</returns>
        public virtual IList<BaseEntity> GetEntitysBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }

            try
            {
                // Only the first case-insensitive match of "select" is rewritten, wherever it
                // occurs in the text. For example, with iTop 5, "SELECT a FROM t" becomes "select
                // top 5 a FROM t".
                SqlComm = this.iTop > 0 ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + this.iTop, 1) : SqlComm;
                // Order is appended after the whole statement, so the SQL passed in must not end
                // with its own order by clause. Desc is not applied here.
                var orderString = this.Order == "" || this.Order == null ? "" : " Order by " + this.Order;
                return new ObjectMapper(this.entity) { SqlComm = SqlComm + " " + orderString }.DatatableToObject();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the entitys by SQL comm.
        /// </summary>
        public virtual IList<T> GetEntitysBySqlComm<T>(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }

            try
            {
                SqlComm = this.iTop > 0 ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + this.iTop, 1) : SqlComm;
                var orderString = this.Order == "" || this.Order == null ? "" : " Order by " + this.Order;
                return new TObject<T>(SqlComm) { SqlComm = SqlComm + " " + orderString }.DatatableToObject<T>();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the table info struc.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public IList<TableInfoStruc> GetTableInfoStruc(string tableName)
        {
            // The table name is quoted by doubling single quotes, and null is looked up as an
            // empty name.
            return this.GetEntitysBySqlComm<TableInfoStruc>("select * from V_TableInfoStruc where +TableName='" + (tableName ?? "").Replace("'", "''") + "'");
        }

        /// <summary>
        /// Gets the table key.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public string GetTableKey(string tableName)
        {
            // A null result falls back to t_set_datagrid by entity name. A non-null but empty
            // result returns "ID".
            var keys = this.GetEntitys<TableInfoStruc>("TableName='" + tableName.Replace("'", "''") + "' and Substring(PKey,1,1)='Y'");
            if (keys == null)
            {
                // For "schema.table" only the part after the first dot is used; "a.b.c" looks up
                // "b". A leading dot does not count.
                if (tableName.IndexOf('.') > 0)
                {
                    // First throws when no t_set_datagrid row matches.
                    return this.GetEntitys<t_set_datagrid>("entity='" + tableName.Split('.').ElementAt(1).Replace("'", "''") + "'").First().name;
                }

                return this.GetEntitys<t_set_datagrid>("entity='" + tableName.Replace("'", "''") + "'").First().name;
            }

            return keys.FirstOrDefault() == null ? "ID" : keys.First().ColName;
        }

        /// <summary>
        /// Gets the dt by table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public virtual DataTable GetDTByTable(string tableName)
        {
            var mapper = new ObjectMapper(null);
            return mapper.GetDataTableByTableName(tableName);
        }

        /// <summary>
        /// 根据SQL语句获取数据record
        /// </summary>
        /// <param name="SqlComm">The SQL comm.</param>
        /// <returns></returns>
        public virtual DataTable GetDataBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }

            try
            {
                return new ObjectMapper(this.entity) { SqlComm = SqlComm }.GetDataBySqlComm();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the dt strc by table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public virtual DataTable GetDTStuceByTable(string tableName)
        {
            var mapper = new ObjectMapper(null);
            return mapper.GetDTStrucByTableName(tableName);
        }

        /// <summary>
        /// Creates the data table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public DataTable CreateDataTable(string tableName)
        {
            var tableInfo = this.GetTableInfoStruc(tableName);
            var dt = new DataTable();
            foreach (var item in tableInfo)
            {
                // Precondition: the table must be listed in V_TableInfoStruc. A null result from
                // GetTableInfoStruc makes this loop throw.
                dt.Columns.Add(item.ColName, Globals.CovertDBType(item.CType));
            }

            return dt;
        }

        /// <summary>
        /// List split page
        /// </summary>
        /// <param name="Condition">The condition.</param>
        /// <returns></returns>
        public virtual IList<BaseEntity> GetEntitysSplitPage(string Condition)
        {
            this.Order = string.IsNullOrEmpty(this.Order) ? EntityExtend.getKey(this.entity) : this.Order;
            var result = string.Empty;
            try
            {
                // Desc is ignored here, and the outer query is sorted by RowNumber.
                var orderString = string.IsNullOrEmpty(Order) ? "" : "( Order by " + this.Order + " ) ";
                result = "SELECT TOP " + this.PageSize + " * FROM  (  " + "SELECT ROW_NUMBER() OVER" + orderString + " AS RowNumber,* FROM " + EntityExtend.getTableName(this.entity)
                         + (string.IsNullOrEmpty(Condition) ? string.Empty : " where " + Condition) + ") A WHERE RowNumber > " + ((this.PageIndex - 1) * this.PageSize) + " order by RowNumber";
                return new ObjectMapper(this.entity) { SqlComm = result }.DatatableToObject();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the entites by condition.
        /// </summary>
        /// <param name="Condition">The condition.</param>
        /// <returns></returns>
        public virtual IList<BaseEntity> GetEntitysByCondition(string Condition)
        {
            var dialect = Dialects.GetDialect(this.entity);

            // Condition must be non-empty here, because " where " is always appended;
            // GetEntitys(string) is the overload that handles an empty condition.
            return this.GetEntitysBySqlComm(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// Creates the data table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public DataTable CreateDataTable(string tableName, out IList<TableInfoStruc> tf)
        {
            var tableInfo = this.GetTableInfoStruc(tableName);
            var dt = new DataTable();
            foreach (var item in tableInfo)
            {
                dt.Columns.Add(item.ColName, Globals.CovertDBType(item.CType));
            }

            tf = tableInfo;
            return dt;
        }

        /// <summary>
        /// 根据dict构建一条数据
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="Json">The json.</param>
        /// <returns></returns>
        public virtual DataTable GetSingleRowDT(string tableName, string Json)
        {
            // Each JSON key must name a column of the table, or setting dr[field.Key] throws.
            // Columns absent from the JSON keep their default value in the new row.
            var fields = Globals.ConvertToDictionary(Json);
            IList<TableInfoStruc> tf;
            var dt = this.CreateDataTable(tableName, out tf);
            var dr = dt.NewRow();
            foreach (var field in fields)
            {
                var colType = tf.Where(p => p.ColName == field.Key).Select(p => p.CType).FirstOrDefault();
                // Values that are not strings reach CovertValue as null through the as cast.
                dr[field.Key] = Globals.CovertValue(colType, field.Value as string);
            }

            dt.Rows.Add(dr);

            return dt;
        }

        #region 获取实体列表

        /// <summary>
        /// 获取实体列表
        /// </summary>
        /// <returns>实体列表</returns>
        public virtual IList<BaseEntity> GetEntitys()
        {
            var dialect = Dialects.GetDialect(this.entity);

            return this.GetEntitysBySqlComm(dialect.SelectAllCommand());
        }

        /// <summary>
        /// Gets the entitys.
        /// </summary>
        public virtual IList<T> GetEntitys<T>()
        {
            var dialect = DialectFactory.instance<T>();

            return this.GetEntitysBySqlComm<T>(dialect.SelectAllCommand());
        }

        #endregion 获取实体列表

        /// <summary>
        /// 获取实体列表
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns>实体列表</returns>
        public virtual IList<BaseEntity> GetEntitys(string Condition)
        {
            // A null or empty condition returns every row rather than adding an empty where
            // clause.
            if (Condition == null || Condition == string.Empty)
            {
                return this.GetEntitys();
            }

            var dialect = Dialects.GetDialect(this.entity);
            return this.GetEntitysBySqlComm(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// 直接使用 IList&lt;T&gt;.
        /// </summary>
        /// <typeparam name="T">实体类</typeparam>
        /// <param name="Condition">查询条件</param>
        /// <returns>实体列表</returns>
        public virtual IList<T> GetEntitys<T>(string Condition)
        {
            if (Condition == null || Condition == string.Empty)
            {
                return this.GetEntitys<T>();
            }

            var dialect = DialectFactory.instance<T>();

            return this.GetEntitysBySqlComm<T>(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// Gets the XML file.
        /// </summary>
        /// <param name="SqlComm">The SQL comm.</param>
        /// <returns></returns>
        public virtual string BuildXmlFile(string SqlComm)
        {
            var objMapper = new ObjectMapper(new object(), SqlComm);
            return objMapper.BuildXmlFile();
        }

        /// <summary>
        /// 根据编号获取实体列表
        /// </summary>
        /// <param name="id">The ids.</param>
        /// <returns></returns>
        public virtual IList<BaseEntity> GetEntitysByIds(string[] id)
        {
            // A null array throws here; an empty array returns null instead of an empty list.
            if (id.Length == 0)
            {
                return null;
            }

            IList<BaseEntity> iList = new List<BaseEntity>();

            for (var i = 0; i < id.Length; i++)
            {
                // Ids that are not found, or whose lookup fails, are added as null, so each result
                // index matches its input index.
                var found = this.GetEntityById(id[i]);
                iList.Add(found);
            }

            return iList;
        }

        /// <summary>
        /// Gets the entity by condition.
        /// </summary>
        /// <param name="Condition">The condition.</param>
        /// <returns></returns>
        public virtual object GetEntityByCondition(string Condition)
        {
            var dialect = Dialects.GetDialect(entity);

            return this.GetEntityBySqlComm(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// Gets the entity by condition.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Condition">The condition.</param>
        /// <returns></returns>
        public virtual T GetEntityByCondition<T>(string Condition)
        {
            var dialect = DialectFactory.instance<T>();

            return this.GetEntityBySqlComm<T>(dialect.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// List split page
        /// </summary>
        /// <returns></returns>
        public virtual IList<BaseEntity> GetEntitysSplitPage()
        {
            // Builds the same order clause as GetDataTableSplitPage but takes no condition. When
            // Order stays empty, no fallback order is inserted.
            this.Order = string.IsNullOrEmpty(this.Order) ? EntityExtend.getKey(this.entity) : this.Order;
            var result = string.Empty;
            try
            {
                var orderString = this.Order == "" || this.Order == null ? "" : "( Order by " + this.Order + "  ";
                orderString = orderString == "" ? " " : orderString + (this.Desc == "Yes" ? " Desc) " : " Asc) ");
                result = "SELECT TOP " + this.PageSize + " * FROM  (   " + "SELECT ROW_NUMBER() OVER" + orderString + " AS RowNumber,* FROM "
                         + EntityExtend.getTableName(this.entity) + ") A WHERE RowNumber > " + ((this.PageIndex - 1) * this.PageSize);
                return new ObjectMapper(this.entity) { SqlComm = result }.DatatableToObject();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the user function data right condition.
        /// </summary>
        /// <param name="User">The user.</param>
        /// <param name="EntityName">Name of the entity.</param>
        /// <param name="functionID">The function ID.</param>
        /// <returns></returns>
        public virtual String GetUserFunctionDataRightCondition(JALDERO.DBModule.Sys.SysUser User, string EntityName, Guid functionID)
        {
            // BUser is built by reflection with the user as its constructor argument. The invoked
            // method takes its arguments in the order id, functionID, EntityName, which differs
            // from this method's own parameter order.
            var obj = User.CreateInstance("JALDERO.Bussiness.Sys.BUser", "JALDERO.Bussiness.Sys", new object[] { User });
            var classType = obj.GetType();
            // A non-string return value comes back as null.
            return classType.InvokeMember("GetUserFunctionDataRightCondition", BindingFlags.InvokeMethod, null, obj, new object[] { User.id, functionID, EntityName }) as String;
        }

        /// <summary>
        /// Checks the data.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        [Obsolete("不要再override此方法了", false)]
        public virtual string CheckData(BaseEntity entity)
        {
            // An empty string means success throughout. A null entity skips the rule script, a
            // non-empty script message is returned as is, and only an empty one goes on to the
            // overridable CheckData().
            if (entity == null)
            {
                return CheckData();
            }

            var msg = this.RunScript(entity, null);
            if (string.IsNullOrEmpty(msg))
            {
                return this.CheckData();
            }

            return msg;
        }

        /// <summary>
        /// Checks the data.
        /// </summary>
        /// <param name="entitys">The entitys.</param>
        /// <returns></returns>
        public virtual string CheckData(IList<BaseEntity> entitys)
        {
            var msg = "";
            return msg;
        }

        /// <summary>
        /// Script exceptions become the returned message, so callers get a non-empty string instead
        /// of an exception.
        /// </summary>
        public virtual string CheckData(BaseEntity entity, object page)
        {
            var msg = "";
            try
            {
                msg = this.RunScript(entity, page);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return msg;
        }

        public string RunScript(BaseEntity entity, object page)
        {
            // Rule scripts are looked up by table name for DataTableBaseEntity and by CLR type
            // name for all other entities.
            t_set_entity entityConfig = null;
            if (entity is DataTableBaseEntity)
            {
                entityConfig = this.GetEntityByCondition<t_set_entity>("name='" + (entity.GetTableName() ?? "").Replace("'", "''") + "'");
            }
            else
            {
                entityConfig = this.GetEntityByCondition<t_set_entity>("name='" + entity.GetType().Name + "'");
            }

            // A missing entity config or an empty role_script means no rule and counts as passing.
            if (entityConfig == null)
                return "";
            if (string.IsNullOrEmpty(entityConfig.role_script))
                return "";
            // role_script becomes the body of check(e), and its return value becomes msg. Replace
            // is used instead of string.Format, so braces in the script are never read as format
            // items. "[B]" is turned into a single quote after insertion, so stored scripts write
            // quotes as [B].
            string s = @"msg='';
                               function check(e){
                                    {0}
                                   }
                               func = check;
                               msg = func(entity);
                               ".Replace("{0}", entityConfig.role_script).Replace("[B]", "'");
            return JALDERO.RuleEngine.Core.RoleRuntimeHost.CheckData(entity, s, page);
        }

        /// <summary>
        ///     获取实体的主键字段名
        /// </summary>
        /// <returns></returns>
        public String GetKeyField()
        {

            // Lookup order for table-backed entities: an empty TableName gives "", then an
            // explicit TableKeyField, then the TableInfoStruc row with sort '1', then key_field of
            // the first matching t_set_entity, and finally "id".
            if (entity is DataTableBaseEntity)
            {
                var dtb = (DataTableBaseEntity)entity;
                if (string.IsNullOrEmpty(dtb.TableName))
                {
                    return "";
                }

                if (!string.IsNullOrEmpty(dtb.TableKeyField))
                {
                    return dtb.TableKeyField;
                }

                TableInfoStruc keyColumn =
                    this.GetEntityByCondition<TableInfoStruc>("TableName='" + dtb.TableName.Replace("'", "''") + "' and sort='1'");
                if (keyColumn == null)
                {
                    // Order "sort" makes GetEntitysBySqlComm append order by sort, so the
                    // lowest-sorted config wins. The null-conditional operators cover both a null
                    // list and an empty one.
                    string key = new BaseBussnies { Order = "sort", Desc = "No" }.GetEntitys<t_set_entity>("table_name='" + dtb.TableName.Replace("'", "''") + "'")?.FirstOrDefault()?.key_field;
                    if (string.IsNullOrEmpty(key))
                    {
                        return "id";
                    }

                    return key;
                }

                return keyColumn.ColName;
            }

            var t = entity.GetType();

            // For typed entities the Guid property of the first TableAttribute found is the key
            // field; "" is returned when the type has none.
            var objs = t.GetCustomAttributes(true);
            foreach (var obj in objs)
            {
                var attribute = obj as TableAttribute;
                if (null != attribute)
                {
                    return attribute.Guid;
                }
            }

            return "";
        }

        /// <summary>
        ///     获取一个实体的主键
        /// </summary>
        /// <returns>主键键名称和类型</returns>
        public string[] GetKey()
        {
            return GetKey(EntityExtend.getTableName(entity));
        }

        /// <summary>
        ///     获取一个实体的主键
        /// </summary>
        /// <returns>主键键名称和类型</returns>
        public string[] GetKey(string tableName)
        {
            // Returns the key name and its column type in that order. When no primary-key row is
            // found or the lookup fails, it returns id with type uniqueidentifier.
            var KeyName = new string[2];

            // Only columns whose PKey starts with 'Y' count as keys; with a composite key only one
            // row is used.
            var keyColumn = this.GetEntityByCondition<TableInfoStruc>("TableName='" + (tableName ?? "").Replace("'", "''") + "' and Substring(PKey,1,1)='Y'");
            if (keyColumn != null)
            {
                KeyName[0] = keyColumn.ColName;
                KeyName[1] = keyColumn.CType;
            }
            else
            {
                KeyName[0] = "id";
                KeyName[1] = "uniqueidentifier";
            }

            return KeyName;
        }

        /// <summary>
        /// 执行Sql语句
        /// </summary>
        /// <param name="SqlCommand"></param>
        /// <returns></returns>
        public int RunSqlCommand(string SqlCommand)
        {
            // Uses the entity's own connection and database type when an entity is set; otherwise
            // DbSql uses its default connection.
            if (entity != null)
            {
                var Connect = this.entity.DataContext.DbConnention;
                var Dbtype = this.entity.DataContext.DbType;
                var db = new DbSql(Connect, Dbtype);
                return db.ExecuteSqlTran(SqlCommand);
            }
            else
            {
                var db = new DbSql();
                return db.ExecuteSqlTran(SqlCommand);
            }
        }

        /// <summary>
        /// 执行Sql语句
        /// </summary>
        /// <param name="SqlCommand"></param>
        /// <returns></returns>
        public int RunSqlCommand(string SqlCommand, out string msg)
        {
            msg = "";
            try
            {
                return this.RunSqlCommand(SqlCommand);
            }
            catch (Exception e)
            {
                // On failure this returns -1 and logs the source, the message and the full SQL
                // text through XTrace.
                msg = "信息源:" + e.Source + "\r\n消息:" + e.Message;
                XTrace.WriteLine("-------------------------------SqlCommand Error---------------------------------");
                XTrace.WriteLine(msg);
                XTrace.WriteLine(SqlCommand);
                XTrace.WriteLine("-------------------------------SqlCommand Error---------------------------------");
                return -1;
            }
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="storedProcName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public DataSet RunProcedure(string storedProcName, IDataParameter[] parameters)
        {
            // Both DbSql-based RunProcedure overloads always use the default DbSql connection,
            // never the entity's connection as RunSqlCommand does.
            var db = new DbSql();
            return db.RunProcedure(storedProcName, parameters, true);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="storedProcName"></param>
        /// <param name="parameters"></param>
        /// <param name="rowsAffected"></param>
        /// <returns></returns>
        public object RunProcedure(string storedProcName, IDataParameter[] parameters, out int rowsAffected)
        {
            var db = new DbSql();
            return db.RunProcedureReturnString(storedProcName, parameters, out rowsAffected);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="storeProcName"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public IResultSet RunProcedure(string storeProcName, object[] para)
        {
            IResultSet result = null;
            // The connection name must match the configured entry exactly as spelled,
            // "defualtConnString".
            using (IDb db = DBHelper.CreateDb("defualtConnString"))
            {
                result = db.Exec(storeProcName, para);
            }

            return result;
        }

        #endregion 获取实体列表
    }
}
