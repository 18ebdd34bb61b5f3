/*
 * Checks the default column preference of a column profile. The test saves an ordered list of
 * column ids, reads it back split into assigned and unassigned columns, and pushes it to the cache
 * service. Profiles are inserted directly, and each test uses its own profile id so their rows do
 * not collide. The last case switches the Redis flag off and must switch it back on for the other
 * tests.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminBL.Tests
{
    public class ColumnPreferenceTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// A column profile with columns A, B and C (no job of the library makes profiles).
        /// </summary>
        private static void AddProfile(int nId)
        {
            TestDb.Execute(strConn, "INSERT INTO tbl_WAColumnProfile (nColumnProfileId, sProfileName) VALUES (@p0, 'CP test');" +
                "INSERT INTO tbl_WAColumnMaster (nColumnProfileId, sColumnId, sColumnName, sDisplayName, nSequence) VALUES (@p0, 'CP_A', 'A', 'Col A', 1), (@p0, 'CP_B', 'B', 'Col B', 2), (@p0, 'CP_C', 'C', 'Col C', 3)", nId);
        }

        [Fact]
        public void DefaultColumnPreference_SaveReadAndPush()
        {
            AddProfile(9301);
            // The given order is kept: C comes before A, even though the profile's sequence puts A
            // first.
            ColumnPreference objPref = new ColumnPreference { AssignedColumns = "CP_C,CP_A" };
            Assert.Equal(1, objPref.SaveDefaultColumnPreference(strConn, 9301));

            ColumnPreference objRead = new ColumnPreference();
            Assert.Equal(1, objRead.GetDefaultColumnPreference(strConn, 9301));
            Assert.Equal("CP_C,CP_A", objRead.DefaultColumns);
            // Assigned columns come back in the saved order. B, the one column left out of the
            // list, is the only unassigned column.
            Assert.Equal(new[] { "CP_C", "CP_A" }, objRead.AssignedColumnList.Rows.Cast<DataRow>().Select(r => (string)r["sColumnId"]));
            Assert.Equal("CP_B", objRead.UnAssignedColumnList.Rows[0]["sColumnId"]);

            Assert.True(objPref.SyncDefaultColumnPreferenceRedis(9301).ResponseStatus);
            // The cache entry is keyed by the profile id under WADefaultColumnTemplate, and holds
            // the saved list in sColumnPreference.
            NodeResponse cached = RestClientHelper.CacheServiceGetAsync(ConfigManager.CACHE_SERVICE_URL + "WADefaultColumnTemplate/9301").Result;
            Assert.Equal("CP_C,CP_A", (string)((JObject)cached.data)["sColumnPreference"]);
        }

        [Fact]
        public void DefaultColumnPreference_MissingProfileAndFlagOff()
        {
            ColumnPreference objPref = new ColumnPreference { AssignedColumns = "CP_A" };
            // For a profile id with no profile row, both save and read return 0.
            Assert.Equal(0, objPref.SaveDefaultColumnPreference(strConn, 9399));
            Assert.Equal(0, objPref.GetDefaultColumnPreference(strConn, 9399));

            AddProfile(9302);
            // With the flag OFF the sync still reports success but writes nothing, so the later
            // cache lookup for 9302 fails.
            ConfigManager.USER_DATA_IN_REDIS_FLAG = "OFF";
            try
            {
                Assert.True(objPref.SyncDefaultColumnPreferenceRedis(9302).ResponseStatus);
            }
            finally
            {
                ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
            }
            Assert.False(RestClientHelper.CacheServiceGetAsync(ConfigManager.CACHE_SERVICE_URL + "WADefaultColumnTemplate/9302").Result.isSuccess);
        }
    }
}
