/*
 * Reads and writes single sign-on link settings through stored procedures on the web admin
 * connection. Each static method opens a Database, runs one procedure and returns its data,
 * logging any exception with the file and method name before rethrowing it. The two reads return
 * the raw DataTable or DataSet instead of a GenericResponse.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using LORVETRO.UserBL;
using System.Net.Mail;
using LORVETRO.GenericBL;

namespace AdminBL
{
    public class SSOLinks
    {
        public static DataTable GetSSODetails()
        {
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet ds = objDB.ExecuteDataSet("stp_GetSSODetails");
                // Only the first result table is returned. A result with no table makes the
                // indexer throw, and that exception is logged and rethrown.
                return ds.Tables[0];
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("SSOLinks.cs", "GetSSODetails", Ex.ToString());
                throw Ex;
            }
        }

        /// <summary>
        /// This method retrieves the distinct encode types & SSO Menu Types 
        /// </summary>
        /// <returns>Dataset containing list of distinct encode & menu types</returns>
        public static DataSet GetSSOEncodesAndMenuTypes()
        {
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet ds = objDB.ExecuteDataSet("stp_GetSSOEncodesAndMenuTypes");
                return ds;
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("SSOLinks.cs", "GetSSOEncodesAndMenuTypes", Ex.ToString());
                throw Ex;
            }
        }

        public static GenericResponse InsertUpdateSSODetails(string strParams)
        {
            try
            {
                GenericResponse objResponse = new GenericResponse();
                objResponse.Messages = new List<string>();
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_InsertUpdateSSODetails", strParams);
                // The first cell of the first row decides the outcome and must equal a boxed int
                // 1. A long or decimal 1, or the string "1", fails Equals and is reported as WA5.
                // An empty result throws and is logged and rethrown.
                if (objResponse.ResponseDataset.Tables[0].Rows[0][0].Equals(1))
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
                }
                return objResponse;
                
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("SSOLinks.cs", "InsertUpdateSSODetails", Ex.ToString());
                throw Ex;
            }
        }
	}
}
