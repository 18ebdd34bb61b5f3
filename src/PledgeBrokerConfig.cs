/*
 * Saves and reads pledge broker configuration in the web-admin database. The caller fills the
 * public properties, and the save passes them positionally to a stored procedure; the read returns
 * the raw configuration table.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public class PledgeBrokerConfig
    {
        public string BrokerName { get; set; }
        public string BrokerId { get; set; }
        public string Depository { get; set; }
        public string DPId { get; set; }
        public string ClientId { get; set; }
        public string APIurl { get; set; }
        public string Successurl { get; set; }
        public string Failureurl { get; set; }
        public string Reconciliationurl { get; set; }
        public string Cmbpid { get; set; }
        public string TradingId { get; set; }
        public string TradingIdBSE { get; set; }
        public string TradingIdMSE { get; set; }
        public string Active { get; set; }
        public string PrefExch { get; set; }
        public string Mode { get; set; }

        public GenericResponse SavePledgeBrokerConfigDetails(String strWAConnString)
        {
            var objGenResp = new GenericResponse();
            String spOutput = string.Empty;


            var db = DatabaseFactory.CreateDatabase(strWAConnString, true);
            // Arguments bind by position, so this order, with PrefExch before TradingId, must
            // match the procedure's parameter order; reordering the array changes which column
            // gets which value. Convert.ToString turns a null scalar into "", which counts as
            // failure below.
            spOutput = Convert.ToString(db.ExecuteScalar("stp_AddUpdateWADPPledgeBrokerConfig",
                    new object[]{BrokerName, BrokerId, Depository, DPId, ClientId, APIurl, Successurl, Failureurl, 
                             Reconciliationurl, Cmbpid, PrefExch,TradingId, TradingIdBSE, TradingIdMSE, Active}));
            // Only the exact result "0" is success (code 0, WA3); any other value, including "",
            // gives code 2 with WA4.
            if (spOutput == "0")
            {
                objGenResp.ResponseStatus = true;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
                objGenResp.ResponseCode = 0;
            }
            if (spOutput != "0")
            {
                objGenResp.ResponseStatus = false;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA4"));
                objGenResp.ResponseCode = 2;
            }
            return objGenResp;
        }

        public DataTable GetPledgeBrokerConfigDetail()
        {
            var objGenResp = new GenericResponse();

            // Uses the configured web-admin connection rather than one supplied by the caller,
            // unlike the save.
            var db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objGenResp.ResponseDataset = db.ExecuteDataSet(CommandType.Text, "select * from tbl_WADPPledgeBrokerConfig");
            objGenResp.Messages = new List<string>();
            if (objGenResp.ResponseDataset == null)
            {
                objGenResp.ResponseStatus = false;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGenResp.ResponseStatus = true;
            }

            // Only the first table of the result leaves the method.
            return objGenResp.ResponseDataset.Tables[0];
        }
    }
}
