/*
 * Serves manager-wise user data migration: one method looks up template details for a manager
 * instance id, first from the cache service when the Redis flag is on and then from a local
 * template store; another builds a MigrationTemplate for a manager IP from a shared template
 * dataset, loading that dataset on first use; a third runs the migration for such a template,
 * turning its boolean settings into 'Y'/'N' flags for the migration routines. The lookup and
 * migration methods catch exceptions and report failure through ResponseStatus and Messages, while
 * the validator returns false and logs.
 */
using LORVETRO.GenericBL;
using NetNetSL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;

namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        /// <summary>
        /// Function to get all approved user Details.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>/// 
        public async static Task<RestGenericResponse> TemplateDetailsByMgrInstanceId(dynamic request)
        {
            RestGenericResponse objResponse = new RestGenericResponse();
            try
            {
                // The flag must equal "ON" exactly, so any other value, including "on", turns
                // request logging off.
                if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON") ErrorLog.WriteLog("UserDataFetcher.cs", "TemplateDetailsByMgrInstanceId", "Requested Json:" + Convert.ToString(request) + "\n");
                if (request != null)
                {
                    // A missing MgrInstanceId becomes an empty string, which is still used for
                    // both the cache URL and the local lookup rather than being rejected.
                    string sMgrInstanceId = Convert.ToString(request.MgrInstanceId != null ? request.MgrInstanceId : string.Empty);
                    // Returning data from redis
                    if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON") { 
                        // Escaping keeps characters such as '/' or spaces inside the id from
                        // splitting or breaking the URL path segment.
                        string sRedisURL = ConfigManager.CACHE_SERVICE_URL + "TemplateDetailsByMgrInstanceId/" + Uri.EscapeDataString(sMgrInstanceId);
                        NodeResponse objNodeResponse = await RestClientHelper.CacheServiceGetAsync(sRedisURL);
                        // A failed or empty cache reply only sets the status to false and falls
                        // through to the local lookup, which then overwrites that status.
                        if (objNodeResponse != null && objNodeResponse.isSuccess)
                        {
                            objResponse.ResponseStatus = true;
                            objResponse.ResponseObject = objNodeResponse.data;
                            return objResponse;
                        }
                        else { objResponse.ResponseStatus = false; }
                    } 
                    // A null result is the only not-found signal; an empty dictionary still counts
                    // as success.
                    Dictionary<string, string> resData = TemplateMasterRedis.GetTemplateDetailsByMID(sMgrInstanceId);
                    if (resData != null)
                    {
                        objResponse.ResponseStatus = true;
                        objResponse.ResponseObject = resData;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Data not found.");
                        if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON") ErrorLog.WriteLog("UserDataFetcher.cs", "TemplateDetailsByMgrInstanceId", "Data not found in local cache for MID:" + sMgrInstanceId + "\n");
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
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error Occured While Processing Your Request");
                // Exceptions are logged whatever the REST logging flag says, unlike the request
                // and not-found logs above.
                ErrorLog.WriteLog("UserDataFetcher.cs", "TemplateDetailsByMgrInstanceId", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// To validate the user data migration request
        /// for requested manager ip
        /// </summary>
        /// <param name="sManagerIP"></param>
        /// <returns>Returns true when a migration template with categories exists for the manager ip</returns>
        public static bool ValidateUserDataRequest(string sManagerIP, out MigrationTemplate objMigrationTemplate)
        {
            bool ValidateStatus = false;
            objMigrationTemplate = null;
            try
            {
                // dsUserDataTemplateDetails is a static field shared by all callers; it is loaded
                // only when null or empty of tables, and later calls reuse it.
                if (dsUserDataTemplateDetails == null || dsUserDataTemplateDetails.Tables.Count == 0)
                    dsUserDataTemplateDetails = GetUserDataMigrationTemplateDetails(false);

                objMigrationTemplate = new MigrationTemplate(dsUserDataTemplateDetails, sManagerIP);
                // Validation needs a nonzero TemplateId and a non-null CategoryIdList; an empty
                // list still passes.
                if (objMigrationTemplate.TemplateId != 0 && objMigrationTemplate.CategoryIdList != null)
                    ValidateStatus = true;
                else ValidateStatus = false;
            }
            catch (Exception ex)
            {
                // If loading or the constructor throws, the out template stays null, so callers
                // must check the return value before using it.
                ValidateStatus = false;
                ErrorLog.WriteLog("UserDataFetcher.cs", "ValidateUserDataRequest", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return ValidateStatus;
        }

        /// <summary>
        /// To Perform User Data Migration based on the Template Id
        /// for requested manager ip
        /// </summary>
        /// <param name="sManagerIP"></param>
        /// <returns></returns>
        public static async Task<RestGenericResponse> MigrateUserDataManagerWise(MigrationTemplate MigrationTemplateDetails, string sManagerIP, bool bSingleUserMigratioRequest, string sTransactionId)
        {
            RestGenericResponse objRestResponse = new RestGenericResponse();

            try
            {
                GenericResponse objMigrateUsers = new GenericResponse();
                // Trailing commas are removed so the list is clean for the migration routines, for
                // example "3,7," becomes "3,7"; TrimEnd strips every trailing comma, not just one.
                string sCategoryIdlst = MigrationTemplateDetails.CategoryIdToString().EndsWith(",") ? MigrationTemplateDetails.CategoryIdToString().TrimEnd(',') : MigrationTemplateDetails.CategoryIdToString();
                // The quoted slashes are literal, so the culture's date separator cannot change
                // the format of the start time.
                string strMigrationStartTime = System.DateTime.Now.ToString("MM'/'dd'/'yyyy HH:mm:ss");
                // Setting Mobile to false changes the caller's template object, so that setting
                // stays off for any later use of the same instance.
                if (bSingleUserMigratioRequest)
                    MigrationTemplateDetails.Mobile = false;
                else
                {
                    // Bulk requests run MigrateSelected first; single-user requests skip it and go
                    // straight to the user list step.
                    objMigrateUsers = MigrateODINUsers.MigrateSelected(GenericConfigManager.WEBADMIN_CONN_STRING, sManagerIP, 'Y', "CHIEF", sCategoryIdlst, sTransactionId, 'N');
                    // A manager whose users could not be read fails the request, through the catch below.
                    if (!objMigrateUsers.ResponseStatus)
                        throw new Exception("MigrateSelected failed for manager " + sManagerIP);
                }
                // Each setting is compared with true, so a false or null value is sent as 'N'; the
                // manager-shift password flag is 'Y' only when both OverwriteManagerIP and
                // ManagerShiftSendPassword are true.
                GenericResponse objUserList = MigrateODINUsers.MigrateSelectedUserList(GenericConfigManager.WEBADMIN_CONN_STRING, "ALL",
                    sManagerIP, sCategoryIdlst, MigrationTemplateDetails.OverwriteManagerIP == true ? 'Y' : 'N',
                    MigrationTemplateDetails.OverwriteMemberId == true ? 'Y' : 'N',
                    MigrationTemplateDetails.GeneratePTN == true ? 'Y' : 'N',
                    MigrationTemplateDetails.SendPassword == true ? 'Y' : 'N',
                    MigrationTemplateDetails.OverwriteManagerIP == true && MigrationTemplateDetails.ManagerShiftSendPassword == true ? 'Y' : 'N',
                    "CHIEF", sTransactionId, MigrationTemplateDetails.MigrateMapping == true ? 'Y' : 'N',
                    MigrationTemplateDetails.PAN == true ? 'Y' : 'N', MigrationTemplateDetails.Mobile == true ? 'Y' : 'N', MigrationTemplateDetails.Mail == true ? 'Y' : 'N',
                    MigrationTemplateDetails.GeneralSettingsTemplateId.ToString(), MigrationTemplateDetails.GroupSnyc == true ? 'Y' : 'N', strMigrationStartTime, 0,
                    bSingleUserMigratioRequest == true ? 'Y' : 'N');
                // For a single user, the second table of the returned dataset goes to
                // saveUserDataRedis, and its response replaces the list response, so the final
                // status reflects the Redis save.
                if (bSingleUserMigratioRequest)
                    objUserList = await MigrateODINUsers.saveUserDataRedis(objUserList.ResponseDataset.Tables[1], sManagerIP, sTransactionId);
                // The returned status, object and messages are taken from whichever response
                // objUserList holds at this point.
                objRestResponse.ResponseStatus = objUserList.ResponseStatus;
                objRestResponse.ResponseObject = objUserList.ResponseObject;
                objRestResponse.Messages.AddRange(objUserList.Messages);



            }
            catch (Exception ex)
            {
                objRestResponse.ResponseStatus = false;
                // The manager IP is put into the message so a caller handling many managers can
                // tell which one failed.
                objRestResponse.Messages.Add("Manager IP= " + sManagerIP + " Error Occured while Processing Request");
                ErrorLog.WriteLog("UserDataFetcher.cs", "MigrateUserDataManagerWise", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);

            }
            return objRestResponse;
        }

        public static void PerformDBOperation()
        {

        }
    }
}
