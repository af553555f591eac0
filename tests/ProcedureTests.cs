/*
 * Runs the RunProcedure overloads against procedures whose SQL bodies the constructor inserts into
 * StandIn_Procedure. The connection reads a stored-procedure command's text from that table, and
 * each test checks rows, a first value with a changed-row count, positional binding, or the error
 * for an unknown name.
 */
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

namespace JALDERO.Bussiness.Tests
{
    public class ProcedureTests : TestDatabase
    {
        public ProcedureTests()
        {
            // xUnit builds a new instance for each fact, so every test starts with ann (30), bob
            // (50) and three procedures. p_older takes a named @age, p_birthday updates and then
            // selects, and p_between uses positional ?1 and ?2.
            AddPerson("ann", 30);
            AddPerson("bob", 50);
            new BaseBussnies().RunSqlCommand(
                "insert into StandIn_Procedure (name, body) values "
                + "('p_older', 'select name from t_person where age > @age order by name'),"
                + "('p_birthday', 'update t_person set age = age + 1; select name from t_person order by name'),"
                + "('p_between', 'select name from t_person where age > ?1 and age < ?2')");
        }

        [Fact]
        public void RunProcedure_returns_the_rows_it_selects()
        {
            // Only rows with age over 40 come back, so bob alone.
            var result = new BaseBussnies().RunProcedure("p_older", new IDataParameter[] { new SqliteParameter("@age", 40) });

            Assert.Equal(new object[] { "bob" }, result.Tables[0].Rows.Cast<DataRow>().Select(r => r["name"]));
        }

        [Fact]
        public void RunProcedure_returns_the_first_value_and_the_rows_it_changed()
        {
            int rowsAffected;
            // This overload returns the first value of the selected rows, "ann" when ordered by
            // name, and reports 2 rows changed by the update that runs before the select.
            var result = new BaseBussnies().RunProcedure("p_birthday", new IDataParameter[0], out rowsAffected);

            Assert.Equal("ann", result);
            Assert.Equal(2, rowsAffected);
        }

        [Fact]
        public void RunProcedure_binds_values_in_order()
        {
            // The object[] overload binds by position, 20 to ?1 and 40 to ?2, leaving only ann at
            // 30. Its result exposes its rows through a Table property.
            var result = new BaseBussnies().RunProcedure("p_between", new object[] { 20, 40 });

            Assert.Equal(new object[] { "ann" }, result.Table.Rows.Cast<DataRow>().Select(r => r["name"]));
        }

        [Fact]
        public void An_unknown_procedure_is_an_error()
        {
            // A name with no row in StandIn_Procedure fails with a DbException from both the
            // parameter-array and the object-array overloads.
            Assert.ThrowsAny<DbException>(() => new BaseBussnies().RunProcedure("p_none", new IDataParameter[0]));
            Assert.ThrowsAny<DbException>(() => new BaseBussnies().RunProcedure("p_none", new object[0]));
        }
    }
}
