/*
 * A smaller role model that holds one role's fields and loads or saves them through the same
 * stored procedure names Role uses, but with shorter argument lists. One Database is created
 * lazily from the constructor's connection string and reused by every method. GetRoleMasterDetails
 * fills the properties from the first row, and InsertUpdateRoleMaster sends them back with RoleId
 * leading.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public class RoleMaster
    {
        private int intRoleId;
        private string strRoleName = string.Empty;
        private int intCategory;
        private bool bStatus;
        private string strACL = string.Empty;
        private string strEnteredBy = string.Empty;
        private string strConnection = string.Empty;
        /// <summary>
        /// Null until the first method call creates it. All later calls share it.
        /// </summary>
        private Database dbWebAdmin = null;        

        /// <summary>
        /// Stores the connection string only. Nothing touches the database until a method runs.
        /// </summary>
        public RoleMaster(string strConnString)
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

        /// <summary>
        /// Function to Get Role Master Data
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetRoleMaster(int intLoggedInUserCategory)
        {
            GenericResponse p_Response = new GenericResponse();
            p_Response.Messages = new List<string>();

            if (dbWebAdmin == null)
                this.dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);

            // Sends three arguments only: role id -1, an empty name and the caller's category.
            // Success means a DataSet came back, even an empty one.
            p_Response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetRoleMaster", -1, "", intLoggedInUserCategory);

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

            // The first row of the first table is copied into the properties. Unlike Role, no
            // second table is read, so ResponseStatus reflects this row alone.
            p_Response.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetRoleMaster", intRoleId, sRoleNamelike, intLoggedInUserCategory);

            if (p_Response.ResponseDataset != null && p_Response.ResponseDataset.Tables[0].Rows.Count > 0)
            {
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

            // RoleId leads the arguments, and RoleName is sent as set, without the trimming and
            // upper-casing that Role applies. A null scalar converts to 0 in the checks below.
            object intReturnVal = dbWebAdmin.ExecuteScalar("stp_WAInsertUpdateRoleMaster", intRoleId, strRoleName, intCategory, Convert.ToInt16(bStatus), strACL, strEnteredBy, strMode);

            if (strMode == "A")
            {
                // Here add mode treats 0 as success, not a positive id, and any value other than 0
                // or -1 leaves the response as it starts, true, with no message.
                if (Convert.ToInt32(intReturnVal) == 0)
                {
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
                // Any mode other than "A" is an update: 0 adds MF43 and any other value fails with
                // WA4.
                if (Convert.ToInt32(intReturnVal) == 0)
                {
                    p_Response.ResponseStatus = true;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("MF43"));
                }
                else
                {
                    p_Response.ResponseStatus = false;
                    p_Response.Messages.Add(MsgManager.GetMsgCodeValue("WA4"));
                }
            }

            return p_Response;
        }
        /// <summary>
        /// Same mapping as Role.GetSystemRoleId, but each case returns directly: "16" gives 5 and
        /// "1" gives 0. Non-numeric text throws FormatException.
        /// </summary>
        public static int GetSystemRoleId(string strCategoryId)
        {
            switch (Convert.ToInt32(strCategoryId))
            {
                case 2: return 2;
                case 4: return 3;
                case 8: return 4;
                case 16: return 5;
            }
            return 0;
        }
        /// <summary>
        /// Private check that returns true for ids 1 to 5 and false for any other number.
        /// Non-numeric text throws FormatException.
        /// </summary>
        private bool IsSystemRoleId(string strRoleId)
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

    }
}
