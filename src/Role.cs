/*
 * Holds one role's fields and moves them to and from the web-admin database through stored
 * procedures. It also serves a few settings queries that do not touch the role state. The role
 * methods share one Database, created lazily from the constructor's connection string, so any of
 * them can be called first. GetRoleMasterDetails and getDisplayStatusDetails fill the properties
 * from the first result row. InsertUpdateRoleMaster and the two display-status queries read those
 * properties, so a caller sets or loads them before saving. The ECipher methods and SaveXML open
 * their own Database from the configured web-admin connection string on every call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using LORVETRO.GenericBL;
using System.Text;

namespace LORVETRO.AdminBL
{
    public class Role
    {
        private int intRoleId;
        private string strRoleName = string.Empty;
        private int intCategory;
        private bool bStatus;
        private string strACL = string.Empty;
        private string strEnteredBy = string.Empty;
        /// <summary>
        /// No load here sets this, so callers must set ProductCode before the queries and saves
        /// that pass it to the procedures.
        /// </summary>
        private string productCode;
        private string strConnection = string.Empty;
        /// <summary>
        /// Null until the first role query or save creates it. It is then reused for the life of
        /// the object.
        /// </summary>
        private Database dbWebAdmin = null;
        /// <summary>
        /// Display status sent with saves. GetRoleMasterDetails and getDisplayStatusDetails load it
        /// from nDisplayStatus.
        /// </summary>
        private int tabStatus;
        private string sProductAllowed;

        /// <summary>
        /// Only stores the connection string. No database work happens until a method needs it.
        /// </summary>
        public Role(string strConnString)
        {
            strConnection = strConnString;
        }

        public int RoleId
        {
            set { intRoleId = value; }
            get { return intRoleId; }
        }
        public string RoleName
        {
            set { strRoleName = value; }
            get { return strRoleName; }
        }
        public bool Status
        {
            set { bStatus = value; }
            get { return bStatus; }
        }
        public int Category
        {
            set { intCategory = value; }
            get { return intCategory; }
        }
        public string ACL
        {
            set { strACL = value; }
            get { return strACL; }
        }
        public string EnteredBy
        {
            set { strEnteredBy = value; }
            get { return strEnteredBy; }
        }
        public string ProductCode
        {
            set { productCode = value; }
            get { return productCode; }
        }
        public int TabStatus
        {
            set { tabStatus = value; }
            get { return tabStatus; }
        }
        public string ProductAllowed
        {
            get { return sProductAllowed; }
            set { sProductAllowed = value; }
        }
        /// <summary>
        /// Function to Get Role Master Data based on new! data base design
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetRoleMaster(string strRoleName, string strCategory, string strStatus, string strType, int intLoggedInUserCategory)
        {
            // Lists roles by filter. It passes -1 where GetRoleMasterDetails passes a role id, and
            // passes the filters where that method passes -1.
            GenericResponse p_Response = new GenericResponse();
            p_Response.Messages = new List<string>();

            if (dbWebAdmin == null)
                this.dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);

            // The arguments are matched to the procedure's parameters by position, so their order
            // must follow its parameter list. The string filters go through Convert.ToInt32: a
            // null becomes 0, and non-numeric text throws FormatException before the database is
            // reached.
            p_Response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetRoleMaster", -1, strRoleName, Convert.ToInt32(strCategory), Convert.ToInt32(strStatus), Convert.ToInt32(strType), intLoggedInUserCategory, this.ProductCode);

            // Success means only that a DataSet came back, so an empty result still reports true.
            if (p_Response.ResponseDataset != null)
                p_Response.ResponseStatus = true;
            else
            {
                p_Response.ResponseStatus = false;
            }

            return p_Response;
        }

        /// <summary>
        /// Function to Get Role Master Data
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetRoleMasterDetails(int intRoleId, string sRoleNamelike, int intLoggedInUserCategory)
        {
            GenericResponse p_Response = new GenericResponse();
            p_Response.Messages = new List<string>();

            if (dbWebAdmin == null)
                this.dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);

            // The unused filters are sent as -1. ProductCode must already be set, because nothing
            // here loads it.
            p_Response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetRoleMaster", intRoleId, sRoleNamelike, -1, -1, -1, intLoggedInUserCategory, productCode);

            if (p_Response.ResponseDataset != null && p_Response.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                // The first row of the first table fills RoleId, RoleName, Status, Category and
                // ACL.
                DataRow p_drRole = p_Response.ResponseDataset.Tables[0].Rows[0];
                this.RoleId = Convert.ToInt32(p_drRole["nRoleId"]);
                this.RoleName = p_drRole["sRoleName"].ToString();
                // bStatusId must not be DBNull, or Convert.ToBoolean throws InvalidCastException.
                this.Status = Convert.ToBoolean(p_drRole["bStatusId"]);
                this.Category = Convert.ToInt32(p_drRole["nCategoryId"]);
                this.ACL = p_drRole["sACL"].ToString();
                p_Response.ResponseStatus = true;
            }
            else
            {
                p_Response.ResponseStatus = false;
            }
            // This second check overwrites ResponseStatus, so the result reports only whether the
            // display-status table had a row. A role found in the first table but with no display
            // row returns false with its properties already filled. The method expects the DataSet
            // to hold at least two tables.
            if (p_Response.ResponseDataset != null && p_Response.ResponseDataset.Tables[1].Rows.Count > 0)
            {
                DataRow p_drRole = p_Response.ResponseDataset.Tables[1].Rows[0];
                // The value is turned to text first, so a DBNull becomes an empty string and
                // Convert.ToInt32 throws FormatException.
                this.TabStatus = Convert.ToInt32(p_drRole["nDisplayStatus"].ToString());
                p_Response.ResponseStatus = true;
            }
            else
            {
                p_Response.ResponseStatus = false;
            }

            return p_Response;
        }

        /// <summary>
        /// Function to Insert or Update Role Master Data
        /// </summary>
        /// <returns></returns>
        public GenericResponse InsertUpdateRoleMaster(string strMode)
        {
            GenericResponse p_Response = new GenericResponse();
            p_Response.Messages = new List<string>();

            if (dbWebAdmin == null)
                this.dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);

            // The role name is trimmed and upper-cased before sending, e.g. " admin " goes as
            // "ADMIN", and Status goes as 0 or 1. A null RoleName throws here.
            object intReturnVal = dbWebAdmin.ExecuteScalar("stp_WAInsertUpdateRoleMaster", strRoleName.Trim().ToUpper(), intCategory, Convert.ToInt16(bStatus), strACL, strEnteredBy, strMode, productCode, tabStatus);

            // In add mode a positive scalar is the new key and is returned in ResponseObject, and
            // -1 gives MF58. Any other value, including 0 or a null scalar (which Convert.ToInt32
            // turns into 0), adds no message and leaves ResponseStatus as GenericResponse
            // initialised it.
            if (strMode == "A")
            {
                if (Convert.ToInt32(intReturnVal) > 0)
                {
                    p_Response.ResponseObject = intReturnVal;
                    p_Response.ResponseStatus = true;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF40"));
                }
                else if (Convert.ToInt32(intReturnVal) == -1)
                {
                    p_Response.ResponseStatus = false;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF58"));
                }
            }
            else
            {
                // Every mode other than "A" is treated as an update: 0 is success and any other
                // value fails.
                if (Convert.ToInt32(intReturnVal) == 0)
                {
                    p_Response.ResponseStatus = true;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF43"));
                }
                else
                {
                    p_Response.ResponseStatus = false;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF43"));
                }
            }

            return p_Response;
        }
        /// <summary>
        /// Maps a category code to its fixed role id: 2 gives 2, 4 gives 3, 8 gives 4 and 16 gives
        /// 5, so "8" yields 4. Any other number, including 1, yields 0, and non-numeric text throws
        /// FormatException.
        /// </summary>
        public static int GetSystemRoleId(string strCategoryId)
        {
            int RoleId = 0;
            switch (Convert.ToInt32(strCategoryId))
            {
                case 2: RoleId = 2; break;
                case 4: RoleId = 3; break;
                case 8: RoleId = 4; break;
                case 16: RoleId = 5; break;
            }

            return RoleId;
        }
        /// <summary>
        /// Ids 1 to 5 are the system roles, the same set GetSystemRoles returns. Role 1 is the one
        /// id here that GetSystemRoleId never produces.
        /// </summary>
        public bool IsSystemRoleId(string strRoleId)
        {
            switch (Convert.ToInt32(strRoleId))
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// A new list is built on each call, so a caller changing it does not affect later calls.
        /// </summary>
        public static List<int> GetSystemRoles()
        {
            List<int> roleDetails = new List<int>(5);
            roleDetails.Add(1);
            roleDetails.Add(2);
            roleDetails.Add(3);
            roleDetails.Add(4);
            roleDetails.Add(5);

            return roleDetails;
        }

        /// <summary>
        /// Looks up the display status by the current RoleName and ProductCode and copies the first
        /// row's nDisplayStatus into TabStatus. It reports true only when a row came back. The
        /// value goes through the same text conversion as in GetRoleMasterDetails.
        /// </summary>
        public GenericResponse getDisplayStatusDetails()
        {
            GenericResponse p_Response = new GenericResponse();
            p_Response.Messages = new List<string>();

            if (dbWebAdmin == null)
                this.dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);

            p_Response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetDisplayStatus", this.RoleName, this.ProductCode);

            if (p_Response.ResponseDataset != null && p_Response.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                DataRow p_drRole = p_Response.ResponseDataset.Tables[0].Rows[0];

                this.TabStatus = Convert.ToInt32(p_drRole["nDisplayStatus"].ToString());

                p_Response.ResponseStatus = true;
            }
            else
            {
                p_Response.ResponseStatus = false;
            }
            return p_Response;
        }

        /// <summary>
        /// Sends RoleName upper-cased, as InsertUpdateRoleMaster does, so a null RoleName throws.
        /// The status is true only when the first table has rows.
        /// </summary>
        public GenericResponse GetRoleProductMaster()
        {
            GenericResponse p_Response = new GenericResponse();
            p_Response.Messages = new List<string>();
            if (dbWebAdmin == null)
                this.dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);

            p_Response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetDisplayStatusCount", this.RoleName.ToUpper());

            if (p_Response.ResponseDataset != null && p_Response.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                p_Response.ResponseStatus = true;
            }
            else
            {
                p_Response.ResponseStatus = false;
            }

            return p_Response;
        }

        /// <summary>
        /// Uses the configured web-admin connection, not the one given to the constructor. Any
        /// exception is logged and swallowed, so callers get no sign of failure.
        /// </summary>
        public void SaveXML(StringBuilder strXML, string strValChange, string strEnteredBy)
        {
            try
            {

                Database DBNew = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                string strRetValue = string.Empty;
                // The cast needs the scalar to be a string or null. A DBNull or any other type
                // throws InvalidCastException, which the catch below logs.
                strRetValue = (string)DBNew.ExecuteScalar("stp_WAUpdateECipher", strXML.ToString(), strValChange, strEnteredBy);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("frmECipherSettings.aspx", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
        }

        /// <summary>
        /// Each ECipher method below opens a new Database per call from the configured connection
        /// string and shares nothing with the role state.
        /// </summary>
        public DataSet LoadECipherRules()
        {
            Database DBNew = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

            DataSet ds = DBNew.ExecuteDataSet("stp_WAGetECipher");

            return ds;
        }

        public void UpdateECipherDetails(string strECipherFlag)
        {
            Database DBNew = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
            string strRetValue = string.Empty;
            // A DBNull or non-string scalar makes the cast throw, and there is no catch here, so
            // the exception reaches the caller.
            strRetValue = (string)DBNew.ExecuteScalar("stp_WAUpdateECipherDetails", strECipherFlag);
        }

        public DataSet GetECipherDetails()
        {
            Database DBNew = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

            DataSet ds = DBNew.ExecuteDataSet("stp_WAGetECipherDetails");

            return ds;
        }

        public DataSet GetECipherLogs(string strUserId, string strUniqueId, string strFromDate, string strToDate, string strLoginUserId, string strLoginGrpid)
        {
            Database DBNew = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

            // The filters, including the date range, are sent as the caller's strings without
            // parsing, so the procedure interprets them.
            DataSet ds = DBNew.ExecuteDataSet("stp_GetECipherLogs", strUserId, strUniqueId, strFromDate, strToDate, strLoginUserId, strLoginGrpid);

            return ds;
        }

    }
}
