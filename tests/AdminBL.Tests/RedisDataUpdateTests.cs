/*
 * Checks that RedisDataUpdate copies column profiles, default column layouts and templates from
 * the databases into the cache service, counting successes and failures in the GenericResponse.
 * Each test seeds rows with ids in the 94xx range, runs a sync, then reads the cached value back
 * through the cache service's GET route. A static flag turns syncing off, and a request the
 * service refuses is stored in tbl_WAFailedCacheRequest.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminBL.Tests
{
    public class RedisDataUpdateTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        private static void AddProfile(int nId, string strLayout)
        {
            TestDb.Execute(strConn, "INSERT INTO tbl_WAColumnProfile VALUES (@p0, 'RDU test', @p1);" +
                "INSERT INTO tbl_WAColumnMaster (nColumnProfileId, sColumnId, sColumnName, sDisplayName, cIsDefault, nColumnWidth, nSequence) VALUES (@p0, 'RDU_X', 'X', 'Col X', 'Y', 55, 1), (@p0, 'RDU_Y', 'Y', 'Col Y', 'N', 65, 2)", nId, strLayout);
        }

        /// <summary>
        /// Blocks on the asynchronous GET and returns its data member, which is null when nothing
        /// is cached under the route.
        /// </summary>
        private static JToken Cached(string strRoute)
        {
            return (JToken)RestClientHelper.CacheServiceGetAsync(ConfigManager.CACHE_SERVICE_URL + strRoute).Result.data;
        }

        [Fact]
        public void SyncColumnDetails_PushesTheProfilesColumns()
        {
            AddProfile(9401, "RDU_X");
            GenericResponse synced = RedisDataUpdate.SyncColumnDetails(9401);
            Assert.True(synced.ResponseStatus);
            // Syncing one profile gives one success.
            Assert.Equal(1, synced.SucessRecords);
            Assert.Equal(0, synced.FailedRecords);
            JArray columns = (JArray)Cached("WAColumnDetails/9401");
            // Columns come back in sequence order, and the second carries its width of 65.
            Assert.Equal(new[] { "RDU_X", "RDU_Y" }, columns.Select(c => (string)c["sColumnId"]));
            Assert.Equal(65, (int)columns[1]["nColumnWidth"]);

            GenericResponse missing = RedisDataUpdate.SyncColumnDetails(9499);
            Assert.False(missing.ResponseStatus);
            // A profile id with no rows fails with the stored procedure's message instead of
            // caching an empty list.
            Assert.Equal("stp_WAGetColumnTemplatesForRedis failed to return data", missing.Messages[0]);
        }

        [Fact]
        public void SyncColumnPreference_PushesEveryLayout()
        {
            AddProfile(9402, "RDU_Y,RDU_X");
            DataTable layouts = RedisDataUpdate.GetColumnTemplates(2).Tables[0];
            Assert.Contains(layouts.Rows.Cast<DataRow>(), r => (int)r["nColumnProfileId"] == 9402);
            GenericResponse synced = RedisDataUpdate.SyncColumnPreference();
            Assert.True(synced.ResponseStatus);
            // The sync records one success per layout that GetColumnTemplates(2) returns.
            Assert.Equal(layouts.Rows.Count, synced.SucessRecords);
            Assert.Equal("RDU_Y,RDU_X", (string)Cached("WADefaultColumnTemplate/9402")["sColumnPreference"]);
        }

        [Fact]
        public void SyncColumnTemplatesData_FlagOffOrRefusedByTheService()
        {
            JObject objData = new JObject { { "nColumnProfileId", 9403 }, { "data", new JObject { { "sColumnPreference", "RDU_X" } } } };
            // The flag is static and shared, so the finally block turns it back ON even if the
            // assertion fails.
            ConfigManager.USER_DATA_IN_REDIS_FLAG = "OFF";
            try
            {
                Assert.True(RedisDataUpdate.SyncColumnTemplatesData("WADefaultColumnTemplate", "9403", objData, true).ResponseStatus);
            }
            finally
            {
                ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON";
            }
            // With the flag OFF the call reported success but wrote nothing.
            Assert.Null(Cached("WADefaultColumnTemplate/9403"));

            // The service answers isSuccess false for a route it does not have; the request is kept.
            GenericResponse refused = RedisDataUpdate.SyncColumnTemplatesData("WADefaultColumnTemplate", "9403", objData, true, "RDUTYPE/extra");
            Assert.False(refused.ResponseStatus);
            Assert.Equal("Failed to sync data in redis for Method: WADefaultColumnTemplate  ColProfId/UserId: 9403", refused.Messages[0]);
            // The refused request is kept with its full URL and its JSON body, which contains the
            // profile id.
            Assert.Equal(1L, TestDb.Scalar(strConn, "SELECT COUNT(*) FROM tbl_WAFailedCacheRequest WHERE sUrl LIKE '%RDUTYPE/extra' AND sRequestBody LIKE '%9403%'"));

            Assert.True(RedisDataUpdate.SyncColumnTemplatesData("WADefaultColumnTemplate", "9403", objData, false, "RDUTYPE").ResponseStatus);
            // The extra route segment becomes part of the cache key, so the value is read back
            // from WADefaultColumnTemplate/9403/RDUTYPE.
            Assert.Equal("RDU_X", (string)Cached("WADefaultColumnTemplate/9403/RDUTYPE")["sColumnPreference"]);
        }

        [Fact]
        public void SyncSITemplates_PushesEveryTemplate()
        {
            TemplateMasterRedisTests.AddTemplate("RDUT1", 9404, (int)FrontendType.CNT, "");
            int nTemplates = new TemplateMaster(GenericConfigManager.ODINCONFIG_CONN_STRING).FillTemplateMaster().ResponseDataset.Tables[0].Rows.Count;
            GenericResponse synced = RedisDataUpdate.SyncSITemplates();
            Assert.True(synced.ResponseStatus);
            // The sync records one success per row of the template master, which is read through
            // the config connection.
            Assert.Equal(nTemplates, synced.SucessRecords);
            Assert.Equal(0, synced.FailedRecords);
            // Templates are cached per template name and numeric frontend type.
            Assert.Equal("dl/9404/path.txt", (string)Cached("TemplateDetails/RDUT1/" + (int)FrontendType.CNT)["sPathDotTxt"]);
        }
    }
}
