using System;
using System.Collections.Generic;
using System.Data;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// The admin user a page or job acts for.
    /// </summary>
    public class AdminUser
    {
        public string UserId { get; set; }
        public string GroupId { get; set; }

        public int UserUniqueId { get; set; }

        /// <summary>
        /// The products the admin may give users, one '1' or '0' per product position.
        /// </summary>
        public string ProductsAllowed { get; set; }

        /// <summary>
        /// The branches the admin is mapped to (sBranchId, sBranchName), from GetMappedBranchesDetails.
        /// </summary>
        public DataTable MappedBranches { get; set; }

        /// <summary>
        /// The PANs several users of the admin's group may share, filled by SetSpecialPANs.
        /// </summary>
        public List<string> SpecialPANs { get; set; } = new List<string>();

        /// <summary>
        /// Fills SpecialPANs with the special PANs of the admin's group and those of every group
        /// (stp_WAGetSpecialPANs). A failed read is logged and leaves the list empty.
        /// </summary>
        public void SetSpecialPANs()
        {
            SpecialPANs = new List<string>();
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsPANs = objDB.ExecuteDataSet("stp_WAGetSpecialPANs", GroupId);
                foreach (DataRow drPAN in dsPANs.Tables[0].Rows)
                    SpecialPANs.Add(Convert.ToString(drPAN["sPANNo"]).ToUpperInvariant());
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("AdminUser.cs", "SetSpecialPANs", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }

        /// <summary>
        /// The active branches the admin user of the given group is mapped to (sBranchId,
        /// sBranchName), from stp_WAGetAdminMappedBranches. A failed read is logged and gives null.
        /// </summary>
        public static DataTable GetMappedBranchesDetails(string strUserId, string strGroupId)
        {
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                return objDB.ExecuteDataSet("stp_WAGetAdminMappedBranches", strUserId, strGroupId).Tables[0];
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("AdminUser.cs", "GetMappedBranchesDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return null;
            }
        }
    }
}
