/*
 * Pushes column templates, column preferences and SI templates from databases to a cache service.
 * GetColumnTemplates reads rows through one stored procedure whose mode picks the data set.
 * SyncColumnDetails and SyncColumnPreference shape those rows into JSON and send each piece
 * through SyncColumnTemplatesData, which posts it to the cache service URL only while the Redis
 * flag is on. SyncSITemplates instead reads the template master and syncs each template by id.
 * Each sync method counts successes and failures in its GenericResponse, and reports an exception
 * as a false status with the message.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;

namespace LORVETRO.AdminBL
{
    public class RedisDataUpdate
    {
        /// <summary>
        /// Read once when the class is first used, so later config changes do not reach it.
        /// </summary>
        static bool bIncludeStackTrace = GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS;

        #region Column details
        /// <summary>
        /// A null colProfileId is passed to the procedure as is, and bWriteFailedReq is forwarded
        /// to the REST post for every profile.
        /// </summary>
        public static GenericResponse SyncColumnDetails(int? colProfileId = null, bool bWriteFailedReq = false)
        {
            GenericResponse objResp = new GenericResponse { };
            try
            {
                DataSet objTemplates = GetColumnTemplates(1, colProfileId);
                int success = 0, failed = 0;
                if (objTemplates != null && objTemplates.Tables.Count > 0)
                {
                    // Each returned table is treated as one column profile, and its id is read
                    // from the first row.
                    foreach (DataTable objTemplate in objTemplates.Tables)
                    {
                        // Field<int> throws on a DBNull nColumnWidth, which ends the whole run in
                        // the catch below; Field<string> yields null for DBNull.
                        var obj = objTemplate.AsEnumerable().Select(a => new
                        {
                            sColumnId = a.Field<string>("sColumnId"),
                            sColumnName = a.Field<string>("sColumnName"),
                            sDisplayName = a.Field<string>("sDisplayName"),
                            cIsDefault = a.Field<string>("cIsDefault"),
                            nColumnWidth = a.Field<int>("nColumnWidth"),
                        }).ToList();
                        // Empty tables are skipped and counted as neither success nor failure.
                        if (obj.Count > 0)
                        {
                            string sId = Convert.ToString(objTemplate.Rows[0]["nColumnProfileId"]);
                            JObject objData = new JObject();
                            objData.Add("nColumnProfileId", sId);
                            // For example, profile 5 with two columns posts
                            // {"nColumnProfileId":"5","data":[{...},{...}]}, with the id as a
                            // string.
                            objData.Add("data", JToken.FromObject(obj));
                            GenericResponse objSCO = SyncColumnTemplatesData("WAColumnDetails", sId, objData, bWriteFailedReq);
                            bool bSynced = objSCO.ResponseStatus;
                            if (!bSynced) failed++;
                            else success++;
                        }
                    }
                    // Status is true once the loop ends, even if every profile failed; the counts
                    // carry the outcome.
                    objResp.ResponseStatus = true;
                    objResp.SucessRecords = success;
                    objResp.FailedRecords = failed;

                }
                else
                {
                    objResp.ResponseStatus = false;
                    objResp.Messages.Add("stp_WAGetColumnTemplatesForRedis failed to return data");
                }
             }
            catch (Exception ex)
            {
                objResp.ResponseStatus = false;
                objResp.Messages.Add(ex.Message);
                ErrorLog.WriteLog("frmRedisDataUpdate.aspx", "GetColumnTemplates", bIncludeStackTrace, ex);
            }
            return objResp;

        }
        #endregion

        #region SI TEMPLATES

        public static GenericResponse SyncSITemplates()
        {
            GenericResponse objResp = new GenericResponse { };
            try
            {
                TemplateMaster tm = new TemplateMaster(GenericConfigManager.ODINCONFIG_CONN_STRING);
                GenericResponse genResp = tm.FillTemplateMaster();
                // A response without a dataset throws here, and the method returns false with the
                // exception message.
                DataTable templateMaster = genResp.ResponseDataset.Tables[0];
                int success = 0, failed = 0;
                foreach (DataRow dr in templateMaster.Rows)
                {
                    // Each template row is synced separately by its sTemplateId, and one failure
                    // does not stop the rest.
                    bool bSynced = TemplateMasterRedis.SyncRedisTemplateMaster(dr["sTemplateId"].ToString());
                    if (!bSynced) failed++;
                    else success++;
                }
                objResp.ResponseStatus = true;
                objResp.SucessRecords = success;
                objResp.FailedRecords = failed;
            }
            catch (Exception ex)
            {
                objResp.ResponseStatus = false;
                objResp.Messages.Add(ex.Message);
                ErrorLog.WriteLog("RedisDataUpdate.cs", "SyncSITemplates", bIncludeStackTrace, ex);
            }
            return objResp;
        }
        #endregion
        #region Column Preference

        public static GenericResponse SyncColumnPreference()
        {
            GenericResponse objResp = new GenericResponse { };
            try
            {
                // Only the first table of the mode 2 result is read, one row per profile.
                DataSet objTemplates = GetColumnTemplates(2);
                int success = 0, failed = 0;
                if (objTemplates != null && objTemplates.Tables.Count > 0)
                {
                    // Each row becomes a payload such as
                    // {"nColumnProfileId":7,"data":{"sColumnPreference":"..."}}, with the id as a
                    // number here, unlike the column details.
                    var obj = objTemplates.Tables[0].AsEnumerable().Select(a => new
                    {
                        nColumnProfileId = a.Field<int>("nColumnProfileId"),
                        data = new { sColumnPreference = a.Field<string>("sColumnPreference") }
                    }).ToList();

                    foreach (var objT in obj)
                    {
                        // Failed requests are not written to the database here, since
                        // bWriteFailedRequestInDB keeps its default of false.
                        GenericResponse objSCO = SyncColumnTemplatesData("WADefaultColumnTemplate", objT.nColumnProfileId.ToString(), JObject.FromObject(objT));
                        bool bSynced = objSCO.ResponseStatus;
                        if (!bSynced) failed++;
                        else success++;
                    }
                    objResp.ResponseStatus = true;
                    objResp.SucessRecords = success;
                    objResp.FailedRecords = failed;
                }
                else
                {
                    objResp.ResponseStatus = false;
                    objResp.Messages.Add("stp_WAGetColumnTemplatesForRedis failed to return data");
                }
            }
            catch (Exception ex)
            {
                objResp.ResponseStatus = false;
                objResp.Messages.Add(ex.Message);
                ErrorLog.WriteLog("frmRedisDataUpdate.aspx", "SyncColumnPreference", bIncludeStackTrace, ex);
            }
            return objResp;

        }
        #endregion

        #region Common

        /// <summary>
        /// In this class, mode 1 feeds SyncColumnDetails and mode 2 feeds SyncColumnPreference. Any
        /// exception is logged and null is returned, which callers treat as no data.
        /// </summary>
        public static DataSet GetColumnTemplates(int mode, int? columnProfileId = null)
        {
            DataSet objTemplates = null;
            try
            {
                Database objDb = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objTemplates = objDb.ExecuteDataSet("stp_WAGetColumnTemplatesForRedis", new object[] { mode, columnProfileId });
            }
            catch (Exception objE)
            {
                ErrorLog.WriteLog("frmRedisDataUpdate.aspx", "GetColumnTemplates", bIncludeStackTrace, objE);
            }
            return objTemplates;
        }

        public static GenericResponse SyncColumnTemplatesData(string sMethodName, string sId, JObject objJData, bool bWriteFailedRequestInDB = false , string sType = "")
        {
            GenericResponse objResp = new GenericResponse() { };
            try
            {
                // When the flag is anything but "ON", nothing is posted and ResponseStatus is not
                // set here, so callers count the profile by the response's default status.
                if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                {
                    if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON") ErrorLog.WriteLog("frmRedisDataUpdate.aspx.cs", "SyncColumnTemplatesData", "Method: " + sMethodName + " Type: " + sType + " ColProfId/UserId: " + sId + " \n");

                    // No separator is added after CACHE_SERVICE_URL, so the base must already end
                    // with one. A non-empty sType appends "/" and the type, as in
                    // "WAColumnDetails/abc".
                    string sUrl = ConfigManager.CACHE_SERVICE_URL + sMethodName + (string.IsNullOrEmpty(sType) ? "" : "/" + sType);

                    NodeResponse objResult = RestClientHelper.Post<NodeResponse>(sUrl, objJData, bWriteFailedRequestInDB);
                    // Success needs a non-null reply whose isSuccess is true; a null reply counts
                    // as failure.
                    if (objResult != null && objResult.isSuccess)
                    {
                        objResp.ResponseStatus = true;
                        objResp.Messages.Add("Data updated in redis.");
                    }
                    else
                    {
                        string sMsg = "Failed to sync data in redis for Method: " + sMethodName + "  ColProfId/UserId: " + sId;
                        objResp.ResponseStatus = false;
                        objResp.Messages.Add(sMsg);
                        ErrorLog.WriteLog("frmRedisDataUpdate.aspx.cs", "RedisUpdateUserData", sMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception sets a false status without adding a message, and the detail goes
                // only to the log.
                objResp.ResponseStatus = false;
                ErrorLog.WriteLog("frmRedisDataUpdate.aspx.cs", "RedisUpdateUserData", "Method: " + sMethodName + "  ColProfId / UserId: " + sId + " Sync Failed with Exception: " + ex.Message);
            }
            return objResp;
        }
        #endregion
    }
}
