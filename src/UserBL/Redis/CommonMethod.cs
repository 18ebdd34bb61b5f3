using System;
using System.Data;
using LORVETRO.GenericBL;
using Newtonsoft.Json;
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

        /// <summary>
        /// The cache-service key a kind of user data is kept under, e.g. "WA:UserMigration".
        /// </summary>
        public static string GetHashKey(string strDataName)
        {
            return string.IsNullOrWhiteSpace(strDataName) ? string.Empty : "WA:" + strDataName.Trim();
        }

        /// <summary>
        /// The users' rows as the JSON the cache service keeps: a list of objects, one per row, with
        /// the column names as keys (binary values as Base64, DBNull as null); with bKeyByUserId an
        /// object keyed by each row's sLoginUserId instead. No rows give "".
        /// </summary>
        public static string FillUserData(DataTable dtUsers, bool bKeyByUserId)
        {
            if (dtUsers == null || dtUsers.Rows.Count == 0)
                return string.Empty;
            JArray arrUsers = new JArray();
            JObject objById = new JObject();
            foreach (DataRow drUser in dtUsers.Rows)
            {
                JObject objUser = new JObject();
                foreach (DataColumn dcColumn in dtUsers.Columns)
                    objUser[dcColumn.ColumnName] = drUser[dcColumn] == DBNull.Value ? JValue.CreateNull() : JToken.FromObject(drUser[dcColumn]);
                if (bKeyByUserId)
                    objById[Convert.ToString(drUser["sLoginUserId"])] = objUser;
                else
                    arrUsers.Add(objUser);
            }
            return bKeyByUserId ? objById.ToString(Formatting.None) : arrUsers.ToString(Formatting.None);
        }
    }
}
