// A stand-in for SQL Server, which does not run here: an ADO.NET provider over an SQLite file
// (Microsoft.Data.Sqlite) that takes the SQL Server forms the library sends. Before a command runs:
// - a leading "select top N ..." becomes "select ... limit N";
// - a CommandType.StoredProcedure call runs the SQL body stored under that name in the table
//   StandIn_Procedure (name, body); named parameters bind by name, nameless ones to ?1, ?2, ... in
//   order; an unknown name fails as on SQL Server;
// - a Guid parameter is bound as its Guid.ToString() text, the form the library compares ids with.
// A program registers it with DbProviderFactories.RegisterFactory(SqlServerStandInFactory.InvariantName,
// SqlServerStandInFactory.Instance) and names that in its connection string's providerName.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerStandInFactory : DbProviderFactory
    {
        public const string InvariantName = "SqlServerStandIn";

        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new StandInCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }
    }

    public class StandInConnection : SqliteConnection
    {
        /// <summary>
        /// Opens the file and makes sure that the table of stored procedures is there.
        /// </summary>
        public override void Open()
        {
            base.Open();
            using (var cmd = base.CreateCommand())
            {
                cmd.CommandText = "create table if not exists StandIn_Procedure (name text primary key, body text not null)";
                cmd.ExecuteNonQuery();
            }
        }

        public override SqliteCommand CreateCommand()
        {
            return new StandInCommand { Connection = this, Transaction = Transaction };
        }
    }

    public class StandInCommand : SqliteCommand
    {
        private static readonly Regex Top = new Regex(@"^\s*select\s+top\s+(\d+)\s+(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private CommandType _commandType = CommandType.Text;

        public override CommandType CommandType
        {
            get { return _commandType; }
            set { _commandType = value; }
        }

        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            Translate();
            return base.ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            Translate();
            return base.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            Translate();
            return base.ExecuteScalar();
        }

        /// <summary>
        /// Turns the command into the SQLite form; running it again changes nothing more.
        /// </summary>
        private void Translate()
        {
            var nameless = 0;
            foreach (SqliteParameter parameter in Parameters)
            {
                if (string.IsNullOrEmpty(parameter.ParameterName))
                {
                    parameter.ParameterName = "?" + ++nameless;
                }

                if (parameter.Value is Guid)
                {
                    parameter.Value = parameter.Value.ToString();
                }
            }

            if (_commandType == CommandType.StoredProcedure)
            {
                using (var find = new SqliteCommand("select body from StandIn_Procedure where name = @name", Connection, Transaction))
                {
                    find.Parameters.AddWithValue("@name", CommandText);
                    var body = find.ExecuteScalar() as string;
                    if (body == null)
                    {
                        throw new SqliteException("Could not find stored procedure '" + CommandText + "'.", 1);
                    }

                    CommandText = body;
                    _commandType = CommandType.Text;
                }
            }

            var top = Top.Match(CommandText);
            if (top.Success)
            {
                CommandText = "select " + top.Groups[2].Value + " limit " + top.Groups[1].Value;
            }
        }
    }
}
