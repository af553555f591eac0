/*
 * Covers the per-entity settings kept in t_set_entity. bussiness_config picks the class
 * CreateInstance builds, and role_script gives a check that CheckData runs against an entity. A
 * last test checks the data-right condition that keeps a user to the rows they created. Configure
 * stores one row per entity name, so each test sets up only the names it reads.
 */
using System;
using System.Linq;
using JALDERO.DBModule;
using JALDERO.DBModule.Sys;
using Xunit;

namespace JALDERO.Bussiness.Tests
{
    public class RuleTests : TestDatabase
    {
        /// <summary>
        /// Overrides the parameterless CheckData so the tests can tell when a call ends in that
        /// override rather than in a script's message.
        /// </summary>
        private class CheckingBLL : BaseBussnies
        {
            public override string CheckData()
            {
                return "CheckData()";
            }
        }

        /// <summary>
        /// Asserts the insert succeeds, so a test stops at once if its settings row can't be
        /// stored.
        /// </summary>
        private static void Configure(string name, string bussinessConfig, string roleScript)
        {
            Assert.True(new BaseBussnies(new t_set_entity { name = name, bussiness_config = bussinessConfig, role_script = roleScript }).Insert());
        }

        [Fact]
        public void CreateInstance_builds_the_configured_business_class()
        {
            // bussiness_config is given as assembly name, then type name. A type that can't be
            // found (NoSuchBLL) and a name with no row at all (Nothing) both yield a plain
            // BaseBussnies instead of an error.
            Configure("Person", "JALDERO.Bussiness,JALDERO.Bussiness.RuleBLL", null);
            Configure("Item", "JALDERO.Bussiness,JALDERO.Bussiness.NoSuchBLL", null);

            Assert.IsType<RuleBLL>(BaseBussnies.CreateInstance("Person"));
            // CreateBussniess finds the settings by the entity's class name, Person, or by a name
            // passed in.
            Assert.IsType<RuleBLL>(new BaseBussnies(new Person()).CreateBussniess());
            Assert.IsType<RuleBLL>(new BaseBussnies().CreateBussniess("Person"));
            Assert.IsType<BaseBussnies>(BaseBussnies.CreateInstance("Item"));
            Assert.IsType<BaseBussnies>(BaseBussnies.CreateInstance("Nothing"));
        }

        [Fact]
        public void CheckData_runs_the_role_script_of_the_entity()
        {
            // The script is written against e, the checked entity. For an empty name it yields the
            // message the assertions expect.
            Configure("Person", null, "if (e.name == [B][B]) return [B]name is required[B];");
            var bll = BaseBussnies.CreateInstance("Person");
            var nameless = new Person { name = "" };
            var named = new Person { name = "ann" };

#pragma warning disable CS0618
            // CS0618 is switched off because some of these overloads are marked obsolete. The
            // two-argument form runs the script even on CheckingBLL. The one-argument form on
            // CheckingBLL gives its override's text for a named Person and for an Item that has no
            // script.
            Assert.Equal("name is required", bll.CheckData(nameless));
            Assert.Equal("name is required", new CheckingBLL().CheckData(nameless, null));
            Assert.Equal("CheckData()", new CheckingBLL().CheckData(named));
            Assert.Equal("", bll.CheckData(named, new object()));
            Assert.Equal("CheckData()", new CheckingBLL().CheckData(new Item()));
#pragma warning restore CS0618

            // A script that fails at run time does not throw out of CheckData. The returned text
            // carries the script error, which mentions length.
            Configure("Item", null, "return e.nothing.length;");
            Assert.Contains("length", new BaseBussnies().CheckData(new Item(), null));
        }

        [Fact]
        public void CheckData_finds_the_script_of_a_table_known_by_name()
        {
            // A BLL made from a table name finds its script under that name, t_note. qty has not
            // been set yet, so the check fails, and once qty is 1 the result is "".
            Configure("t_note", null, "if (e.qty < 1) return [B]qty must be positive[B];");
            var bll = new BaseBussnies("t_note");

            Assert.Equal("qty must be positive", bll.CheckData(bll.entity, null));
            ((DataTableBaseEntity)bll.entity).GetFieldValueList()["qty"] = 1;
            Assert.Equal("", bll.CheckData(bll.entity, null));
        }

        [Fact]
        public void The_data_right_condition_keeps_a_user_to_its_rows()
        {
            var user = new SysUser { id = Guid.NewGuid() };
            // create_user holds the Guid's text, the same form the condition quotes, so only the
            // row marked with this user's id matches.
            Assert.True(new BaseBussnies(new Person { name = "mine", create_user = user.id.ToString() }).Insert());
            Assert.True(new BaseBussnies(new Person { name = "other", create_user = Guid.NewGuid().ToString() }).Insert());

            // The condition comes back as SQL text and works as-is as the filter for GetEntitys.
            var condition = new BaseBussnies().GetUserFunctionDataRightCondition(user, "Person", Guid.NewGuid());

            Assert.Equal("create_user='" + user.id + "'", condition);
            Assert.Equal(new[] { "mine" }, new BaseBussnies().GetEntitys<Person>(condition).Select(p => p.name));
        }
    }
}
