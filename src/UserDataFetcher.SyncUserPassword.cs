/*
 * Changes one user's password in two places, in order: the admin database through
 * stp_WAUserPasswordUpdate, then the cache service's updateUserPasswordData route, which is called
 * only when the procedure returns a positive value. ResponseStatus is true only when both steps
 * succeed; otherwise it is false with a single message. Any exception becomes a generic message,
 * with the details only in the log.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json.Linq;
using NetNetSL;
using System;
using System.Threading.Tasks;
using LORVETRO.UserBL;

namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        public static async Task<RestGenericResponse> SyncUserPassword(dynamic request)
        {
            RestGenericResponse objResponse = new RestGenericResponse();
            try
            {
                string sErrorMessage = string.Empty;
                if (request != null)
                {
                    string sPassword = request.Password != null ? request.Password : string.Empty;
                    string sTenantId = request.TenantId != null ? request.TenantId : string.Empty;
                    string sManagerIP = request.ManagerIP != null ? request.ManagerIP : string.Empty;
                    string sUserId = request.UserID != null ? request.UserID : string.Empty;
                    string sGroupId = request.GroupId != null ? request.GroupId : string.Empty;
                    // The cast needs the request to be a JObject; anything else throws into the
                    // catch below. Removing Password changes the caller's own object, which is why
                    // every field is read into locals first: the log never carries the password,
                    // while sPassword still holds it.
                    JObject logRequestWOPwd = (JObject)request;
                    logRequestWOPwd.Remove("Password");
                    if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                        ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserPassword", "Requested Json:" + Convert.ToString(logRequestWOPwd) + "\n");
                    // A missing or whitespace-only password is refused before any database or
                    // cache work.
                    if (!String.IsNullOrWhiteSpace(sPassword))
                    {
                        byte[] sCol178 = GenericMethods.ConvertODINPwdToBytes(sPassword);
                        Database dbUserData = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // The unboxing cast throws if the procedure returns null or a non-int,
                        // which lands in the catch. A value of 0 or less is reported below as a
                        // database failure.
                        int iRetvalue = (int)dbUserData.ExecuteScalar("stp_WAUserPasswordUpdate", new object[] { sUserId, sGroupId, sCol178 });

                        if (iRetvalue > 0)
                        {
                            string sRedisURL = ConfigManager.CACHE_SERVICE_URL + "updateUserPasswordData";
                            JObject objUserJData = new JObject();
                            objUserJData.Add("UserId", sUserId);
                            objUserJData.Add("Col178", sPassword);
                            // Passing true records a failed cache call in the admin database. The
                            // database update is not undone here, so ResponseStatus false can
                            // follow a successful database change.
                            NodeResponse objNodeResponse = await RestClientHelper.PostAsync<NodeResponse>(sRedisURL, objUserJData, true);
                            if (objNodeResponse != null && objNodeResponse.isSuccess)
                            {
                                objResponse.ResponseStatus = true;
                                objResponse.ResponseObject = objNodeResponse.message;
                            }
                            else
                            {
                                objResponse.ResponseStatus = false;
                                // The null-conditional reads let a null answer from PostAsync,
                                // e.g. after a timeout, still build a message, with the code and
                                // text left empty.
                                sErrorMessage = string.Format("Cache Service User {0} Password Update Failed:{1} {2}", sUserId, objNodeResponse?.code, objNodeResponse?.message);
                                objResponse.Messages.Add(sErrorMessage);
                            }
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            sErrorMessage = string.Format("User {0} Password Updation Failed in Database", sUserId);
                            objResponse.Messages.Add(sErrorMessage);
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        sErrorMessage = string.Format("Password cannot be blank for User {0}", sUserId);
                        objResponse.Messages.Add(sErrorMessage);
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    sErrorMessage = "Invalid Json Request SyncUserPassword";
                    objResponse.Messages.Add(sErrorMessage);
                }
                if ((ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON" && (sErrorMessage.Length > 0)))
                    ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserPassword", string.Format("{0}:{1}", "Response Failed", sErrorMessage));
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error Occured While Processing Your Request");
                ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserPassword", string.Format("{0}:{1}", "Exception", ex.ToString()));
            }
            return objResponse;
        }
    }
}
