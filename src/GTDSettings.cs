/*
 * Reads and saves the GTD configuration through two stored procedures on the web admin connection.
 * GetGTDConfigSettings returns the procedure's DataSet, or logs the exception and returns null.
 * SaveGTDConfigSettings sends the instance's properties as the save procedure's arguments and
 * turns its string status into a GenericResponse.
 */
using System;
using System.Data;


namespace LORVETRO.AdminBL
{
    public class GTDSettings
    {
        public string AutoStockHoldAllowed { get; set; }
        public string AutoFundHoldAllowed { get; set; }
        public string AutoFundHoldDefaultProduct { get; set; }
        public DateTime HoldInitiationTime { get; set; }
        public string LogToEmailId { get; set; }
        public string EnteredBy { get; set; }
        //GetGTD Config Settings
        public static DataSet GetGTDConfigSettings()
        {
            DataSet dsGTDSettings = new DataSet();
            try
            {
                var db = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                // call procedure
                dsGTDSettings = db.ExecuteDataSet("stp_WAGetGTDSettingDetails");
            }
            catch (Exception ex)
            {
                // Null, not an empty DataSet, tells the caller the read failed.
                dsGTDSettings = null;
                GenericBL.ErrorLog.WriteLog("GTDSettings.cs", "GetGTDConfigSettings", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return dsGTDSettings;
        }
        //Save GTDSettings
        public static GenericBL.GenericResponse SaveGTDConfigSettings(GTDSettings objGTDSettings)
        {
            GenericBL.GenericResponse response = new GenericBL.GenericResponse();
            try
            {
                string strSaveStatus = string.Empty;
                // Creating an instance of the database
                var db = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
                // Arguments are matched to the procedure's parameters by position. LogToEmailId is
                // passed before HoldInitiationTime to follow the procedure's order, not the
                // property order, and reordering them would send values to the wrong parameters.
                // The cast expects a string scalar; any other type throws InvalidCastException,
                // which the catch logs.
                strSaveStatus = (string)db.ExecuteScalar("stp_WASaveGTDConfigSettings",
                                                        objGTDSettings.AutoStockHoldAllowed,
                                                        objGTDSettings.AutoFundHoldAllowed,
                                                        objGTDSettings.AutoFundHoldDefaultProduct,
                                                        objGTDSettings.LogToEmailId,
                                                        objGTDSettings.HoldInitiationTime,
                                                        objGTDSettings.EnteredBy);
                // Only two statuses are mapped: "0" means saved (message WA3) and "2" means
                // rejected (message WA23, ResponseCode 2). Any other status, or an exception,
                // returns the response exactly as it was constructed.
                if (strSaveStatus == "0")
                {
                    response.ResponseStatus = true;
                    response.Messages.Add(GenericBL.MsgManager.GetMsgCodeValue("WA3"));
                }
                else if (strSaveStatus == "2")
                {
                    response.ResponseStatus = false;
                    response.Messages.Add(GenericBL.MsgManager.GetMsgCodeValue("WA23"));
                    response.ResponseCode = 2;
                }

            }
            catch (Exception ex)
            {
                GenericBL.ErrorLog.WriteLog("GTDSettings.cs", "SaveGTDConfigSettings", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return response;
        }

    }
}
