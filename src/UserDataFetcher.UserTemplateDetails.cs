/*
 * Answers a request for a user's template details and always hands back a RestGenericResponse
 * instead of throwing. When the cache-service flag is "ON", it first asks the cache service over
 * HTTP and returns that data straight away on success. Otherwise, or if that call fails, it looks
 * up the user's template id with a stored procedure and reads the template from the local template
 * cache.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using NetNetSL;
using System;
using System.Data;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;

namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        /// <summary>
        /// The dynamic request is read for UserId, FEType and LastUpdateTime; any of them may be
        /// absent.
        /// </summary>
        public static async Task<RestGenericResponse> UserTemplateDetails(dynamic request)
        {
            RestGenericResponse objResponse = new RestGenericResponse();
            try
            {
                // Logging is active only for the exact string "ON" and records the raw request
                // JSON.
                if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON") ErrorLog.WriteLog("UserDataFetcher.cs", "UserTemplateDetails", "Requested Json:" + Convert.ToString(request) + "\n");
                if (request != null)
                {
                    // A missing UserId or FEType becomes an empty string, but a missing
                    // LastUpdateTime stays null so later steps can tell it was not supplied.
                    string sUserId = (request.UserId != null) ? request.UserId : string.Empty;
                    string sFEType = (request.FEType != null) ? request.FEType : string.Empty;
                    string sLastUpdateTime = (request.LastUpdateTime != null) ? request.LastUpdateTime : null;
                    // Redis implementation
                    if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                    {
                        // Each value is escaped as a path segment, so a UserId of "a b" becomes
                        // "a%20b" in the URL.
                        var sRedisURL = ConfigManager.CACHE_SERVICE_URL + "UserTemplateDetails/" + Uri.EscapeDataString(sUserId) + "/" + Uri.EscapeDataString(sFEType);
                        if (sLastUpdateTime != null)
                            sRedisURL = sRedisURL + "?lastUpdateTime=" + Uri.EscapeDataString(sLastUpdateTime);
                        NodeResponse objNodeResponse = await RestClientHelper.CacheServiceGetAsync(sRedisURL);
                        // A failed or null cache reply does not end the request: status is set
                        // false here, then the database path below runs and overwrites it.
                        if (objNodeResponse != null && objNodeResponse.isSuccess)
                        {
                            objResponse.ResponseStatus = true;
                            objResponse.ResponseObject = objNodeResponse.data;
                            return objResponse;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                        }
                    }
                    Database dbUserData = DatabaseFactory.CreateDatabase(GenericConfigManager.ODINCONFIG_CONN_STRING, true);
                    // The stored procedure is keyed by the user id; only the first row's
                    // sTemplateId is used and any further rows are ignored.
                    DataSet dsTemplateId = dbUserData.ExecuteDataSet("stp_WAGetTemplateIdByDealerId", sUserId);
                    if (dsTemplateId.Tables.Count > 0 && dsTemplateId.Tables[0].Rows.Count > 0)
                    {
                        string templateId = dsTemplateId.Tables[0].Rows[0]["sTemplateId"].ToString();
                        // An empty or non-numeric FEType makes Convert.ToInt32 throw, which lands
                        // in the catch block below as a generic error.
                        var templateDetails = TemplateMasterRedis.GetTemplateDetailsByIdFromLocalCache(templateId, Convert.ToInt32(sFEType), sLastUpdateTime);
                        if (templateDetails != null)
                        {
                            objResponse.ResponseStatus = true;
                            objResponse.ResponseObject = templateDetails;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.Messages.Add("Data not found.");
                            // This is logged only when no template details come back from the
                            // local cache, not for missing template ids.
                            if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON") ErrorLog.WriteLog("UserDataFetcher.cs", "UserTemplateDetails", "Data not found in local cache for UserID: "+sUserId+" \n");
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Data not return from stp: stp_WAGetTemplateIdByDealerId.");
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Invalid Request");
                }
            }
            catch (Exception ex)
            {
                // The caller gets only a generic message, while the full exception is logged
                // whatever the logging flag says.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error Occured While Processing Your Request");
                ErrorLog.WriteLog("UserDataFetcher.cs", "UserTemplateDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objResponse;
        }
    }
}
