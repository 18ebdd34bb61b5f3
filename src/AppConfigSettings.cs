/*
 * Reads and saves application configuration: parameter lists, SMS settings, product and group
 * masters, and an audit row for reserve amounts. Callers set strXmlData before either XML save,
 * which escapes ampersands and hands the XML to a procedure. Reads return a GenericResponse or
 * just the first result table. Saves read a scalar where no value means success with the WA3 text
 * and any value means failure with the WA5 text.
 */
using System;


using System.Configuration;

using System.Data;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;


using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
	/// <summary>
	/// Configuration Settings
	/// </summary>
	public class AppConfigSettings
	{
        /// <summary>
        /// Read once from AdminConfigManager when the class is first used. Only GetConfigDetails
        /// uses it; the other methods use GenericConfigManager's web admin connection string, so
        /// the two can reach different databases if configured that way.
        /// </summary>
        private static string strConn = AdminConfigManager.WebAdmin_WAConnection;
        /// <summary>
        /// Starts null and must be set before SaveApplicationConfig or SaveSmsServiceConfig, whose
        /// Replace call needs a string.
        /// </summary>
        private string _strXmlData;
        private string _strProduct;
        public AppConfigSettings()
		{
		}
        public string strXmlData
        {
            get
            {
                return _strXmlData;
            }
            set
            {
                _strXmlData = value;
            }
        }
        public string strProduct
        {
            get
            {
                return _strProduct;
            }
            set
            {
                _strProduct = value;
            }
        }

		/// <summary>
		/// Retrieve the site configuration settings
		/// </summary>
		/// <returns></returns>
		public GenericResponse GetConfigDetails()
		{
			GenericResponse objResponse = new GenericResponse();
            Database objDB = DatabaseFactory.CreateDatabase(strConn,true);
			objResponse.ResponseDataset = objDB.ExecuteDataSet ("stp_GetApplicationParams");
			objResponse.Messages = new System.Collections.Generic.List<string>();



			//Check the response dataset.
			if(objResponse.ResponseDataset == null)
			{
				objResponse.ResponseStatus = false;
				objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				objResponse.ResponseStatus = true;

			}

			return objResponse;
		}

        /// <summary>
        /// Retrieve the site configuration settings
        /// </summary>
        /// <returns></returns>
        public DataTable GetConfigDetailsNew(string strProduct)
        {

            GenericResponse objResponse = new GenericResponse();
            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // The product sent is the method's parameter, which shares its name with the
            // strProduct property; the property itself is not read.
            objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_GetApplicationParamsNew", strProduct);
            objResponse.Messages = new System.Collections.Generic.List<string>();



            //Check the response dataset.
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;

            }

            // Callers get only the first table, so the status and message set above stay inside
            // the method. A null DataSet surfaces here as a NullReferenceException.
            return objResponse.ResponseDataset.Tables[0];
        }


        /// <summary>
        /// Retrieve the site configuration settings
        /// </summary>
        /// <returns></returns>
        public DataTable GetSMSConfigDetails()
        {

            GenericResponse objResponse = new GenericResponse();
            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_SMSGetApplicationParams");
            objResponse.Messages = new System.Collections.Generic.List<string>();



            //Check the response dataset.
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;

            }

            // As in GetConfigDetailsNew, only the first table leaves the method.
            return objResponse.ResponseDataset.Tables[0];
        }


        public DataTable GetProductMaster()
        {


            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsData = objDB.ExecuteDataSet("stp_GetProductMaster");
            // Returns the first result table directly, with no status or message wrapping.
            return dsData.Tables[0];
        }


        public DataTable GetGroupMaster()
        {

            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsData = objDB.ExecuteDataSet("stp_GetAppConfigGroupMaster");
            return dsData.Tables[0];
        }

        /// <summary>
        /// Save site configuration settings
        /// </summary>
        /// <returns></returns>
        public GenericResponse SaveApplicationConfig(int iProductId)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.Messages = new System.Collections.Generic.List<string>();
            string strOutput = string.Empty;
            // Ampersands are escaped so the text parses as XML. Text that already contains escaped
            // entities gets escaped a second time, for example "&amp;" becomes "&amp;amp;". The
            // field keeps the text as set, so a second save escapes it only once.
            string strXml = _strXmlData.Replace("&", "&amp;");
            // A string code comes back on failure. No row gives null, which the check below reads
            // as success.
            strOutput = (string)objDB.ExecuteScalar("stp_UpdateApplicationConfig", strXml, iProductId);
            if (strOutput == null)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA3"));

            }

            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }

        public GenericResponse InsertReserveBlockLogAudit(string strAbsoluteReserveAmount, string strPercentReserveAmount, string strModifiedBy)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.Messages = new System.Collections.Generic.List<string>();
            string strOutput = string.Empty;
            // A database error is logged and swallowed, leaving strOutput as the empty string
            // rather than null. The check below then reports failure with ResponseCode 1.
            try
            {
                // The amounts are passed as unparsed strings, in the order absolute, percent, then
                // modified-by.
                strOutput = (string)objDB.ExecuteScalar("stp_InsertReserveBlockLogAudit", strAbsoluteReserveAmount, strPercentReserveAmount, strModifiedBy);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("AppConfigSettings.cs", "InsertReserveBlockLogAudit", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            if (strOutput == null)
            {
                objResponse.ResponseStatus = true;
                // This method is the only one in the class that sets ResponseCode: 0 for success,
                // 1 for failure.
                objResponse.ResponseCode = 0;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA3"));

            }

            else
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseCode = 1;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }

        public GenericResponse SaveSmsServiceConfig(LORVETRO.UserBL.AdminUser objUser)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.Messages = new System.Collections.Generic.List<string>();
            string strOutput = string.Empty;

            // The same escaping as the application config save is applied; the field keeps the
            // text as set.
            string strXml = _strXmlData.Replace("&", "&amp;");
            // The escaped XML is sent with the given AdminUser's UserId. A null objUser throws
            // after the escaping and before the call.
            strOutput = (string)objDB.ExecuteScalar("stp_UpdateSMSServiceConfig", strXml, objUser.UserId);
            if (strOutput == null)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA3"));

            }

            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }

    }
}
