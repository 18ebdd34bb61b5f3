/*
 * Fetches one user's details from a cache service over HTTP and wraps the outcome in a
 * RestGenericResponse. The request is optionally logged and checked for null. Its UserId goes into
 * a getUserDetails URL only when the Redis flag is ON. On success the service's data becomes the
 * response object; every other path sets ResponseStatus false with a message.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using NetNetSL;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        /// <summary>
        /// Static, so this DataSet and the two strings below are one copy shared by every caller
        /// and thread.
        /// </summary>
        public static DataSet dsUserDataTemplateDetails = new DataSet();
        public static string POAFlag = "";
        public static string sState = "";

        /// <summary>
        /// Fetches user details from Redis cache via NODE API.
        /// </summary>
        public static async Task<RestGenericResponse> GetUserDetailsFromRedis(dynamic request)
        {
            RestGenericResponse objResponse = new RestGenericResponse();

            try
            {
                if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON")
                    ErrorLog.WriteLog("UserDataFetcher.cs", "GetUserDetailsFromRedis", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, "Requested Json:" + Convert.ToString(request) + "\n");

                if (request != null)
                {
                    // A null UserId becomes an empty string, so the URL below still builds and
                    // ends in "getUserDetails/".
                    string sUserId = request.UserId ?? string.Empty;

                    if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                    {
                        // EscapeDataString percent-encodes the id, so UserId "a b/c" gives
                        // "getUserDetails/a%20b%2Fc" and a space or slash cannot change the path.
                        string sRedisURL = ConfigManager.CACHE_SERVICE_URL 
                             + "getUserDetails/" 
                             + Uri.EscapeDataString(sUserId);

                        NodeResponse objNodeResponse = await RestClientHelper.CacheServiceGetAsync(sRedisURL);

                        // A null reply and a reply with isSuccess false give the same failure
                        // message.
                        if (objNodeResponse != null && objNodeResponse.isSuccess)
                        {
                            objResponse.ResponseStatus = true;
                            objResponse.ResponseObject = objNodeResponse.data;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.Messages.Add("Unable to fetch User details");
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.Messages.Add("Unable to fetch User details as Redis Flag is Off.");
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
                // An exception here, including one from the awaited call, becomes a failed
                // response with a generic message, while the full exception goes to the log.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error Occured While Processing Your Request");
                ErrorLog.WriteLog("UserDataFetcher.cs", "GetUserDetailsFromRedis", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objResponse;
        }
    }
}
