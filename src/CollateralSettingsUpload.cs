/*
 * Validates an uploaded table of collateral quantity limits row by row, stages the valid rows in
 * SQL Server with SqlBulkCopy, runs a stored procedure over them and merges per-row errors from
 * the file and from the database into one result table. SaveUploadedData drives the upload: it
 * resets the per-thread result tables, builds a transaction id and calls
 * UploadCollateralSettingsUpload. That method calls ValidateCollateralDetails for every row and
 * writes file errors straight into dtUploadResult. The other static methods each wrap one stored
 * procedure call or bulk copy and turn failures into a GenericResponse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LORVETRO.GenericBL;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using LORVETRO.UserBL;

namespace LORVETRO.AdminBL
{
    public class CollateralSettingsUpload
    {
        #region Declaration
        /// <summary>
        /// Read once, when the type is first used, and shared by every method: the Enterprise
        /// Library Database, SqlBulkCopy and SqlConnection all connect with it.
        /// </summary>
        private static string strWAconn = GenericConfigManager.WEBADMIN_CONN_STRING;
        /// <summary>
        /// Result tables and the error builder are static but kept per thread, so two concurrent
        /// uploads each fill their own; each upload recreates them.
        /// </summary>
        [ThreadStatic]
        private static DataTable dtUploadResult;
        [ThreadStatic]
        private static DataTable dtUploadResultDB;
        [ThreadStatic]
        private static StringBuilder sbErrorReport = null;

        // DataBase Columns
        private const string DBColTransactionId = "sTransactionId";
        /// <summary>
        /// Used both as a staging column name and as the column the duplicate check in
        /// ValidateCollateralDetails searches among rows already accepted.
        /// </summary>
        private const string DBColSymbol = "sSymbol";
        private const string DBColClientQty = "nClientCollateral";
        private const string DBColMemberQty = "nMemberCollateral";
        private const string DBColUpdatedBy = "nLastUpdatedBy";
        /// <summary>
        /// Only the EQ scrip bulk copy maps this column; the collateral staging table does not use
        /// it.
        /// </summary>
        private const string DBColISIN = "sISINCode";


        // CSV Headers
        private const string CSVColSymbol = "Symbol";
        /// <summary>
        /// The uploaded table must carry these headers exactly, since rows are read by column name
        /// and a DataRow lookup on a missing column throws.
        /// </summary>
        private const string CSVColClientQty = "Client Collateral Qty Limit";
        private const string CSVColMemberQty = "Member Collateral Qty Limit";
        #endregion

        /// <summary>
        /// Save the uploaded Collateral Settings data to database
        /// </summary>
        /// <param name="dtDetails">Collateral Settings data</param>
        /// <param name="objUser">Admin User</param>
        /// <returns></returns>
        public static GenericResponse SaveUploadedData(DataTable dtDetails, AdminUser objUser)
        {
            DataSet dsSaveUploadDetails = new DataSet();
            GenericResponse objRes = new GenericResponse();
            try
            {
                // Both result tables get the same Symbol and ErrorMessage columns so that Merge
                // can later append the database errors to the file errors.
                dtUploadResult = new DataTable();
                dtUploadResult.Columns.Add(new DataColumn(CSVColSymbol, typeof(string)));
                dtUploadResult.Columns.Add(new DataColumn("ErrorMessage", typeof(string)));
                dtUploadResultDB = new DataTable();
                dtUploadResultDB.Columns.Add(new DataColumn(CSVColSymbol, typeof(string)));
                dtUploadResultDB.Columns.Add(new DataColumn("ErrorMessage", typeof(string)));
                #region Insert data to DB
                string strEnteredBy = objUser.UserId;
                // The id ties the staged rows to this upload: user id, an underscore, then the
                // time to the second in ddMMyyyyHHmmss form (14 digits), so it changes at most
                // once per second for the same user.
                string strTransactionId = strEnteredBy + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");
                dsSaveUploadDetails = UploadCollateralSettingsUpload(objUser, dtDetails, strTransactionId, strEnteredBy);
                // When no row passes validation, the database is not called and an empty DataSet
                // comes back; this block is then skipped and Messages gets no error count.
                if (dsSaveUploadDetails != null && dsSaveUploadDetails.Tables.Count > 0)
                {
                    int iErrorRecordCount = 0;
                    if (dsSaveUploadDetails.Tables[0].Rows.Count > 0)
                        iErrorRecordCount = Convert.ToInt32(dsSaveUploadDetails.Tables[0].Rows[0]["ErrorRecords"].ToString());//Error records from Bulk process
                    int iErrorCount_File = dtUploadResult.Rows.Count;//Error records from file  
                    string sTotalErrorCount = Convert.ToString(iErrorRecordCount + iErrorCount_File);
                    objRes.Messages.Add(sTotalErrorCount);
                    string strErrorMessage = "";
                    // This reads a second table, so a result with only one table throws here and
                    // the upload is reported as failed.
                    if (dsSaveUploadDetails.Tables[1].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsSaveUploadDetails.Tables[1].Rows.Count; i++)
                        {
                            strErrorMessage = dsSaveUploadDetails.Tables[1].Rows[i]["ErrorMessage"].ToString();
                            if (strErrorMessage != "")
                            {
                                // Each database message is expected as symbol|text: the part
                                // before the first pipe goes to Symbol, the part after it goes to
                                // ErrorMessage, and any further pipe-separated parts are dropped.
                                string[] errorMessage = dsSaveUploadDetails.Tables[1].Rows[i]["ErrorMessage"].ToString().Split('|');
                                DataRow dr = dtUploadResultDB.NewRow();
                                dr[CSVColSymbol] = errorMessage[0];
                                dr["ErrorMessage"] = errorMessage[1];
                                dtUploadResultDB.Rows.Add(dr);
                            }
                        }
                        // The tables have no primary key, so Merge appends the database error rows
                        // after the file error rows instead of matching them.
                        dtUploadResult.Merge(dtUploadResultDB);
                    }


                }
                #endregion
                #region fill error messages to the DataSet
                // The stored procedure results are replaced by a new DataSet holding only the
                // combined error table, which is what callers get back.
                dsSaveUploadDetails = new DataSet();
                dsSaveUploadDetails.Tables.Add(dtUploadResult);
                objRes.ResponseDataset = dsSaveUploadDetails;
                #endregion

            }
            catch (Exception ex)
            {
                // Any failure, including one rethrown from the database steps, replaces Messages
                // with the single WA5 text, so no error count is reported.
                ErrorLog.WriteLog("CollateralSettingsUpload.cs", "SaveUploadedData", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                objRes.ResponseStatus = false;
                objRes.Messages = new List<string> { MsgManager.GetMsgCodeValue("WA5") };
            }
            return objRes;
        }

        /// <summary>
        /// it will validate and push data to DB
        /// </summary>
        /// <param name="objUser">Admin User</param>
        /// <param name="dtDetails">Collateral Settings data</param>
        /// <param name="strTransactionId">transactionID</param>
        /// <param name="strEnteredBy">Entered BY</param>
        /// <returns></returns>
        private static DataSet UploadCollateralSettingsUpload(AdminUser objUser, DataTable dtDetails, string strTransactionId, string strEnteredBy)
        {

            DataSet resultdataset = new DataSet();
            DataTable TargetDataTable = new DataTable();
            DataRow TargetDataRow = null;
            DataRow dr;
            string strErrorReport = string.Empty;
            // The staging rows have a fixed shape matching the destination table. The quantity
            // columns are typed int, so the validated strings assigned to them are converted, and
            // the nine-digit limit in validation keeps them within int range.
            TargetDataTable.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            TargetDataTable.Columns.Add(new DataColumn(DBColSymbol, typeof(string)));
            TargetDataTable.Columns.Add(new DataColumn(DBColClientQty, typeof(int)));
            TargetDataTable.Columns.Add(new DataColumn(DBColMemberQty, typeof(int)));
            TargetDataTable.Columns.Add(new DataColumn(DBColUpdatedBy, typeof(string)));
            // Validation sees TargetDataTable as it grows, so each row is checked for duplicates
            // only against the valid rows before it; with rows ABC, ABC the first is staged and
            // the second is rejected.
            for (int iTrack = 0, iCountRow = dtDetails.Rows.Count; iTrack < iCountRow; iTrack++)
            {
                dr = dtDetails.Rows[iTrack];
                strErrorReport = ValidateCollateralDetails(objUser, dr, TargetDataTable);
                // Any non-blank text from validation rejects the row; blank text means the row is
                // staged under this upload's transaction id and user.
                if (string.IsNullOrEmpty(strErrorReport.Trim()))
                {
                    TargetDataRow = TargetDataTable.NewRow();
                    TargetDataRow[DBColTransactionId] = strTransactionId;
                    TargetDataRow[DBColSymbol] = dr[CSVColSymbol];
                    TargetDataRow[DBColClientQty] = dr[CSVColClientQty];
                    TargetDataRow[DBColMemberQty] = dr[CSVColMemberQty];
                    TargetDataRow[DBColUpdatedBy] = strEnteredBy;
                    TargetDataTable.Rows.Add(TargetDataRow);
                }
                else
                {
                    DataRow drow = dtUploadResult.NewRow();
                    // The symbol for the error row is taken from the first column by position, not
                    // by the Symbol header.
                    drow[CSVColSymbol] = dr[0];
                    drow["ErrorMessage"] = strErrorReport;
                    dtUploadResult.Rows.Add(drow);
                }
            }

            // The database is touched only when at least one row passed; otherwise the empty
            // resultdataset is returned.
            if (TargetDataTable.Rows.Count > 0)
            {
                #region BulkCopy
                SqlBulkCopy objSqlBulk = new SqlBulkCopy(strWAconn);
                objSqlBulk.DestinationTableName = "dbo.tbl_BulkCollateralHoldquantity";
                objSqlBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColTransactionId, DBColTransactionId));
                objSqlBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColSymbol, DBColSymbol));
                objSqlBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColClientQty, DBColClientQty));//Quantity Limit
                objSqlBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColMemberQty, DBColMemberQty));
                objSqlBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColUpdatedBy, DBColUpdatedBy));
                // Zero removes the bulk copy time limit, and rows are sent to the server in
                // batches of 5000.
                objSqlBulk.BulkCopyTimeout = 0;
                objSqlBulk.BatchSize = 5000;
                // Closed in finally so the connection SqlBulkCopy opened from the string is
                // released even when the write throws; the exception still propagates to
                // SaveUploadedData.
                try { objSqlBulk.WriteToServer(TargetDataTable); }
                finally { objSqlBulk.Close(); }
                objSqlBulk = null;
                #endregion
                #region Call SP
                SqlConnection objSQLConn = null;
                SqlCommand objCommand = null;
                SqlDataAdapter objSQLAdap = null;
                try
                {
                    // The procedure is given the transaction id under which the rows were just
                    // staged, so it runs only after the bulk copy has finished.
                    string strSPName = "Exec stp_UploadBulkCollateralHoldquantity @TransactionId, @UserId";
                    objSQLConn = new SqlConnection(strWAconn);
                    objSQLConn.Open();
                    objCommand = new SqlCommand(strSPName, objSQLConn);
                    objCommand.Parameters.AddWithValue("@TransactionId", strTransactionId ?? string.Empty);
                    objCommand.Parameters.AddWithValue("@UserId", objUser.UserId ?? string.Empty);
                    objCommand.CommandTimeout = 0;
                    objCommand.ExecuteNonQuery();
                    // The same command and open connection are reused. Parameters are cleared
                    // because this call names @EnteredBy instead of @UserId. Its result sets fill
                    // resultdataset, which SaveUploadedData reads as table 0 for ErrorRecords and
                    // table 1 for messages.
                    strSPName = "Exec stp_GetCollateralHoldErrorLogs @TransactionId, @EnteredBy";
                    objCommand.CommandType = CommandType.Text;
                    objCommand.CommandText = strSPName;
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.AddWithValue("@TransactionId", strTransactionId ?? string.Empty);
                    objCommand.Parameters.AddWithValue("@EnteredBy", strEnteredBy ?? string.Empty);
                    objSQLAdap = new SqlDataAdapter(objCommand);
                    objSQLAdap.Fill(resultdataset);
                }
                catch (Exception ex)
                {
                    ErrorLog.WriteLog("CollateralSettingsUpload.cs", "UploadCollateralSettingsUpload", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    // Rethrown so the caller reports the upload as failed, not as file errors only.
                    throw;
                }
                finally
                {
                    if (objSQLAdap != null)
                        objSQLAdap.Dispose();
                    if (objSQLConn != null && objSQLConn.State != ConnectionState.Closed)
                    {
                        objSQLConn.Close();
                        objSQLConn.Dispose();
                    }//if 
                }//finally
                #endregion
            }
            return resultdataset;

        }

        /// <summary>
        /// Validate the Collateral Settings data before upload
        /// </summary>
        /// <param name="objUser">Admin User</param>
        /// <param name="drUploadDetails">each row data to validate</param>
        /// <param name="dtUploadDtls">Target Datatable</param>
        /// <returns></returns>
        private static string ValidateCollateralDetails(AdminUser objUser, DataRow drUploadDetails, DataTable dtUploadDtls)
        {
            // Recreated for every row, so the returned text holds only this row's errors; each
            // check appends independently, so one row can collect several messages.
            sbErrorReport = new StringBuilder(string.Empty);
            try
            {

                string strSymbol = drUploadDetails[CSVColSymbol].ToString().Trim();
                string strClientQty = drUploadDetails[CSVColClientQty].ToString().Trim();
                string strMemberQty = drUploadDetails[CSVColMemberQty].ToString().Trim();

                // A blank symbol gets only WA1008; the format and duplicate checks run only for a
                // non-blank symbol.
                if (strSymbol.Length == 0)
                {
                    sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1008"));
                }
                if (strSymbol != "")
                {
                    if (!GenericMethods.IsAlphaAndNumeric(strSymbol))
                    {
                        sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1009"));
                    }

                    if (dtUploadDtls.Rows.Count > 0)
                    {
                        // An exact, case-sensitive match of the trimmed symbol against the symbols
                        // already staged for this upload.
                        var duplicateRow = dtUploadDtls.AsEnumerable().Where(x => x.Field<string>(DBColSymbol) == strSymbol).FirstOrDefault();
                        if (duplicateRow != null)
                        {
                            sbErrorReport.Append("Duplicate symbol |");
                        }
                    }
                }
                if (strClientQty.Length == 0)
                {
                    sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1010"));
                }

                if (strClientQty != "")
                {
                    if (!GenericMethods.IsNumeric(strClientQty))
                    {
                        sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1011"));
                    }
                    if (GenericMethods.IsNumeric(strClientQty))
                    {
                        // The length is checked first, so Convert.ToInt64 only runs on at most
                        // nine characters. The accepted range is 1 to 999,999,999, so "0" and
                        // "1234567890" both get WA1012.
                        if (strClientQty.Length > 9 || Convert.ToInt64(strClientQty) < 1)
                        {
                            sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1012"));
                        }
                    }
                }

                if (strMemberQty.Length == 0)
                {
                    sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1013"));
                }

                if (strMemberQty != "")
                {
                    if (!GenericMethods.IsNumeric(strMemberQty))
                    {
                         sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1014"));
                    }
                    if (GenericMethods.IsNumeric(strMemberQty))
                    {
                        // Same range rule as the client quantity, reported with WA1015.
                        if (strMemberQty.Length > 9 || Convert.ToInt64(strMemberQty) < 1)
                        {
                             sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1015"));
                        }
                    }
                }

                // The client-versus-member comparison runs only when both values passed the
                // numeric and length checks; client 500 with member 300 adds WA1007, while equal
                // values pass.
                if (strMemberQty != "" && strClientQty != "" && GenericMethods.IsNumeric(strClientQty) && GenericMethods.IsNumeric(strMemberQty) && strMemberQty.Length <= 9 && strClientQty.Length <= 9)
                {
                    if (Convert.ToInt64(strClientQty) > Convert.ToInt64(strMemberQty))
                        sbErrorReport.Append(MsgManager.GetMsgCodeValue("WA1007"));

                }

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and whatever text was appended before
                // it is still returned.
                ErrorLog.WriteLog("CollateralSettingsUpload.cs", "ValidateCollateralDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            string strReport = Convert.ToString(sbErrorReport);
            return strReport;
        }

        public static GenericResponse UpdateDefaultProductSettings(string strProductId)
        {
            GenericResponse objRes = new GenericResponse();
            // The product id is the procedure's only parameter value; any exception is swallowed
            // as a null dataset, which maps to status false with the WA5 text.
            Database db = DatabaseFactory.CreateDatabase(strWAconn, true);
            try
            {
                objRes.ResponseDataset = db.ExecuteDataSet("stp_UpdateCollateralProductBenefit", strProductId);
            }
            catch (Exception ex)
            {
                objRes.ResponseDataset = null;
            }

            objRes.Messages = new List<string>();
            if (objRes.ResponseDataset == null)
            {
                objRes.ResponseStatus = false;
                objRes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objRes.ResponseStatus = true;
                objRes.Messages.Add("Default product for Collateral Benefit updated successfully");
            }
            return objRes;
        }

        public static GenericResponse SaveCollateralDetails(string strSymbol, string strClientLimit, string strMemberLimit, string strISIN, string strLoginUserId, int nAction)
        {
            GenericResponse objRes = new GenericResponse();
            objRes.Messages = new List<string>();
            Database db = DatabaseFactory.CreateDatabase(strWAconn, true);
            int nResult = -1;
            // The limits are converted before the try, so a non-numeric limit throws to the caller
            // instead of producing the error response.
            long nClientLimit = Convert.ToInt64(strClientLimit);
            long nMemberLimit = Convert.ToInt64(strMemberLimit);
            try
            {
                DataSet dsResult = db.ExecuteDataSet("stp_Update_Delete_CollateralHoldlimit", strSymbol, nClientLimit, nMemberLimit, strISIN, strLoginUserId, nAction);
                // The reply text comes from the second column of the first row; when the procedure
                // returns no rows, ResponseStatus is left as constructed and no message is added.
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    objRes.ResponseStatus = true;
                    string sMessage = dsResult.Tables[0].Rows[0][1].ToString();
                    objRes.Messages.Add(sMessage);
                }
            }
            catch (Exception ex)
            {
                objRes.ResponseStatus = false;
                // nResult is not changed after its initial -1, so a failure reports code -1.
                objRes.ResponseCode = nResult;
                objRes.Messages.Add("Error occured while saving");
            }
            return objRes;
        }

        public static GenericResponse GetCollateralDetails()
        {
            GenericResponse objRes = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strWAconn, true);
            try
            {
                objRes.ResponseDataset = db.ExecuteDataSet("stp_GetCollateralHoldlimitDetails");
            }
            catch (Exception ex)
            {
                objRes.ResponseDataset = null;
            }

            objRes.Messages = new List<string>();
            if (objRes.ResponseDataset == null)
            {
                objRes.ResponseStatus = false;
                objRes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objRes.ResponseStatus = true;
                // The first result set is exposed directly as ResponseObject, alongside the full
                // dataset in ResponseDataset.
                objRes.ResponseObject = objRes.ResponseDataset.Tables[0];
            }
            return objRes;
        }

        /// <summary>
        /// Same pattern as GetCollateralDetails, using stp_GetCollateralProduct.
        /// </summary>
        public static GenericResponse GetDefaultCollateralProduct()
        {
            GenericResponse objRes = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strWAconn, true);
            try
            {
                objRes.ResponseDataset = db.ExecuteDataSet("stp_GetCollateralProduct");
            }
            catch (Exception ex)
            {
                objRes.ResponseDataset = null;
            }

            objRes.Messages = new List<string>();
            if (objRes.ResponseDataset == null)
            {
                objRes.ResponseStatus = false;
                objRes.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objRes.ResponseStatus = true;
                objRes.ResponseObject = objRes.ResponseDataset.Tables[0];
            }
            return objRes;
        }

        public static GenericResponse SaveEQScripsDtls(DataTable dtEQScrips)
        {
            GenericResponse objRes = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strWAconn, true);
            try
            {
                // The procedure call and the bulk copy are separate operations, so a failure in
                // the copy does not undo the procedure call; the procedure's result set becomes
                // ResponseDataset.
                objRes.ResponseDataset = db.ExecuteDataSet("stp_DelBulkEQScripDtls");

                SqlBulkCopy objSqlBulk = new SqlBulkCopy(strWAconn);
                objSqlBulk.DestinationTableName = "dbo.tbl_BulkEQScripDetails";
                // Only sSymbol and sISINCode are mapped, so the incoming table must have columns
                // with exactly those names.
                objSqlBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColSymbol, DBColSymbol));
                objSqlBulk.ColumnMappings.Add(new SqlBulkCopyColumnMapping(DBColISIN, DBColISIN));
                objSqlBulk.BulkCopyTimeout = 0;
                objSqlBulk.BatchSize = 5000;
                try { objSqlBulk.WriteToServer(dtEQScrips); }
                finally { objSqlBulk.Close(); }
                objSqlBulk = null;
                objRes.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                // Failures here are neither logged nor given a message; only ResponseStatus
                // signals them.
                objRes.ResponseStatus = false;
            }
            
            return objRes;
        }

    }
}
