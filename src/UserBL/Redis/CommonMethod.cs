using System;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;

namespace LORVETRO.UserBL.Redis
{
    /// <summary>
    /// Calls shared by the classes that keep user data in the cache service.
    /// </summary>
    public static class CommonMethod
    {
        /// <summary>
        /// Sends changed user data to the cache service's method (e.g. updateUserSecLevAuthData) as
        /// {UserId, Type, data}. ResponseStatus tells whether the cache service took it.
        /// </summary>
        public static GenericResponse RedisUpdateUserData(string strType, JObject objData, string strUserId, string strMethodName, bool bWriteFailedRequestInDB)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                JObject objBody = new JObject { ["UserId"] = strUserId, ["Type"] = strType, ["data"] = objData };
                NodeResponse objResult = RestClientHelper.Post<NodeResponse>(ConfigManager.CACHE_SERVICE_URL + strMethodName, objBody, bWriteFailedRequestInDB);
                if (objResult != null && objResult.isSuccess)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Data updated in redis.");
                }
                else
                {
                    string strMsg = "Failed to update " + strType + " in redis for User: " + strUserId
                        + (objResult == null ? "" : ": " + Convert.ToString(objResult.message));
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add(strMsg);
                    ErrorLog.WriteLog("CommonMethod.cs", "RedisUpdateUserData", strMsg);
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("CommonMethod.cs", "RedisUpdateUserData", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }
    }
}
