// Stand-in for Enterprise Library's DatabaseFactory: a database is a named entry of the running
// program's <connectionStrings>, its providerName resolved through DbProviderFactories (registered
// in the program's config). The default database's name is the appSettings key "defaultDatabase".
using System.Configuration;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public const string DefaultDatabaseKey = "defaultDatabase";

        public static Database CreateDatabase()
        {
            return CreateDatabase(ConfigurationManager.AppSettings[DefaultDatabaseKey]);
        }

        public static Database CreateDatabase(string name)
        {
            ConnectionStringSettings settings = name == null ? null : ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
                throw new ConfigurationErrorsException("No connection string named '" + name + "' in the program's config.");
            return new Database(settings.ConnectionString, DbProviderFactories.GetFactory(settings.ProviderName));
        }
    }
}
