/*
 * Builds a one-row DataTable of user fields from a dynamic request and passes it to
 * MigrateODINUsers.MigrateSingleUserData, returning that call's Boolean result. String members
 * fall back to empty strings. The password, telephone number and email are stored as byte arrays
 * through GenericMethods helpers, and several columns get fixed values. Any exception while
 * building or migrating is logged and turns into false.
 */
using System;
using System.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public partial class UserDataFetcher
    {
        /// <summary>
        /// Because request is dynamic, each member access is bound at run time. A request lacking a
        /// member such as UserID throws, which the catch block turns into a false result.
        /// </summary>
        public static Boolean FillUserDataTable(dynamic request, string sTransactionId, string sPassword)
        {
            // Stays false unless MigrateSingleUserData is reached and returns true.
            Boolean bResult = false;
            try
            {
                // The column names and types are the row layout handed to MigrateSingleUserData,
                // so renaming or retyping one changes what that method receives.
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add(new DataColumn("cOperation", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sDealerCode", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sGroupCode", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sUserId", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sGroupId", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sPassword", typeof(string)));
                // This and the sTelephoneNo, sMobile and sEmail columns hold byte arrays, so they
                // get the output of GenericMethods helpers rather than raw text.
                dataTable.Columns.Add(new DataColumn("sODINPassword", typeof(byte[])));
                dataTable.Columns.Add(new DataColumn("sODINCategoryId", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sStatus", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sName", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sAddress1", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sAddress2", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sAddress3", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sCity", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sPin", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sFaxNo", typeof(string)));
                dataTable.Columns.Add(new DataColumn("nPasswordSendMode", typeof(int)));
                dataTable.Columns.Add(new DataColumn("sManagerId", typeof(string)));
                dataTable.Columns.Add(new DataColumn("nProcessed", typeof(int)));
                dataTable.Columns.Add(new DataColumn("sEnteredBy", typeof(string)));
                dataTable.Columns.Add(new DataColumn("dtEnteredDate", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sPanCard", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sTelephoneNo", typeof(byte[])));
                dataTable.Columns.Add(new DataColumn("sMobile", typeof(byte[])));
                dataTable.Columns.Add(new DataColumn("sEmail", typeof(byte[])));
                dataTable.Columns.Add(new DataColumn("sDOB", typeof(string)));
                dataTable.Columns.Add(new DataColumn("sTransactionId", typeof(string)));
                dataTable.Columns.Add(new DataColumn("nPOA", typeof(int)));
                dataTable.Columns.Add(new DataColumn("sState", typeof(string)));
                // Shared fallback for every byte-array column whose input is missing, so those
                // columns hold a compressed empty string rather than null.
                Byte[] byteBlank = GenericMethods.Compress(string.Empty);

                DataRow dataRow = null;
                dataRow = dataTable.NewRow();
                // Null members become empty strings so that the string columns never receive null
                // from the request; a missing POA flag leaves the integer column null.
                dataRow["sUserId"] = (request.UserID != null) ? request.UserID : string.Empty;
                dataRow["sGroupId"] = (request.GroupId != null) ? request.GroupId : string.Empty;
                dataRow["sDealerCode"] = (request.DealerCode != null) ? request.DealerCode : string.Empty;
                dataRow["sGroupCode"] = (request.GroupCode != null) ? request.GroupCode : string.Empty;
                dataRow["sODINCategoryId"] = (request.Category != null) ? request.Category : string.Empty;
                // Uses IsNullOrWhiteSpace rather than a null check, so a password of only spaces
                // also gets the blank bytes instead of being converted.
                dataRow["sODINPassword"] = (!string.IsNullOrWhiteSpace(sPassword)) ? GenericMethods.ConvertODINPwdToBytes(sPassword) : byteBlank;
                dataRow["sStatus"] = (request.Status != null) ? request.Status : string.Empty;
                dataRow["sName"] = (request.UserName != null) ? request.UserName : string.Empty;
                dataRow["sAddress1"] = (request.Address1 != null) ? request.Address1 : string.Empty;
                dataRow["sAddress2"] = (request.Address2 != null) ? request.Address2 : string.Empty;
                dataRow["sAddress3"] = (request.Address3 != null) ? request.Address3 : string.Empty;
                dataRow["sCity"] = (request.City != null) ? request.City : string.Empty;
                dataRow["sPin"] = (request.Pin != null) ? request.Pin : string.Empty;
                // Convert.ToString turns a non-string telephone value into text before
                // compression.
                dataRow["sTelephoneNo"] = (request.TelephoneNo != null) ? GenericMethods.Compress(Convert.ToString(request.TelephoneNo)) : byteBlank;
                // Always the blank value; the request's mobile number is not read.
                dataRow["sMobile"] = byteBlank;
                dataRow["sEmail"] = (request.Email != null) ? GenericMethods.Compress(Convert.ToString(request.Email)) : byteBlank;
                dataRow["sPanCard"] = (request.PAN != null) ? request.PAN : string.Empty;
                // Always empty; no date of birth is taken from the request.
                dataRow["sDOB"] = string.Empty;
                dataRow["sFaxNo"] = (request.FaxNo != null) ? request.FaxNo : string.Empty;
                dataRow["cOperation"] = (request.Operation != null) ? request.Operation : string.Empty;
                dataRow["sEnteredBy"] = (request.EnteredBy != null) ? request.EnteredBy : string.Empty;
                dataRow["sManagerId"] = (request.ManagerIP != null) ? request.ManagerIP : string.Empty;
                // Every row starts with both integer flags at 0, whatever the request holds.
                dataRow["nProcessed"] = 0;
                dataRow["nPasswordSendMode"] = 0;
                // Copied as given, with no empty-string fallback, so a null transaction id stays
                // null in the row.
                dataRow["sTransactionId"] = sTransactionId;
                dataRow["nPOA"] = (request.POAFlag != null) ? request.POAFlag : DBNull.Value;
                dataRow["sState"] = (request.sState != null) ? request.sState : string.Empty;
                dataTable.Rows.Add(dataRow);
                // Sets the new row's state to Unchanged instead of Added before the table is
                // handed on.
                dataTable.AcceptChanges();

                // Exactly one row has just been added, so whenever no exception occurred this test
                // passes and the migration call runs.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    bResult = MigrateODINUsers.MigrateSingleUserData(dataTable);
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                // The file name passed to the log differs from this file's path.
                // GenericConfigManager.EXCEPTION_STACKTRACE_STATUS is passed straight to WriteLog.
                ErrorLog.WriteLog("UserDataFetcher.cs", "FillUserDataTable", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            // The result is true only when the migration call itself returned true.
            return bResult;
        }

    }
}
