/*
 * Covers the DataTable, XML, ordering, paging, counting, summing and raw-SQL members of
 * BaseBussnies and BaseBussnies<Person>. List and page queries read the instance settings Order,
 * Desc, iTop, PageSize and PageIndex, so one configured instance shapes every later call on it.
 * Further tests expect failing SQL to return -1 with a message and keep none of its changes. They
 * also check the entity helpers that read the Table attribute and key, and the insert SQL built
 * from them.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using JALDERO.DBModule;
using Xunit;

namespace JALDERO.Bussiness.Tests
{
    public class TableTests : TestDatabase
    {
        [Fact]
        public void Reads_rows_into_data_tables_and_xml()
        {
            AddPerson("ann", 30);
            AddPerson("bob", 50);
            var bll = new BaseBussnies(new Person());
            var generic = new BaseBussnies<Person>(new Person());

            // These members return DataTables instead of entities, from full SQL, from a condition
            // or from a whole table.
            Assert.Equal("bob", bll.GetDataBySqlComm("select * from t_person where age > 40").Rows[0]["name"]);
            Assert.Equal("bob", generic.GetDataBySqlComm("select * from t_person where age > 40").Rows[0]["name"]);
            Assert.Equal("bob", generic.GetDataTableBySqlComm("select * from t_person where age > 40").Rows[0]["name"]);
            Assert.Equal("ann", generic.GetDataTableByCondition("age < 40").Rows[0]["name"]);
            Assert.Equal(2, bll.GetDTByTable("t_person").Rows.Count);
            Assert.Equal(2, generic.GetDTByTable("t_person").Rows.Count);

            // GetDTStuceByTable returns the table's columns in table order, with no rows.
            var structure = bll.GetDTStuceByTable("t_person");
            Assert.Empty(structure.Rows);
            Assert.Equal(new[] { "id", "name", "age", "create_user" }, structure.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(4, generic.GetDTStuceByTable("t_person").Columns.Count);

            // BuildXmlFile returns a select's rows as XML text, with each value in an element
            // named after its column.
            var xml = bll.BuildXmlFile("select name from t_person order by name");
            Assert.Contains("<name>ann</name>", xml);
            Assert.Contains("<name>bob</name>", xml);
        }

        [Fact]
        public void List_queries_read_Order_Desc_and_iTop()
        {
            // People are added out of age order, so the asserted order can only come from Order.
            AddPerson("bob", 50);
            AddPerson("ann", 30);
            AddPerson("cy", 40);
            // Order names the sort column, and Desc set to "Yes" reverses it.
            var bll = new BaseBussnies(new Person()) { Order = "age" };
            var generic = new BaseBussnies<Person>(new Person()) { Order = "age", Desc = "Yes" };

            Assert.Equal(new[] { "ann", "cy", "bob" }, bll.GetEntitys().Cast<Person>().Select(p => p.name));
            Assert.Equal(new[] { "ann", "cy", "bob" }, bll.GetEntitys<Person>().Select(p => p.name));
            Assert.Equal(new[] { "bob", "cy", "ann" }, generic.GetEntityListByCondition<Person>("").Select(p => p.name));
            Assert.Equal(new[] { "bob", "cy", "ann" }, generic.GetEntitysByCondition("1=1").Cast<Person>().Select(p => p.name));

            // iTop keeps the first N rows after sorting. It also limits GetDataTableBySqlComm's
            // raw select to 2 rows.
            bll.iTop = 2;
            generic.iTop = 2;
            Assert.Equal(new[] { "ann", "cy" }, bll.GetEntitys<Person>().Select(p => p.name));
            Assert.Equal(new[] { "bob", "cy" }, generic.GetEntityListByCondition<Person>("").Select(p => p.name));
            Assert.Equal(2, generic.GetDataTableBySqlComm("select * from t_person").Rows.Count);
        }

        [Fact]
        public void Pages_read_PageSize_PageIndex_and_Order()
        {
            // The names are added out of order and all with the same age, so only Order decides
            // where each lands.
            foreach (var name in new[] { "e", "a", "d", "b", "c" })
            {
                AddPerson(name, 20);
            }

            // PageIndex counts from 1. With PageSize 2 and order by name, page 2 of a–e is c and
            // d, and with a left out by the condition, page 2 of b–e is d and e.
            var bll = new BaseBussnies(new Person()) { Order = "name", PageSize = 2, PageIndex = 2 };
            var generic = new BaseBussnies<Person>(new Person()) { Order = "name", PageSize = 2, PageIndex = 2 };

            Assert.Equal(new[] { "c", "d" }, bll.GetEntitysSplitPage("").Cast<Person>().Select(p => p.name));
            Assert.Equal(new[] { "d", "e" }, bll.GetEntitysSplitPage("name <> 'a'").Cast<Person>().Select(p => p.name));
            Assert.Equal(new[] { "c", "d" }, bll.GetEntitysSplitPage().Cast<Person>().Select(p => p.name));
            Assert.Equal(new[] { "c", "d" }, bll.GetDataTableSplitPage("").Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal(new[] { "c", "d" }, generic.GetEntitysSplitPage("").Cast<Person>().Select(p => p.name));
            Assert.Equal(new[] { "c", "d" }, generic.GetDataTableSplitPage("").Rows.Cast<DataRow>().Select(r => r["name"]));

            // Desc with page 1 gives the two last names, e then d.
            bll.Desc = "Yes";
            bll.PageIndex = 1;
            Assert.Equal(new[] { "e", "d" }, bll.GetEntitysSplitPage().Cast<Person>().Select(p => p.name));

            // With no Order, a page is in the order of the key, or of id descending where there is no key.
            var byKey = bll.GetEntitys<Person>().OrderBy(p => p.id.ToString(), StringComparer.Ordinal).Select(p => p.name).ToList();
            // The expected page comes from sorting every id as text with an ordinal comparison and
            // skipping the first two. The test expects the database's own ordering of the key to
            // match.
            var secondPage = byKey.Skip(2).Take(2).ToList();
            // Fresh instances for each assertion keep any Order or Desc from carrying over.
            Func<BaseBussnies> plain = () => new BaseBussnies(new Person()) { PageSize = 2, PageIndex = 2 };
            Func<BaseBussnies<Person>> plainGeneric = () => new BaseBussnies<Person>(new Person()) { PageSize = 2, PageIndex = 2 };
            Assert.Equal(secondPage, plain().GetEntitysSplitPage("").Cast<Person>().Select(p => p.name));
            Assert.Equal(secondPage, plain().GetEntitysSplitPage().Cast<Person>().Select(p => p.name));
            Assert.Equal(secondPage, plain().GetDataTableSplitPage("").Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal(secondPage, plainGeneric().GetEntitysSplitPage("").Cast<Person>().Select(p => p.name));
            Assert.Equal(secondPage, plainGeneric().GetDataTableSplitPage("").Rows.Cast<DataRow>().Select(r => r["name"]));
            // Reversing the key order and taking two gives page 1 of a type with no key, which the
            // test expects to be ordered by id descending.
            var byIdDesc = Enumerable.Reverse(byKey).Take(2);
            Assert.Equal(byIdDesc, new BaseBussnies(new Keyless()) { PageSize = 2, PageIndex = 1 }.GetDataTableSplitPage("").Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal(byIdDesc, new BaseBussnies<Keyless>(new Keyless()) { PageSize = 2, PageIndex = 1 }.GetDataTableSplitPage("").Rows.Cast<DataRow>().Select(r => r["name"]));
        }

        /// <summary>
        /// Keyless maps to t_person but declares no key property.
        /// </summary>
        [Table(TableName = "t_person")]
        public class Keyless : BaseEntity
        {
        }

        [Fact]
        public void Counts_sums_and_runs_sql()
        {
            AddPerson("ann", 30);
            AddPerson("bob", 50);
            var generic = new BaseBussnies<Person>(new Person());

            // GetRowCount counts the rows that match the condition. An instance made without an
            // entity counts the same table, so the type argument alone picks t_person.
            Assert.Equal(1, generic.GetRowCount("age > 40"));
            Assert.Equal(1, new BaseBussnies<Person>().GetRowCount("age > 40"));
            // GetSum returns a Person whose age holds the column's total: 30 + 50 = 80, and after
            // two updates that each add 1 to both rows, 84.
            Assert.Equal(80, ((Person)generic.GetSum(new[] { "age" }, "1=1")).age);
            // RunSqlCommand returns the number of rows the statement changed, 2 for each update.
            Assert.Equal(2, generic.RunSqlCommand("update t_person set age = age + 1"));
            Assert.Equal(2, new BaseBussnies().RunSqlCommand("update t_person set age = age + 1"));
            Assert.Equal(84, ((Person)generic.GetSum(new[] { "age" }, "1=1")).age);
        }

        [Fact]
        public void Bad_sql_gives_minus_one_the_message_and_a_trace()
        {
            // Console output is captured so the trace can be checked, and it is restored in the
            // finally block even if an assertion fails.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            string msg;
            try
            {
                // The batch inserts into t_log and then fails on the update. The call returns -1,
                // puts the error in msg and writes the failing SQL to the console.
                Assert.Equal(-1, new BaseBussnies().RunSqlCommand("insert into t_log values ('x'); update no_such_table set a = 1", out msg));
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("no such table: no_such_table", msg);
            Assert.Contains("update no_such_table set a = 1", output.ToString());
            // t_log is still empty, so the insert that ran before the failure was not kept. A lone
            // valid insert then returns 1 with msg "".
            Assert.Equal(0, new BaseBussnies().GetDTByTable("t_log").Rows.Count);
            Assert.Equal(1, new BaseBussnies().RunSqlCommand("insert into t_log values ('x')", out msg));
            Assert.Equal("", msg);
        }

        [Fact]
        public void Entity_helpers_read_the_table_attribute_and_key()
        {
            var person = AddPerson("ann", 30);
            var item = new Item { id = 7 };

            // getKey and getTableName come from Person's key and Table attribute. getGuid returns
            // the key value in its own type, the int 7 for Item and a Guid for Person.
            Assert.Equal("id", person.getKey());
            Assert.Equal("t_person", person.getTableName());
            Assert.Equal(7, item.getGuid());
            Assert.Equal(person.id, person.getGuid());
            Assert.Equal(person.id, person.GetKeyFieldValue());
            // GetSqlCommand builds a parameterised insert with bracketed column names in the
            // class's property order and one @-parameter per column. The generic class gives the
            // same text for Item.
            Assert.Equal("insert into t_person ([id],[name],[age],[create_user]) values (@id,@name,@age,@create_user)", new BaseBussnies().GetSqlCommand(person));
            Assert.Equal(new BaseBussnies().GetSqlCommand(item), new BaseBussnies<Item>().GetSqlCommand(item));
        }
    }
}
