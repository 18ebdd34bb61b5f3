// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data (not served by NuGet): DatabaseFactory
// hands out a Database over MySqlConnector for a raw connection string. Only the members this
// library calls are here.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string strConnection)
        {
            return new Database(strConnection);
        }

        public static Database CreateDatabase(string strConnection, bool bIsConnectionString)
        {
            return new Database(strConnection);
        }
    }
}
