using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JALDERO.DAL;
using JALDERO.DBModule;

namespace JALDERO.SPL.ORM
{
    /// <summary>
    /// 对象映射: runs SqlComm on DataContext and turns the rows into objects of a type.
    /// </summary>
    public class TObject<T>
    {
        private DataContext _dataContext;

        public TObject(string sql)
        {
            SqlComm = sql;
        }

        public string SqlComm { get; set; }

        /// <summary>
        /// The connection SqlComm runs on, the default one unless set.
        /// </summary>
        public DataContext DataContext
        {
            get { return _dataContext ?? (_dataContext = DataContext.Default); }
            set { _dataContext = value; }
        }

        /// <summary>
        /// Every row as a new TItem.
        /// </summary>
        public IList<TItem> DatatableToObject<TItem>()
        {
            var template = Activator.CreateInstance<TItem>();
            var rows = new DbSql(DataContext.DbConnention, DataContext.DbType).GetDataTable(SqlComm).Rows;
            return rows.Cast<DataRow>().Select(row => (TItem)ObjectMapper.ToObject(row, template, DataContext)).ToList();
        }
    }
}
