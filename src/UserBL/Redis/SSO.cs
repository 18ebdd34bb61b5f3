using System;
using System.Net.Http;
using System.Text;
using LORVETRO.GenericBL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LORVETRO.UserBL.Redis
{
    /// <summary>
    /// Calls to the SSO (sign-in) server at GenericConfigManager.SSO_HOST_IP_ADDRESS.
    /// </summary>
    public static class SSO
    {
        private static readonly HttpClient objClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Tells the SSO server that two-factor authentication is on ("Y") or off ("N") for the user
        /// of the given application instance. A server that cannot be reached or refuses answers
        /// ResponseStatus false with the reason.
        /// </summary>
        public static SSOResponse Change2FAStatus(string strUserId, string strAppId, string strInstanceId, string str2FAStatus, string strSSOHost)
        {
            SSOResponse objResponse = new SSOResponse();
            try
            {
                string strBase = (strSSOHost ?? string.Empty).Trim().TrimEnd('/');
                if (!strBase.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    strBase = "http://" + strBase;
                JObject objBody = new JObject { ["UserId"] = strUserId, ["AppId"] = strAppId, ["InstanceId"] = strInstanceId, ["TwoFAStatus"] = str2FAStatus };
                using (StringContent objContent = new StringContent(objBody.ToString(Formatting.None), Encoding.UTF8, "application/json"))
                using (HttpResponseMessage objHttp = objClient.PostAsync(strBase + "/sso/Change2FAStatus", objContent).GetAwaiter().GetResult())
                {
                    string strAnswer = objHttp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    SSOResponse objAnswer = null;
                    try { objAnswer = JsonConvert.DeserializeObject<SSOResponse>(strAnswer); }
                    catch (JsonException) { }
                    if (objAnswer != null)
                        objResponse = objAnswer;
                    if (!objHttp.IsSuccessStatusCode)
                    {
                        objResponse.ResponseStatus = false;
                        if (string.IsNullOrEmpty(objResponse.ResponseMessage))
                            objResponse.ResponseMessage = "HTTP " + (int)objHttp.StatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseMessage = ex.GetBaseException().Message;
            }
            if (!objResponse.ResponseStatus)
                ErrorLog.WriteLog("SSO.cs", "Change2FAStatus", "User: " + strUserId + " 2FA status " + str2FAStatus + " not updated at SSO server: " + objResponse.ResponseMessage);
            return objResponse;
        }
    }
}
