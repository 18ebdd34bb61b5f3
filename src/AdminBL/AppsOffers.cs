/*
 * Static wrappers that add, list, save and delete offer entries through offer stored procedures on
 * the web admin connection. Each method opens a Database from the configured connection string,
 * runs one procedure into a GenericResponse and sets the status true. On any exception it marks
 * its local response false, writes the exception text to ErrorLog with a file and method label,
 * and rethrows. Callers therefore see the exception rather than a false status.
 */
using System;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.UserBL;
using System.Net.Mail;
using LORVETRO.GenericBL;

namespace AdminBL
{
    public class AppsOffers
    {
        public static GenericResponse AddNewOffer(string sOfferName, string sImgSrc, string sImgLink, int nDispPref, int nStatus)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                // Values go to the procedure by position: name, image source, image link, display
                // preference, then status.
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_RALLETIXAddNewOffer", sOfferName, sImgSrc, sImgLink, nDispPref,nStatus);
                objResponse.ResponseStatus = true;
                return objResponse;
            }
            catch (Exception Ex)
            {
                // The false status never reaches the caller because the exception is rethrown. The
                // log entry is what remains of the failure.
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("AppsOffers.cs", "AddNewOffer", Ex.ToString());
                throw Ex;
            }
        }
        public static GenericResponse GetOfferDetails()
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_RALLETIXGetOfferDetails");
                objResponse.ResponseStatus = true;
                return objResponse;
            }
            catch (Exception Ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("AppsOffers.cs", "GetOfferDetails", Ex.ToString());
                throw Ex;
            }
        }
        public static GenericResponse SaveOfferDetails(string strRootNodeName,string strParentNodeName, string strXMLContent)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                // The root and parent node names are joined with a slash into one path argument,
                // sent beside the XML text. For example, "Offers" and "Offer" become
                // "Offers/Offer".
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_RALLETIXSaveOfferDetails", strRootNodeName + "/" + strParentNodeName, strXMLContent);
                objResponse.ResponseStatus = true;
                return objResponse;
            }
            catch (Exception Ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("AppsOffers.cs", "GetOfferDetails", Ex.ToString());
                throw Ex;
            }
        }
        public static GenericResponse DeleteOffer(int nOfferId)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_RALLETIXDeleteOffer", nOfferId);
                objResponse.ResponseStatus = true;
                return objResponse;
            }
            catch (Exception Ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("AppsOffers.cs", "DeleteOffer", Ex.ToString());
                throw Ex;
            }
        }
    }
}
