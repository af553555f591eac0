namespace JALDERO.SPL.Factory
{
    /// <summary>
    /// 方言
    /// </summary>
    public static class Dialects
    {
        /// <summary>
        /// The SQL of the entity.
        /// </summary>
        public static DialectFactory GetDialect(object entity)
        {
            return DialectFactory.instance((JALDERO.DBModule.BaseEntity)entity);
        }
    }
}
