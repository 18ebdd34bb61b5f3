using System;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Looks up the text of a message code in the webadmin message master.
    /// </summary>
    public static class MsgManager
    {
        /// <summary>
        /// Returns the text saved for the code, or the code itself when the master has none.
        /// </summary>
        public static string GetMsgCodeValue(string strMsgCode)
        {
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                object objText = objDB.ExecuteScalar("stp_WAGetMsgCodeValue", strMsgCode);
                return objText == null || objText == DBNull.Value ? strMsgCode : objText.ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("MsgManager.cs", "GetMsgCodeValue", ex.Message);
                return strMsgCode;
            }
        }
    }
}
