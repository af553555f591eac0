using System;
using System.Data.Common;
using System.IO;
using JALDERO.Bussiness;
using JALDERO.DBModule;
using JALDERO.DBModule.Sys;
using SqlServerStandIn;

namespace Example
{
    /// <summary>
    /// What a program does to start the library: it registers the provider that its config file
    /// names (here the SQL Server stand-in), creates the database when it is new, then uses it.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            DbProviderFactories.RegisterFactory(SqlServerStandInFactory.InvariantName, SqlServerStandInFactory.Instance);

            var database = (string)new DbConnectionStringBuilder { ConnectionString = DataContext.Default.DbConnention }["Data Source"];
            if (!File.Exists(database))
            {
                new BaseBussnies().RunSqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
            }

            var entity = new t_set_entity { name = "example", table_name = "t_set_entity", key_field = "id" };
            new BaseBussnies(entity).Insert();
            var saved = new BaseBussnies().GetEntityById<t_set_entity>(entity.id);
            Console.WriteLine("saved " + saved.name + " as " + saved.id);
            Console.WriteLine("sequence number " + IDMaker.GetSequenceStr("example"));
        }
    }
}
