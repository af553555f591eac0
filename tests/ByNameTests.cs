/*
 * Exercises BaseBussnies built from a table name alone, where the entity is a DataTableBaseEntity
 * whose values sit in a dictionary keyed by column name. The tests write into that dictionary and
 * expect Insert, Update, GetEntityById, GetEntitys and delete to work from it. They also check how
 * key columns and their types are reported for listed and unlisted tables, and which connection a
 * named table gets. Last, they read a table's column structure, turn it into a typed DataTable,
 * and fill a single row from JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JALDERO.DBModule;
using JALDERO.DBModule.Sys;
using Xunit;

namespace JALDERO.Bussiness.Tests
{
    public class ByNameTests : TestDatabase
    {
        /// <summary>
        /// The cast only holds for a BaseBussnies whose entity is a DataTableBaseEntity. The tests
        /// write into the dictionary it returns and expect Insert and Update to pick those values
        /// up.
        /// </summary>
        private static Dictionary<string, object> Fields(BaseBussnies bll)
        {
            return ((DataTableBaseEntity)bll.entity).GetFieldValueList();
        }

        [Fact]
        public void Saves_and_finds_rows_of_a_table_known_by_name()
        {
            var bll = new BaseBussnies("t_note");
            // The keys come back in the table's column order, with id first.
            Assert.Equal(new[] { "id", "title", "qty", "made" }, Fields(bll).Keys);
            Fields(bll)["title"] = "first";
            Fields(bll)["qty"] = 2;
            // Insert is expected to fill the key column itself: id was never set, yet it comes
            // back as a non-empty Guid.
            Assert.True(bll.Insert());
            var id = (Guid)Fields(bll)["id"];
            Assert.NotEqual(Guid.Empty, id);

            // Update finds the row by the id that Insert left in the dictionary, so qty reads back
            // as 3 while title stays "first".
            Fields(bll)["qty"] = 3;
            Assert.True(bll.Update());
            var found = (DataTableBaseEntity)bll.GetEntityById(id.ToString());
            Assert.Equal("first", found.GetFieldValueList()["title"]);
            Assert.Equal(3, found.GetFieldValueList()["qty"]);
            Assert.Equal(id, found.GetFieldValueList()["id"]);
            Assert.Equal("t_note", found.GetTableName());

            // GetEntitys with no condition lists every row of t_note, so after one insert the test
            // expects exactly one row. delete then removes the row whose id is in the dictionary.
            Assert.Single(bll.GetEntitys());
            Assert.True(bll.delete());
            Assert.Empty(bll.GetEntitys());
        }

        [Fact]
        public void Keys_of_a_table_known_by_name()
        {
            var bll = new BaseBussnies("t_note");
            Assert.True(bll.Insert());

            Assert.Equal("id", bll.GetKeyField());
            // A DataTableBaseEntity with only TableName set must report the same key field as one
            // built from the table name.
            Assert.Equal("id", new BaseBussnies(new DataTableBaseEntity { TableName = "t_note" }).GetKeyField());
            Assert.Equal(new[] { "id", "uniqueidentifier" }, bll.GetKey());
            Assert.Equal(new[] { "id", "INT" }, bll.GetKey("t_item"));
            Assert.Equal(new[] { "id", "uniqueidentifier" }, bll.GetKey("t_log"));
            Assert.Equal("id", bll.GetTableKey("t_note"));
            // For t_log, GetKey reports the key as "id" while GetTableKey gives "ID", so the two
            // calls can differ in case for the same table.
            Assert.Equal("ID", bll.GetTableKey("t_log"));
            Assert.Equal("id", bll.entity.getKey());
            Assert.Equal(Fields(bll)["id"], bll.entity.GetKeyFieldValue());

            // A table that V_TableInfoStruc does not list takes its key from t_set_entity, else "id".
            var elsewhere = new BaseBussnies(new DataTableBaseEntity { TableName = "t_elsewhere" });
            // Before t_set_entity has a row for t_elsewhere, GetKeyField falls back to "id". Once
            // the next line stores key_field "code", the same instance answers "code", so the key
            // is looked up again on each call rather than kept.
            Assert.Equal("id", elsewhere.GetKeyField());
            Assert.True(new BaseBussnies(new t_set_entity { name = "elsewhere", table_name = "t_elsewhere", key_field = "code" }).Insert());
            Assert.Equal("code", elsewhere.GetKeyField());
            Assert.Null(elsewhere.Order);
        }

        [Fact]
        public void A_table_known_by_name_uses_the_connection_of_that_name()
        {
            // The connection is chosen by table name when the BaseBussnies is built, so two names
            // can reach two different database files in one process.
            Assert.Equal("Data Source=other.db;Pooling=False", new BaseBussnies("t_other").entity.DataContext.DbConnention);
            Assert.Equal("Data Source=tests.db;Pooling=False", new BaseBussnies("t_note").entity.DataContext.DbConnention);
        }

        [Fact]
        public void Reads_the_structure_of_a_table()
        {
            var bll = new BaseBussnies();
            // GetTableInfoStruc returns one entry per column in table order, with the SQL type
            // text as stored (for example nvarchar(50)). PKey is "Y" only for the key column.
            var columns = bll.GetTableInfoStruc("t_note");
            Assert.Equal(new[] { "id", "title", "qty", "made" }, columns.Select(c => c.ColName));
            Assert.Equal(new[] { "uniqueidentifier", "nvarchar(50)", "INT", "datetime" }, columns.Select(c => c.CType));
            Assert.Equal(new[] { "Y", "N", "N", "N" }, columns.Select(c => c.PKey));

            // CreateDataTable maps those type names to CLR types: uniqueidentifier to Guid,
            // nvarchar(50) to string, INT to int and datetime to DateTime.
            var table = bll.CreateDataTable("t_note");
            Assert.Equal(new[] { typeof(Guid), typeof(string), typeof(int), typeof(DateTime) }, table.Columns.Cast<DataColumn>().Select(c => c.DataType));
            IList<TableInfoStruc> structure;
            // The out overload also hands back the structure list the table was built from; index
            // 2 is qty, matching the column order.
            Assert.Equal(4, bll.CreateDataTable("t_note", out structure).Columns.Count);
            Assert.Equal("qty", structure[2].ColName);

            // GetSingleRowDT parses the JSON object into one row by column name and converts each
            // value to its column's type. The date text becomes a DateTime and 5 stays an int,
            // while id, absent from the JSON, is left DBNull.
            var row = bll.GetSingleRowDT("t_note", "{\"title\":\"first\",\"qty\":5,\"made\":\"2026-01-02\"}").Rows.Cast<DataRow>().Single();
            Assert.Equal("first", row["title"]);
            Assert.Equal(5, row["qty"]);
            Assert.Equal(new DateTime(2026, 1, 2), row["made"]);
            Assert.Equal(DBNull.Value, row["id"]);
        }
    }
}
