using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public class Recommendation
    {
        //**** The get methods is used to get the details of the generated recommendation method
        public static GenericResponse GetRecoHistory(string strRecoID, string strDBConnection)
        {
            var db = DatabaseFactory.CreateDatabase(strDBConnection, true);
            var objGenResp = new GenericResponse();
        
            objGenResp.ResponseDataset = db.ExecuteDataSet("stp_MUGetRecoHistory", new object[] { strRecoID });
        
            if (objGenResp.ResponseDataset == null)
            {
                objGenResp.ResponseStatus = false;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGenResp.ResponseStatus = true;
            }        
        
            return objGenResp;
        }


        //**** The get methods is used to get the details of the generated recommendation method
        public static GenericResponse GetOrdersHistory(string strRecoID, string strDBConnection, string strPage)
        {
            var db = DatabaseFactory.CreateDatabase(strDBConnection, true);
            var objGenResp = new GenericResponse();

            // The value "RECOHISTORY" reads the history copy of the orders, and any other page
            // value reads the live orders data.
            if (strPage == "RECOHISTORY")
                objGenResp.ResponseDataset = db.ExecuteDataSet("stp_MUGetRecoOrdersDataFromHistory", new object[] { strRecoID });
            else
                objGenResp.ResponseDataset = db.ExecuteDataSet("stp_MUGetRecoOrdersData", new object[] { strRecoID });

            if (objGenResp.ResponseDataset == null)
            {
                objGenResp.ResponseStatus = false;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGenResp.ResponseStatus = true;
            }

            return objGenResp;
        }
        //*******  The below method is to get the store procedure to check the status of the status of the recommendation is partially executed or the entire data is executed 
        public static DataSet GetRecoPartialData(string strDBConnection, string strMasterRecoId)
        {
            DataSet dsRes = null;
            try
            {
                Microsoft.Practices.EnterpriseLibrary.Data.Database objDBConn = DatabaseFactory.CreateDatabase(strDBConnection, true);

                dsRes = objDBConn.ExecuteDataSet("stp_MUGetRecoPartialData", new object[] { strMasterRecoId });
            }
            catch (Exception objE)
            {
                //Log Errors
                ErrorLog.WriteLog("Master.cs", "GetRecoPartialData", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, objE);
            }
            return dsRes;
        }
    }
}
