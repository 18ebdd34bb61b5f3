/*
 * Reads and saves mobile menu settings through stored procedures on the web admin connection. Both
 * static methods open a Database, run one procedure into a GenericResponse and set the status
 * true. On an exception they log it with the file and method name and rethrow.
 */
using System;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.UserBL;
using System.Net.Mail;
using LORVETRO.GenericBL;

namespace AdminBL
{
    public class NetNetMenuSettings
    {
        public static GenericResponse GetAppsMenuDetails()
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WAGetMobileMenuDetails");
                objResponse.ResponseStatus = true;
                // These four lookups run after the menu query has succeeded. An exception from any
                // of them is logged and rethrown like a database error, so the fetched menu
                // DataSet is not returned.
                string strGuestLogin = GenericConfigManager.GetConfigParamValueFromLicenseAndDB("GUEST_LOGIN");
                string strBranchLocator = GenericConfigManager.GetConfigParamValueFromLicenseAndDB("BRANCH_LOCATOR");
                string strAlerts = GenericConfigManager.GetConfigParamValueFromLicenseAndDB("ALERTS");
                string strNews = GenericConfigManager.GetConfigParamValueFromLicenseAndDB("NEWS");
                return objResponse;
            }
            catch (Exception Ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("NetNetMenuSettings.cs", "GetAppsMenuDetails", Ex.ToString());
                throw Ex;
            }
        }
        public static GenericResponse SaveAppMenusDetails(string strRootNodeName, string strParentNodeName, string strXMLContent)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                // The node names are joined as root/parent into one path argument, which is sent
                // ahead of the XML text.
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WASaveAppMenuDetails", strRootNodeName + "/" + strParentNodeName, strXMLContent);
                objResponse.ResponseStatus = true;
                return objResponse;
            }
            catch (Exception Ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("NetNetMenuSettings.cs", "SaveAppMenusDetails", Ex.ToString());
                throw Ex;
            }
        }
	}
}
