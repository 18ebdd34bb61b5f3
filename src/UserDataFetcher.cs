/*
 * Handles a sync request for user data: it reads the password and request fields, logs the request
 * without the password, builds a transaction id, validates the manager IP against a migration
 * template, fills user data and then runs the manager-wise migration. Each failure step puts a
 * false status and a message on the response, and any exception becomes a generic error message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NetNetSL;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Xml.Linq;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        public async static Task<RestGenericResponse> SyncUserData(dynamic request)
        {
            RestGenericResponse objResponse = new RestGenericResponse();
            try
            {
                String sErrorMessage = string.Empty;
                if (request != null)
                {
                    // The password is read before the key is removed below, because the cast
                    // points at the same object and the removal would otherwise lose it.
                    String sOdinPwd = (request.OdinPassord != null ? request.OdinPassord : string.Empty);
                    JObject logRequestWOPwd = (JObject)request;
                    logRequestWOPwd.Remove("OdinPassord");
                    if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                        LORVETRO.GenericBL.ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserData", "Requested Json:" + System.Convert.ToString(logRequestWOPwd) + "\n");

                    String sTenantId = (request.TenantId != null ? request.TenantId : string.Empty);
                    String sManagerIP = (request.ManagerIP != null ? request.ManagerIP : string.Empty);
                    // The id is the prefix followed by 20 timestamp digits: day, month, four-digit
                    // year, hour, minute, second and six fractional digits.
                    String sTransactionId = "CHIEF_" + DateTime.Now.ToString("ddMMyyyyHHmmssffffff");
                    POAFlag = (request.POAFlag != null ? request.POAFlag : string.Empty);
                    // POAFlag and sState are static members; each request sets both, empty when it
                    // leaves them out.
                    sState = (request.sState != null ? request.sState : string.Empty);

                    MigrationTemplate objMigrateUserDataTemplate = null;
                    // The migration only runs when validation succeeds and also yields a template;
                    // either failure reports the manager IP as missing.
                    if (ValidateUserDataRequest(sManagerIP, out objMigrateUserDataTemplate) && objMigrateUserDataTemplate != null)
                    {
                        // The password goes in as its own argument because its key is no longer on
                        // the request.
                        if (FillUserDataTable(request, sTransactionId, sOdinPwd))
                        {
                            // The migration's response replaces the one built here, so its status
                            // and messages are what the caller gets.
                            objResponse = await UserDataFetcher.MigrateUserDataManagerWise(objMigrateUserDataTemplate,
                                sManagerIP, true, sTransactionId);
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            sErrorMessage = "Request Structure is Invalid";
                            objResponse.Messages.Add(sErrorMessage);
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        sErrorMessage = string.Format("Manager IP:{0} does not exist in General Config Template", sManagerIP);
                        objResponse.Messages.Add(sErrorMessage);
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    sErrorMessage = "Invalid Json Request SyncUserData";
                    objResponse.Messages.Add(sErrorMessage);
                }

                // Only the error branches set the message, so a successful migration is not logged
                // here.
                if (LORVETRO.GenericBL.ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON" && sErrorMessage.Length > 0)
                    LORVETRO.GenericBL.ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserData", String.Format("{0}:{1}", "Response Failed", sErrorMessage));
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error Occured While Processing Your Request");
                // Exceptions are logged whatever the logging setting, unlike the logging above.
                LORVETRO.GenericBL.ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserData", String.Format("{0}:{1}", "Exception", ex.ToString()));
            }
            return objResponse;
        }
    }
}
