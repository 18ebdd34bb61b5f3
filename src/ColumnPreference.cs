/*
 * Holds one column template's settings and moves them between the database, this object and Redis.
 * GetDefaultColumnPreference loads a profile's default column string and its assigned and
 * unassigned column tables from three result sets into the fields. SaveDefaultColumnPreference and
 * SyncDefaultColumnPreferenceRedis both send whatever AssignedColumns holds, so that property must
 * be set before either is called. The methods take the profile id as a parameter and do not read
 * ColumnProfileID.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;

namespace LORVETRO.AdminBL
{
    [Serializable]
    public class ColumnPreference
    {
        #region Declaration
        /// <summary>
        /// Passed to ErrorLog.WriteLog by every catch block in this class.
        /// </summary>
        private static Boolean bIncludeStackTrace = GenericConfigManager.EXCEPTION_STACKTRACE_STATUS;
        private int iColumnProfileId;
        private string strUserCode = string.Empty;
        private bool bIsDefault;
        private string strTemplateName = string.Empty;
        private string strSortColumnId = string.Empty;
        private string strConcatDefaultColumns = string.Empty;
        private string strConcatAssignedColumns = string.Empty;
        private DataTable dtAssignedColumnsList;
        private DataTable dtUnAssignedColumnsList;

        #endregion

        public ColumnPreference()
        {

        }

        #region Public Properties
        /// <summary>
        /// sets the profile Id
        /// </summary>
        public int ColumnProfileID
        {
            get { return iColumnProfileId; }
            set { iColumnProfileId = value; }
        }

        /// <summary>
        /// sets the name of the template
        /// </summary>
        public string TemplateName
        {
            get { return strTemplateName; }
            set { strTemplateName = value; }
        }

        /// <summary>
        /// sets whether to save as deafault template 
        /// </summary>
        public bool IsDefault
        {
            get { return bIsDefault; }
            set { bIsDefault = value; }
        }

        /// <summary>
        /// sets the sort column Id
        /// </summary>
        public string SortColumnId
        {
            set { strSortColumnId = value; }
            get { return strSortColumnId; }
        }


        /// <summary>
        /// gets the selected columns list 
        /// </summary>
        public DataTable AssignedColumnList
        {
            // Read-only from outside: it is set only by GetDefaultColumnPreference from the second
            // result set and stays null until then.
            get { return dtAssignedColumnsList; }
        }

        /// <summary>
        /// gets the unassigned columns list 
        /// </summary>
        public DataTable UnAssignedColumnList
        {
            get { return dtUnAssignedColumnsList; }
        }

        /// <summary>
        /// Filled by GetDefaultColumnPreference from sDefaultColumns in the first row of the first
        /// result set.
        /// </summary>
        public string DefaultColumns
        {
            get { return strConcatDefaultColumns; }
            set { strConcatDefaultColumns = value; }
        }

        /// <summary>
        /// This is the value that SaveDefaultColumnPreference and SyncDefaultColumnPreferenceRedis
        /// send; nothing in this class fills it from the database.
        /// </summary>
        public string AssignedColumns
        {
            get { return strConcatAssignedColumns; }
            set { strConcatAssignedColumns = value; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Method which returns the default columns and the uncommitted columns assigned for a user and id
        /// </summary>
        /// <param name="strWAConnection">The sql connection string</param>
        /// <param name="iColumnProfileId_">profile Id</param>
        /// <returns></returns>
        public int GetDefaultColumnPreference(string strWAConnection, int iColumnProfileId_)
        {
            // Returns 1 only when every step succeeds and 0 after any exception, while fields set
            // before the failure keep their new values. The procedure must return at least three
            // tables and a row in the first, because indexing past them throws and lands in the
            // catch.
            int iRetVal = 0;

            try
            {
                Database db = DatabaseFactory.CreateDatabase(strWAConnection, true);
                DataSet dsColumnPref = db.ExecuteDataSet("stp_WAGetDefaultColumnProfileDetails", iColumnProfileId_);
                if (dsColumnPref != null && dsColumnPref.Tables[0] != null)
                {
                    strConcatDefaultColumns = Convert.ToString(dsColumnPref.Tables[0].Rows[0]["sDefaultColumns"]);
                }
                if (dsColumnPref != null && dsColumnPref.Tables[1] != null)
                {
                    dtAssignedColumnsList = dsColumnPref.Tables[1];
                }
                if (dsColumnPref != null && dsColumnPref.Tables[2] != null)
                {
                    dtUnAssignedColumnsList = dsColumnPref.Tables[2];
                }
                iRetVal = 1;
            }
            catch (Exception ex)
            {
                 ErrorLog.WriteLog("ColumnPreference.cs", "GetDefaultColumnPreference", bIncludeStackTrace, ex);
            }

            return iRetVal;
        }

        /// <summary>
        /// Updates the selected column attributes as the default column setting
        /// </summary>
        /// <param name="strWAConnection">The sql connection string</param>
        /// <param name="iColumnProfileId_">profile Id</param>
        /// <returns></returns>
        public int SaveDefaultColumnPreference(string strWAConnection, int iColumnProfileId_)
        {
            int iRetVal = 0;

            try
            {
                Database db = DatabaseFactory.CreateDatabase(strWAConnection, true);
                object objNoOfRows = db.ExecuteScalar("stp_WAUpdateDefaultColumnProfileDetails", iColumnProfileId_,
                    strConcatAssignedColumns);
                // The scalar (first column of the first row) becomes the return value;
                // Convert.ToInt32 turns a null result into 0, the same value returned after an
                // exception.
                iRetVal = Convert.ToInt32(objNoOfRows);
            }
            catch (Exception ex)
            {
                 ErrorLog.WriteLog("ColumnPreference.cs", "SaveDefaultColumnPreference", bIncludeStackTrace, ex);
            }
            return iRetVal;
        }

        public GenericResponse SyncDefaultColumnPreferenceRedis(int iColumnProfileId_)
        {
            GenericResponse objRes = new GenericResponse();
            try
            {
                // With the flag set to anything other than ON, nothing is synced and the
                // GenericResponse is returned as constructed.
                if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                {
                    JObject jItem = new JObject();
                    jItem.Add("nColumnProfileId", iColumnProfileId_);
                    // The pushed JSON holds the profile id under nColumnProfileId and the
                    // AssignedColumns string wrapped in Data<string> under data; the id is also
                    // passed on its own as a string.
                    jItem.Add("data", JToken.FromObject(new Data<string>(strConcatAssignedColumns)));
                    objRes = RedisDataUpdate.SyncColumnTemplatesData("WADefaultColumnTemplate", iColumnProfileId_.ToString(), jItem, true, "");
                }
            }
            catch (Exception ex)
            {
                objRes.ResponseStatus = false;
                ErrorLog.WriteLog("ColumnPreference.cs", "SyncDefaultColumnPreferenceRedis", bIncludeStackTrace, ex);
            }
            return objRes;
        }
        #endregion
    }




}
