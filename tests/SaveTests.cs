/*
 * Tests the write path of BaseBussnies, BaseBussnies<Person>, RuleBLL and EnttityBLL. Insert fills
 * the key, Update and delete act on the entity's key, a conditional delete removes the matching
 * rows, and the out-msg overloads report a failure as false plus the database's message.
 */
using System;
using System.Linq;
using Xunit;

namespace JALDERO.Bussiness.Tests
{
    public class SaveTests : TestDatabase
    {
        [Fact]
        public void BaseBussnies_inserts_updates_and_deletes_an_entity()
        {
            var person = new Person { name = "ann", age = 30 };
            // The BLL works on the same Person object, so the id Insert writes shows on person,
            // and the later change to person.age reaches Update.
            var bll = new BaseBussnies(person);
            Assert.True(bll.Insert());
            Assert.NotEqual(Guid.Empty, person.id);

            person.age = 31;
            Assert.True(bll.Update());
            Assert.Equal(31, bll.GetEntityById<Person>(person.id).age);

            // delete works from the id, so once the row is gone a second delete returns false
            // rather than throwing.
            Assert.True(bll.delete());
            Assert.Null(bll.GetEntityById<Person>(person.id));
            Assert.False(bll.delete());
        }

        [Fact]
        public void BaseBussnies_deletes_by_condition()
        {
            AddPerson("ann", 30);
            AddPerson("bob", 50);
            var bll = new BaseBussnies(new Person());

            // The condition form deletes every row that matches, leaving only ann.
            Assert.True(bll.delete("age > 40"));
            Assert.Equal(new[] { "ann" }, bll.GetEntitys<Person>().Select(p => p.name));
        }

        [Fact]
        public void Out_msg_forms_give_false_and_the_error_message()
        {
            // AddPerson already stored this person, so inserting it again breaks the key's
            // uniqueness. The message comes from the database and contains UNIQUE.
            var person = AddPerson("ann", 30);
            var bll = new BaseBussnies(person);
            string msg;

            Assert.False(bll.Insert(out msg));
            Assert.Contains("UNIQUE", msg);
            Assert.False(bll.Insert(person, out msg));
            Assert.NotEqual("", msg);

            // A successful Update leaves msg as "", not null.
            person.age = 40;
            Assert.True(bll.Update(out msg));
            Assert.Equal("", msg);
            // After the explicit delete, updating the same person finds no row, so Update returns
            // false.
            Assert.True(bll.delete(person, out msg));
            Assert.False(bll.Update(person, out msg));
        }

        [Fact]
        public void RuleBLL_and_EnttityBLL_insert_the_entity_they_were_made_with()
        {
            var person = new Person { name = "ann", age = 30 };

            // RuleBLL and EnttityBLL take the entity in their constructor and insert it with no
            // further arguments.
            Assert.True(new RuleBLL(person).Insert());
            Assert.Equal("ann", new BaseBussnies().GetEntityById<Person>(person.id).name);
            Assert.True(new EnttityBLL(new Person { name = "bob" }).Insert());
        }

        [Fact]
        public void Generic_class_inserts_updates_and_deletes()
        {
            var person = new Person { name = "ann", age = 30 };
            var bll = new BaseBussnies<Person>(person);
            Assert.True(bll.Insert());

            person.age = 31;
            Assert.True(bll.Update());
            Assert.Equal(31, ((Person)bll.GetEntityById(person.id.ToString())).age);

            // The generic class spells it Delete. The condition form removes only bob here, and
            // GetEntityListByCondition("") then returns every remaining row.
            Assert.True(bll.Delete());
            Assert.Null(bll.GetEntityById(person.id.ToString()));

            AddPerson("bob", 50);
            AddPerson("cy", 60);
            Assert.True(bll.Delete("age = 50"));
            Assert.Equal(new[] { "cy" }, bll.GetEntityListByCondition<Person>("").Select(p => p.name));
        }
    }
}
