namespace JALDERO.DBModule
{
    /// <summary>
    /// 表结构: one column of a table, a row of the view V_TableInfoStruc.
    /// </summary>
    [Table(TableName = "V_TableInfoStruc")]
    public class TableInfoStruc : BaseEntity
    {
        public string TableName { get; set; }

        public string ColName { get; set; }

        public string CType { get; set; }

        /// <summary>
        /// 'Y' for a column of the primary key, else 'N'.
        /// </summary>
        public string PKey { get; set; }

        /// <summary>
        /// The column's place in the table, as text: '1', '2', ...
        /// </summary>
        public string sort { get; set; }
    }
}
