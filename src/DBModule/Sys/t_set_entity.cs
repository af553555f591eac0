using System;

namespace JALDERO.DBModule.Sys
{
    /// <summary>
    /// 实体配置
    /// </summary>
    [Table(TableName = "t_set_entity", Guid = "id")]
    public class t_set_entity : BaseEntity
    {
        public Guid id { get; set; }

        public string name { get; set; }

        public string table_name { get; set; }

        public string key_field { get; set; }

        /// <summary>
        /// The entity's business class, as "assembly,type".
        /// </summary>
        public string bussiness_config { get; set; }

        /// <summary>
        /// The body of the entity's check function, in JavaScript.
        /// </summary>
        public string role_script { get; set; }
    }
}
