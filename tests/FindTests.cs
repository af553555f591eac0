/*
 * Checks the find methods of BaseBussnies and BaseBussnies<Person>: by id, by condition and by
 * full SQL, each in an object-returning and a typed form, and expects every form to find the same
 * rows. People are added through AddPerson and an Item row is inserted directly. Lookups then go
 * by a Guid id, an int id, a WHERE fragment or a whole select statement.
 */
using System.Linq;
using JALDERO.DBModule;
using Xunit;

namespace JALDERO.Bussiness.Tests
{
    public class FindTests : TestDatabase
    {
        [Fact]
        public void Finds_an_entity_by_id_in_each_form()
        {
            // AddPerson returns the stored Person, and the id lookups below reuse its id.
            var ann = AddPerson("ann", 30);
            // Item has an int key, 7, so GetEntityById<Item>(7) shows the typed lookup works with
            // a non-Guid key and reads back the decimal amount.
            var item = new Item { id = 7, name = "pen", amount = 2.5m };
            Assert.True(new BaseBussnies(item).Insert());
            // An empty Person is enough to point these instances at the person table for every
            // lookup below.
            var bll = new BaseBussnies(new Person());
            var generic = new BaseBussnies<Person>(new Person());

            Assert.Equal("ann", ((Person)bll.GetEntityById(ann.id.ToString())).name);
            // An empty id string gives null rather than an error.
            Assert.Null(bll.GetEntityById(""));
            Assert.Equal(ann.id, bll.GetEntityById<Person>(ann.id).id);
            Assert.Equal(2.5m, bll.GetEntityById<Item>(7).amount);
            Assert.Equal("ann", ((Person)generic.GetEntityById(ann.id.ToString())).name);
            Assert.Equal(30, generic.GetEntityById<Person>(ann.id).age);
            Assert.Equal("pen", new BaseBussnies<Item>(new Item()).GetEntityById<Item>(7).name);
        }

        [Fact]
        public void Finds_entities_by_condition()
        {
            AddPerson("ann", 30);
            AddPerson("bob", 50);
            var bll = new BaseBussnies(new Person());
            var generic = new BaseBussnies<Person>(new Person());

            // The condition is a WHERE fragment without the keyword, and the single-entity forms
            // return the one matching row.
            Assert.Equal("bob", ((Person)bll.GetEntityByCondition("age > 40")).name);
            Assert.Equal("bob", bll.GetEntityByCondition<Person>("age > 40").name);
            Assert.Equal("bob", ((Person)generic.GetEntityByCondition("age > 40")).name);
            Assert.Equal("bob", generic.GetEntityByCondition<Person>("age > 40").name);
            // GetEntitys with no argument returns every row, and a condition filters them.
            // GetEntitys<Person>("") treats the empty condition as no filter.
            Assert.Equal(2, bll.GetEntitys().Count);
            Assert.Equal("ann", ((Person)bll.GetEntitys("age < 40").Single()).name);
            Assert.Equal(2, bll.GetEntitys<Person>("").Count);
            Assert.Equal("ann", bll.GetEntitys<Person>("age < 40").Single().name);
            Assert.Equal("bob", ((Person)bll.GetEntitysByCondition("age > 40").Single()).name);
            Assert.Equal("bob", ((Person)generic.GetEntitysByCondition("age > 40").Single()).name);
            // The generic class offers the same search under the name GetEntityListByCondition.
            Assert.Equal("ann", generic.GetEntityListByCondition<Person>("age < 40").Single().name);
        }

        [Fact]
        public void Finds_entities_by_sql_and_by_ids()
        {
            var ann = AddPerson("ann", 30);
            var bob = AddPerson("bob", 50);
            var bll = new BaseBussnies(new Person());
            var generic = new BaseBussnies<Person>(new Person());
            const string sql = "select * from t_person where age > 40";

            // The SqlComm forms take a whole select statement. A statement that matches nothing
            // gives null from the single form, as the next assertions show.
            Assert.Equal("bob", ((Person)bll.GetEntityBySqlComm(sql)).name);
            Assert.Equal("bob", bll.GetEntityBySqlComm<Person>(sql).name);
            Assert.Null(bll.GetEntityBySqlComm<Person>("select * from t_person where age > 99"));
            Assert.Equal("bob", ((Person)generic.GetEntityBySqlComm(sql)).name);
            Assert.Equal("bob", generic.GetEntityBySqlComm<Person>(sql).name);
            Assert.Equal("bob", ((Person)bll.GetEntitysBySqlComm(sql).Single()).name);
            Assert.Equal("bob", bll.GetEntitysBySqlComm<Person>(sql).Single().name);
            Assert.Equal("bob", ((Person)generic.GetEntitysBySqlComm(sql).Single()).name);
            Assert.Equal("bob", generic.GetEntitysBySqlComm<Person>(sql).Single().name);

            // GetEntitysByIds takes the ids as strings, and the test expects the rows back in the
            // asserted order, ann then bob.
            var found = bll.GetEntitysByIds(new[] { ann.id.ToString(), bob.id.ToString() });
            Assert.Equal(new[] { "ann", "bob" }, found.Cast<Person>().Select(p => p.name));
        }
    }
}
