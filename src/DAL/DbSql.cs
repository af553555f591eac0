using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using JALDERO.DBModule;

namespace JALDERO.DAL
{
    /// <summary>
    /// 数据访问: runs SQL on one connection, through the DbProviderFactory registered under the
    /// connection's DbType.
    /// </summary>
    public class DbSql
    {
        private readonly string _connection;

        private readonly string _dbType;

        /// <summary>
        /// On the default connection.
        /// </summary>
        public DbSql()
        {
            var dataContext = DataContext.Default;
            _connection = dataContext.DbConnention;
            _dbType = dataContext.DbType;
        }

        public DbSql(string conn, string dbType)
        {
            _connection = conn;
            _dbType = dbType;
        }

        /// <summary>
        /// Runs the SQL in a transaction and returns the rows it changed; on an error the
        /// transaction is rolled back and the error thrown.
        /// </summary>
        public int ExecuteSqlTran(string sql)
        {
            using (var conn = Open())
            using (var tran = conn.BeginTransaction())
            using (var cmd = CreateCommand(conn, sql))
            {
                cmd.Transaction = tran;
                try
                {
                    var rows = cmd.ExecuteNonQuery();
                    tran.Commit();
                    return rows;
                }
                catch
                {
                    tran.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs the SQL, with any values bound to the parameters of those names, and returns the rows
        /// it changed.
        /// </summary>
        public int RunSqlCommand(string sql, IDictionary<string, object> values = null)
        {
            using (var conn = Open())
            using (var cmd = CreateCommand(conn, sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The rows the query returns, with the values bound to the parameters of those names.
        /// </summary>
        public DataTable GetDataTable(string sql, IDictionary<string, object> values = null)
        {
            using (var conn = Open())
            using (var cmd = CreateCommand(conn, sql, values))
            using (var reader = cmd.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// select count(*) of the table where the condition holds.
        /// </summary>
        public int GetRowCount(string tableName, string condition)
        {
            using (var conn = Open())
            using (var cmd = CreateCommand(conn, "select count(*) from " + tableName + " where " + condition))
            {
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// The result sets the stored procedure returns; with useTransaction it runs in a transaction
        /// that is committed when it succeeds.
        /// </summary>
        public DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, bool useTransaction)
        {
            using (var conn = Open())
            using (var tran = useTransaction ? conn.BeginTransaction() : null)
            using (var cmd = CreateProcedureCommand(conn, storedProcName, parameters))
            {
                cmd.Transaction = tran;
                var result = Fill(cmd);
                if (tran != null)
                {
                    tran.Commit();
                }

                return result;
            }
        }

        /// <summary>
        /// The first value the stored procedure returns, as text (null when it returns none), and the
        /// rows it changed.
        /// </summary>
        public string RunProcedureReturnString(string storedProcName, IDataParameter[] parameters, out int rowsAffected)
        {
            using (var conn = Open())
            using (var cmd = CreateProcedureCommand(conn, storedProcName, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                string result = null;
                if (reader.Read() && !reader.IsDBNull(0))
                {
                    result = reader.GetValue(0).ToString();
                }

                while (reader.NextResult())
                {
                }

                reader.Close();
                rowsAffected = reader.RecordsAffected;
                return result;
            }
        }

        /// <summary>
        /// Every result set that the command returns, one table each.
        /// </summary>
        private static DataSet Fill(DbCommand cmd)
        {
            var result = new DataSet();
            using (var reader = cmd.ExecuteReader())
            {
                while (!reader.IsClosed)
                {
                    var table = new DataTable();
                    table.Load(reader);
                    result.Tables.Add(table);
                }
            }

            return result;
        }

        private DbConnection Open()
        {
            var conn = DbProviderFactories.GetFactory(_dbType).CreateConnection();
            conn.ConnectionString = _connection;
            conn.Open();
            return conn;
        }

        private static DbCommand CreateCommand(DbConnection conn, string sql, IDictionary<string, object> values = null)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            foreach (var value in values ?? new Dictionary<string, object>())
            {
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = value.Key;
                parameter.Value = value.Value ?? DBNull.Value;
                cmd.Parameters.Add(parameter);
            }

            return cmd;
        }

        private static DbCommand CreateProcedureCommand(DbConnection conn, string storedProcName, IDataParameter[] parameters)
        {
            var cmd = CreateCommand(conn, storedProcName);
            cmd.CommandType = CommandType.StoredProcedure;
            foreach (var parameter in parameters ?? new IDataParameter[0])
            {
                cmd.Parameters.Add(parameter);
            }

            return cmd;
        }
    }
}
