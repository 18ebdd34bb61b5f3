/*
 * Builds a migration template's settings from a three-table DataSet, but only when the given
 * manager IP appears in the second table. The first row of table 0 supplies the scalar settings
 * and flags. Table 1 supplies the manager IP list and table 2 the category ids. CategoryIdToString
 * later flattens those ids for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
    public class MigrationTemplate
    {
        /// <summary>
        /// Column names looked up in the DataSet tables; renaming a database column means changing
        /// the matching constant here.
        /// </summary>
        private const String C_S_TemplateIdCol = "nTemplateId";
        private const String C_S_TemplateNameCol = "sTemplateName";
        private const String C_S_ManagerIPCol = "sManagerIP";
        private const String C_S_CategoryIdCol = "nCategoryId";
        private const String C_S_CategoryDescCol = "sCategoryDesc";
        private const String C_S_EmailLogToCol = "sEmailLogTo";
        private const String C_S_OverwriteManagerIPCol = "bOverwriteManagerIP";
        private const String C_S_OverwriteMemberIdCol = "bOverwriteMemberId";
        private const String C_S_SendPasswordCol = "bSendPassword";
        private const String C_S_GeneratePTNCol = "bGeneratePTN";
        private const String C_S_ManagerShiftSendPasswordCol = "bManagerShiftSendPassword";
        private const String C_S_PANCol = "bPAN";
        private const String C_S_MobileCol = "bMobile";
        private const String C_S_MailCol = "bMail";
        private const String C_S_GenSetTemplateIdCol = "nGenSetTemplateId";
        private const String C_S_GenSetTemplateNameCol = "sGenSetTemplateName";
        private const String C_S_GroupSnycCol = "bGroupSync";
        private const String C_S_MigrateMapping = "bMigrateMapping";
        public int TemplateId { get; set; }
        public String TemplateName { get; set; }
        public List<String> ManagerIPList { get; set; }
        public List<int> CategoryIdList { get; set; }
        public int GeneralSettingsTemplateId { get; set; }
        public String EmailLogTo { get; set; }
        public Boolean OverwriteManagerIP { get; set; }
        public Boolean OverwriteMemberId { get; set; }
        public Boolean SendPassword { get; set; }
        public Boolean ManagerShiftSendPassword { get; set; }
        public Boolean GeneratePTN { get; set; }
        public Boolean PAN { get; set; }
        public Boolean Mobile { get; set; }
        public Boolean Mail { get; set; }
        public Boolean GroupSnyc { get; set; }
        public Boolean MigrateMapping { get; set; }

        /// <summary>
        /// Table 1 is always indexed. Once the IP matches, tables 0 and 2 must also exist and table
        /// 0 must have a row, or indexing throws. When sManagerIP is not found, every property
        /// keeps its default: ids 0, flags false, strings and both lists null.
        /// </summary>
        public MigrationTemplate(DataSet dsDetails, String sManagerIP)            
        {
            // Field<String> maps a DBNull IP to null, so this is an exact, case-sensitive string
            // match.
            var TempRow = dsDetails.Tables[1].AsEnumerable().Where(x => x.Field<String>(C_S_ManagerIPCol) == sManagerIP);
            if (TempRow != null && TempRow.Count() > 0)
            {
                // Convert.ToInt32 and Convert.ToBoolean throw on DBNull, so these columns must be
                // non-null in the first row; Convert.ToString turns DBNull into an empty string.
                TemplateId = Convert.ToInt32(dsDetails.Tables[0].Rows[0][C_S_TemplateIdCol]);
                TemplateName = Convert.ToString(dsDetails.Tables[0].Rows[0][C_S_TemplateNameCol]);
                GeneralSettingsTemplateId = Convert.ToInt32(dsDetails.Tables[0].Rows[0][C_S_GenSetTemplateIdCol]);
                EmailLogTo = Convert.ToString(dsDetails.Tables[0].Rows[0][C_S_EmailLogToCol]);
                OverwriteManagerIP = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_OverwriteManagerIPCol]);
                OverwriteMemberId = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_OverwriteMemberIdCol]);
                SendPassword = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_SendPasswordCol]);                
                GeneratePTN = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_GeneratePTNCol]);
                ManagerShiftSendPassword = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_ManagerShiftSendPasswordCol]);
                PAN = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_PANCol]);
                Mobile = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_MobileCol]);
                Mail = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_MailCol]);
                GroupSnyc = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_GroupSnycCol]);
                // The list takes every IP in table 1, not only the matching one; with rows A, B
                // and C and sManagerIP B, ManagerIPList is [A, B, C].
                ManagerIPList = dsDetails.Tables[1].AsEnumerable().Select(x => x.Field<String>(C_S_ManagerIPCol)).ToList();
                // Created before the row check so an empty table 2 still leaves an empty, usable
                // list.
                CategoryIdList = new List<int>();
                if (dsDetails.Tables[2].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsDetails.Tables[2].Rows)
                    {
                        CategoryIdList.Add(Convert.ToInt32(dr[C_S_CategoryIdCol]));
                    }
                }
                MigrateMapping = Convert.ToBoolean(dsDetails.Tables[0].Rows[0][C_S_MigrateMapping]);
            }
        }

        /// <summary>
        /// Joins the ids with commas: [3, 7, 9] gives "3,7,9" and an empty list gives an empty
        /// string. It throws ArgumentNullException when the constructor did not match the manager
        /// IP, since the list is then null.
        /// </summary>
        public String CategoryIdToString()
        {
            return String.Join(",", CategoryIdList);
        }
    }
}
