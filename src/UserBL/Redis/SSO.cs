using System;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;

namespace LORVETRO.UserBL.Redis
{
    /// <summary>
    /// Calls to the SSO (sign-in) server at GenericConfigManager.SSO_HOST_IP_ADDRESS.
    /// </summary>
    public static class SSO
    {
        /// <summary>
        /// Tells the SSO server that two-factor authentication is on ("Y") or off ("N") for the user
        /// of the given application instance. A server that refuses answers ResponseStatus false
        /// with its reason; one that cannot be reached, with "no answer from the SSO server".
        /// </summary>
        public static SSOResponse Change2FAStatus(string strUserId, string strAppId, string strInstanceId, string str2FAStatus, string strSSOHost)
        {
            string strBase = (strSSOHost ?? string.Empty).Trim().TrimEnd('/');
            if (!strBase.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                strBase = "http://" + strBase;
            JObject objBody = new JObject { ["UserId"] = strUserId, ["AppId"] = strAppId, ["InstanceId"] = strInstanceId, ["TwoFAStatus"] = str2FAStatus };
            // RestClientHelper answers the server's own answer, also with an error status, or
            // null when the server gave none (it logs why).
            SSOResponse objResponse = RestClientHelper.Post<SSOResponse>(strBase + "/sso/Change2FAStatus", objBody, false)
                ?? new SSOResponse { ResponseMessage = "no answer from the SSO server" };
            if (!objResponse.ResponseStatus)
                ErrorLog.WriteLog("SSO.cs", "Change2FAStatus", "User: " + strUserId + " 2FA status " + str2FAStatus + " not updated at SSO server: " + objResponse.ResponseMessage);
            return objResponse;
        }
    }
}
