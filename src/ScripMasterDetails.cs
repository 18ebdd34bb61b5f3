/*
 * Copies an uploaded table of scrip rows into one or more core profile databases and records every
 * attempt in the web admin database. SaveProfileDetails either loops over the templates that
 * SetManagerDetails returns, when the single interface setting is "ON", or saves once to the
 * configured profile connection. For each target, SaveProfileDetailsInOCdB empties a staging
 * table, bulk copies the rows into it and runs a save procedure that returns a status cell.
 * SaveProfileDetailsLogIndB then writes the outcome. Server and database names travel from
 * GetDSNVariables to the log call through the thread-static fields, so the order of these calls
 * matters.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
    public class ScripMasterDetails
    {
        #region Objects
        public LORVETRO.UserBL.AdminUser objUser;
        string strOCConn = LORVETRO.GenericBL.GenericConfigManager.OCPROFILEDB_CONN_STRING;

        /// <summary>
        /// These statics are kept per thread, so two concurrent saves each log their own status
        /// and server details; each save overwrites them.
        /// </summary>
        [ThreadStatic]
        public static String sStatus = "Fail";
        /// <summary>
        /// With [ThreadStatic], the initial values here apply only on the thread that first
        /// initializes the class. Other threads see null until a save assigns these fields.
        /// </summary>
        [ThreadStatic]
        public static String strErrMsg = string.Empty;
        [ThreadStatic]
        public static String strServerIP = "";
        [ThreadStatic]
        public static String strDBName = "";
        #endregion

        #region Save Profile Details
        /// <summary>
        /// This method will Update scripdetails in Odin Core DB
        /// </summary>
        /// <param name="strOCConn"></param>
        /// <returns></returns>
        public static GenericResponse SaveProfileDetails(string strOCConn, DataTable dtTempScripDetails, string strEnteredBy)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database oDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

                // "ON" saves to the database of every template. Any other value saves only to the
                // single profile connection from configuration.
                if (GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS == "ON")
                {
                    // If the template query fails, SetManagerDetails returns a DataSet with no
                    // tables. Tables itself is never null, so Tables[0] below throws, the outer
                    // catch sets ResponseCode to 1, and no per-template log rows are written.
                    DataSet dsTempMaster = SetManagerDetails();
                    if (dsTempMaster.Tables != null)
                    {
                        // objResponse.ResponseDataset is overwritten on each template, so the
                        // caller gets only the result of the last template that reached the save.
                        for (int i = 0; i < dsTempMaster.Tables[0].Rows.Count; i++)
                        {
                            // These are reset on each pass so that a template failing before
                            // parsing does not log the previous template's server and database.
                            strServerIP = "";
                            strDBName = "";
                            string db_Connection = Convert.ToString(dsTempMaster.Tables[0].Rows[i]["sOCDSNString"]);
                            string sTemplateId = Convert.ToString(dsTempMaster.Tables[0].Rows[i]["sTemplateId"]);

                            // The chart template is skipped without a log row.
                            if (sTemplateId == "DEFAULTCHARTTEMPLATE")
                                continue;

                            if (!string.IsNullOrEmpty(db_Connection))
                            {
                                // GetDSNVariables returns "server;database", or an empty string if
                                // parsing failed. Splitting an empty string gives one element, so
                                // the database name is then left empty and the profile is logged
                                // as failed below.
                                string[] strVariables = GetDSNVariables(db_Connection).Split(';');

                                strServerIP = strVariables[0];
                                strDBName = strVariables.Length > 1 ? strVariables[1] : "";

                                if (!string.IsNullOrEmpty(strServerIP) && !string.IsNullOrEmpty(strDBName))
                                {
                                    // SaveProfileDetailsInOCdB catches its own errors and returns
                                    // null, so the save worked only when it returns the status 1.
                                    objResponse.ResponseDataset = SaveProfileDetailsInOCdB(db_Connection, dtTempScripDetails, strEnteredBy, sTemplateId);
                                    bool bSaved = objResponse.ResponseDataset != null && Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0][0]) == 1;
                                    sStatus = bSaved ? "Success" : "Fail";
                                    strErrMsg = bSaved ? "Scrips are inserted successfully" : "Could not insert scrips in DefaultProfile";

                                    // Every template that is not skipped gets exactly one log row,
                                    // whichever of the three branches it takes.
                                    SaveProfileDetailsLogIndB(GenericConfigManager.WEBADMIN_CONN_STRING, strEnteredBy, sTemplateId, strServerIP, strDBName, sStatus, strErrMsg);

                                }
                                else
                                {
                                    sStatus = "Fail";
                                    strErrMsg = "Could not find OC ServerIP and Database Name for DefaultProfile";

                                    SaveProfileDetailsLogIndB(GenericConfigManager.WEBADMIN_CONN_STRING, strEnteredBy, sTemplateId, strServerIP, strDBName, sStatus, strErrMsg);
                                }
                            }
                            else
                            {
                                sStatus = "Fail";
                                strErrMsg = "Could not find OC Connection string for DefaultProfile";

                                SaveProfileDetailsLogIndB(GenericConfigManager.WEBADMIN_CONN_STRING, strEnteredBy, sTemplateId, strServerIP, strDBName, sStatus, strErrMsg);
                            }
                        }
                    }
                }
                else
                {

                    // This branch does not parse the connection string itself. The server and
                    // database logged below are the values that SaveProfileDetailsInOCdB wrote
                    // into the thread-static fields, and the template id is logged as empty.
                    objResponse.ResponseDataset = SaveProfileDetailsInOCdB(GenericConfigManager.OCPROFILEDB_CONN_STRING, dtTempScripDetails, strEnteredBy, "");
                    bool bSaved = objResponse.ResponseDataset != null && Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0][0]) == 1;
                    sStatus = bSaved ? "Success" : "Fail";
                    strErrMsg = bSaved ? "Scrips are inserted successfully" : "Could not insert scrips in DefaultProfile";


                    SaveProfileDetailsLogIndB(GenericConfigManager.WEBADMIN_CONN_STRING, strEnteredBy, "", strServerIP, strDBName, sStatus, strErrMsg);

                }
            }
            catch (Exception ex)
            {
                // ResponseCode 1 marks only an unexpected exception. Failures for a single
                // template leave it at its default and show only in the log table.
                objResponse.ResponseCode = 1;
                ErrorLog.WriteLog("ScripMasterDetails.cs", "Insert ScripDetails in Default Profile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        #region GetSetManagerDetails

        /// <summary>
        /// This method will Get setmanager details for
        /// All templates data using Singleinterface
        /// </summary>
        /// <returns></returns>
        public static DataSet SetManagerDetails()
        {
            DataSet dsSetmanager = new DataSet();
            try
            {
                SqlConnection conn;
                SqlDataAdapter objCA;
                string connectionString = GenericConfigManager.ODINCONFIG_CONN_STRING;
                conn = new SqlConnection(connectionString);
                // Each returned row must supply the sOCDSNString and sTemplateId columns that
                // SaveProfileDetails reads.
                objCA = new SqlDataAdapter("Exec stp_GetAllTemplatesForDATUtility", conn);
                objCA.Fill(dsSetmanager);
                // Fill opens a closed connection itself and closes it again, so after a normal
                // Fill the state is already Closed.
                if (conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                    conn.Dispose();
                }

            }
            catch (Exception ex)
            {
                // On failure, the DataSet returned is empty and has no tables.
                ErrorLog.WriteLog("ScripMasterDetails.cs", "SetManagerDetails()", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return dsSetmanager;
        }

        /// <summary>
        /// Get ManagerId and DatabaseName from the given database connection
        /// </summary>
        /// <param name="strDSNString"></param>
        /// <returns></returns>
        public static string GetDSNVariables(string strDSNString)
        {
            string sResult = "";
            try
            {
                // Example: "Data Source=srv1;User ID=u;Initial Catalog=db1" splits into three
                // segments, and "srv1" is the value after '=' in the first segment.
                string[] arrstrVariables = strDSNString.Split(';');
                string[] arrDataSource = arrstrVariables[0].Split('='); ;
                string strSetManagerId = arrDataSource[1].Trim();
                string strDatabaseName = String.Empty;

                // With "ON", the database name is read from the third segment, and otherwise from
                // the second. In the example above, "ON" gives "db1", while the other mode would
                // read "u".
                if (GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS == "ON")
                {
                    string[] arrDatabaseName = arrstrVariables[2].Split('=');
                    strDatabaseName = arrDatabaseName[1].Trim();
                }
                else
                {
                    string[] arrDatabaseName = arrstrVariables[1].Split('=');
                    strDatabaseName = arrDatabaseName[1].Trim();
                }
                // The result has the form "server;database", for example "srv1;db1".
                sResult = strSetManagerId + ";" + strDatabaseName;
            }
            catch (Exception ex)
            {
                // A missing segment or a missing '=' throws an index error and lands here, so the
                // method returns "".
                ErrorLog.WriteLog("ScripMasterDetails.cs", "GetDSNVariables", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);

            }
            return sResult;
        }

        #endregion
        /// <summary>
        /// This method will Update the Dafult profile scripdetails in Odin Core DB
        /// </summary>
        /// <param name="strOCCONString"></param>
        /// <returns></returns>
        public static DataSet SaveProfileDetailsInOCdB(string strOCCONString, DataTable dtTempScripDetails, string strEnteredBy, string strTemplateId)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                // If GetDSNVariables returned "", the split gives one element. The read of index 1
                // below then throws, and the catch makes this method return null.
                string[] strVariables = GetDSNVariables(strOCCONString).Split(';');

                strServerIP = strVariables[0];
                strDBName = strVariables[1];

                Database oDB = DatabaseFactory.CreateDatabase(strOCCONString, true);

                // The staging table is emptied before each copy so that rows from an earlier
                // upload to this database are not saved again. It is emptied even when the input
                // has no rows, so the save procedure then runs on an empty staging table.
                oDB.ExecuteNonQuery("stp_TruncateBulkSystemProfile");

                if (dtTempScripDetails.Rows.Count > 0)
                {
                    SqlBulkCopy objBulk = new SqlBulkCopy(strOCCONString);
                    objBulk.DestinationTableName = "dbo.tbl_BulkSystemProfile";
                    // Columns 0 to 18 are mapped by position, so the DataTable needs at least 19
                    // columns in the staging table's column order. Because mappings are given, any
                    // further columns are not copied.
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 4));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 5));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 6));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(7, 7));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(8, 8));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(9, 9));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(10, 10));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(11, 11));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(12, 12));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(13, 13));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(14, 14));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(15, 15));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(16, 16));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(17, 17));
                    objBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(18, 18));
                    // A timeout of 0 means no time limit. With a batch size of 5000, a table of
                    // 12,000 rows is sent as batches of 5000, 5000 and 2000.
                    objBulk.BulkCopyTimeout = 0;
                    objBulk.BatchSize = 5000;
                    // The finally block closes the bulk copy's connection even when WriteToServer
                    // throws.
                    try { objBulk.WriteToServer(dtTempScripDetails); }
                    finally { objBulk.Close(); }
                    objBulk = null;
                }

                // The save procedure reads the staging table. The first cell of its first result
                // table is the status, and 1 means success.
                objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_SaveDefaultProfileScripDetailsInSP");
                // If the procedure returns no rows, Rows[0] throws and the method returns null.
                int Response = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0][0]);
                // ResponseStatus never leaves this method, because only the DataSet is returned,
                // so callers read the status cell again themselves.
                if (Response == 1)
                {
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                };

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseDataset = null;
                ErrorLog.WriteLog("ScripMasterDeatils.cs", "GetDefaultProfileDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse.ResponseDataset;
        }


        #region GetDefaultProfileScripsList

        /// <summary>
        /// This method will get DefaultProfile scripslist from ODINDB
        /// </summary>
        /// <param name="strOCConn"></param>
        /// <returns></returns>
        public static GenericResponse GetDefaultProfileScripsList(string strOCConn)
        {
            GenericResponse objResponse = new GenericResponse();
            // The database is created outside the try, so a failure there reaches the caller
            // instead of being logged.
            Database oDB = DatabaseFactory.CreateDatabase(strOCConn, true);
            try
            {
                objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_GetDefaultProfileScripsList");
                // ResponseStatus is true whenever a DataSet comes back, even one with no rows.
                if (objResponse.ResponseDataset != null)
                {
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseDataset = null;
                ErrorLog.WriteLog("ScripMasterDetails.cs", "GetDefaultProfileScripsList", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);

            }
            return objResponse;

        }
        #endregion

        #region InsertDefaultProfileScripsLog

        /// <summary>
        /// This method will insert the bulk profile log
        /// details into DB while uploading
        /// </summary>
        /// <param name="dbWA"></param>
        /// <param name="strEnteredBy"></param>
        /// <param name="strTemplateId"></param>
        /// <param name="sServerIp"></param>
        /// <param name="sDbName"></param>
        /// <param name="sStatus"></param>
        /// <param name="sErrMsg"></param>
        public static void SaveProfileDetailsLogIndB(string dbWA, string strEnteredBy, string strTemplateId, string
                                            sServerIp, string sDbName, string sStatus, string sErrMsg
                                                   )
        {
            try
            {
                Database oDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

                // The values are passed to the procedure by position, so their order must match
                // the procedure's parameter order.
                oDB.ExecuteNonQuery("stp_InsertDefaultProfileScripsLog", strEnteredBy, strTemplateId, sServerIp, sDbName, sStatus, sErrMsg);

            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed log write neither stops the loop over
                // templates nor changes the save result.
                ErrorLog.WriteLog("ScripMasterDetails.cs", "InsertDefaultProfileScripsLog", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }
        #endregion

        #endregion

    }
}
