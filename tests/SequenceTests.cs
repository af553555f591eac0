/*
 * Checks the numbering kept in t_sys_sequence rows. IDMaker and InternalIDMaker hand out the next
 * number for a name, store it back as cur_num and create the row on first use. They also pad
 * numbers with zeros, put a prefix and suffix around them, go back to start_num past max_num, and
 * restart a date sequence each new day. Stored reads a row back and Store seeds one, so a test can
 * start a sequence in a chosen state.
 */
using System;
using System.Collections.Generic;
using JALDERO.DBModule.Sys;
using Xunit;

namespace JALDERO.Bussiness.Tests
{
    public class SequenceTests : TestDatabase
    {
        /// <summary>
        /// Taken once from the local clock in yyyyMMdd, the form the date sequences put into their
        /// numbers.
        /// </summary>
        private static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

        /// <summary>
        /// The condition is built by joining the name into the SQL, and the names used here are
        /// single plain letters.
        /// </summary>
        private static t_sys_sequence Stored(string name)
        {
            return new BaseBussnies().GetEntityByCondition<t_sys_sequence>("name='" + name + "'");
        }

        private static void Store(t_sys_sequence sequence)
        {
            Assert.True(new BaseBussnies(sequence).Insert());
        }

        [Fact]
        public void IDMaker_numbers_start_at_1_and_go_on_from_the_stored_one()
        {
            // A name with no row starts at 1 and each call adds 1. The form with "normal" goes on
            // with the same row, leaving cur_num at 3.
            Assert.Equal(1, IDMaker.GetSequenceNum("a"));
            Assert.Equal(2, IDMaker.GetSequenceNum("a"));
            Assert.Equal(3, IDMaker.GetSequenceNum("a", "normal"));
            Assert.Equal(3, Stored("a").cur_num);

            // The prefix and suffix given on first use are saved in the new row as pre_position
            // and post_postion.
            Assert.Equal(1, IDMaker.GetSequenceNum("b", "normal", "P", "S"));
            Assert.Equal("P", Stored("b").pre_position);
            Assert.Equal("S", Stored("b").post_postion);
            Assert.Equal(2, IDMaker.GetSequenceNum("b", "normal", "P", "S"));
        }

        [Fact]
        public void IDMaker_formats_normal_and_date_numbers()
        {
            // A normal sequence is padded to nine digits, with the prefix and suffix around it.
            // The first call gives P000000001S, and the next, with Q and an empty suffix, gives
            // Q000000002.
            Assert.Equal("P000000001S", IDMaker.GetFormatSequence("a", "P", "S"));
            Assert.Equal("Q000000002", IDMaker.GetFormatSequence("a", "Q", ""));
            Assert.Equal("000000003", IDMaker.GetSequenceStr("a"));
            // Without affixes only the padded number comes back. In this test b has no row yet, so
            // it starts at 1.
            Assert.Equal("000000001", IDMaker.GetSequenceStr("b", "normal"));

            // A date sequence puts the day between the prefix and the number and pads the number
            // to four digits. That four is the num_length saved in its new row.
            Assert.Equal("P" + Today + "0001S", IDMaker.GetSequenceStr("d", "date", "P", "S"));
            Assert.Equal("P" + Today + "0002S", IDMaker.GetSequenceStr("d", "date", "P", "S"));
            Assert.Equal(4, Stored("d").num_length);
        }

        [Fact]
        public void InternalIDMaker_formats_with_stored_affixes_and_takes_loaded_rows()
        {
            // This call creates a with affixes A and Z. InternalIDMaker.GetSequenceStr takes no
            // affixes and uses the stored ones, while GetFormatSequence's own X and empty suffix
            // take their place.
            IDMaker.GetSequenceNum("a", "normal", "A", "Z");
            Assert.Equal("A000000002Z", InternalIDMaker.GetSequenceStr("a"));
            Assert.Equal("X000000003", InternalIDMaker.GetFormatSequence("a", "X", ""));
            Assert.Equal("X" + Today + "0001", InternalIDMaker.GetFormatSequence("d", "date", "X", ""));

            // Given an empty list, InternalIDMaker treats n as new and returns 1. Given the row it
            // created, loaded through GetEntitys, it returns 2 and stores it.
            Assert.Equal(1, InternalIDMaker.GetSequenceNum("n", new List<t_sys_sequence>()));
            Assert.Equal(2, InternalIDMaker.GetSequenceNum("n", new BaseBussnies().GetEntitys<t_sys_sequence>("name='n'")));
            Assert.Equal(2, Stored("n").cur_num);
        }

        [Fact]
        public void A_sequence_past_max_num_hands_out_start_num()
        {
            // cur_num already equals max_num, 9999, so the next number goes back to start_num, 1,
            // instead of 10000, and counting goes on from there.
            Store(new t_sys_sequence { name = "m", type = "normal", start_num = 1, step = 1, max_num = 9999, cur_num = 9999, num_length = 4, current_date = DateTime.Now });
            Assert.Equal(1, IDMaker.GetSequenceNum("m"));
            Assert.Equal(2, IDMaker.GetSequenceNum("m"));

            Store(new t_sys_sequence { name = "r", type = "normal", start_num = 1, step = 1, max_num = 9999, cur_num = 9999, num_length = 4, current_date = DateTime.Now });
            // GetFormatSequence goes back the same way, pads to num_length 4 as "0001" and stores
            // 1 as cur_num.
            Assert.Equal("0001", IDMaker.GetFormatSequence("r", "", ""));
            Assert.Equal(1, Stored("r").cur_num);
        }

        [Fact]
        public void A_date_sequence_starts_each_new_day_from_1()
        {
            // The row was last used yesterday with cur_num 5, so the first date-type call today
            // returns start_num 1 rather than 6.
            Store(new t_sys_sequence { name = "d", type = "date", start_num = 1, step = 1, max_num = 9999, cur_num = 5, num_length = 4, current_date = DateTime.Now.AddDays(-1) });
            Assert.Equal(1, IDMaker.GetSequenceNum("d", "date"));
            Assert.Equal(2, IDMaker.GetSequenceNum("d", "date"));

            Store(new t_sys_sequence { name = "e", type = "date", start_num = 1, step = 1, max_num = 9999, cur_num = 5, num_length = 4, current_date = DateTime.Now.AddDays(-1) });
            // InternalIDMaker applies the same day rule to a loaded row and writes back cur_num 1
            // with today's date.
            Assert.Equal(1, InternalIDMaker.GetSequenceNum("e", new BaseBussnies().GetEntitys<t_sys_sequence>("name='e'"), "date"));
            Assert.Equal(1, Stored("e").cur_num);
            Assert.Equal(Today, Stored("e").current_date.ToString("yyyyMMdd"));
        }
    }
}
