/*
 * Copies user records from a front-office database into staging tables of an admin database, then
 * calls admin stored procedures that act on them. GetMigrationDetails reads from the admin
 * database a connection string for the front-office server, an XML list of last migration times
 * per category and a total user count, and returns them as three positional Messages entries.
 * Migrate and MigrateSelected pass those values to stp_ODINGetUserDetailsCategoryWise on the
 * front-office server and bulk-copy its result sets into tbl_WABulk* tables. Migrate then runs
 * stp_WAMigrateUsers itself, while MigrateSelectedUserList stages a chosen id list and runs
 * stp_WAMigrateSelectedUsers. The other methods read admin tables, empty the staging tables,
 * bulk-insert one prepared table, or post user JSON to the service at CACHE_SERVICE_URL. The class
 * has no fields, so any state carried between calls lives in the admin tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using LORVETRO.GenericBL;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;


namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Every member is static and opens its own database, connection or bulk-copy object per call,
    /// so calls share no in-memory state and can only affect each other through the rows they leave
    /// in the admin tables.
    /// </summary>
    public class MigrateODINUsers
    {
        /// <summary>
        /// Get Migration Details
        /// </summary>
        /// <param name="strAdminDBConn"></param>
        /// <param name="strManagerIp"></param>
        /// <param name="cUpdateManagerStatus"></param>
        /// <param name="strCategoryList"></param>
        /// <returns></returns>
        private static GenericResponse GetMigrationDetails(string strAdminDBConn, string strManagerIp, char cUpdateManagerStatus, string strCategoryList)
        {
            // Messages is filled by position and callers read it that way: index 0 is the
            // front-office connection string, index 1 the LMD XML and index 2 the total user
            // count. Migrate and MigrateSelected treat a count of exactly three as success, so any
            // early stop here leaves fewer entries and makes them fail.
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            Database dbAdmin = DatabaseFactory.CreateDatabase(strAdminDBConn, true);

            // The Enterprise Library overload that takes a procedure name and values matches the
            // values to the procedure's parameters by position, so the argument order here must
            // follow the procedure's parameter order.
            DataSet dsData = dbAdmin.ExecuteDataSet("stp_WAGetMigrationDetails", strManagerIp, cUpdateManagerStatus, strCategoryList);
            // A null DataSet leaves Messages empty, which callers see as a count other than three.
            if (dsData == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseObject = null;
            }
            else
            {
                // Only the first row of the first result set is used; any further rows are
                // ignored, and an empty or missing first table is treated as failure.
                if (dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    objResponse.ResponseStatus = true;
                    // Each value is trimmed before it is placed after its key, so a stored sDBIP
                    // of "host1 " gives "Server=host1; ". The pieces are joined with "; " into one
                    // connection string.
                    string strODINDBConn = "Server=" + Convert.ToString(dsData.Tables[0].Rows[0]["sDBIP"]).Trim() + "; ";
                    strODINDBConn += "Database=" + Convert.ToString(dsData.Tables[0].Rows[0]["sDBName"]).Trim() + "; ";
                    strODINDBConn += "Uid=" + Convert.ToString(dsData.Tables[0].Rows[0]["sDBLoginId"]).Trim() + "; ";
                    // The stored password goes through CommonMethods.DecryptPassword before use;
                    // Pwd is the last key, so no separator follows it.
                    strODINDBConn += "Pwd=" + CommonMethods.DecryptPassword(Convert.ToString(dsData.Tables[0].Rows[0]["sDBPassword"]).Trim());

                    // This string still holds the password, because Migrate and MigrateSelected
                    // open their front-office connection from it.
                    objResponse.Messages.Add(strODINDBConn);
                    // The log keeps everything before the last "Pwd=" and appends a fixed mask.
                    // For "Server=h; Database=d; Uid=u; Pwd=x" it writes "Server=h; Database=d;
                    // Uid=u; Pwd=****".
                    ErrorLog.WriteLog("MainScreen.cs", "ExecuteSchedule", "strODINDBConn " + strODINDBConn.Substring(0, strODINDBConn.LastIndexOf("Pwd=")) + "Pwd=****");
                    // Without a second result set neither the XML nor the count is added, so
                    // Messages holds only the connection string and callers fail the count check.
                    if (dsData.Tables.Count > 1)
                    {
                        // Splitting an empty list yields one empty element. Migrate passes "", so
                        // its XML always contains exactly one LM entry whose CID is empty.
                        string[] arrCategoryList = strCategoryList.Split(',');
                        // Attribute quotes are written doubled, as '' around each value. Migrate
                        // and MigrateSelected turn every pair back into one quote before sending,
                        // so <LM CID=''A'' LMT=''''/> reaches the procedure as <LM CID='A'
                        // LMT=''/>.
                        string XMLLastMigrationDetails = "<LMD>";

                        if (dsData.Tables[1].Rows.Count > 0)
                        {
                            for (int i = 0; i < arrCategoryList.Length; i++)
                            {
                                // DefaultView is the table's single shared view, and its RowFilter
                                // is reassigned on every pass, so each category sees only its own
                                // rows and never the previous category's filter.
                                DataView dvLastMigrationDetails = dsData.Tables[1].DefaultView;
                                // The category text is placed between single quotes inside the
                                // filter expression, and rows whose sCategory equals it exactly
                                // are kept.
                                dvLastMigrationDetails.RowFilter = "sCategory = '" + arrCategoryList[i] + "'";

                                // ToTable copies the filtered rows into a new table. Only its
                                // first row is read, so if several rows share a category, the
                                // first in view order supplies the time.
                                DataTable dtLastMigrationDetails = dvLastMigrationDetails.ToTable();

                                if (dtLastMigrationDetails.Rows.Count > 0)
                                {
                                    XMLLastMigrationDetails += "<LM CID=''" + dtLastMigrationDetails.Rows[0]["sCategory"].ToString() + "''";
                                    // A DBNull time becomes an empty LMT. Otherwise the time is
                                    // written with a month-first date and a 24-hour clock, in the
                                    // format MM/dd/yyyy HH:mm:ss.
                                    if (Convert.IsDBNull(dtLastMigrationDetails.Rows[0]["dtLastMigrationTime"]))
                                    {
                                        XMLLastMigrationDetails += " LMT=''''/>";
                                    }
                                    else
                                        XMLLastMigrationDetails += " LMT=''" + Convert.ToDateTime(dtLastMigrationDetails.Rows[0]["dtLastMigrationTime"]).ToString("MM/dd/yyyy HH:mm:ss") + "''/>";
                                }
                                else
                                {
                                    // A requested category with no row in the second table still
                                    // gets an entry with an empty LMT. Every element of the split
                                    // list therefore produces exactly one LM element, and a
                                    // category listed twice appears twice.
                                    XMLLastMigrationDetails += "<LM CID=''" + arrCategoryList[i].ToString() + "''";
                                    XMLLastMigrationDetails += " LMT=''''/>";
                                }
                            }
                        }
                        else
                        {
                            // When the second result set has no rows, every requested category is
                            // written with an empty time, the same as when no match is found.
                            for (int i = 0; i < arrCategoryList.Length; i++)
                            {
                                XMLLastMigrationDetails += "<LM CID=''" + arrCategoryList[i].ToString() + "''";
                                XMLLastMigrationDetails += " LMT=''''/>";
                            }
                        }

                        // The closing tag completes the list, which becomes Messages[1].
                        XMLLastMigrationDetails += "</LMD>";

                        objResponse.Messages.Add(XMLLastMigrationDetails);
                        ErrorLog.WriteLog("MainScreen.cs", "ExecuteSchedule", "xmlLastMigrationDetails " + XMLLastMigrationDetails);
                    }

                    // When a third result set exists, the count always becomes Messages[2], either
                    // from the data or as "0". If it is missing, only two messages are returned
                    // and callers reject the result.
                    if (dsData.Tables.Count > 2)
                    {
                        if (dsData.Tables[2].Rows.Count > 0)
                        {
                            DataTable dtData = dsData.Tables[2];
                            // The count stays a trimmed string. Callers pass it unchanged as the
                            // @TotalUserCount parameter value.
                            objResponse.Messages.Add(Convert.ToString(dtData.Rows[0]["TotalUserCount"]).Trim());
                            ErrorLog.WriteLog("MainScreen.cs", "ExecuteSchedule", "TotalUserCount " + dtData.Rows[0]["TotalUserCount"].ToString());
                        }
                        else
                        {
                            // An empty count table is reported as "0", so the third message is
                            // still present and the callers' check can pass.
                            objResponse.Messages.Add("0");
                        }
                    }
                }
                else
                {
                    // A first result set with no rows is a failure with no messages added.
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseObject = null;
                }
            }

            return objResponse;
        }

        /// <summary>
        /// Creates a query parameter, passing an empty string for a null value
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private static SqlParameter CreateQueryParameter(string strName, string strValue)
        {
            // The cast to object lets ?? produce the value argument directly, and a null string
            // becomes an empty string, so every parameter built here carries a value. Flags,
            // counts and ids are all sent as strings, after ToString on the callers' side.
            return new SqlParameter(strName, (object)strValue ?? string.Empty);
        }

        /// <summary>
        /// Get Migration Error Log
        /// </summary>
        /// <param name="strAdminDBConn"></param>
        /// <param name="strManagerIp"></param>
        /// <param name="strTransactionId"></param>
        /// <returns></returns>
        public static GenericResponse GetMigrationErrorLog(string strAdminDBConn, string strManagerIp, string strTransactionId)
        {
            // Returns the first result set of stp_WAGetMigrationErrorLog as ResponseObject. Any
            // exception is swallowed and reported only as a false status, with no message.
            GenericResponse objResponse = new GenericResponse();

            Database dbAdmin = DatabaseFactory.CreateDatabase(strAdminDBConn, true);

            DataSet dsData = null;
            
            try
            {
                // The manager IP and transaction id are matched to the procedure's parameters by
                // position.
                dsData = dbAdmin.ExecuteDataSet("stp_WAGetMigrationErrorLog", strManagerIp, strTransactionId);
                if (dsData != null)
                {
                    objResponse.ResponseStatus = true;
                    // A DataSet with no tables makes Tables[0] throw here. The catch below turns
                    // that into a false status.
                    objResponse.ResponseObject = dsData.Tables[0];
                }
                else
                {
                    objResponse.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                objResponse.ResponseStatus = false;
            }

            return objResponse;
        }

        /// <summary>
        /// Get Manager Details
        /// </summary>
        /// <param name="strAdminDBConn"></param>
        /// <param name="strManagerIpList"></param>
        /// <param name="strCategoryIDList"></param>
        /// <returns></returns>
        public static GenericResponse GetManagerDetails(string strAdminDBConn, string strManagerIpList, string strCategoryIDList)
        {
            // There is no try block here, so exceptions from the factory or the procedure
            // propagate to the caller.
            GenericResponse objResponse = new GenericResponse();

            Database dbAdmin = DatabaseFactory.CreateDatabase(strAdminDBConn, true);

            DataSet dsData = dbAdmin.ExecuteDataSet("stp_WAGetManagerDetails", strManagerIpList, strCategoryIDList);
            if (dsData == null)
            {
                objResponse.ResponseStatus = false;
            }
            else
            {
                // Success needs only one result set, even if it has no rows, so callers may
                // receive an empty DataTable with a true status.
                if (dsData.Tables.Count > 0)
                {
                    DataTable dtManagers = dsData.Tables[0];

                    objResponse.ResponseStatus = true;
                    objResponse.ResponseObject = dtManagers;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                }
            }

            return objResponse;
        }

        /// <summary>
        /// To Delete Migrated all records for the user
        /// </summary>
        /// <param name="strAdminDBConn"></param>
        /// <param name="strEnteredBy"></param>
        private static void DeleteMigratedAllODINUsers(string strAdminDBConn, string strEnteredBy)
        {
            // MigrateSelected calls this right before it bulk-writes fresh all-category rows,
            // passing the same strEnteredBy it sends to the front-office procedure.
            Database dbAdmin = DatabaseFactory.CreateDatabase(strAdminDBConn, true);

            // The entered-by value is the procedure's only argument.
            dbAdmin.ExecuteNonQuery("stp_WADeleteMigratedAllODINUsers", strEnteredBy);
        }

        /// <summary>
        /// To truncate data from tbl_WABulkMigratedODINUsers and tbl_WABulkMigratedAllODINUsers
        /// </summary>
        /// <param name="strAdminDBConn"></param>
        public static void TruncateBulkMigratedUserData(string strAdminDBConn)
        {
            // The procedure takes no arguments, so unlike the delete above it is not limited to
            // one strEnteredBy.
            Database dbAdmin = DatabaseFactory.CreateDatabase(strAdminDBConn, true);

            // The call runs synchronously; any exception reaches the caller.
            dbAdmin.ExecuteNonQuery("stp_WATruncateBulkMigratedUserData");
        }

        /// <summary>
        /// Runs the whole migration for all categories in one call: it reads details with an empty
        /// category list, copies front-office rows into the two staging tables, then runs
        /// stp_WAMigrateUsers and returns its result sets in ResponseDataset.
        /// </summary>
        public static GenericResponse Migrate(string strAdminDBConn, string strManagerIp, string strCategory, char chrOverWriteManagerIP, char chrOverWriteGroupId, char chrGeneratePTN, char cUpdateManagerStatus, char chrSendPassword, string strEnteredBy, string strTransactionId)
        {
            GenericResponse objResponse = new GenericResponse();

            // The empty category list produces an XML list holding one entry with empty CID and
            // LMT, as traced in GetMigrationDetails.
            GenericResponse objResponseMigrationDetails = GetMigrationDetails(strAdminDBConn, strManagerIp, cUpdateManagerStatus, "");
            List<string> lstMigrate = objResponseMigrationDetails.Messages;
            // Three is the number of entries GetMigrationDetails adds when it finds the connection
            // string, the XML and the count. Any other count means one of those reads failed.
            const int chrlstMigrateTotalUserCountPosition = 3;
            SqlBulkCopy finalBulkcopy = null;

            // Only this branch touches either database again. Otherwise the method returns false
            // without any messages.
            if (lstMigrate.Count == chrlstMigrateTotalUserCountPosition)
            {
                SqlConnection conODINDBConn = null;
                SqlCommand cmd = null;
                SqlDataAdapter da = null;
                DataSet dsData = new DataSet();

                List<SqlParameter> lstParameters = new List<SqlParameter>();
                // The Exec text names parameter placeholders and passes them by position, so the
                // order of the placeholders must match the order the procedure declares.
                string strGetUsersQry = "Exec stp_ODINGetUserDetailsCategoryWise @ManagerIp, @TotalUserCount, ";
                lstParameters.Add(CreateQueryParameter("@ManagerIp", strManagerIp));
                // The count read from the admin database is sent as text, exactly as
                // GetMigrationDetails stored it.
                lstParameters.Add(CreateQueryParameter("@TotalUserCount", lstMigrate[2]));
                strGetUsersQry += "@LastMigrationDetails, @EnteredBy";
                // Collapsing each doubled quote turns the stored attribute syntax into ordinary
                // XML before it is sent.
                lstParameters.Add(CreateQueryParameter("@LastMigrationDetails", lstMigrate[1].Replace("''", "'")));
                lstParameters.Add(CreateQueryParameter("@EnteredBy", strEnteredBy));

                try
                {
                    // This connection goes to the front-office server whose connection string was
                    // built in GetMigrationDetails, not to the admin database.
                    conODINDBConn = new SqlConnection(lstMigrate[0]);
                    conODINDBConn.Open();

                    cmd = new SqlCommand(strGetUsersQry, conODINDBConn);
                    cmd.Parameters.AddRange(lstParameters.ToArray());
                    // A CommandTimeout of zero means the command waits without limit, so a long
                    // extraction is never cut off by the client.
                    cmd.CommandTimeout = 0;

                    da = new SqlDataAdapter(cmd);
                    // The connection is already open, so Fill leaves it open. Each result set
                    // becomes its own table in dsData, in the order the procedure returns them.
                    da.Fill(dsData);
                }
                catch (Exception ex)
                {
                    // A failed read returns before any bulk copy, so the staging tables are left
                    // as they were.
                    objResponse.ResponseStatus = false;
                    ErrorLog.WriteLog("MigrateODINUsers.cs", "Migrate", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    return objResponse;
                }
                finally
                {
                    // The finally block also runs on the early return above, so the adapter and
                    // connection are released on both paths.
                    if (da != null)
                        da.Dispose();
                    // The connection is closed only when it is not already Closed, which covers a
                    // failure inside Open.
                    if (conODINDBConn != null && conODINDBConn.State != System.Data.ConnectionState.Closed)
                    {
                        conODINDBConn.Close();
                        conODINDBConn.Dispose();
                    }
                }

                // This assumes the procedure returned at least one result set. The check is
                // outside the try, so an exception here reaches the caller.
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtMigrate = dsData.Tables[0];
                    // SqlBulkCopy built from a connection string opens and closes its own
                    // connection to the admin database. Each copy stands alone, so if a later copy
                    // fails, the rows from an earlier one stay in place.
                    finalBulkcopy = new SqlBulkCopy(strAdminDBConn);

                    finalBulkcopy.DestinationTableName = "dbo.tbl_WABulkMigratedODINUsers";
                    // Columns are mapped by ordinal. Source 0 goes to destination 2, and sources 1
                    // to 23 go to destinations 4 to 26, each shifted by three. Destination
                    // ordinals 0, 1 and 3 get no source value.
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 2));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 4));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 5));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 6));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 7));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 8));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 9));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(7, 10));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(8, 11));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(9, 12));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(10, 13));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(11, 14));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(12, 15));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(13, 16));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(14, 17));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(15, 18));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(16, 19));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(17, 20));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(18, 21));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(19, 22));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(20, 23));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(21, 24));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(22, 25));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(23, 26));
                    // A zero timeout removes the time limit. A batch size of 5000 sends rows in
                    // groups, so 12000 rows go as 5000, 5000 and 2000.
                    finalBulkcopy.BulkCopyTimeout = 0;
                    finalBulkcopy.BatchSize = 5000;
                    finalBulkcopy.WriteToServer(dtMigrate);
                    // Close releases the bulk copy's internal connection; the reference is then
                    // cleared so the next copy starts with a new instance.
                    finalBulkcopy.Close();
                    finalBulkcopy = null;
                }

                // The second result set is optional. Its rows go to the all-category staging table
                // with sources 0 to 3 mapped to destinations 1 to 4 and sources 4 and 5 mapped to
                // destinations 6 and 7. Destinations 0 and 5 get no value.
                if (dsData.Tables.Count > 1)
                {
                    if (dsData.Tables[1].Rows.Count > 0)
                    {
                        DataTable dtInsertAllCategoryMigratedData = dsData.Tables[1];
                        finalBulkcopy = new SqlBulkCopy(strAdminDBConn);

                        // Unlike MigrateSelected, no call to DeleteMigratedAllODINUsers comes
                        // before this copy, so rows already in the table are kept alongside the
                        // new ones.
                        finalBulkcopy.DestinationTableName = "dbo.tbl_WABulkMigratedAllODINUsers";
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 1));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 2));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 3));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 4));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 6));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 7));

                        finalBulkcopy.BulkCopyTimeout = 0;
                        finalBulkcopy.BatchSize = 5000;
                        finalBulkcopy.WriteToServer(dtInsertAllCategoryMigratedData);
                        finalBulkcopy.Close();
                        finalBulkcopy = null;

                    }
                }

                // The locals are reset so that the second finally block disposes only objects
                // created for the second step.
                conODINDBConn = null;
                cmd = null;
                da = null;
                dsData = new DataSet();

                try
                {
                    lstParameters = new List<SqlParameter>();
                    // stp_WAMigrateUsers runs on the admin database against the rows just staged.
                    // Its arguments are again passed by position in the order written here.
                    string strMigrateUsersQry = "Exec stp_WAMigrateUsers @ManagerIp, @Category, ";
                    lstParameters.Add(CreateQueryParameter("@ManagerIp", strManagerIp));
                    lstParameters.Add(CreateQueryParameter("@Category", strCategory));
                    strMigrateUsersQry += "@OverWriteManagerIP, @OverWriteGroupId, @GeneratePTN, @SendPassword, ";
                    // Each char flag becomes a one-character string, so 'Y' is sent as "Y".
                    lstParameters.Add(CreateQueryParameter("@OverWriteManagerIP", chrOverWriteManagerIP.ToString()));
                    lstParameters.Add(CreateQueryParameter("@OverWriteGroupId", chrOverWriteGroupId.ToString()));
                    lstParameters.Add(CreateQueryParameter("@GeneratePTN", chrGeneratePTN.ToString()));
                    lstParameters.Add(CreateQueryParameter("@SendPassword", chrSendPassword.ToString()));
                    strMigrateUsersQry += "@EnteredBy, @TransactionId";
                    lstParameters.Add(CreateQueryParameter("@EnteredBy", strEnteredBy));
                    lstParameters.Add(CreateQueryParameter("@TransactionId", strTransactionId));

                    // The same variable now holds a connection to the admin database, not to the
                    // front-office server.
                    conODINDBConn = new SqlConnection(strAdminDBConn);
                    conODINDBConn.Open();

                    cmd = new SqlCommand(strMigrateUsersQry, conODINDBConn);
                    cmd.Parameters.AddRange(lstParameters.ToArray());
                    cmd.CommandTimeout = 0;

                    da = new SqlDataAdapter(cmd);
                    da.Fill(dsData);

                    // Success is set only after Fill completes. Every result set of the procedure
                    // is handed back through ResponseDataset.
                    objResponse.ResponseStatus = true;
                    objResponse.ResponseDataset = dsData;
                }
                catch (Exception ex)
                {
                    // Here there is no early return, so control reaches the final return with a
                    // false status and no dataset.
                    objResponse.ResponseStatus = false;
                    ErrorLog.WriteLog("MigrateODINUsers.cs", "Migrate", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                }
                finally
                {
                    if (da != null)
                        da.Dispose();
                    if (conODINDBConn != null && conODINDBConn.State != System.Data.ConnectionState.Closed)
                    {
                        conODINDBConn.Close();
                        conODINDBConn.Dispose();
                    }
                }
            }
            else
            {
                // GetMigrationDetails did not produce all three values.
                objResponse.ResponseStatus = false;
            }

            return objResponse;
        }

        /// <summary>
        /// Reads front-office rows for the given categories, converts some of their columns, and
        /// fills up to four admin staging tables. It does not call a procedure that applies the
        /// migration; chrMigrateMapping is passed to the front-office procedure and also decides
        /// whether the dealer-mapping table is copied.
        /// </summary>
        public static GenericResponse MigrateSelected(string strAdminDBConn, string strManagerIp, char cUpdateManagerStatus, string strEnteredBy, string strCategoryList, string strTransactionId, char chrMigrateMapping = 'N')
        {
            GenericResponse objResponse = new GenericResponse();

            // The category list is passed through, so the XML carries one LM entry per
            // comma-separated category.
            GenericResponse objResponseMigrationDetails = GetMigrationDetails(strAdminDBConn, strManagerIp, cUpdateManagerStatus, strCategoryList);
            List<string> lstMigrate = objResponseMigrationDetails.Messages;
            const int chrlstMigrateTotalUserCountPosition = 3;
            SqlBulkCopy finalBulkcopy = null;

            // The message count is logged before the check, so the log shows why a run stopped
            // when the count is not three.
            ErrorLog.WriteLog("MainScreen.cs", "ExecuteSchedule", "lstMigrate.Count " + lstMigrate.Count);
            if (lstMigrate.Count == chrlstMigrateTotalUserCountPosition)
            {
                SqlConnection conODINDBConn = null;
                SqlCommand cmd = null;
                SqlDataAdapter da = null;
                DataSet dsData = new DataSet();
                List<SqlParameter> lstParameters = new List<SqlParameter>();
                string strGetUsersQry = "Exec stp_ODINGetUserDetailsCategoryWise @ManagerIp, @TotalUserCount, ";
                lstParameters.Add(CreateQueryParameter("@ManagerIp", strManagerIp));
                lstParameters.Add(CreateQueryParameter("@TotalUserCount", lstMigrate[2]));
                // Compared with Migrate, the front-office procedure gets a fifth argument,
                // @MigrateMapping, in the last position.
                strGetUsersQry += "@LastMigrationDetails, @EnteredBy, @MigrateMapping";
                lstParameters.Add(CreateQueryParameter("@LastMigrationDetails", lstMigrate[1].Replace("''", "'")));
                lstParameters.Add(CreateQueryParameter("@EnteredBy", strEnteredBy));
                lstParameters.Add(CreateQueryParameter("@MigrateMapping", chrMigrateMapping.ToString()));
                try
                {
                    conODINDBConn = new SqlConnection(lstMigrate[0]);
                    conODINDBConn.Open();

                    cmd = new SqlCommand(strGetUsersQry, conODINDBConn);
                    cmd.Parameters.AddRange(lstParameters.ToArray());
                    cmd.CommandTimeout = 0;

                    da = new SqlDataAdapter(cmd);
                    
                    // Each result set becomes a table. Indexes 0 to 4 are read below as users,
                    // all-category rows, SSO details, dealer mappings and a flag row.
                    da.Fill(dsData);
                }
                catch (Exception ex)
                {
                    objResponse.ResponseStatus = false;
                    ErrorLog.WriteLog("MigrateODINUsers.cs", "MigrateSelected", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    // A read failure returns before any staging table is changed.
                    return objResponse;
                }
                finally
                {
                    if (da != null)
                        da.Dispose();
                    if (conODINDBConn != null && conODINDBConn.State != System.Data.ConnectionState.Closed)
                    {
                        conODINDBConn.Close();
                        conODINDBConn.Dispose();
                    }
                }

                // The first result set must exist. This and every bulk copy below are outside any
                // try, so their exceptions propagate to the caller.
                if (dsData.Tables[0].Rows.Count > 0)
                {
                    DataTable dtMigrate = dsData.Tables[0];
                    // The flag is decided by column ordinal 25 and chooses which of the two
                    // conversion branches below runs.
                    bool isPasswordNotEncrypted = false;
                    // The number of rows in the users' table.
                    int? iRowCount = dtMigrate?.Rows?.Count;

                    // The flag becomes true when the first row's value at ordinal 25 converts to a
                    // non-empty string. With two or more rows, the second row's field at ordinal
                    // 25 must also be non-null. A DBNull or empty value in the first row leaves it
                    // false.
                    if (dtMigrate != null && iRowCount > 0 && !string.IsNullOrEmpty(Convert.ToString(dtMigrate.Rows[0][25])))
                        if (iRowCount > 1)
                        {
                            if(dtMigrate.Rows[1][25] != null) isPasswordNotEncrypted = true;
                        }
                        else isPasswordNotEncrypted = true;

                   
                    // The single & evaluates both sides. A null iRowCount makes the comparison
                    // false, so neither branch runs on a missing table.
                    if (iRowCount > 0 & !isPasswordNotEncrypted)
                    {
                        // A DataColumn's type cannot be changed once it holds data, so the three
                        // columns are dropped and added again as byte[] columns.
                        dtMigrate.Columns.Remove("Col171"); // Telephone No
                        dtMigrate.Columns.Remove("Col172"); // Email
                        dtMigrate.Columns.Remove("Col173"); // Mobile



                        dtMigrate.Columns.Add("Col171", typeof(byte[])); // Telephone No
                        dtMigrate.Columns.Add("Col172", typeof(byte[])); // Email
                        dtMigrate.Columns.Add("Col173", typeof(byte[])); // Mobile

                        // After these moves Col171, Col172 and Col173 sit at ordinals 25, 26 and
                        // 27. The bulk-copy mappings below depend on those positions.
                        dtMigrate.Columns["Col171"].SetOrdinal(25);
                        dtMigrate.Columns["Col172"].SetOrdinal(26);
                        dtMigrate.Columns["Col173"].SetOrdinal(27);

                        // AcceptChanges marks every row Unchanged before the new byte[] values are
                        // written into them.
                        dtMigrate.AcceptChanges();

                         // One compressed empty string is built once and used for every row whose
                         // source field is DBNull.
                         byte[] compressString = LORVETRO.GenericBL.GenericMethods.Compress(string.Empty);
                        foreach (DataRow dr in dtMigrate.Rows)
                        {
                           // Values are trimmed before compression, and email is also lower-cased,
                           // so " Ab " is compressed as "ab".
                           dr["Col171"] = dr["sTelephoneNo"] != DBNull.Value ? LORVETRO.GenericBL.GenericMethods.Compress(dr["sTelephoneNo"].ToString().Trim()) : compressString; // Telephone No
                           dr["Col173"] = dr["sMobile"] != DBNull.Value ? LORVETRO.GenericBL.GenericMethods.Compress(dr["sMobile"].ToString().Trim()) : compressString; // Mobile
                           dr["Col172"] = dr["sEmail"] != DBNull.Value ? LORVETRO.GenericBL.GenericMethods.Compress(dr["sEmail"].ToString().Trim().ToLower()) : compressString; // Email
                        }
                    }


                    // In this branch the byte[] values already in sCol171, sCol172 and sCol173 are
                    // run through ConvertDataFormat in place. DBNull fields are skipped, and a
                    // non-null field must hold a byte[] or the cast throws.
                    if (iRowCount > 0 & isPasswordNotEncrypted)
                    {

                        foreach (DataRow dr in dtMigrate.Rows)
                        {
                            if (dr["sCol171"] != DBNull.Value)
                                dr["sCol171"] = LORVETRO.GenericBL.GenericMethods.ConvertDataFormat((byte[])dr["sCol171"]);// Telephone No

                            if (dr["sCol173"] != DBNull.Value)
                                dr["sCol173"] = LORVETRO.GenericBL.GenericMethods.ConvertDataFormat((byte[])dr["sCol173"]); // Mobile

                            if (dr["sCol172"] != DBNull.Value)
                                dr["sCol172"] = LORVETRO.GenericBL.GenericMethods.ConvertDataFormat((byte[])dr["sCol172"]); // Email
                        }
                    }


                    // The column is computed from a constant expression, so every row gets the
                    // same transaction id. The id is written inside single quotes in the
                    // expression.
                    dtMigrate.Columns.Add("sTransactionId", typeof(System.String));
                    dtMigrate.Columns["sTransactionId"].Expression = "'" + strTransactionId + "'";
                    // Ordinal 29 matches the 29-to-29 mapping below.
                    dtMigrate.Columns["sTransactionId"].SetOrdinal(29);

                    bool isPasswordInTDS = false;
                    // The flag comes from the fifth result set. If that set is missing or empty,
                    // isPasswordInTDS stays false and every password is converted.
                    if (dsData.Tables.Count > 4 && dsData.Tables[4].Rows.Count > 0)
                        isPasswordInTDS = Convert.ToBoolean(dsData.Tables[4].Rows[0]["bPasswordInTDS"]);

                    if (!isPasswordInTDS)
                    {
                        // For each non-null sODINPassword, the bytes go to UnCompressDataXceedZip,
                        // the returned string goes to EncryptPasswordToTDES, and that method's
                        // Base64 result is decoded back to bytes and stored in the same field. An
                        // empty returned string leaves the original bytes in place.
                        foreach (DataRow dr in dtMigrate.Rows)
                        {
                            if (dr["sODINPassword"] != DBNull.Value)
                            {
                                try
                                {
                                    string plainPassword = FT.Crypto.FTCrypto.UnCompressDataXceedZip((byte[])dr["sODINPassword"]);
                                    if (string.IsNullOrEmpty(plainPassword) == false)
                                        dr["sODINPassword"] = Convert.FromBase64String(LORVETRO.GenericBL.GenericMethods.EncryptPasswordToTDES(plainPassword));
                                }
                                catch (Exception ex) // if converting Password fails
                                {
                                    // A failure on one row is logged with its sUserId and the loop
                                    // moves on, so that row keeps its original bytes and is still
                                    // staged.
                                    ErrorLog.WriteLog("MigrateODINUsers.cs", "MigrateSelected Error in converting password for user " + Convert.ToString(dr["sUserId"]), ex.Message);
                                }
                            }
                        }
                    }

                    // This bulk copy runs whenever the first result set has rows, whichever
                    // conversion branch ran.
                    finalBulkcopy = new SqlBulkCopy(strAdminDBConn);

                    finalBulkcopy.DestinationTableName = "dbo.tbl_WABulkMigratedODINUsers";
                    // Source 0 maps to destination 2, and sources 1 to 14 map to destinations 4 to
                    // 17. Sources 15, 16 and 18 are not copied, source 17 goes to 18, and from 19
                    // up most ordinals map to themselves.
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 2));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 4));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 5));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 6));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 7));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 8));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 9));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(7, 10));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(8, 11));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(9, 12));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(10, 13));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(11, 14));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(12, 15));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(13, 16));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(14, 17));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(17, 18));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(19, 19));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(20, 20));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(21, 21));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(22, 22));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(23, 23));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(24, 24));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(25, 25));
                    // Sources 27 and 26 are crossed. With the rebuilt columns, Col173 at ordinal
                    // 27 goes to destination 26 and Col172 at ordinal 26 goes to destination 27.
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(27, 26));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(26, 27));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(28, 28));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(29, 29));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(30, 30));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(31, 31));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(32, 32));


                    finalBulkcopy.BulkCopyTimeout = 0;  
                    finalBulkcopy.BatchSize = 5000;
                    finalBulkcopy.WriteToServer(dtMigrate);
                    finalBulkcopy.Close();
                    finalBulkcopy = null;
                }



                if (dsData.Tables.Count > 1)
                {
                    if (dsData.Tables[1].Rows.Count > 0)
                    {
                        // Earlier all-category rows for this strEnteredBy are removed only when
                        // there are new rows to write, so an empty second result set leaves the
                        // old rows in place.
                        DeleteMigratedAllODINUsers(strAdminDBConn, strEnteredBy);

                        DataTable dtInsertAllCategoryMigratedData = dsData.Tables[1];
                        finalBulkcopy = new SqlBulkCopy(strAdminDBConn);

                        finalBulkcopy.DestinationTableName = "dbo.tbl_WABulkMigratedAllODINUsers";
                        // Same layout as in Migrate: sources 0 to 3 go to destinations 1 to 4, and
                        // sources 4 and 5 go to 6 and 7.
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 1));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 2));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 3));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 4));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 6));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 7));

                        finalBulkcopy.BulkCopyTimeout = 0;
                        finalBulkcopy.BatchSize = 5000;
                        finalBulkcopy.WriteToServer(dtInsertAllCategoryMigratedData);
                        finalBulkcopy.Close();
                        finalBulkcopy = null;
                    }
                }


                // The third result set fills the SSO staging table when it has rows.
                if (dsData.Tables.Count > 2)
                {
                    if (dsData.Tables[2].Rows.Count > 0)
                    {
                        DataTable dtUserDetails = dsData.Tables[2];
                        finalBulkcopy = new SqlBulkCopy(strAdminDBConn);

                        finalBulkcopy.DestinationTableName = "dbo.tbl_WABulkUserSSODetails";
                        // Sources 2 and 3 are crossed into destinations 4 and 3, and source 8
                        // skips destination 9 to land in 10. Destination 0 gets no value.
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 1));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 2));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 4));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 5));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 6));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 7));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(7, 8));
                        finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(8, 10));

                        finalBulkcopy.BulkCopyTimeout = 0;
                        finalBulkcopy.BatchSize = 5000;
                        finalBulkcopy.WriteToServer(dtUserDetails);
                        finalBulkcopy.Close();
                        finalBulkcopy = null;

                    }
                }

                // Dealer mappings are staged only when the caller asked for them with 'Y'. The
                // same flag was already sent to the front-office procedure.
                if (chrMigrateMapping == 'Y')
                {
                    if (dsData.Tables.Count > 3)
                    {
                        if (dsData.Tables[3].Rows.Count > 0)
                        {
                            DataTable dtDealerMappingDetails = dsData.Tables[3];
                            finalBulkcopy = new SqlBulkCopy(strAdminDBConn);

                            finalBulkcopy.DestinationTableName = "dbo.tbl_WABulkODINUsersDealerMappingDetails";
                            // All eight columns map to the same ordinal, so the source result set
                            // must keep the destination's column order.
                            finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0)); // sNewDealerCode
                            finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1)); // sOldDealerCode
                            finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2)); // sNewGroupId
                            finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3)); // sOldGroupId
                            finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 4)); // sODINCategoryId
                            finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 5)); // sEnteredBy
                            finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 6)); // dtEnteredDate
                            finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(7, 7)); // sEnteredMACAddress


                            finalBulkcopy.BulkCopyTimeout = 0;
                            finalBulkcopy.BatchSize = 5000;
                            finalBulkcopy.WriteToServer(dtDealerMappingDetails);
                            finalBulkcopy.Close();
                            finalBulkcopy = null;
                        }
                    }
                }



                // Reached only when the front-office read succeeded; a failed read returned above.
                objResponse.ResponseStatus = true;

            }
            else
            {
                // GetMigrationDetails did not return all three values, so nothing was read or
                // staged.
                objResponse.ResponseStatus = false;
            }

            return objResponse;
        }

        /// <summary>
        /// Get Migrate Selected User List
        /// </summary>
        /// <param name="strAdminDBConn"></param>
        /// <param name="strManagerIpList"></param>
        /// <param name="strCategory"></param>
        /// <param name="strUserIdLike"></param>
        /// <param name="strStatus"></param>
        /// <param name="strEnteredBy"></param>
        /// <returns></returns>
        public static GenericResponse GetMigrateSelectedUserList(string strAdminDBConn, string strManagerIpList, string strCategory, string strUserIdLike, string strStatus, string strEnteredBy)
        {
            // Returns the first result set of stp_WAGetMigrateSelectedUserList. There is no try
            // block, so database exceptions reach the caller.
            GenericResponse objResponse = new GenericResponse();

            Database dbAdmin = DatabaseFactory.CreateDatabase(strAdminDBConn, true);

            // The five filter values are matched to the procedure's parameters by position, in the
            // order written here.
            DataSet dsData = dbAdmin.ExecuteDataSet("stp_WAGetMigrateSelectedUserList", strManagerIpList, strCategory, strUserIdLike, strStatus, strEnteredBy);
            if (dsData != null)
            {

                // A result set with no rows still counts as success; only a missing table or a
                // null DataSet gives false.
                if (dsData.Tables.Count > 0)
                {
                    DataTable dtSelectedUser = dsData.Tables[0];

                    objResponse.ResponseStatus = true;
                    objResponse.ResponseObject = dtSelectedUser;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                }
            }
            else
            {
                objResponse.ResponseStatus = false;
            }


            return objResponse;
        }

        /// <summary>
        /// Replaces the caller's staged selection, then runs stp_WAMigrateSelectedUsers on the
        /// admin database. The optional arguments change both the Exec text and, when the cache
        /// flag is ON, how the result sets are read back.
        /// </summary>
        public static GenericResponse MigrateSelectedUserList(string strAdminDBConn, string strUserList, string strManagerIp, string strCategory, char chrOverWriteManagerIP, char chrOverWriteGroupId, char chrGeneratePTN, char chrSendPassword, char chrSendMigratedPassword, string strEnteredBy, string strTransactionId, char chrMigrateMapping, char chrPan = 'N', char chrMobile = 'N', char chrMail = 'N', string strGenSettingTemplateId = "0", char chrGroupSync = 'N', string strMigrationStartTime = null, int iScheduleId = 0, char chrSingleUserMigrationRequest = 'N')
        {
            GenericResponse objResponse = new GenericResponse();
            Database dbAdmin = DatabaseFactory.CreateDatabase(strAdminDBConn, true);

            // Earlier selections for strEnteredBy are deleted before the list is checked, so even
            // a blank list clears them.
            dbAdmin.ExecuteNonQuery("stp_WADeleteMigrateSelectedUserList", strEnteredBy);
            // A blank or whitespace-only list stops here with a false status and no procedure
            // call. A null list throws on Trim.
            if (strUserList.Trim() != "")
            {
                char chrAllFlag = 'N';
                // "ALL" is matched in any letter case but without trimming. It stages nothing and
                // sends @AllFlag "Y" instead.
                if (strUserList.ToUpper() == "ALL")
                {
                    chrAllFlag = 'Y';
                }
                else
                {
                    chrAllFlag = 'N';
                    // Ids are separated by '|'.
                    string[] arrUserList = strUserList.Split('|');

                    DataTable dtWABulkMigrateSelectedODINUsers = new DataTable();
                    dtWABulkMigrateSelectedODINUsers.Columns.Add(new DataColumn("nId", typeof(string)));
                    dtWABulkMigrateSelectedODINUsers.Columns.Add(new DataColumn("sEnteredBy", typeof(string)));
                    DataRow dtRow = null;

                    // The loop stops one element before the end of the split array. For "101|102|"
                    // the split gives "101", "102" and "", and only the first two are staged; for
                    // "101|102" only "101" is staged.
                    for (int i = 0; i < arrUserList.Length - 1; ++i)
                    {
                        if (arrUserList[i] != null)
                        {
                            dtRow = dtWABulkMigrateSelectedODINUsers.NewRow();
                            dtRow[0] = arrUserList[i];
                            dtRow[1] = strEnteredBy;

                            dtWABulkMigrateSelectedODINUsers.Rows.Add(dtRow);
                        }
                    }

                    // The staged ids and entered-by value are copied into destination ordinals 0
                    // and 1 on a separate bulk-copy connection.
                    SqlBulkCopy finalBulkcopy = new SqlBulkCopy(strAdminDBConn);

                    finalBulkcopy.DestinationTableName = "dbo.tbl_WABulkMigrateSelectedODINUsers";
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    finalBulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));

                    finalBulkcopy.BulkCopyTimeout = 0;
                    finalBulkcopy.BatchSize = 5000;

                    finalBulkcopy.WriteToServer(dtWABulkMigrateSelectedODINUsers);
                    finalBulkcopy.Close();
                    finalBulkcopy = null;
                }

                SqlConnection conODINDBConn = null;
                SqlCommand cmd = null;
                SqlDataAdapter da = null;
                DataSet dsData = new DataSet();

                try
                {
                    List<SqlParameter> lstParameters = new List<SqlParameter>();
                    // The Exec text and lstParameters are built in step so that each placeholder
                    // has a matching parameter.
                    string strMigrateUsersQry = "Exec stp_WAMigrateSelectedUsers @AllFlag, @ManagerIp, @Category, ";
                    lstParameters.Add(CreateQueryParameter("@AllFlag", chrAllFlag.ToString()));
                    lstParameters.Add(CreateQueryParameter("@ManagerIp", strManagerIp));
                    lstParameters.Add(CreateQueryParameter("@Category", strCategory));

                    strMigrateUsersQry += "@OverWriteManagerIP, @OverWriteGroupId, @GeneratePTN, @SendPassword, @SendMigratedPassword, ";
                    lstParameters.Add(CreateQueryParameter("@OverWriteManagerIP", chrOverWriteManagerIP.ToString()));
                    lstParameters.Add(CreateQueryParameter("@OverWriteGroupId", chrOverWriteGroupId.ToString()));
                    lstParameters.Add(CreateQueryParameter("@GeneratePTN", chrGeneratePTN.ToString()));
                    lstParameters.Add(CreateQueryParameter("@SendPassword", chrSendPassword.ToString()));
                    lstParameters.Add(CreateQueryParameter("@SendMigratedPassword", chrSendMigratedPassword.ToString()));
                    strMigrateUsersQry += "@EnteredBy, @TransactionId, ";
                    lstParameters.Add(CreateQueryParameter("@EnteredBy", strEnteredBy));
                    lstParameters.Add(CreateQueryParameter("@TransactionId", strTransactionId));
                    strMigrateUsersQry += "@Pan, @Mobile, @Mail, @GenSettingTemplateId, @GroupSync";
                    lstParameters.Add(CreateQueryParameter("@Pan", chrPan.ToString()));
                    lstParameters.Add(CreateQueryParameter("@Mobile", chrMobile.ToString()));
                    lstParameters.Add(CreateQueryParameter("@Mail", chrMail.ToString()));
                    lstParameters.Add(CreateQueryParameter("@GenSettingTemplateId", strGenSettingTemplateId));
                    lstParameters.Add(CreateQueryParameter("@GroupSync", chrGroupSync.ToString()));

                    // The Exec text passes values by position. Including or leaving out this
                    // argument changes which procedure parameter receives @ScheduleId and every
                    // later value.
                    if (!string.IsNullOrEmpty(strMigrationStartTime))
                    {
                        strMigrateUsersQry += ", @MigrationStartTime";
                        lstParameters.Add(CreateQueryParameter("@MigrationStartTime", strMigrationStartTime));
                    }

                    strMigrateUsersQry += ", @ScheduleId";
                    // ScheduleId is always sent, as text, with 0 when the caller gave none.
                    lstParameters.Add(CreateQueryParameter("@ScheduleId", iScheduleId.ToString()));
                    strMigrateUsersQry += ", @MigrateMapping";
                    lstParameters.Add(CreateQueryParameter("@MigrateMapping", chrMigrateMapping.ToString()));

                    // The flag must equal "ON" exactly. Only then are the cache arguments appended
                    // and the result sets read differently below.
                    if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                    {
                        strMigrateUsersQry += ", @UserDataInRedisFlag";
                        lstParameters.Add(CreateQueryParameter("@UserDataInRedisFlag", ConfigManager.USER_DATA_IN_REDIS_FLAG));
                        strMigrateUsersQry += ", @SingleUserMigrationRequest";
                        lstParameters.Add(CreateQueryParameter("@SingleUserMigrationRequest", chrSingleUserMigrationRequest.ToString()));
                    }

                    // The procedure runs on the admin database.
                    conODINDBConn = new SqlConnection(strAdminDBConn);
                    conODINDBConn.Open();

                    cmd = new SqlCommand(strMigrateUsersQry, conODINDBConn);
                    cmd.Parameters.AddRange(lstParameters.ToArray());
                    cmd.CommandTimeout = 0;

                    da = new SqlDataAdapter(cmd);
                    da.Fill(dsData);

                    // This is the outcome when the cache flag is not ON. In ON mode the status,
                    // object and messages may be overwritten below.
                    objResponse.ResponseStatus = true;
                    objResponse.ResponseDataset = dsData;

                    if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
                    {
                        // In ON mode a non-empty second result set marks success. For a
                        // single-user request the dataset is returned as is.
                        if (dsData != null && dsData.Tables.Count > 1 && dsData.Tables[1].Rows.Count > 0)
                        {
                            if (chrSingleUserMigrationRequest == 'Y')
                                objResponse.ResponseDataset = dsData;
                            else
                            {
                                // Otherwise the first row's nCount decides. A positive count
                                // returns the transaction id in ResponseObject, and zero or less
                                // gives false while the dataset stays attached.
                                if (Convert.ToInt32(dsData.Tables[1].Rows[0]["nCount"]) > 0)
                                {
                                    objResponse.ResponseStatus = true;
                                    objResponse.ResponseObject = strTransactionId;
                                }
                                else
                                    objResponse.ResponseStatus = false;
                            }
                        }
                        else
                        {
                            string strErrorMessage = string.Empty;
                            // For a single-user request, the first row of result set 0 supplies
                            // the manager IP, user and error, giving "Manager IP= m1,User=
                            // u1,Error Message= e1". Any other case gives "Manager IP= m1Error
                            // Message= User Migration BOD Failed" for manager m1.
                            if (dsData != null && dsData.Tables[0].Rows.Count > 0 && chrSingleUserMigrationRequest == 'Y')
                            {
                                string strManagerID = dsData.Tables[0].Rows[0]["Manager IP"].ToString();
                                string strUser = dsData.Tables[0].Rows[0]["User Id"].ToString();
                                string strErrMsg = dsData.Tables[0].Rows[0]["Error Message"].ToString();

                                strErrorMessage = "Manager IP= " + strManagerID + ",User= " + strUser + ",Error Message= " + strErrMsg;
                            }
                            else strErrorMessage = "Manager IP= " + strManagerIp + "Error Message= User Migration BOD Failed";

                            objResponse.ResponseStatus = false;
                            // The message is added to Messages and also logged, so callers can
                            // show it without reading the log.
                            objResponse.Messages.Add(strErrorMessage);

                            ErrorLog.WriteLog("UserDataFetcher.cs", "MigrateUserDataManagerWise", string.Format("{0}:{1}", "Response Failed", strErrorMessage));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building, connecting or reading gives false with a message
                    // naming the manager. The finally block still releases the adapter and
                    // connection.
                    objResponse.ResponseStatus = false;
                    // The same error is shown on the console output and in the messages text file
                    objResponse.Messages.Add("Error Occured while User Migration for Manager IP: " + strManagerIp);

                    ErrorLog.WriteLog("MigrateODINUsers.cs", "MigrateSelectedUserList", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                }
                finally
                {
                    if (da != null)
                        da.Dispose();
                    // The connection is closed only if it was opened.
                    if (conODINDBConn != null && conODINDBConn.State != System.Data.ConnectionState.Closed)
                    {
                        conODINDBConn.Close();
                        conODINDBConn.Dispose();
                    }
                }
            }
            else
            {
                // A blank list gives false, after the delete at the top has already run.
                objResponse.ResponseStatus = false;
            }

            return objResponse;
        }

        /// <summary>
        /// Bulk-inserts a prepared table into tbl_WABulkMigratedODINUsers on WEBADMIN_CONN_STRING.
        /// It returns true only when WriteToServer finishes, and false after logging any exception.
        /// </summary>
        public static bool MigrateSingleUserData(DataTable dtRecordsToInsert)
        {
            bool isDone = false;
            try
            {
                // The connection is created here and handed to SqlBulkCopy, so it is opened and
                // closed explicitly below rather than by the bulk copy.
                SqlConnection conODINDBConn = new SqlConnection();
                conODINDBConn.ConnectionString = GenericConfigManager.WEBADMIN_CONN_STRING;

                using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(conODINDBConn))
                {
                    //Assigning Destination table name  
                    sqlBulkCopy.DestinationTableName = "dbo.tbl_WABulkMigratedODINUsers";

                    //Mapping Table column  
                    sqlBulkCopy.ColumnMappings.Add("cOperation", "cOperation");
                    // Columns are mapped by name. The source table must contain every named
                    // column, and column order does not matter.
                    sqlBulkCopy.ColumnMappings.Add("sDealerCode", "sDealerCode");
                    sqlBulkCopy.ColumnMappings.Add("sGroupCode", "sGroupCode");
                    sqlBulkCopy.ColumnMappings.Add("sUserId", "sUserId");
                    sqlBulkCopy.ColumnMappings.Add("sGroupId", "sGroupId");
                    sqlBulkCopy.ColumnMappings.Add("sPassword", "sPassword");
                    sqlBulkCopy.ColumnMappings.Add("sODINPassword", "sODINPassword");
                    sqlBulkCopy.ColumnMappings.Add("sODINCategoryId", "sODINCategoryId");
                    sqlBulkCopy.ColumnMappings.Add("sStatus", "sStatus");
                    sqlBulkCopy.ColumnMappings.Add("sName", "sName");
                    sqlBulkCopy.ColumnMappings.Add("sAddress1", "sAddress1");
                    sqlBulkCopy.ColumnMappings.Add("sAddress2", "sAddress2");
                    sqlBulkCopy.ColumnMappings.Add("sAddress3", "sAddress3");
                    sqlBulkCopy.ColumnMappings.Add("sCity", "sCity");
                    sqlBulkCopy.ColumnMappings.Add("sPin", "sPin");
                    sqlBulkCopy.ColumnMappings.Add("sFaxNo", "sFaxNo");
                    sqlBulkCopy.ColumnMappings.Add("nPasswordSendMode", "nPasswordSendMode");
                    sqlBulkCopy.ColumnMappings.Add("sManagerId", "sManagerId");
                    // This is the one mapping whose source and destination names differ:
                    // nProcessed fills bProcessed.
                    sqlBulkCopy.ColumnMappings.Add("nProcessed", "bProcessed");
                    sqlBulkCopy.ColumnMappings.Add("sEnteredBy", "sEnteredBy");
                    sqlBulkCopy.ColumnMappings.Add("dtEnteredDate", "dtEnteredDate");
                    sqlBulkCopy.ColumnMappings.Add("sPanCard", "sPanCard");
                    sqlBulkCopy.ColumnMappings.Add("sTelephoneNo", "sTelephoneNo");
                    sqlBulkCopy.ColumnMappings.Add("sMobile", "sMobile");
                    sqlBulkCopy.ColumnMappings.Add("sEmail", "sEmail");
                    sqlBulkCopy.ColumnMappings.Add("sDOB", "sDOB");
                    sqlBulkCopy.ColumnMappings.Add("sTransactionId", "sTransactionId");
                    sqlBulkCopy.ColumnMappings.Add("nPOA", "nPOA");
                    sqlBulkCopy.ColumnMappings.Add("sState", "sState");
                    // The connection is opened only after all mappings are set, just before the
                    // write.
                    conODINDBConn.Open();
                    sqlBulkCopy.WriteToServer(dtRecordsToInsert);
                    conODINDBConn.Close();
                     // This line is reached only if the write did not throw.
                     isDone = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the configured stack-trace setting and reported only
                // through the false return.
                isDone = false;
            
                ErrorLog.WriteLog("MigrateODINUsers.cs","MigrateSingleUserData",GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return isDone;
        }

        /// <summary>
        /// Turns the user table into JSON and posts it under a hash key to the saveUserData
        /// endpoint at CACHE_SERVICE_URL. Failures are returned in the response and optionally
        /// logged, never thrown.
        /// </summary>
        public static async Task<GenericResponse> saveUserDataRedis(DataTable dtMigrateUsers, string strManagerIP, string sTransaction)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                // The key comes from GetHashKey for "UserMigration" and is sent as the "key"
                // field.
                string sHashKey = UserBL.Redis.CommonMethod.GetHashKey("UserMigration");
                // The endpoint name is appended directly, so CACHE_SERVICE_URL must already end
                // with its path separator.
                string sRedisURL = ConfigManager.CACHE_SERVICE_URL + "saveUserData";
                string sErrorMessage = string.Empty;

                NodeResponse objNodeResponse = new NodeResponse();
                string sMethodName = "saveUserDataRedis";
                string strUserId = string.Empty;

                // The first row is read without a row check, so an empty table throws and is
                // handled by the catch below. The user id is used only in messages.
                if (!string.IsNullOrWhiteSpace(dtMigrateUsers.Rows[0]["sLoginUserId"].ToString()))
                    strUserId = dtMigrateUsers.Rows[0]["sLoginUserId"].ToString();

                // The whole table is serialized in one call, with false as the second argument.
                string sJsondata = UserBL.Redis.CommonMethod.FillUserData(dtMigrateUsers, false);
                // Both the key and the JSON must be non-blank before anything is posted.
                if (!string.IsNullOrWhiteSpace(sHashKey) && !string.IsNullOrEmpty(sJsondata))
                {
                    // The JSON text is added as a string value, so the request body holds it as an
                    // escaped string under "value", not as a nested object.
                    JObject objUserJData = new JObject();
                    objUserJData.Add("key", sHashKey);
                    objUserJData.Add("value", sJsondata);

                    // The caller's thread is not held while the POST is awaited; the reply is read
                    // into a NodeResponse.
                    objNodeResponse = await RestClientHelper.PostAsync<NodeResponse>(sRedisURL, objUserJData);

                    // Success needs a non-null reply with isSuccess set. The service's message is
                    // then returned in ResponseObject.
                    if (objNodeResponse != null && objNodeResponse.isSuccess)
                    {
                        objResponse.ResponseStatus = true;
                        objResponse.ResponseObject = objNodeResponse.message;
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        // The null-conditional operators allow a null reply, and its code and
                        // message format as empty text, giving for example "Cache Service User u1
                        // Update Failed: ".
                        sErrorMessage = string.Format("Cache Service User {0} Update Failed:{1} {2}", strUserId, objNodeResponse?.code, objNodeResponse?.message);
                        objResponse.Messages.Add(sErrorMessage);

                    }
                }
                else
                {
                    // This failure puts its message in ResponseObject rather than Messages, so
                    // callers must look in both places.
                    objResponse.ResponseStatus = false;
                    sErrorMessage = "Json data blank Formed for User: " + strUserId;
                    objResponse.ResponseObject = sErrorMessage;
                }
                // Logging happens only when the logging flag is exactly "ON" and a failure message
                // was set. Successful calls leave sErrorMessage empty and write nothing.
                if (ConfigManager.NETNETADMIN_REST_API_LOGGING == "ON" && sErrorMessage.Length > 0)
                    ErrorLog.WriteLog("MigrateODINUsers.cs", sMethodName, string.Format("{0}:{1}", "Response Failed", sErrorMessage));

            }
            catch (Exception err)
            {
                // An exception anywhere above, including a failed POST, gives false with a message
                // naming the manager IP, and the full exception text is logged.
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("Error Occured while User Migration for Manager IP: " + strManagerIP);
                ErrorLog.WriteLog("MigrateODINUsers.cs", "saveUserDataRedis", string.Format("{0}:{1}", "Exception", err.ToString()));
            }

            // The same response object carries every outcome; the method never rethrows.
            return objResponse;
        }
    }
}
