/*
 * Syncs a user's extra profile fields from a dynamic JSON request: first to the web-admin
 * database, then to a cache service. The request's ManagerIP must first pass
 * ValidateUserDataRequest, which also supplies a template whose Mobile flag decides whether a
 * mobile number is stored and forwarded. The cache is only updated after the stored procedure
 * reports success. Every outcome, including exceptions, comes back as a RestGenericResponse with
 * ResponseStatus and messages, not as a thrown error.
 */
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        public static async Task<NetNetSL.RestGenericResponse> SyncUserAdditionalData(dynamic request)
        {
            NetNetSL.RestGenericResponse objResponse = new NetNetSL.RestGenericResponse();
            try
            {
                string sErrorMessage = string.Empty;
                if (request != null)
                {
                    // Logging is switched on only by the exact string "ON"; any other value,
                    // including different casing, skips it.
                    if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                        ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserAdditionalData", "Requested Json:" + Convert.ToString(request) + "\n");

                    string sTenantId = request.TenantId != null ? request.TenantId : string.Empty;
                    string sManagerIP = request.ManagerIP != null ? request.ManagerIP : string.Empty;

                    MigrationTemplate objMigrateUserDataTemplate = null;

                    // Both the validation result and a non-null template are required, so a true
                    // return without a template still takes the "does not exist" branch.
                    if (ValidateUserDataRequest(sManagerIP, out objMigrateUserDataTemplate) && objMigrateUserDataTemplate != null)
                    {
                        string sUserId = request.UserID != null ? request.UserID : string.Empty;
                        string sDOB = request.DOB != null ? request.DOB : string.Empty;
                        string sAddress3 = request.Address3 != null ? request.Address3 : string.Empty;
                        // When Mobile is absent or the template's Mobile flag is off, an empty
                        // string is compressed instead, so the procedure always receives a byte
                        // array rather than null.
                        byte[] byteMobile = request.Mobile != null && objMigrateUserDataTemplate.Mobile ? GenericMethods.Compress(Convert.ToString(request.Mobile)) : GenericMethods.Compress(string.Empty);

                        //Updating User DOB,Address3,Mobile Data
                        Database dbUserData = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

                        // The scalar is unboxed straight to int, so a null or non-int result
                        // throws and lands in the catch block below.
                        int iRetvalue = (int)dbUserData.ExecuteScalar("stp_WAUserAdditionalDataUpdate", sUserId, sManagerIP, sDOB, sAddress3, byteMobile);

                        if (iRetvalue > 0)
                        {
                            string sRedisURL = ConfigManager.CACHE_SERVICE_URL + "updateUserAdditionalData";

                            JObject objUserJData = new JObject();
                            objUserJData.Add("UserId", sUserId);
                            objUserJData.Add("DOB", sDOB);
                            // MobileNo is sent as Base64 of the compressed bytes, not as the plain
                            // number; Address3 is written to the database but is not sent to the
                            // cache.
                            if (objMigrateUserDataTemplate.Mobile) objUserJData.Add("MobileNo", Convert.ToBase64String(byteMobile));

                            NodeResponse objNodeResponse = await RestClientHelper.PostAsync<NodeResponse>(sRedisURL, objUserJData, true);

                            if (objNodeResponse != null && objNodeResponse.isSuccess)
                            {
                                objResponse.ResponseStatus = true;
                                objResponse.ResponseObject = objNodeResponse.message;
                            }
                            else
                            {
                                objResponse.ResponseStatus = false;
                                // The null-conditional operators let a null cache response still
                                // produce a message, with empty code and message parts.
                                sErrorMessage = string.Format("Cache Service Additional User {0} Update Failed:{1} {2}", sUserId, objNodeResponse?.code, objNodeResponse?.message);
                                objResponse.Messages.Add(sErrorMessage);
                            }
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            sErrorMessage = string.Format("ManagerIP {0} UserId {1} Updation Failed in Database", sManagerIP, sUserId);
                            objResponse.Messages.Add(sErrorMessage);
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        sErrorMessage = string.Format("Manager IP: {0} does not exist in General Config Template", sManagerIP);
                        objResponse.Messages.Add(sErrorMessage);
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    // This message is not stored in sErrorMessage, so the failure log below does
                    // not record a null request.
                    objResponse.Messages.Add("Invalid Json Request SyncUserAdditionalData");
                }

                // Only failures that set sErrorMessage are logged; successful calls leave it empty
                // and write nothing here.
                if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON" && sErrorMessage.Length > 0)
                    ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserAdditionalData", "Response Failed" + ":" + sErrorMessage);
            }
            catch (Exception ex)
            {
                // Callers get a generic message, while the full exception text goes only to the
                // log.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error Occured While Processing Your Request");
                ErrorLog.WriteLog("UserDataFetcher.cs", "SyncUserAdditionalData", "Exception" + ":" + ex.ToString());
            }

            return objResponse;
        }
    }
}
