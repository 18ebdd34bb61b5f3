/*
 * Looks up the admin menu, the role, the products shown for a role and product menu details, each
 * through one stored procedure on a connection name the caller passes. The menu and product
 * queries share the comma-separated allowed-products string in GenericConfigManager, which
 * GetAdminMenuFromDB may extend before use. GetRole reads the client and group ids that the caller
 * must first set through the static properties on the same thread.
 */
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Menu and role lookups. The client and group ids are static but held per thread, so a
    /// request's GetRole reads the ids that request set, not another user's.
    /// </summary>
    public class AdminMenu
    {
        [System.ThreadStatic] private static string strClientId = string.Empty;
        [System.ThreadStatic] private static string strGroupId = string.Empty;
        private static readonly object objProductsLock = new object();

        public AdminMenu()
        {

        }


        public static string ClientId
        {
            get
            {
                // The getters turn null into an empty string. A thread other than the one that
                // first touched the class sees null, because a ThreadStatic initializer runs only
                // once, on that first thread.
                return strClientId ?? string.Empty;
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
                return strGroupId ?? string.Empty;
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

            //To display RMS TIP(Exchange Tip), added once to the shared list
            lock (objProductsLock)
                if (!("," + LORVETRO.GenericBL.GenericConfigManager.PRODUCTS_ALLOWED_STRING + ",").Contains(",20,21,"))
                    LORVETRO.GenericBL.GenericConfigManager.PRODUCTS_ALLOWED_STRING += ",20,21";

            // The allowed-products string is sent with "," as its separator argument. After the
            // step above, "1,5" has become "1,5,20,21", while "1,20,21" is left as it was, since
            // the pair is already present in that order.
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

            // An empty group id is passed as null. The stored value is left as it was set.
            string strGroup = strGroupId;
            if (strGroup == "")
                strGroup = null;

            // The client id is read straight from the field, so a thread that never set it sends
            // null. The getter's empty-string substitution does not apply here.
            objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WAGetRole", strClientId, strGroup);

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
            // Uses the allowed-products string as it stands. It carries 20 and 21 only if they
            // were configured or GetAdminMenuFromDB has already added them in this process.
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
