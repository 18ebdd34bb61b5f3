using System;
using System.Data;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.UserBL.Redis
{
    /// <summary>
    /// A user's sign-in (SSO) identity: the application and instance the SSO server knows the user
    /// under, and whether the user signs in through SSO. Read from the given DataSet, or from the
    /// admin database when it is null.
    /// </summary>
    public class SSOUser
    {
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string APPId { get; set; }
        public string InstanceId { get; set; }
        public bool SSOEnabled { get; set; }

        public SSOUser(string strUserId, string strGroupId, DataSet dsUser)
        {
            UserId = strUserId;
            GroupId = strGroupId;
            APPId = string.Empty;
            InstanceId = string.Empty;
            try
            {
                if (dsUser == null)
                {
                    Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                    dsUser = objDB.ExecuteDataSet("stp_WAGetUserSSODetails", strUserId, strGroupId);
                }
                if (dsUser != null && dsUser.Tables.Count > 0 && dsUser.Tables[0].Rows.Count > 0)
                {
                    DataRow drUser = dsUser.Tables[0].Rows[0];
                    APPId = Convert.ToString(drUser["sAppId"]);
                    InstanceId = Convert.ToString(drUser["sInstanceId"]);
                    SSOEnabled = Convert.ToString(drUser["cSSOEnabled"]).Trim().ToUpper() == "Y";
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("SSOUser.cs", "SSOUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }
    }
}
