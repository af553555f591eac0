using System.Configuration;

namespace JALDERO.DBModule
{
    /// <summary>
    /// 数据连接: the connection string and the provider's invariant name, which
    /// DbProviderFactories.GetFactory takes.
    /// </summary>
    public class DataContext
    {
        /// <summary>
        /// The connectionStrings entry of the program's config file that gives the default connection.
        /// </summary>
        private const string DefaultConnName = "defualtConnString";

        public string DbConnention { get; set; }

        public string DbType { get; set; }

        /// <summary>
        /// The default connection: entry defualtConnString of the program's config file.
        /// </summary>
        public static DataContext Default
        {
            get { return FromConfig(DefaultConnName) ?? new DataContext(); }
        }

        /// <summary>
        /// The connection of that name in the program's config file, null when it has none.
        /// </summary>
        public static DataContext FromConfig(string name)
        {
            var setting = ConfigurationManager.ConnectionStrings[name];
            if (setting == null)
            {
                return null;
            }

            return new DataContext { DbConnention = setting.ConnectionString, DbType = setting.ProviderName };
        }
    }
}
