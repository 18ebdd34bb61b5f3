/*
 * Caches template settings read from the database in process and, when USER_DATA_IN_REDIS_FLAG is
 * "ON", passes them to and from a remote cache service over REST. GetRedisTemplateMaster reads one
 * template into a dictionary keyed by product name. AddTemplateToLocalCache splits that dictionary
 * between two shared caches: dcTemplateMaster by template id and dcTemplateMasterMID by manager
 * instance id. LoadTemplateMaster fills both caches for every listed template, and the lookups
 * call it on demand first. GetTemplateDetailsById asks the remote service first and falls back to
 * the local cache, where it picks a plain or "_DL" product entry. Sync and delete push one
 * template's change to both places.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace LORVETRO.AdminBL
{
    public static class TemplateMasterRedis
    {
        /// <summary>
        /// Maps a template id to the dictionary built by GetRedisTemplateMaster, minus its
        /// TemplateMasterMID entry. The keys are TemplateId, IBT, DIET, TWS, CNT, RIBBON, the four
        /// "_DL" variants and DynamicLinkLastModified. Each entry is the dictionary object that was
        /// passed in, and LoadTemplateMaster hands out this instance itself, so a change made
        /// through any caller is seen by all.
        /// </summary>
        public static ConcurrentDictionary<string, Dictionary<string, object>> dcTemplateMaster = new ConcurrentDictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// Maps a manager instance id to that template's connection settings: the values read from
        /// JSONData plus the two OC URLs. It is filled only as a side effect of
        /// AddTemplateToLocalCache, and only for templates with non-empty JSONData. No method here
        /// removes entries.
        /// </summary>
        public static ConcurrentDictionary<string, Dictionary<string, string>> dcTemplateMasterMID = new ConcurrentDictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Set once LoadTemplateMaster has read every template. A template cached on its own (by a
        /// sync) before that does not count as loaded.
        /// </summary>
        public static bool bTemplateMasterLoaded = false;
        /// <summary>
        /// Used to get the SI only Template master and Json values
        /// </summary>
        /// <returns></returns>
        public static ConcurrentDictionary<string, Dictionary<string, object>> LoadTemplateMaster()
        {
            // Stays null if the template list read throws, so callers then get null rather than an
            // empty cache.
            ConcurrentDictionary<string, Dictionary<string, object>> dcTemplatesMaster = null;
            try
            {
                // Once every template has been read, a non-empty cache is returned as the shared
                // live instance, not a copy, and nothing is reloaded.
                if (bTemplateMasterLoaded && dcTemplateMaster.Count() > 0) dcTemplatesMaster = dcTemplateMaster;
                else
                {
                    // This loads every template one by one, with one database round trip each. Two
                    // callers arriving before a load has finished may both load it, and AddOrUpdate
                    // keeps the last write.
                    Database db = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.ODINCONFIG_CONN_STRING, true);
                    DataSet dsAllTemplates = db.ExecuteDataSet("stp_WAGetAllTemplatesName");
                    // When the procedure returns no table, the loop does nothing and the flag is
                    // still set. Because the cache is still empty, the next call loads again,
                    // since the count check at the top fails.
                    DataTable dtAllTemplates = dsAllTemplates.Tables.Count > 0 ? dsAllTemplates.Tables[0] : new DataTable();
                    foreach (DataRow dr in dtAllTemplates.Rows)
                    {
                        string sTemplateId = dr["sTemplateId"].ToString();
                        // GetRedisTemplateMaster catches its own errors and returns an empty
                        // dictionary, so one bad template is skipped here rather than stopping the
                        // loop.
                        Dictionary<string, object> dicTemplates = GetRedisTemplateMaster(sTemplateId);
                        AddTemplateToLocalCache(sTemplateId, dicTemplates);
                    }
                    // Set only after the loop finishes. If the list read or a cache write throws,
                    // it stays false and the templates cached so far stay in place, so the next
                    // call reads them all again.
                    bTemplateMasterLoaded = true;
                    dcTemplatesMaster = dcTemplateMaster;
                }
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "LoadTemplateMaster", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return dcTemplatesMaster;
        }
        /// <summary>
        /// to set template details to the cache 
        /// </summary>
        /// <param name="sTemplateId"></param>
        /// <param name="templateDetails"></param>
        public static void SetTemplateDetails(string sTemplateId, Dictionary<string, object> templateDetails)
        {
            try
            {
                // Replaces any earlier entry for the id as a whole, storing the given dictionary
                // itself. A null id makes AddOrUpdate throw ArgumentNullException, which is logged
                // here.
                dcTemplateMaster.AddOrUpdate(sTemplateId, templateDetails, (key, oldValue) => templateDetails);
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "SetTemplateDetails", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }
        public static void SetTemplateDetailsMID(string sManagerInstanceId, Dictionary<string, string> templateDetailsMID)
        {
            try
            {
                // A null manager instance id makes AddOrUpdate throw ArgumentNullException. This
                // happens when JSONData lacks ManagerInstanceId; the exception is logged and the
                // settings are not cached.
                dcTemplateMasterMID.AddOrUpdate(sManagerInstanceId, templateDetailsMID, (key, oldValue) => templateDetailsMID);
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "SetTemplateDetailsMID", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }
        /// <summary>
        /// to get template details from cache 
        /// </summary>
        /// <param name="sManagerInstanceId"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetTemplateDetailsByMID(string sManagerInstanceId)
        {
            Dictionary<string, string> templateDetailsMID = null;
            try
            {
                // LoadTemplateMaster returns early once every template has been read, so this
                // reads them all only the first time, or after the caches were emptied.
                if (!bTemplateMasterLoaded || dcTemplateMasterMID.Count() == 0)
                    LoadTemplateMaster();
                // An id not in the cache gives null; unlike GetTemplateDetails, no single-template
                // read is tried here.
                dcTemplateMasterMID.TryGetValue(sManagerInstanceId, out templateDetailsMID);
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "GetTemplateDetailsByMID", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return templateDetailsMID;
        }
        /// <summary>
        /// to get template details from cache 
        /// </summary>
        /// <param name="sTemplateId"></param>
        /// <returns></returns>
        public static Dictionary<string, object> GetTemplateDetails(string sTemplateId)
        {
            Dictionary<string, object> templateDetails = null;
            try
            {
                // Same on-demand load as GetTemplateDetailsByMID, but checked against
                // dcTemplateMaster being empty instead of the MID cache.
                if (!bTemplateMasterLoaded || dcTemplateMaster.Count() == 0)
                    LoadTemplateMaster();
                // A template not cached (its read found nothing or failed) is read again on its own.
                if (!dcTemplateMaster.ContainsKey(sTemplateId))
                    AddTemplateToLocalCache(sTemplateId, GetRedisTemplateMaster(sTemplateId));
                // Gives null when even the single read found nothing, since empty results are
                // never cached. A null id makes ContainsKey throw, which is logged and also gives
                // null.
                dcTemplateMaster.TryGetValue(sTemplateId, out templateDetails);
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "GetTemplateDetailsByMID", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return templateDetails;
        }
        /// <summary>
        /// to get sTemplateId based on Dynamic Link id
        /// </summary>
        /// <param name="nDLinkId"></param>
        /// <returns></returns>
        public static DataTable GetTemplateIdByDLink(int nDLinkId)
        {
            // Returns null when the procedure yields no table or the call throws; otherwise it
            // returns the first table as given.
            DataTable dtLinks = null;
            try
            {
                Database db = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.ODINCONFIG_CONN_STRING, true);
                DataSet ds = db.ExecuteDataSet("stp_WAGetTemplateIdByDLId", nDLinkId);
                if (ds.Tables.Count > 0) dtLinks = ds.Tables[0];
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "GetTemplateIdByDLink", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return dtLinks;
        }

        public static bool SyncRedisTemplateMaster(string sTemplateId)
        {
            // True only when the remote cache service reports success. With the flag off, the
            // local cache is still refreshed but false is returned.
            bool result = false;
            try
            {
                //After template is updated, reload it from the database and update in Redis 
                Dictionary<string, object> dicTemplate = GetRedisTemplateMaster(sTemplateId);
                if (LORVETRO.GenericBL.ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                {
                    string OMSRedisServiceURL = LORVETRO.GenericBL.ConfigManager.CACHE_SERVICE_URL + "SyncTemplateMaster";
                    // Serialized before AddTemplateToLocalCache removes the TemplateMasterMID
                    // entry, so the posted object still carries the connection settings. An empty
                    // dictionary from a failed read is posted as an empty object.
                    JObject jobjTemplate = JObject.FromObject(dicTemplate);
                    LORVETRO.GenericBL.NodeResponse objNodeResponse = LORVETRO.GenericBL.RestClientHelper.Post<LORVETRO.GenericBL.NodeResponse>(OMSRedisServiceURL, jobjTemplate, true);
                    // A null response and one with isSuccess false are handled alike. The
                    // null-conditional reads in the log message keep a null response from
                    // throwing.
                    if (objNodeResponse != null && objNodeResponse.isSuccess)
                        result = true;
                    else
                        if (LORVETRO.GenericBL.ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                        LORVETRO.GenericBL.ErrorLog.WriteLog("UserDataFetcher.cs",
                         "SyncRedisTemplateMaster",
                         string.Format("error in saving template data in Redis sTemplateId: {0} errorcode: {1} message: {2} \n",
                         sTemplateId, objNodeResponse?.code, objNodeResponse?.message));
                }
                // Runs whatever the remote result, so after a failed post the local copy can
                // differ from the remote one. An empty read leaves the old local entry as it was.
                AddTemplateToLocalCache(sTemplateId, dicTemplate);
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "SyncRedisTemplateMaster", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return result;
        }
        /// <summary>
        /// Changes the dictionary it receives: the TemplateMasterMID entry moves into
        /// dcTemplateMasterMID and the rest goes into dcTemplateMaster. For example, a 12-entry
        /// dictionary from GetRedisTemplateMaster is cached with 11 entries, so a caller that needs
        /// the MID settings must read them before this call. It has no catch, so a null dictionary
        /// or a TemplateMasterMID value of another type throws to the caller.
        /// </summary>
        public static void AddTemplateToLocalCache(string sTemplateId, Dictionary<string, object> dicTemplates)
        {
            //TemplateDetails MIDDictionary
            if (dicTemplates.ContainsKey("TemplateMasterMID"))
            {
                Dictionary<string, string> templateDetailsMID = (Dictionary<string, string>)dicTemplates["TemplateMasterMID"];
                dicTemplates.Remove("TemplateMasterMID");
                // Without JSONData the MID dictionary holds only the two OC URLs and no
                // ManagerInstanceId, so nothing is cached by manager instance for that template.
                if (templateDetailsMID.ContainsKey("ManagerInstanceId"))
                {
                    string sManagerInstanceId = templateDetailsMID["ManagerInstanceId"];
                    SetTemplateDetailsMID(sManagerInstanceId, templateDetailsMID);
                }
            }

            // An empty dictionary (the template was not found or its read failed) is not cached, so
            // a later lookup reads the template again and a sync keeps the entry it had.
            if (dicTemplates.Count > 0)
                SetTemplateDetails(sTemplateId, dicTemplates);
        }

        public static Dictionary<string, object> GetRedisTemplateMaster(string sTemplateId)
        {
            // Returned empty unless both result tables have rows and every step succeeds; callers
            // treat an empty dictionary as not found.
            Dictionary<string, object> dcTemplate = new Dictionary<string, object>();
            try
            {
                Database db = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.ODINCONFIG_CONN_STRING, true);
                DataSet dsTemplate = db.ExecuteDataSet("stp_WAGetSITemplate", sTemplateId);
                // The procedure must return at least two tables. The first row of the first holds
                // the shared template fields and JSONData, and the first row of the second holds
                // the per-product "_DL" paths; other rows are ignored.
                if (dsTemplate.Tables.Count > 1)
                {
                    if (dsTemplate.Tables[0].Rows.Count > 0 && dsTemplate.Tables[1].Rows.Count > 0)
                    {
                        // Read separately by id. Its ManagerVersion goes into the DIET object, and
                        // the object itself is stored under "IBT". If it returns null, reading
                        // ManagerVersion throws and the outer catch leaves the result empty.
                        LORVETRO.GenericBL.SITemplate objSITemplate = LORVETRO.GenericBL.SITemplate.GetSITemplateByID(sTemplateId);
                        LORVETRO.GenericBL.RedisSITemplateDiet objTemplateDIET = LORVETRO.GenericBL.RedisSITemplateDiet.FillFromDataRow(dsTemplate.Tables[0].Rows[0], objSITemplate.ManagerVersion);
                        // The other seven product objects start as clones of the DIET object. The
                        // plain TWS, CNT and RIBBON clones are not changed afterwards.
                        LORVETRO.GenericBL.RedisSITemplateDiet objTemplateTWS = (LORVETRO.GenericBL.RedisSITemplateDiet)objTemplateDIET.Clone();
                        LORVETRO.GenericBL.RedisSITemplateDiet objTemplateCNT = (LORVETRO.GenericBL.RedisSITemplateDiet)objTemplateDIET.Clone();
                        LORVETRO.GenericBL.RedisSITemplateDiet objTemplateRibbon = (LORVETRO.GenericBL.RedisSITemplateDiet)objTemplateDIET.Clone();
                        LORVETRO.GenericBL.RedisSITemplateDiet objTemplateDIET_DL = (LORVETRO.GenericBL.RedisSITemplateDiet)objTemplateDIET.Clone();
                        LORVETRO.GenericBL.RedisSITemplateDiet objTemplateTWS_DL = (LORVETRO.GenericBL.RedisSITemplateDiet)objTemplateDIET.Clone();
                        LORVETRO.GenericBL.RedisSITemplateDiet objTemplateCNT_DL = (LORVETRO.GenericBL.RedisSITemplateDiet)objTemplateDIET.Clone();
                        LORVETRO.GenericBL.RedisSITemplateDiet objTemplateRibbon_DL = (LORVETRO.GenericBL.RedisSITemplateDiet)objTemplateDIET.Clone();

                        // Only these two path fields set a "_DL" object apart from its plain twin.
                        // Each product reads its own pair of columns from the second table, with
                        // RIBBON reading the RIBBONDIET columns.
                        objTemplateDIET_DL.sPathDotTxt = dsTemplate.Tables[1].Rows[0]["sPathDotTxtDIET"].ToString();
                        objTemplateDIET_DL.sPathDotTxt1 = dsTemplate.Tables[1].Rows[0]["sPathDotTxt1DIET"].ToString();

                        objTemplateTWS_DL.sPathDotTxt = dsTemplate.Tables[1].Rows[0]["sPathDotTxtTWS"].ToString();
                        objTemplateTWS_DL.sPathDotTxt1 = dsTemplate.Tables[1].Rows[0]["sPathDotTxt1TWS"].ToString();

                        objTemplateRibbon_DL.sPathDotTxt = dsTemplate.Tables[1].Rows[0]["sPathDotTxtRIBBONDIET"].ToString();
                        objTemplateRibbon_DL.sPathDotTxt1 = dsTemplate.Tables[1].Rows[0]["sPathDotTxt1RIBBONDIET"].ToString();

                        objTemplateCNT_DL.sPathDotTxt = dsTemplate.Tables[1].Rows[0]["sPathDotTxtCNT"].ToString();
                        objTemplateCNT_DL.sPathDotTxt1 = dsTemplate.Tables[1].Rows[0]["sPathDotTxt1CNT"].ToString();

                        Dictionary<string, string> dicTemplateMID = new Dictionary<string, string>();

                        // Convert.ToString turns a DBNull column into "", so a null or empty
                        // JSONData skips this block. Text that is not valid JSON makes
                        // JObject.Parse throw, and because dcTemplate is filled only later, the
                        // result is then empty.
                        if (Convert.ToString(dsTemplate.Tables[0].Rows[0]["JSONData"]) != "")
                        {
                            JObject jsonData = JObject.Parse(dsTemplate.Tables[0].Rows[0]["JSONData"].ToString());
                            // Value<string> gives null for a missing property, so every key is
                            // still added, possibly with a null value. A null ManagerInstanceId
                            // then fails when cached, in SetTemplateDetailsMID.
                            dicTemplateMID.Add("ManagerInstanceId", jsonData.Value<string>("ManagerInstanceId"));
                            dicTemplateMID.Add("OMSRedisMasterEndpoint", jsonData.Value<string>("OMSRedisMasterEndpoint"));
                            dicTemplateMID.Add("OMSRedisSlaveEndpoint", jsonData.Value<string>("OMSRedisSlaveEndpoint"));
                            dicTemplateMID.Add("OMSRedisPassword", jsonData.Value<string>("OMSRedisPassword"));
                            dicTemplateMID.Add("OMSRedisDBName", jsonData.Value<string>("OMSRedisDBName"));
                            dicTemplateMID.Add("OMSAdminTopic", jsonData.Value<string>("OMSAdminTopic"));
                            dicTemplateMID.Add("RMSQSRedisMasterEndpoint", jsonData.Value<string>("RMSQSRedisMasterEndpoint"));
                            dicTemplateMID.Add("RMSQSRedisSlaveEndpoint", jsonData.Value<string>("RMSQSRedisSlaveEndpoint"));
                            dicTemplateMID.Add("RMSQSRedisPassword", jsonData.Value<string>("RMSQSRedisPassword"));
                            dicTemplateMID.Add("RMSQSRedisDBName", jsonData.Value<string>("RMSQSRedisDBName"));
                            dicTemplateMID.Add("RMSQSTopic", jsonData.Value<string>("RMSQSTopic"));
                            dicTemplateMID.Add("UserSessionSyncTopic", jsonData.Value<string>("UserSessionSyncTopic"));
                            dicTemplateMID.Add("OCType", jsonData.Value<string>("OCType"));
                        }
                        // These two URLs are added whether or not JSONData was present.
                        dicTemplateMID.Add("OCSessionRedisURL", dsTemplate.Tables[0].Rows[0]["sOCSessionRedisURL"].ToString());
                        dicTemplateMID.Add("OCTransOCURL", dsTemplate.Tables[0].Rows[0]["sOCTransOCURL"].ToString());


                        string DL = "_DL";
                        // dcTemplate is filled only here, at the end, so an exception in any
                        // earlier step leaves it empty rather than half-built. A full read yields
                        // 12 entries.
                        dcTemplate.Add("TemplateId", sTemplateId);
                        dcTemplate.Add("IBT", objSITemplate);
                        dcTemplate.Add("DIET", objTemplateDIET);
                        dcTemplate.Add("TWS", objTemplateTWS);
                        dcTemplate.Add("CNT", objTemplateCNT);
                        dcTemplate.Add("RIBBON", objTemplateRibbon);
                        dcTemplate.Add("DIET" + DL, objTemplateDIET_DL);
                        dcTemplate.Add("TWS" + DL, objTemplateTWS_DL);
                        dcTemplate.Add("CNT" + DL, objTemplateCNT_DL);
                        dcTemplate.Add("RIBBON" + DL, objTemplateRibbon_DL);
                        // Copied from the DIET object. GetTemplateDetailsByIdFromLocalCache
                        // compares it with a caller's lastModifiedTime to choose between plain and
                        // "_DL" entries.
                        dcTemplate.Add("DynamicLinkLastModified", objTemplateDIET.nLinkLastModifiedDate);
                        dcTemplate.Add("TemplateMasterMID", dicTemplateMID);
                    }
                }
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "GetRedisTemplateMaster " + sTemplateId, LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return dcTemplate;
        }
        public static void DeleteTemplateMasterRedis(string sTemplateId)
        {
            try
            {
                if (LORVETRO.GenericBL.ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                {
                    // Same base path as GetTemplateDetailsById, but without the front-end type
                    // segment.
                    string cacheServiceURL = LORVETRO.GenericBL.ConfigManager.CACHE_SERVICE_URL + "TemplateDetails" + "/" + sTemplateId;
                    LORVETRO.GenericBL.NodeResponse objNodeResponse = LORVETRO.GenericBL.RestClientHelper.Delete<LORVETRO.GenericBL.NodeResponse>(cacheServiceURL, true);
                    // A failed or null response is only logged, and only when
                    // NETNETADMIN_REST_API_LOGGING is "ON".
                    if (objNodeResponse == null || !objNodeResponse.isSuccess)
                        if (LORVETRO.GenericBL.ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                            LORVETRO.GenericBL.ErrorLog.WriteLog("DataFetcher.cs ", "CacheServiceGetAsync", string.Format("delete failed code: {0} mesage : {1}", objNodeResponse?.code, objNodeResponse?.message));
                }
                // The local entry is removed whatever the flag says, so a lookup that falls back to
                // the local cache does not serve the deleted template.
                Dictionary<string, object> dicTemplates;
                // Only dcTemplateMaster is touched; the template's entry in dcTemplateMasterMID
                // stays. A later GetTemplateDetails for this id reads it from the database again.
                dcTemplateMaster.TryRemove(sTemplateId, out dicTemplates);
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "DeleteTemplateMasterRedis", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }
        /// <summary>
        /// Used to get the templateDetails based on Templateid and Productype
        /// </summary>
        /// <param name="sTemplateId"></param>
        /// <param name="feType"></param>
        /// <param name="lastModifiedTime"></param>
        /// <returns></returns>
        public static async Task<object> GetTemplateDetailsById(string sTemplateId, int feType = -1, string lastModifiedTime = "")
        {
            object templateDetails = null;
            try
            {
                // A null lastModifiedTime becomes "", so the Length check below and the local
                // lookup treat it as absent.
                lastModifiedTime = lastModifiedTime != null ? lastModifiedTime : "";
                if (LORVETRO.GenericBL.ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                {
                    // Example: id "T1", feType 2 and lastModifiedTime "500" give CACHE_SERVICE_URL
                    // + "TemplateDetails/T1/2?lastUpdateTime=500". The default feType is sent as
                    // "-1".
                    string sRedisURL = LORVETRO.GenericBL.ConfigManager.CACHE_SERVICE_URL + "TemplateDetails" + "/" + sTemplateId + "/" + feType;
                    if (lastModifiedTime.Length > 0)
                        sRedisURL = sRedisURL + "?lastUpdateTime=" + lastModifiedTime;
                    LORVETRO.GenericBL.NodeResponse objNodeResponse = await LORVETRO.GenericBL.RestClientHelper.CacheServiceGetAsync(sRedisURL);
                    if (objNodeResponse != null && objNodeResponse.isSuccess)
                    {
                        // On success the service's data is returned without reading or updating
                        // the local cache.
                        templateDetails = objNodeResponse.data;
                        return templateDetails;
                    }
                }
                // Reached when the flag is off or the remote call did not succeed. An exception
                // from the remote call skips this fallback and returns null.
                templateDetails = GetTemplateDetailsByIdFromLocalCache(sTemplateId, feType, lastModifiedTime);
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "GetTemplateDetailsById", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return templateDetails;
        }
        /// <summary>
        /// Returns null when GetTemplateDetails finds nothing; otherwise it returns the one product
        /// entry chosen below. There is no catch, so a key missing from the cached dictionary
        /// throws to the caller.
        /// </summary>
        public static object GetTemplateDetailsByIdFromLocalCache(string sTemplateId, int feType = -1, string lastModifiedTime = "")
        {
            object templateDetails = null;
            Dictionary<string, object> dicTemplates = GetTemplateDetails(sTemplateId);
            if (dicTemplates != null)
            {
                // The returned name must match a key added in GetRedisTemplateMaster; "_DL" is
                // appended below when that variant is chosen.
                string sFrontendName = GetProductFromFrontendType(feType);
                // Example with a cached DynamicLinkLastModified of 500: lastModifiedTime "400" or
                // "500" gives "DIET_DL", and "600" gives plain "DIET". A cached value of 0, or one
                // that is not an int, always gives "_DL", as does an empty lastModifiedTime.
                if (!string.IsNullOrEmpty(lastModifiedTime) && sFrontendName != "IBT")
                {
                    int nLinkLastModifiedDate = 0;
                    int.TryParse(Convert.ToString(dicTemplates["DynamicLinkLastModified"]), out nLinkLastModifiedDate);
                    int nDynamicLinkLastModifiedDate = 0;
                    // A lastModifiedTime that is not an int parses to 0, which is at most any
                    // positive cached date, so the "_DL" entry is chosen.
                    int.TryParse(lastModifiedTime, out nDynamicLinkLastModifiedDate);
                    if (nLinkLastModifiedDate > 0)
                    {
                        if (nDynamicLinkLastModifiedDate <= nLinkLastModifiedDate)
                            sFrontendName = sFrontendName + "_DL";
                    }
                    else
                        sFrontendName = sFrontendName + "_DL";
                }
                else if (sFrontendName != "IBT")
                    sFrontendName = sFrontendName + "_DL";
                templateDetails = dicTemplates[sFrontendName];
            }
            return templateDetails;
        }
        /// <summary>
        /// This Method returns Product Name based on front end type
        /// </summary>
        /// <param name="feType"></param>
        /// <returns></returns>
        public static string GetProductFromFrontendType(int feType)
        {
            string sFrontendName = "";
            try
            {
                switch (feType)
                {
                    case (int)LORVETRO.GenericBL.FrontendType.InternetBooking:
                        sFrontendName = LORVETRO.GenericBL.ProductTypes.IBT.ToString();
                        break;
                    case (int)LORVETRO.GenericBL.FrontendType.DIET:
                        sFrontendName = LORVETRO.GenericBL.ProductTypes.DIET.ToString();
                        break;
                    case (int)LORVETRO.GenericBL.FrontendType.RIBBON:
                        sFrontendName = LORVETRO.GenericBL.ProductTypes.RIBBON.ToString();
                        break;
                    case (int)LORVETRO.GenericBL.FrontendType.CNT:
                        sFrontendName = LORVETRO.GenericBL.ProductTypes.CNT.ToString();
                        break;
                    case (int)LORVETRO.GenericBL.FrontendType.TWS:
                        sFrontendName = LORVETRO.GenericBL.ProductTypes.TWS.ToString();
                        break;
                    // Any unmatched value, including the default -1 used by callers, maps to IBT,
                    // which GetTemplateDetailsByIdFromLocalCache never gives the "_DL" suffix.
                    default:
                        sFrontendName = LORVETRO.GenericBL.ProductTypes.IBT.ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                LORVETRO.GenericBL.ErrorLog.WriteLog("TemplateMasterRedis.cs", "GetProductFromFrontendType", LORVETRO.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return sFrontendName;
        }
    }
}
