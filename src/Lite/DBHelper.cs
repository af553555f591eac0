using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using JALDERO.DAL;
using JALDERO.DBModule;

namespace JALDERO.Lite
{
    /// <summary>
    /// A database to run stored procedures on.
    /// </summary>
    public interface IDb : IDisposable
    {
        /// <summary>
        /// Runs the stored procedure with the values bound in order, as nameless parameters.
        /// </summary>
        IResultSet Exec(string procName, object[] values);
    }

    /// <summary>
    /// What a stored procedure returned.
    /// </summary>
    public interface IResultSet
    {
        /// <summary>
        /// The rows it returned.
        /// </summary>
        DataTable Table { get; }
    }

    /// <summary>
    /// 数据库帮助
    /// </summary>
    public static class DBHelper
    {
        /// <summary>
        /// The database of the config file's connection string of that name.
        /// </summary>
        public static IDb CreateDb(string connStringName)
        {
            var dataContext = DataContext.FromConfig(connStringName);
            if (dataContext == null)
            {
                throw new ArgumentException("The config file has no connection string named '" + connStringName + "'.");
            }

            return new Db(dataContext);
        }

        private class Db : IDb
        {
            private readonly DataContext _dataContext;

            public Db(DataContext dataContext)
            {
                _dataContext = dataContext;
            }

            public IResultSet Exec(string procName, object[] values)
            {
                var factory = DbProviderFactories.GetFactory(_dataContext.DbType);
                var parameters = (values ?? new object[0]).Select(value =>
                {
                    var parameter = factory.CreateParameter();
                    parameter.Value = value ?? DBNull.Value;
                    return (IDataParameter)parameter;
                }).ToArray();
                var result = new DbSql(_dataContext.DbConnention, _dataContext.DbType).RunProcedure(procName, parameters, false);
                return new ResultSet(result.Tables.Count == 0 ? new DataTable() : result.Tables[0]);
            }

            public void Dispose()
            {
            }
        }

        private class ResultSet : IResultSet
        {
            public ResultSet(DataTable table)
            {
                Table = table;
            }

            public DataTable Table { get; private set; }
        }
    }
}
