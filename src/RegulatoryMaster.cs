/*
 * Reads and changes brokerage and statutory charge rows in the web-admin database through two
 * stored procedures, returning the results as GenericResponse objects.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using LORVETRO.GenericBL;
using System.Web;

namespace LORVETRO.AdminBL
{
    public class RegulatoryMaster
    {
        /// <summary>
        /// Set once from config when the class is first used.
        /// </summary>
        private static string strWAconn = LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING;

        public static GenericResponse GetRegulatoryDetails()
        {
            GenericResponse objGenResp = new GenericResponse();
            // Created outside the try, so a failure to create the database propagates to the
            // caller instead of becoming WA5.
            Database objDb = DatabaseFactory.CreateDatabase(strWAconn, true);
            try
            {
                objGenResp.ResponseDataset = objDb.ExecuteDataSet("stp_LoadBrokerageAndStatutoryCharges");
            }
            catch (Exception)
            {
                // Any procedure failure becomes a null dataset, which is reported below with
                // status false and WA5.
                objGenResp.ResponseDataset = null;
                
            }           
            objGenResp.Messages = new List<string>();

            if (objGenResp.ResponseDataset == null)
            {
                objGenResp.ResponseStatus = false;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objGenResp.ResponseStatus = true;
                objGenResp.ResponseObject = objGenResp.ResponseDataset.Tables[0];
            }

            return objGenResp;
        }

        public static GenericResponse SaveRegulatoryDetails(string sExchVal, string sSegVal, string sSeries, string sProductValue, string sTransTypeVal, string sChargesVal, string sPercentVal, string sCharPercent, string sAction)
        {
            GenericResponse objGenResp = new GenericResponse();
            objGenResp.Messages = new List<string>();

            Database webAdminDB = DatabaseFactory.CreateDatabase(strWAconn, true);
            int spOutput = -1;
            string sError = "Error occured while saving";                       

            try
            {
                // The numeric strings are converted inside the try, so a non-numeric value throws
                // FormatException and returns status false, code -1 and the generic error text.
                DataSet objDs = webAdminDB.ExecuteDataSet("stp_AddUpdateDeleteBrokerageAndStatutoryCharges",
                     new object[] { Convert.ToInt32(sExchVal), Convert.ToInt32(sSegVal), sSeries, sProductValue, Convert.ToInt32(sTransTypeVal), sChargesVal,
                                     Convert.ToInt32(sPercentVal), Convert.ToDouble(sCharPercent), Convert.ToInt32(sAction)});
                // With no rows, no message is added and ResponseStatus is left unset.
                if(objDs.Tables[0].Rows.Count > 0)
                {
                    objGenResp.ResponseStatus = true;
                    string sMsg = string.Empty;
                    
                    // The first column of the first row selects the message: 0 added, 1 updated, 2
                    // deleted. Any other value keeps status true with an empty message.
                    if (objDs.Tables[0].Rows[0][0].ToString() == "0")
                        sMsg = "Data added successfully";
                    else if (objDs.Tables[0].Rows[0][0].ToString() == "1")
                        sMsg = "Data updated successfully";
                    else if (objDs.Tables[0].Rows[0][0].ToString() == "2")
                        sMsg = "Data deleted successfully";

                    objGenResp.Messages.Add(sMsg);
                }
            }

            catch (Exception)
            {
                objGenResp.ResponseStatus = false;
                objGenResp.ResponseCode = spOutput;
                objGenResp.Messages.Add(sError);
            }

            return objGenResp;
        }
    }
}
