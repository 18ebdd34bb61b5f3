/*
 * Tests TemplateMasterRedis, which serves connection templates either from static local
 * dictionaries or from the cache service, depending on ConfigManager.USER_DATA_IN_REDIS_FLAG.
 * AddTemplate saves a template through TemplateMaster and adds link files for its link template.
 * WithFlag sets the flag for one action and always puts back "ON", so the cache service facts run
 * with that value. The dictionaries are static and shared, so the local facts clear them first.
 * Two of those facts check that syncing one template before the full load does not hide others.
 * Templates are found by id, by the manager instance id inside JSONData, and by link template id.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminBL.Tests
{
    public class TemplateMasterRedisTests
    {
        /// <summary>
        /// A connection template saved through TemplateMaster, and the link files of its link
        /// template for one front end (no job of the library publishes those).
        /// </summary>
        internal static void AddTemplate(string strId, int nLinkTemplateId, int nFrontEnd, string strJson)
        {
            // JSONData carries ManagerInstanceId and other fields that the by-MID lookups return
            // later.
            GenericResponse saved = new TemplateMaster(GenericConfigManager.ODINCONFIG_CONN_STRING)
            {
                strTemplateId = strId, Mode = "A", strOCIP = "127.0.0.1", strInteractIP = "127.0.0.1", strInteractPort = "9101",
                strPathdotTxt = "tpl/" + strId + "/path.txt", strEnteredBy = "tmr", LinkTemplateId = nLinkTemplateId,
                strOCSessionRedisURL = "127.0.0.1:6379", JSONData = strJson
            }.SaveTemplateMaster();
            Assert.True(saved.ResponseStatus);
            // The link files live under "dl/" while the template's own path is under "tpl/", so a
            // later read shows which path was chosen.
            TestDb.Execute(GenericConfigManager.ODINCONFIG_CONN_STRING, "INSERT INTO tbl_WALinkTemplateFiles (nLinkTemplateId, nFrontEndType, sPathDotTxt, sPathDotTxt1) VALUES (@p0, @p1, @p2, @p3)",
                nLinkTemplateId, nFrontEnd, "dl/" + nLinkTemplateId + "/path.txt", "dl/" + nLinkTemplateId + "/path1.txt");
        }

        private static void WithFlag(string strFlag, System.Action action)
        {
            // The finally block restores "ON", not the earlier value.
            ConfigManager.USER_DATA_IN_REDIS_FLAG = strFlag;
            try { action(); }
            finally { ConfigManager.USER_DATA_IN_REDIS_FLAG = "ON"; }
        }

        [Fact]
        public void LocalCache_FlagOff_LoadsAndPicksVariants()
        {
            AddTemplate("TMR1", 9501, (int)FrontendType.DIET, "{\"ManagerInstanceId\":\"TMR-MID1\",\"OMSRedisPassword\":\"pw1\",\"ManagerVersion\":\"10.2\"}");
            WithFlag("OFF", () =>
            {
                // Both dictionaries are emptied so that LoadTemplateMaster must read the templates
                // from the database.
                TemplateMasterRedis.dcTemplateMaster.Clear();
                TemplateMasterRedis.dcTemplateMasterMID.Clear();
                Assert.True(TemplateMasterRedis.LoadTemplateMaster().ContainsKey("TMR1"));

                Dictionary<string, object> template = TemplateMasterRedis.GetTemplateDetails("TMR1");
                // The "IBT" entry is an SITemplate whose ManagerVersion comes from the JSON.
                Assert.Equal("10.2", ((SITemplate)template["IBT"]).ManagerVersion);
                Assert.Equal("pw1", TemplateMasterRedis.GetTemplateDetailsByMID("TMR-MID1")["OMSRedisPassword"]);
                // OCSessionRedisURL is set as a property rather than in the JSON, yet the by-MID
                // lookup still returns it.
                Assert.Equal("127.0.0.1:6379", TemplateMasterRedis.GetTemplateDetailsByMID("TMR-MID1")["OCSessionRedisURL"]);

                int nLinksModified = (int)template["DynamicLinkLastModified"];
                Assert.True(nLinksModified > 0);
                // With no stamp, or with the current link stamp, the link files' paths are
                // returned. A stamp one greater than the current one falls back to the template's
                // own path.
                Assert.Equal("dl/9501/path.txt", ((RedisSITemplateDiet)TemplateMasterRedis.GetTemplateDetailsByIdFromLocalCache("TMR1", (int)FrontendType.DIET, null)).sPathDotTxt);
                Assert.Equal("dl/9501/path1.txt", ((RedisSITemplateDiet)TemplateMasterRedis.GetTemplateDetailsByIdFromLocalCache("TMR1", (int)FrontendType.DIET, nLinksModified.ToString())).sPathDotTxt1);
                Assert.Equal("tpl/TMR1/path.txt", ((RedisSITemplateDiet)TemplateMasterRedis.GetTemplateDetailsByIdFromLocalCache("TMR1", (int)FrontendType.DIET, (nLinksModified + 1).ToString())).sPathDotTxt);
                // No link files row exists for TWS on link template 9501, so the path is empty.
                Assert.Equal("", ((RedisSITemplateDiet)TemplateMasterRedis.GetTemplateDetailsByIdFromLocalCache("TMR1", (int)FrontendType.TWS, "")).sPathDotTxt);
                Assert.IsType<SITemplate>(TemplateMasterRedis.GetTemplateDetailsById("TMR1").Result);
                Assert.Equal("TMR1", TemplateMasterRedis.GetTemplateIdByDLink(9501).Rows[0]["sTemplateId"]);

                TemplateMasterRedis.DeleteTemplateMasterRedis("TMR1");
                Assert.False(TemplateMasterRedis.dcTemplateMaster.ContainsKey("TMR1"));
            });
        }

        [Fact]
        public void LocalCache_OneTemplateSyncedBeforeTheFullLoad_OthersStillFound()
        {
            AddTemplate("TMR6", 9506, (int)FrontendType.DIET, "{\"ManagerInstanceId\":\"TMR-MID6\"}");
            AddTemplate("TMR7", 9507, (int)FrontendType.DIET, "{\"ManagerInstanceId\":\"TMR-MID7\"}");
            WithFlag("OFF", () =>
            {
                TemplateMasterRedis.dcTemplateMaster.Clear();
                TemplateMasterRedis.dcTemplateMasterMID.Clear();
                // Clearing the loaded flag means the next lookup by MID still finds TMR7, even
                // though only TMR6 was synced.
                TemplateMasterRedis.bTemplateMasterLoaded = false;
                TemplateMasterRedis.SyncRedisTemplateMaster("TMR6");
                Assert.NotNull(TemplateMasterRedis.GetTemplateDetailsByMID("TMR-MID7"));
                Assert.NotNull(TemplateMasterRedis.GetTemplateDetails("TMR7"));
            });
        }

        [Fact]
        public void LocalCache_TemplateSyncedBeforeItWasSaved_IsReadAgain()
        {
            WithFlag("OFF", () =>
            {
                // Not saved yet, so this read finds nothing.
                TemplateMasterRedis.SyncRedisTemplateMaster("TMR8");
                // The template is saved with empty JSON. The read after saving finds the link
                // path, so the empty result of the earlier sync was not kept.
                AddTemplate("TMR8", 9508, (int)FrontendType.DIET, "");
                Assert.Equal("dl/9508/path.txt", ((RedisSITemplateDiet)TemplateMasterRedis.GetTemplateDetailsByIdFromLocalCache("TMR8", (int)FrontendType.DIET, "")).sPathDotTxt);
            });
        }

        [Fact]
        public void CacheService_FlagOn_SyncReadAndDelete()
        {
            AddTemplate("TMR2", 9502, (int)FrontendType.TWS, "{\"ManagerInstanceId\":\"TMR-MID2\",\"OMSAdminTopic\":\"tmr-topic\"}");
            // The flag is "ON" here, so syncing writes to the cache service, and the front-end
            // read returns a JObject.
            Assert.True(TemplateMasterRedis.SyncRedisTemplateMaster("TMR2"));
            JObject tws = (JObject)TemplateMasterRedis.GetTemplateDetailsById("TMR2", (int)FrontendType.TWS, "").Result;
            Assert.Equal("dl/9502/path.txt", (string)tws["sPathDotTxt"]);
            Assert.Equal("127.0.0.1", (string)((JObject)TemplateMasterRedis.GetTemplateDetailsById("TMR2").Result)["OCIP"]);
            // The cache service also serves the template by manager instance id, carrying the JSON
            // field OMSAdminTopic.
            NodeResponse byMid = RestClientHelper.CacheServiceGetAsync(ConfigManager.CACHE_SERVICE_URL + "TemplateDetailsByMgrInstanceId/TMR-MID2").Result;
            Assert.Equal("tmr-topic", (string)((JObject)byMid.data)["OMSAdminTopic"]);

            // Deleted from both caches; reads fall back to the database, which still holds it.
            TemplateMasterRedis.DeleteTemplateMasterRedis("TMR2");
            // After the delete, this cache service read of TMR2 fails.
            Assert.False(RestClientHelper.CacheServiceGetAsync(ConfigManager.CACHE_SERVICE_URL + "TemplateDetails/TMR2/3").Result.isSuccess);
            // The database fallback returns a typed RedisSITemplateDiet, not the JObject the cache
            // service returns.
            Assert.Equal("dl/9502/path.txt", ((RedisSITemplateDiet)TemplateMasterRedis.GetTemplateDetailsById("TMR2", (int)FrontendType.TWS, "").Result).sPathDotTxt);
        }

        [Fact]
        public void MissingTemplate_NothingToSyncOrFind()
        {
            // For an unknown template, sync returns false, the link lookup is empty and both
            // dictionary lookups return null.
            Assert.False(TemplateMasterRedis.SyncRedisTemplateMaster("TMR-NONE"));
            Assert.Empty(TemplateMasterRedis.GetTemplateIdByDLink(9599).Rows);
            Assert.Null(TemplateMasterRedis.GetTemplateDetailsByMID("TMR-NOMID"));
            Assert.Null(TemplateMasterRedis.GetTemplateDetails("TMR-NEVER"));
        }
    }
}
