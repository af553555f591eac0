/*
 * Maps rows of table t_sys_sequence, keyed by Guid column id; each property is a column that
 * DialectFactory writes and ObjectMapper fills by name.
 */
using System;

namespace JALDERO.DBModule.Sys
{
    /// <summary>
    /// 序列号
    /// </summary>
    [Table(TableName = "t_sys_sequence", Guid = "id")]
    public class t_sys_sequence : BaseEntity
    {
        /// <summary>
        /// DialectFactory.Save gives an empty id a new Guid before it inserts the row.
        /// </summary>
        public Guid id { get; set; }

        public string name { get; set; }

        public string code { get; set; }

        public string type { get; set; }

        public int start_num { get; set; }

        public int step { get; set; }

        public int max_num { get; set; }

        public int cur_num { get; set; }

        public int num_length { get; set; }

        public string pre_position { get; set; }

        public string post_postion { get; set; }

        public DateTime current_date { get; set; }

        public DateTime add_time { get; set; }
    }
}
