using System;
using System.Data.Common;
using System.IO;
using JALDERO.DBModule;
using SqlServerStandIn;
using Xunit;

// Every test starts from a new database file, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALDERO.Bussiness.Tests
{
    [Table(TableName = "t_person", Guid = "id")]
    public class Person : BaseEntity
    {
        public Guid id { get; set; }

        public string name { get; set; }

        public int age { get; set; }

        public string create_user { get; set; }
    }

    [Table(TableName = "t_item", Guid = "id")]
    public class Item : BaseEntity
    {
        public int id { get; set; }

        public string name { get; set; }

        public decimal amount { get; set; }
    }

    /// <summary>
    /// Registers the SQL Server stand-in, as a program would, and builds a fresh database from
    /// db/schema.sql and the tables of the test entities through BaseBussnies.RunSqlCommand.
    /// </summary>
    public abstract class TestDatabase
    {
        static TestDatabase()
        {
            DbProviderFactories.RegisterFactory(SqlServerStandInFactory.InvariantName, SqlServerStandInFactory.Instance);
        }

        protected TestDatabase()
        {
            File.Delete("tests.db");
            new BaseBussnies().RunSqlCommand(File.ReadAllText("schema.sql")
                + "create table t_person (id uniqueidentifier primary key, name nvarchar(50), age int, create_user nvarchar(50));"
                + "create table t_item (id int primary key, name nvarchar(50), amount decimal(10,2));"
                + "create table t_note (id uniqueidentifier primary key, title nvarchar(50), qty int, made datetime);"
                + "create table t_log (line nvarchar(200));");
        }

        protected static Person AddPerson(string name, int age)
        {
            var person = new Person { name = name, age = age };
            Assert.True(new BaseBussnies(person).Insert());
            return person;
        }
    }
}
