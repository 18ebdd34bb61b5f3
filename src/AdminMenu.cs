using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Menu and role lookups. The client and group ids are static, so they are shared by every
    /// caller in the process, not held per user.
    /// </summary>
    public class AdminMenu
    {
        private static string strClientId = string.Empty;
        private static string strGroupId = string.Empty;

        public AdminMenu()
        {

        }


        public static string ClientId
        {
            get
            {
                return strClientId;
            }
            set
            {
                strClientId = value;
            }
        }

        public static string GroupId
        {
            get
            {
                return strGroupId;
            }
            set
            {
                strGroupId = value;
            }
        }

        // To get the top level menu details.
        public static LORVETRO.GenericBL.GenericResponse GetAdminMenuFromDB(string strDBConnection)
        {
            Database objDB = DatabaseFactory.CreateDatabase(strDBConnection, true);
            LORVETRO.GenericBL.GenericResponse objResponse = new LORVETRO.GenericBL.GenericResponse();

            //To display RMS TIP(Exchange Tip)
            LORVETRO.GenericBL.GenericConfigManager.PRODUCTS_ALLOWED_STRING += ",20,21";

            // The comma is passed as the separator the procedure uses to split the product list.
            objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WAGetAdminMenus", LORVETRO.GenericBL.GenericConfigManager.PRODUCTS_ALLOWED_STRING, ",");
            objResponse.Messages = new List<string>();

            if (objResponse.ResponseDataset == null)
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

        public static LORVETRO.GenericBL.GenericResponse GetRole(string strDBConnection)
        {
            Database objDB = DatabaseFactory.CreateDatabase(strDBConnection, true);

            LORVETRO.GenericBL.GenericResponse objResponse = new LORVETRO.GenericBL.GenericResponse();

            // An empty group id is turned into null before the call. The stored static value stays
            // null afterwards.
            if (strGroupId == "")
                strGroupId = null;

            objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WAGetRole", strClientId, strGroupId);

            // The Messages list is not created in this method, unlike the other lookups here.
            if (objResponse.ResponseDataset == null)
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

        public static DataSet GetAllowedProducts(string strDBConnection, int role)
        {
            Database objDB = DatabaseFactory.CreateDatabase(strDBConnection, true);
            LORVETRO.GenericBL.GenericResponse objResponse = new LORVETRO.GenericBL.GenericResponse();
            // Filters by role against the shared product list, including any ids appended by the
            // menu lookup.
            objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WAGetProductsDisplayStatus", role, LORVETRO.GenericBL.GenericConfigManager.PRODUCTS_ALLOWED_STRING);
            return objResponse.ResponseDataset;
        }

        public static DataSet ProductAndMenuDetailsForTWS(string strDBConnection, int ProductId)
        {
            Database objDB = DatabaseFactory.CreateDatabase(strDBConnection, true);
            DataSet ds = objDB.ExecuteDataSet("stp_WAProductAndMenuDetailsForTWS", ProductId);
            return ds;
        }

    }
}
