/*
 * Models an admin-database user and bulk-saves uploaded retail users. The constructor reads one
 * user's row by id and group. SaveUploadedData first decides whether the whole file is unusable,
 * because of an unknown upload type or missing required columns. Otherwise it checks each row
 * against the cached branch list, the admin's mapped branches, product mask and special PANs, and
 * the ClientIds and PANs seen earlier in the file. Rows that pass are saved one at a time through
 * a stored procedure, and a new user may be mailed a generated password. Refused rows are copied,
 * with their reasons, into the error table returned with the counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.UserBL
{
    /// <summary>
    /// A user of the admin database (tbl_WAUserMaster): an admin such as the built-in CHIEF, or a
    /// retail user, and the bulk upload that saves retail users.
    /// </summary>
    public class User
    {
        // The columns of an extended retail user upload; Mobile and Products may be left out.
        private const string CSVColClientId = "ClientId";
        private const string CSVColClientName = "ClientName";
        private const string CSVColEmail = "Email";
        private const string CSVColMobile = "Mobile";
        private const string CSVColPAN = "PAN";
        private const string CSVColBranchId = "BranchId";
        private const string CSVColProducts = "Products";
        private const string ErrColReason = "Reason";

        /// <summary>
        /// Mobile and Products are not listed, so a file without them adds nothing to dtMismatch.
        /// </summary>
        private static readonly string[] arrRequiredColumns = { CSVColClientId, CSVColClientName, CSVColEmail, CSVColPAN, CSVColBranchId };

        public User()
        {
        }

        /// <summary>
        /// Loads the user with stp_WAGetUserDetails; an empty group id matches any group. An
        /// unknown user leaves the properties empty.
        /// </summary>
        public User(string strUserId, string strGroupId)
        {
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsUser = objDB.ExecuteDataSet("stp_WAGetUserDetails", strUserId, strGroupId);
                // Only the first row is read; with no table or no rows, UserUniqueId stays 0 and
                // the strings stay null.
                if (dsUser.Tables.Count > 0 && dsUser.Tables[0].Rows.Count > 0)
                {
                    DataRow drUser = dsUser.Tables[0].Rows[0];
                    UserUniqueId = Convert.ToInt32(drUser["nUserUniqueId"]);
                    UserId = Convert.ToString(drUser["sUserId"]);
                    GroupId = Convert.ToString(drUser["sGroupId"]);
                    ProductsAllowed = Convert.ToString(drUser["sProductsAllowed"]);
                }
            }
            catch (Exception ex)
            {
                // A failed read is only logged, so the caller gets an object that looks like an
                // unknown user.
                ErrorLog.WriteLog("User.cs", "User", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }

        public int UserUniqueId { get; set; }
        public string GroupId { get; set; }
        public string ProductsAllowed { get; set; }
        public string UserId { get; set; }

        /// <summary>
        /// Checks each uploaded row and saves the good ones as retail users of the admin's group
        /// (stp_WASaveExtendedRetailUser). Upload type "1" is the extended retail user upload; any
        /// other type refuses every row. dtMismatch gets one row (ColumnName) per required column
        /// the upload lacks. A row with no Products gets strDefaultProducts. bUpdateExisting
        /// updates a retail user of the same group that already has the ClientId instead of
        /// refusing the row; bMapBranch maps each saved user to its branch. A new user gets a
        /// generated password, stored encrypted, and with chSendPassword 'Y' mailed to the user.
        /// ResponseDataset.Tables[0] holds the refused rows, their columns plus Reason;
        /// ResponseStatus is true when no row was refused.
        /// </summary>
        public GenericResponse SaveUploadedData(string strUploadType, DataTable dtDetails, AdminUser objAdminUser, DataTable dtMismatch,
                                                string strDefaultProducts, bool bUpdateExisting, bool bMapBranch, char chSendPassword)
        {
            GenericResponse objResponse = new GenericResponse();
            // Every uploaded column becomes a string column, so a refused row can be shown as
            // uploaded whatever its original type.
            DataTable dtErrors = new DataTable("UploadErrors");
            foreach (DataColumn dcDetail in dtDetails.Columns)
                dtErrors.Columns.Add(dcDetail.ColumnName, typeof(string));
            // ClientId is added even when the upload lacks it, so the error table always has that
            // column.
            if (!dtErrors.Columns.Contains(CSVColClientId))
                dtErrors.Columns.Add(CSVColClientId, typeof(string));
            dtErrors.Columns.Add(ErrColReason, typeof(string));

            // Rows the caller already put in dtMismatch also count as mismatches, because the file
            // check below looks only at its row count.
            if (!dtMismatch.Columns.Contains("ColumnName"))
                dtMismatch.Columns.Add("ColumnName", typeof(string));
            foreach (string strColumn in arrRequiredColumns.Where(c => !dtDetails.Columns.Contains(c)))
                dtMismatch.Rows.Add(strColumn);

            // When set, this file-level reason refuses every row and nothing is checked or saved;
            // for example, upload type "2" gives each row "Upload type 2 is not known".
            string strFileReason = string.Empty;
            if (strUploadType != "1")
                strFileReason = "Upload type " + strUploadType + " is not known";
            else if (dtMismatch.Rows.Count > 0)
                strFileReason = "The file has no " + string.Join(", ", dtMismatch.Rows.Cast<DataRow>().Select(r => r["ColumnName"])) + " column";

            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // The sBranchId values of this cached dataset are the branches that exist; a null
            // cache leaves the set empty, so every row fails the branch check.
            DataSet dsBranches = AdminMaster.GetMasterCache(14);
            HashSet<string> setBranches = new HashSet<string>(dsBranches == null ? Enumerable.Empty<string>()
                : dsBranches.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToString(r["sBranchId"]).ToUpperInvariant()));
            // Both sets are upper-cased to match strBranchId. An admin with no mapped branches
            // leaves setMapped empty, which the branch check treats as no restriction.
            HashSet<string> setMapped = new HashSet<string>(objAdminUser.MappedBranches == null ? Enumerable.Empty<string>()
                : objAdminUser.MappedBranches.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["sBranchId"]).ToUpperInvariant()));
            // ClientIds match regardless of case; PANs are upper-cased before they are added, so
            // ordinal matching is enough for them.
            HashSet<string> setClientIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> setPANs = new HashSet<string>();
            int nSaved = 0;

            foreach (DataRow drDetail in dtDetails.Rows)
            {
                List<string> lstReasons = new List<string>();
                if (strFileReason != string.Empty)
                {
                    lstReasons.Add(strFileReason);
                }
                else
                {
                    string strClientId = Value(drDetail, CSVColClientId);
                    // Value trims and gives "" for a missing column, so absent optional columns
                    // read as empty.
                    string strPAN = Value(drDetail, CSVColPAN).ToUpperInvariant();
                    string strBranchId = Value(drDetail, CSVColBranchId).ToUpperInvariant();
                    string strProducts = Value(drDetail, CSVColProducts);
                    // The default replaces only an empty value; an invalid one such as "12" is
                    // kept and then refused by ProductsWithin.
                    if (strProducts == string.Empty) strProducts = strDefaultProducts;
                    // SpecialPANs is filled with upper-cased values, matching strPAN; a special
                    // PAN may repeat within the file.
                    bool bSpecialPAN = objAdminUser.SpecialPANs != null && objAdminUser.SpecialPANs.Contains(strPAN);

                    // The ClientId is recorded even if the row fails later, so a later row with
                    // the same id is refused as a repeat.
                    if (strClientId == string.Empty) lstReasons.Add("ClientId is empty");
                    else if (!setClientIds.Add(strClientId)) lstReasons.Add("ClientId repeats in the file");
                    if (Value(drDetail, CSVColClientName) == string.Empty) lstReasons.Add("ClientName is empty");
                    if (!Regex.IsMatch(Value(drDetail, CSVColEmail), @"^[^@\s,;]+@[^@\s,;]+\.[^@\s,;]+$")) lstReasons.Add("Email is not valid");
                    // Checked after upper-casing, so "abcde1234f" passes as "ABCDE1234F". The
                    // repeat check runs only for a PAN of valid form, and it records a special PAN
                    // too.
                    if (!Regex.IsMatch(strPAN, "^[A-Z]{5}[0-9]{4}[A-Z]$")) lstReasons.Add("PAN is not valid");
                    else if (!setPANs.Add(strPAN) && !bSpecialPAN) lstReasons.Add("PAN repeats in the file");
                    if (!setBranches.Contains(strBranchId)) lstReasons.Add("Branch " + strBranchId + " does not exist");
                    else if (setMapped.Count > 0 && !setMapped.Contains(strBranchId)) lstReasons.Add("Branch " + strBranchId + " is not mapped to " + objAdminUser.UserId);
                    if (!ProductsWithin(strProducts, objAdminUser.ProductsAllowed)) lstReasons.Add("Products " + strProducts + " exceed those of " + objAdminUser.UserId);

                    if (lstReasons.Count == 0)
                    {
                        try
                        {
                            // A password is generated and encrypted for each save attempt, but it
                            // is mailed only when the result is 1.
                            string strPassword = GeneratePassword();
                            DataSet dsResult = objDB.ExecuteDataSet("stp_WASaveExtendedRetailUser", strClientId, Value(drDetail, CSVColClientName),
                                objAdminUser.GroupId, Value(drDetail, CSVColEmail), Value(drDetail, CSVColMobile), strPAN, bSpecialPAN,
                                strBranchId, bMapBranch, strProducts, GenericMethods.EncryptPassword(strPassword), bUpdateExisting,
                                objAdminUser.UserId, objAdminUser.UserUniqueId);
                            // The first cell of the first result table is the outcome: 3 or 4
                            // refuses the row, 1 with chSendPassword 'Y' mails the password, and
                            // any other value counts as saved.
                            int nResult = Convert.ToInt32(dsResult.Tables[0].Rows[0][0]);
                            if (nResult == 3) lstReasons.Add("ClientId already exists");
                            else if (nResult == 4) lstReasons.Add("PAN belongs to another user");
                            else if (nResult == 1 && chSendPassword == 'Y') SendPassword(objDB, strClientId, Value(drDetail, CSVColEmail), strPassword);
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.WriteLog("User.cs", "SaveUploadedData", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                            // A failed save refuses only this row; the loop goes on with the next
                            // one.
                            lstReasons.Add("Could not be saved");
                        }
                    }
                }

                if (lstReasons.Count == 0)
                {
                    // Every row without reasons is counted, including save results other than 1.
                    nSaved++;
                    continue;
                }
                DataRow drError = dtErrors.NewRow();
                // Only the uploaded columns are copied, so an added ClientId column stays empty
                // when the upload had none.
                foreach (DataColumn dcDetail in dtDetails.Columns)
                    drError[dcDetail.ColumnName] = Convert.ToString(drDetail[dcDetail]);
                drError[ErrColReason] = string.Join("; ", lstReasons);
                dtErrors.Rows.Add(drError);
            }

            objResponse.ResponseDataset = new DataSet();
            objResponse.ResponseDataset.Tables.Add(dtErrors);
            objResponse.SucessRecords = nSaved;
            objResponse.FailedRecords = dtErrors.Rows.Count;
            // A single refused row makes the status false, even when other rows were saved.
            objResponse.ResponseStatus = dtErrors.Rows.Count == 0;
            objResponse.Messages.Add(nSaved + " saved, " + dtErrors.Rows.Count + " refused");
            return objResponse;
        }

        private static string Value(DataRow drDetail, string strColumn)
        {
            // Convert.ToString turns DBNull into "", so null cells and missing columns both read
            // as empty.
            return drDetail.Table.Columns.Contains(strColumn) ? Convert.ToString(drDetail[strColumn]).Trim() : string.Empty;
        }

        /// <summary>
        /// True when strProducts is a string of '0' and '1' that sets no product the admin lacks.
        /// </summary>
        private static bool ProductsWithin(string strProducts, string strAllowed)
        {
            // An empty mask, or one with any character other than '0' or '1', is refused.
            if (string.IsNullOrEmpty(strProducts) || strProducts.Any(c => c != '0' && c != '1'))
                return false;
            // Only a '1' is checked, position by position. With allowed "1", "10" passes because
            // its '0' needs no right, but "01" fails because position 1 lies past the allowed
            // mask. A null strAllowed refuses any '1'.
            for (int i = 0; i < strProducts.Length; i++)
                if (strProducts[i] == '1' && (strAllowed == null || i >= strAllowed.Length || strAllowed[i] != '1'))
                    return false;
            return true;
        }

        private static string GeneratePassword()
        {
            // 56 characters that leave out I, O, l, o, 0 and 1; each of the ten random bytes picks
            // one of them by remainder.
            const string strChars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789";
            byte[] arrRandom = new byte[10];
            using (RandomNumberGenerator objRandom = RandomNumberGenerator.Create())
                objRandom.GetBytes(arrRandom);
            return new string(arrRandom.Select(b => strChars[b % strChars.Length]).ToArray());
        }

        /// <summary>
        /// Mails a new user the login id and password; once the mail is sent the user is marked
        /// (cPwdSent 'Y', stp_WASetUserPasswordSent).
        /// </summary>
        private static void SendPassword(Database objDB, string strUserId, string strEmail, string strPassword)
        {
            // Id and password are HTML-encoded before they go into the markup of the body.
            string strBody = "<p>Your login id is <b>" + System.Net.WebUtility.HtmlEncode(strUserId) + "</b> and your password is <b>"
                + System.Net.WebUtility.HtmlEncode(strPassword) + "</b>. Please change it when you first log in.</p>";
            // Only a send that returns true marks the user; a false result leaves the user
            // unmarked, with no error raised here.
            if (GenericMethods.SendMailToUser(GenericConfigManager.SMTP_RESETPASSMAIL_FROM, new List<string> { strEmail }, new List<string>(),
                    "Your login details", strBody, new List<string>(), true, "", "", ""))
                objDB.ExecuteNonQuery("stp_WASetUserPasswordSent", strUserId);
        }
    }
}
