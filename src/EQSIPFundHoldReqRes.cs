/*
 * Places fund hold requests with a bank for due equity SIP entries, then turns the bank's replies
 * into fund allocations, limit updates and an emailed failure report. ProcessFundHoldRequests
 * checks the bank link and loads one manager's database settings and the gateway's product and
 * periodicity settings. It then writes and sends a hold request for each eligible entry and
 * returns an EQSIPFundHoldScrip for each one sent. ProcessFundHoldResponses takes that list,
 * matches each entry to its reply by transaction reference within the batch, records the reply,
 * and allocates or rolls back funds. It bulk-copies one summary row per answered entry and mails
 * the failures, using template text read by GetFundHoldEmailContentFromTemplate. The returned list
 * carries the batch id, reference number and manager connection string from the first step to the
 * second.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MSMQHandler;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Holds only static methods and no fields. Data moves between the steps through arguments, the
    /// returned list and the databases.
    /// </summary>
    public class EQSIPFundHoldReqRes
    {
        /// <summary>
        /// Returns an empty list when the link check fails, the input is empty, a setting is
        /// missing or anything throws, because every failure is logged and swallowed.
        /// SIPListMgrWise should hold entries of the one manager named by strManagerIPToProcess.
        /// The dictionary gets only that key, so an entry with another ManagerIP makes the lookup
        /// throw. The outer catch then ends the run and returns only the entries sent before it.
        /// </summary>
        public static List<EQSIPFundHoldScrip> ProcessFundHoldRequests(string strManagerIPToProcess, List<EQSIPScrip> SIPListMgrWise, DataTable dtMiscConfigSettingsDetails, string strBankId, string strEQSIPFundHoldBatchId, int intOrderPriceType)
        {
            // Gets one entry per request actually sent. It is both the return value and the input
            // ProcessFundHoldResponses expects.
            List<EQSIPFundHoldScrip> lstSIPFundHoldScrip = new List<EQSIPFundHoldScrip>();
            // Maps a manager IP to a three-item list: [0] the manager version, [1] "ON" or "OFF",
            // and [2] the connection string for that manager's database.
            Dictionary<string, List<string>> dictManagervMapping = new Dictionary<string, List<string>>();
            try
            {
                // Element [0] is "true" only when the stored check reported success, and element
                // [1] holds the error text logged in the final else branch. The check always uses
                // the hard-coded bank id, whatever strBankId holds.
                string[] BOBTcpConnStatus = CheckBOBTCPConnection("BOB");
                if (BOBTcpConnStatus[0] == "true")
                {
                    if (SIPListMgrWise.Count > 0)
                    {
                        #region Get the Odin Manager DB details

                        // Active manager settings come from the admin database. A missing result
                        // leaves an empty table, so the lookup below finds no row and the manager
                        // is treated as OFF.
                        Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                        DataSet dsAdminOMSettings = db.ExecuteDataSet("stp_WAGetActiveOMSettings");
                        DataTable dtAdminOMSettingsTable = new DataTable();
                        if (dsAdminOMSettings != null && dsAdminOMSettings.Tables.Count > 0)
                            dtAdminOMSettingsTable = dsAdminOMSettings.Tables[0];

                        // Only the first row whose sManagerIP matches exactly, case and spacing
                        // included, is used.
                        DataRow Result = dtAdminOMSettingsTable.AsEnumerable().Where(Scrp => Scrp.Field<string>("sManagerIP") == strManagerIPToProcess).FirstOrDefault();

                        if (Result != null)
                        {
                            // The connection string for the manager's own database is built from
                            // this row's server, database name, login and decrypted password. It
                            // is stored in the dictionary and copied into every result, so the
                            // response step writes to the same database.
                            string strDecryptedPassword= CommonMethods.Decrypting(Convert.ToString(Result["sDBPassword"]));
                            string stODINDBConn = "Server=" + Convert.ToString(Result["sDBIP"]) + ";DataBase=" + Convert.ToString(Result["sDBName"])
                                                    + ";Uid=" + Convert.ToString(Result["sDBLoginId"]) + ";Pwd=" + strDecryptedPassword;

                            Database odindb = DatabaseFactory.CreateDatabase(stODINDBConn);
                            // The version is read from the manager database itself, and a null
                            // result falls back to the fixed default below. The version later
                            // selects the periodicity rows and is passed with the bank request.
                            object objManagerVerOutput = odindb.ExecuteScalar("stp_GetUserManagerVersion");
                            string strManagerVersion = "10.0.0.5";
                            if (objManagerVerOutput != null)
                                strManagerVersion = Convert.ToString(objManagerVerOutput).Trim();

                            string strManagerStatus = Convert.ToString(Result["sStatus"]);
                            // A stored status of "0", after trimming, maps to ON. Any other value,
                            // including empty or null, maps to OFF, and OFF makes every entry skip
                            // its hold request.
                            if (!string.IsNullOrEmpty(strManagerStatus) && strManagerStatus.Trim() == "0")
                                strManagerStatus = "ON";
                            else
                                strManagerStatus = "OFF";
                            ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Odin Manager IP - " + Convert.ToString(Result["sManagerIP"]) + " : Odin Manager Version - " + strManagerVersion + " : Status - " + strManagerStatus);

                            if (!dictManagervMapping.ContainsKey(strManagerIPToProcess))
                                dictManagervMapping.Add(strManagerIPToProcess, new List<string>() { strManagerVersion, strManagerStatus, stODINDBConn });
                        }
                        else
                        {
                            ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Odin Manager IP - " + strManagerIPToProcess + " : Odin Manager Version - " + string.Empty + " : Status - OFF");
                            // With no matching settings row, the entry gets an empty version, OFF
                            // and an empty connection string, so each entry in the loop is logged
                            // as skipped.
                            if (!dictManagervMapping.ContainsKey(strManagerIPToProcess))
                                dictManagervMapping.Add(strManagerIPToProcess, new List<string>() { "", "OFF", "" });
                        }

                        #endregion

                        string strProductId = string.Empty;
                        // Only the first row's sDefaultProductId is read. A null table, no rows,
                        // an empty value or "0" stops the run before any bank call.
                        strProductId = (dtMiscConfigSettingsDetails != null && dtMiscConfigSettingsDetails.Rows.Count > 0) ? Convert.ToString(dtMiscConfigSettingsDetails.Rows[0]["sDefaultProductId"]) : string.Empty;
                        if (!string.IsNullOrEmpty(strProductId) && strProductId != "0")
                        {
                            string strXplazaConnStr = string.Empty;
                            if (ConfigManager.XPLAZA_ACTIVE_STATUS.ToUpper().Equals("ON"))
                                strXplazaConnStr = string.Empty;

                            Database pgdb = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                            // The code reads two tables from this result: the bank-product mapping
                            // first and the periodicity mapping second, each periodicity row
                            // tagged with a version number.
                            DataSet dsPGFundTransferSettings = pgdb.ExecuteDataSet("stp_PGGetFundTransferRelatedSettings", strBankId, strProductId, strXplazaConnStr, "");
                            if (dsPGFundTransferSettings != null && dsPGFundTransferSettings.Tables.Count > 0)
                            {
                                DataTable dtBankProductMapping = dsPGFundTransferSettings.Tables[0];
                                DataTable dtPeriodicityMapping = dsPGFundTransferSettings.Tables[1];
                                if (dtBankProductMapping != null && dtBankProductMapping.Rows.Count > 0)
                                {
                                    // Only the first mapping row's merchant id is used, for every
                                    // entry in the batch.
                                    string strMerchantId = Convert.ToString(dtBankProductMapping.Rows[0]["sMerchantId"]);
                                    if (dtPeriodicityMapping != null && dtPeriodicityMapping.Rows.Count > 0)
                                    {
                                        // A single request sender is created once and used for
                                        // every entry in the loop.
                                        BOBPGRequest objBOBPGRequest = new BOBPGRequest();
                                        foreach (EQSIPScrip EQSIPScrip in SIPListMgrWise)
                                        {
                                            // Entries not flagged for auto hold, or already failed
                                            // in validation, are only logged. Nothing follows this
                                            // if/else in the loop body, so they are simply passed
                                            // over.
                                            if (EQSIPScrip.AutoFundHoldFlag && !EQSIPScrip.IsValidationFailed)
                                            {
                                                // Index [1] is the ON/OFF status stored above. OFF
                                                // skips the entry with a log line.
                                                if (dictManagervMapping[EQSIPScrip.ManagerIP][1] == "ON")
                                                {
                                                    // With price type MKT the order is valued at the
                                                    // market price, not the stored order price. The zero
                                                    // check below then applies to whichever price was
                                                    // chosen.
                                                    if (intOrderPriceType == (int)OrderPriceType.MKT)
                                                        EQSIPScrip.OrderPrice = EQSIPScrip.MarketPrice;

                                                    // A zero quantity or price, checked after the MKT
                                                    // substitution, is skipped before any row is written
                                                    // to the gateway database.
                                                    if (EQSIPScrip.Quantity == 0 || EQSIPScrip.OrderPrice == 0)
                                                    {
                                                        ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Fund Hold Request not sent for SIP Id - " + EQSIPScrip.SIPId + ", as the either Quantity/Price is 0 or invalid");
                                                        continue;
                                                    }

                                                    String strManagerVersion = dictManagervMapping[EQSIPScrip.ManagerIP][0];
                                                    // This day/month/year timestamp goes into the bank
                                                    // request and the result entry. The response step
                                                    // stamps its own summary rows with a different,
                                                    // month-name format.
                                                    string strTransactionDateTime = DateTime.Now.ToString("dd'/'MM'/'yyyy HH:mm:ss");
                                                    // The product is divided by 100 here and multiplied
                                                    // by 100 again when sent to the bank and when funds
                                                    // are allocated. Example: OrderPrice 25050 and
                                                    // Quantity 4 give 100200 / 100 = 1002.0 here, and
                                                    // 100200 is passed to the bank.
                                                    double dblAmount = Convert.ToDouble(EQSIPScrip.OrderPrice) * Convert.ToDouble(EQSIPScrip.Quantity) / 100;

                                                    // Only periodicity rows whose sVersionNumber equals
                                                    // the manager version are used. If none match (the
                                                    // manager entry was stored with an empty version, or
                                                    // the fallback version has no rows), no hold is sent.
                                                    List<DataRow> lstPeriodicityRows = dtPeriodicityMapping.AsEnumerable().Where(Scrp => Scrp.Field<string>("sVersionNumber") == strManagerVersion).ToList();
                                                    if (lstPeriodicityRows != null && lstPeriodicityRows.Count > 0)
                                                    {
                                                        // Builds two forms of the same ids: an XML fragment
                                                        // for the bank request and a comma list kept in the
                                                        // result. Example: ids 1 and 3 give
                                                        // <Periodicity><PId Id='1' /><PId Id='3'
                                                        // /></Periodicity> and "1,3". The response step
                                                        // splits that list back into ids.
                                                        string strPeriodicityNode = "<Periodicity>";
                                                        string strPeriodicityList = String.Empty;
                                                        for (int intIndex = 0; intIndex < lstPeriodicityRows.Count; intIndex++)
                                                        {
                                                            strPeriodicityNode += "<PId Id='" + Convert.ToString(lstPeriodicityRows[intIndex]["nPGPeriodicityId"]) + "' />";
                                                            strPeriodicityList += Convert.ToString(lstPeriodicityRows[intIndex]["nPGPeriodicityId"]) + ",";
                                                        }
                                                        strPeriodicityNode += "</Periodicity>";
                                                        // The loop adds a comma after every id, and Remove
                                                        // from the last comma to the end drops the trailing
                                                        // one.
                                                        if (!string.IsNullOrEmpty(strPeriodicityList))
                                                            strPeriodicityList = strPeriodicityList.Remove(strPeriodicityList.LastIndexOf(','));

                                                        // Writes the hold request row to the gateway
                                                        // database and returns its id. That id becomes the
                                                        // transaction reference linking the bank send, the
                                                        // bank reply and every later allocation row. The
                                                        // insert runs before the bank id check below, so the
                                                        // row is written whatever strBankId holds.
                                                        object objPGId = pgdb.ExecuteScalar("stp_PGInsertBankRequest", "EPI", "P", 0, strMerchantId, EQSIPScrip.ClientId, EQSIPScrip.BankAccountNo, "", "", "HOLD", dblAmount, 0, "INR", "N", "N",
                                                            strBankId, strTransactionDateTime, "eSIP", EQSIPScrip.ManagerIP, strProductId, EQSIPScrip.GroupId, "", "", "31/12/2099", "", "", null, EQSIPScrip.IsWebRetailUser, strManagerVersion, "", true, strPeriodicityNode, "", "EQSERVICE");
                                                        string strPGTransactionRefNo = Convert.ToString(objPGId);

                                                        // Only the hard-coded bank id gets the request sent
                                                        // and an entry in the returned list. Any other bank
                                                        // id is logged and the entry is skipped.
                                                        if (strBankId == "BOB")
                                                        {
                                                            try
                                                            {
                                                                int intMode = 2;
                                                                // The amount is scaled back up by 100, so 1002.0
                                                                // becomes 100200. strEQSIPFundHoldBatchId is the key
                                                                // the response step uses to fetch replies, so both
                                                                // steps must receive the same batch id.
                                                                objBOBPGRequest.SendDataToBOBAndUpdatedinDB(strBankId, strPGTransactionRefNo, EQSIPScrip.ClientId, EQSIPScrip.GroupId, intMode, EQSIPScrip.BankAccountNo,
                                                                    (dblAmount * 100), 0, false, "P", "EQSERVICE", strEQSIPFundHoldBatchId);
                                                                // Each successful send waits one second before the
                                                                // next entry, so n sends take at least n seconds.
                                                                System.Threading.Thread.Sleep(1000);

                                                                // The result entry is built only when the send
                                                                // returned without throwing. A thrown send is logged
                                                                // by the catch below and leaves no entry, so the
                                                                // response step never looks for it.
                                                                EQSIPFundHoldScrip EQSIPFundHoldScrip = new EQSIPFundHoldScrip();
                                                                EQSIPFundHoldScrip.RecordNo = EQSIPScrip.RecordNo;
                                                                EQSIPFundHoldScrip.ClientId = EQSIPScrip.ClientId;
                                                                EQSIPFundHoldScrip.GroupId = EQSIPScrip.GroupId;
                                                                EQSIPFundHoldScrip.Amount = dblAmount;
                                                                EQSIPFundHoldScrip.ProductId = strProductId;
                                                                EQSIPFundHoldScrip.Periodicity = strPeriodicityList;
                                                                EQSIPFundHoldScrip.DateTime = strTransactionDateTime;
                                                                EQSIPFundHoldScrip.BankId = strBankId;
                                                                EQSIPFundHoldScrip.BankAccountNo = EQSIPScrip.BankAccountNo;
                                                                EQSIPFundHoldScrip.MerchantId = strMerchantId;
                                                                EQSIPFundHoldScrip.PGTransactionRefNo = strPGTransactionRefNo;
                                                                EQSIPFundHoldScrip.ManagerIP = EQSIPScrip.ManagerIP;
                                                                EQSIPFundHoldScrip.ManagerVersion = strManagerVersion;
                                                                // Copies the manager connection string, so the
                                                                // response step can write allocation rows to that
                                                                // manager database without reloading settings.
                                                                EQSIPFundHoldScrip.ODINDBConn = dictManagervMapping[EQSIPScrip.ManagerIP][2];
                                                                EQSIPFundHoldScrip.IsODINUser = EQSIPScrip.IsODINUser;
                                                                EQSIPFundHoldScrip.BatchId = strEQSIPFundHoldBatchId;
                                                                EQSIPFundHoldScrip.SIPId = EQSIPScrip.SIPId;
                                                                EQSIPFundHoldScrip.Symbol = EQSIPScrip.Symbol;

                                                                lstSIPFundHoldScrip.Add(EQSIPFundHoldScrip);
                                                            }
                                                            catch (Exception Ex)
                                                            {
                                                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", Ex.ToString());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Fund Hold Request not supported for banks other than BOB");
                                                            continue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when no periodicity row carries the
                                                        // manager's version. Only this entry is skipped, and
                                                        // the loop continues.
                                                        ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Periodicity Mapping is blank or null, hence cannot send the Fund Hold Request to the bank");
                                                    }
                                                }
                                                else
                                                {
                                                    ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Fund Hold Request not sent for SIP Id - " + EQSIPScrip.SIPId + ", as the Odin Manager Status is OFF i.e Inactive");
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Fund Hold Request not sent for SIP Id - " + EQSIPScrip.SIPId + ", as the record is already processed or doesnot match the fund hold request criteria");
                                            }
                                        }

                                    }
                                    else
                                    {
                                        ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Periodicity Mapping is blank or null, hence cannot send the Fund Hold Request to the bank");
                                    }
                                }
                                else
                                {
                                    ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Bank Product Mapping is blank or null, hence cannot send the Fund Hold Request to the bank");
                                }
                            }
                            else
                            {
                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Fund Transfer related settings is blank or null, hence cannot send the Fund Hold Request to the bank");
                            }
                        }
                        else
                        {
                            ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "Default Product Id for Fund Hold is blank or not set, hence cannot send the Fund Hold Request to the bank");
                        }
                    }
                    else
                    {
                        ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "No scrips found for this particular ODIN Manager IP");
                    }
                }
                else
                {
                    ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", "BOB Connection Error - " + BOBTcpConnStatus[1]);
                }

            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldRequests", Ex.ToString());
            }
            return lstSIPFundHoldScrip;
        }

        /// <summary>
        /// Reads the bank link status from the gateway database and returns three strings: [0]
        /// "true" or "false", [1] an error description and [2] a message mode. The defaults below
        /// stand when the result has no tables. Any exception, including an empty first table with
        /// no Rows[0], is logged and leaves [0] as "false".
        /// </summary>
        private static string[] CheckBOBTCPConnection(string strPGBankId)
        {
            string[] status = new string[3];
            try
            {
                status[0] = "false";
                status[1] = "Error occurred, kindly try after some time";
                status[2] = "1";

                DataSet dsStatus = new DataSet();
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                dsStatus = db.ExecuteDataSet("stp_PGBOBCheckTCPConnection", strPGBankId);
                if (dsStatus != null && dsStatus.Tables.Count > 0)
                {
                    // Only bStatus decides [0]. sErrorDesc and nMessageMode are copied whatever
                    // the status is, so [1] can hold stored text even on success.
                    if (Convert.ToBoolean(dsStatus.Tables[0].Rows[0]["bStatus"]))
                        status[0] = "true";

                    status[1] = Convert.ToString(dsStatus.Tables[0].Rows[0]["sErrorDesc"]);
                    status[2] = Convert.ToString(dsStatus.Tables[0].Rows[0]["nMessageMode"]);
                }
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "CheckBOBTCPConnection", Ex.ToString());
                status[0] = "false";
            }
            return status;
        }

        /// <summary>
        /// Returns true once the reply lookup yields tables and the loop finishes, even if the
        /// report mail fails. Returns false on an empty list, on no tables, or when anything
        /// throws, which also stops the remaining entries. All entries are assumed to share one
        /// batch, since only the first entry's BatchId is used for the lookup.
        /// </summary>
        public static bool ProcessFundHoldResponses(List<EQSIPFundHoldScrip> lstSIPFundHoldScrip, string strFundHoldLogFolderPath, string strSendLogToEmailId, string strEmailTemplateContent)
        {
            bool blnStatus = false;

            try
            {
                if (lstSIPFundHoldScrip.Count > 0)
                {
                    ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Total Fund Hold Requests to be processed for response - " + lstSIPFundHoldScrip.Count);

                    Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                    // Fetches the batch's bank replies. Each reply is keyed by sTxnRefNo, which an
                    // entry matches through its PGTransactionRefNo.
                    DataSet dsPGResponseCheck = db.ExecuteDataSet("stp_PGCheckIfTodaysBOBRequestProcessed", lstSIPFundHoldScrip[0].BatchId);
                    if (dsPGResponseCheck != null & dsPGResponseCheck.Tables.Count > 0)
                    {
                        DataTable dtPGResponseCheck = dsPGResponseCheck.Tables[0];

                        // Columns are added in the order the bulk copy maps them by position.
                        // Status holds 1 for a success reply and 0 for a failure, the reverse of
                        // the status sent to stp_InsertBankResponse.
                        DataTable dtDisplay = new DataTable();
                        dtDisplay.Columns.Add("Row No", typeof(int));
                        dtDisplay.Columns.Add("User Id", typeof(string));
                        dtDisplay.Columns.Add("Group Id", typeof(string));
                        dtDisplay.Columns.Add("Bank Id", typeof(string));
                        dtDisplay.Columns.Add("Transaction Ref. No.", typeof(string));
                        dtDisplay.Columns.Add("Account No.", typeof(string));
                        dtDisplay.Columns.Add("Amount", typeof(string));
                        dtDisplay.Columns.Add("Status", typeof(int));
                        dtDisplay.Columns.Add("Product Id", typeof(string));
                        dtDisplay.Columns.Add("Manager IP", typeof(string));
                        dtDisplay.Columns.Add("Manager Version", typeof(string));
                        dtDisplay.Columns.Add("Batch Id", typeof(string));
                        dtDisplay.Columns.Add("SIP Id", typeof(string));
                        dtDisplay.Columns.Add("Scrip Name", typeof(string));
                        dtDisplay.Columns.Add("Reason for Failure", typeof(string));
                        dtDisplay.Columns.Add("Entered By", typeof(string));
                        dtDisplay.Columns.Add("Transaction Date", typeof(string));

                        System.Data.SqlClient.SqlBulkCopy BulkCopy;
                        BulkCopy = new System.Data.SqlClient.SqlBulkCopy(GenericConfigManager.PG_CONN_STRING);
                        BulkCopy.DestinationTableName = "dbo.tbl_PGAutoFundHoldRequests";

                        // Maps source column i to destination column i + 1 for all 17 columns, so
                        // destination column 0 receives nothing from this table. Reordering the
                        // dtDisplay columns changes which destination column each value lands in.
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(0, 1));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(1, 2));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(2, 3));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(3, 4));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(4, 5));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(5, 6));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(6, 7));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(7, 8));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(8, 9));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(9, 10));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(10, 11));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(11, 12));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(12, 13));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(13, 14));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(14, 15));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(15, 16));
                        BulkCopy.ColumnMappings.Add(new System.Data.SqlClient.SqlBulkCopyColumnMapping(16, 17));

                        int intDisplaystatus = 0;
                        foreach (EQSIPFundHoldScrip lstScrip in lstSIPFundHoldScrip)
                        {
                            // Finds the reply row by exact transaction reference. bResponseRecd
                            // then decides whether the entry is handled now or only logged as
                            // still awaiting a reply.
                            DataRow drRow = dtPGResponseCheck.AsEnumerable().Where(x => x.Field<string>("sTxnRefNo") == lstScrip.PGTransactionRefNo).FirstOrDefault();
                            bool blnBOBResponse = false;
                            blnBOBResponse = Convert.ToBoolean(drRow["bResponseRecd"]);
                            string strFailureReason = string.Empty;
                            if (blnBOBResponse)
                            {
                                int intResponseStatus = 0;
                                string strDes = string.Empty;

                                // Only response code "000" counts as success (status 0). Any other
                                // code gives status 1, and the response description becomes both
                                // the stored description and the failure reason.
                                if (Convert.ToString(drRow["sResponseCode"]) == "000")
                                {
                                    intResponseStatus = 0;
                                    strDes = Convert.ToString(drRow["sResponseCode"]);
                                }
                                else
                                {
                                    intResponseStatus = 1;
                                    strDes = Convert.ToString(drRow["sResponseDesc"]);
                                    strFailureReason = strDes;
                                }

                                // Records the reply in the gateway database with the status chosen
                                // above, before any allocation work.
                                db.ExecuteNonQuery("stp_InsertBankResponse", "EPI", lstScrip.PGTransactionRefNo, intResponseStatus, lstScrip.ClientId, "", "INR", lstScrip.Amount, 0, 'N', 'N', DateTime.Now.ToString("dd'/'MM'/'yyyy HH:mm:ss"), lstScrip.PGTransactionRefNo,
                                                        strDes, "BOB", lstScrip.BankAccountNo, lstScrip.GroupId, "");

                                #region Fund Allocation Request

                                // Restores the scaled amount used when sending, so a stored 1002.0
                                // becomes 100200. The same value goes to every allocation and
                                // rollback call below.
                                double dblAmount = lstScrip.Amount * 100;
                                int intProdId = Convert.ToInt32(lstScrip.ProductId);
                                // This month-name timestamp becomes the Transaction Date in the
                                // bulk table and the report, not the request time kept in the
                                // entry.
                                string strTransactionDateTime = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss");
                                string strMsg = string.Empty;
                                if (intResponseStatus == 0)
                                    strMsg = "Success response from bank -> ";
                                else
                                    strMsg = "Failure response from bank -> ";

                                strMsg += "UserId - " + lstScrip.ClientId + " :: Group Id - " + lstScrip.GroupId + " :: ";
                                strMsg += "PGTransactionRefNo - " + lstScrip.PGTransactionRefNo + " :: Amount = " + lstScrip.Amount + " :: ";
                                strMsg += "AccountNo - " + lstScrip.BankAccountNo + " :: BankResponse - " + strDes;
                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", strMsg);

                                if (intResponseStatus == 0)
                                {
                                    // For product ids "8" and "7", a success reply flags the
                                    // request and inserts the fund allocation directly. The insert
                                    // goes to the gateway database and, for IsODINUser entries,
                                    // also to the manager database. The periodicity and limit path
                                    // below is skipped.
                                    if (lstScrip.ProductId == "8" || lstScrip.ProductId == "7")
                                    {
                                        db.ExecuteNonQuery("stp_PGUpdateBankRequestFlag", lstScrip.PGTransactionRefNo, 'Y');

                                        db.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", intProdId, lstScrip.ClientId, dblAmount, lstScrip.PGTransactionRefNo, "PG", "EQSERVICE", lstScrip.GroupId);

                                        if (lstScrip.IsODINUser)
                                        {
                                            Database odindb = DatabaseFactory.CreateDatabase(lstScrip.ODINDBConn);
                                            odindb.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", intProdId, lstScrip.ClientId, dblAmount, lstScrip.PGTransactionRefNo, "PG", "EQSERVICE", lstScrip.GroupId);
                                        }
                                    }
                                    else
                                    {
                                        // Other product ids go through a per-periodicity limit
                                        // update. intTranStatus starts at 1, so when
                                        // PG_LIMITS_FLAG is not "ON" no deposit is sent and the
                                        // allocation is still inserted below.
                                        string[] arrPeriodicities = lstScrip.Periodicity.Split(new char[] { ',' });
                                        int intTranStatus = 1;

                                        // One deposit object collects a record per periodicity and
                                        // sends them all together after the loop.
                                        PGDeposit deposit = new PGDeposit(PGConfigManager.PG_MSMQ_PATH, Int16.Parse(PGConfigManager.PG_MSG_CODE));
                                        if (PGConfigManager.PG_LIMITS_FLAG == "ON")
                                        {
                                            for (int iP = 0; iP < arrPeriodicities.Count(); iP++)
                                            {
                                                tagDepositStruct depositObj = new tagDepositStruct();
                                                depositObj.DealerId = lstScrip.ClientId;
                                                // Each item of the comma list from the request step
                                                // must parse as a long. A non-numeric item throws
                                                // and is handled by the method's outer catch.
                                                depositObj.Periodicity = long.Parse(arrPeriodicities[iP]);
                                                // Rounded after scaling by 100, as the double may land
                                                // just below the whole amount.
                                                depositObj.CashCollateral = (long)Math.Round(lstScrip.Amount * 100);
                                                depositObj.GroupId = lstScrip.GroupId;
                                                depositObj.ManagerId = lstScrip.ManagerIP;
                                                depositObj.TransactionId = lstScrip.PGTransactionRefNo;
                                                depositObj.RequestStatusFlag = "Y";
                                                depositObj.ManagerVersion = lstScrip.ManagerVersion;
                                                // For versions in MANAGER_VERSION_10XPLUS_SSO_LIST
                                                // with the response check ON, the flag is left empty
                                                // instead of "Y". The same condition later makes the
                                                // code poll the stored status for this transaction.
                                                if (GenericConfigManager.MANAGER_VERSION_10XPLUS_SSO_LIST.ContainsKey(lstScrip.ManagerVersion) && PGConfigManager.PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN == "ON")
                                                {
                                                    depositObj.RequestStatusFlag = string.Empty;
                                                }
                                                deposit.Add(depositObj);

                                                // Each periodicity gets its own mapping row,
                                                // carrying the same transaction reference, in the
                                                // gateway database and for IsODINUser entries also
                                                // in the manager database. The later status check
                                                // reads by client, group and that reference.
                                                db.ExecuteNonQuery("stp_PGInsertFundPeriodicityMapping", intProdId, depositObj.Periodicity, depositObj.DealerId, depositObj.GroupId, depositObj.CashCollateral, lstScrip.PGTransactionRefNo, 'Y', "EQSERVICE", lstScrip.ManagerVersion);

                                                if (lstScrip.IsODINUser)
                                                {
                                                    Database odindb = DatabaseFactory.CreateDatabase(lstScrip.ODINDBConn);
                                                    odindb.ExecuteNonQuery("stp_PGInsertFundPeriodicityMapping", intProdId, depositObj.Periodicity, depositObj.DealerId, depositObj.GroupId, depositObj.CashCollateral, lstScrip.PGTransactionRefNo, 'Y', "EQSERVICE", lstScrip.ManagerVersion);
                                                }
                                            }
                                            // Sends every queued deposit record at once, after all
                                            // mapping rows for this entry are written.
                                            deposit.SendDataToOMS();

                                            if (GenericConfigManager.MANAGER_VERSION_10XPLUS_SSO_LIST.ContainsKey(lstScrip.ManagerVersion) && PGConfigManager.PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN == "ON")
                                            {
                                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "UserId: " + lstScrip.ClientId + " - User Manager Version: " + lstScrip.ManagerVersion + " - PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN: " + PGConfigManager.PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN);
                                                // Polls up to PG_FUNDTRANSFER_LOOPS times after a
                                                // first one-second wait. intTranStatus is reset to
                                                // 0, so a timeout or a loop count of 0 ends in the
                                                // failure path. Example with 3 loops: statuses -1,
                                                // -1, 1 give two extra waits and then a break with
                                                // intTranStatus 1. Statuses -1, -1, -1 end the loop
                                                // with intTranStatus 0.
                                                int iTotalLoops = ConfigManager.PG_FUNDTRANSFER_LOOPS;
                                                int iCurrentLoop = 1;
                                                intTranStatus = 0;
                                                string strST = "";
                                                strFailureReason = "";

                                                Thread.Sleep(1000);
                                                for (iCurrentLoop = 1; iCurrentLoop <= iTotalLoops; iCurrentLoop++)
                                                {
                                                    DataSet dsStatus = db.ExecuteDataSet("stp_PGCheckFundPeriodicityMapping", lstScrip.ClientId, lstScrip.GroupId, lstScrip.PGTransactionRefNo);
                                                    // When the check returns no table, strST keeps its
                                                    // last value. It starts empty, which is not "-1", so
                                                    // a first empty result breaks the loop at once with
                                                    // intTranStatus 0.
                                                    if (dsStatus.Tables.Count > 0)
                                                    {
                                                        strST = Convert.ToString(dsStatus.Tables[0].Rows[0]["nStatus"]);
                                                        if (strST == "1")
                                                            intTranStatus = 1;
                                                        else
                                                            intTranStatus = 0;
                                                        strFailureReason = Convert.ToString(dsStatus.Tables[0].Rows[0]["sErrorDesc"]);
                                                    }
                                                    // Only "-1" means keep waiting. Any other status
                                                    // stops the polling, and of those only "1" counts as
                                                    // success.
                                                    if (strST == "-1")
                                                        Thread.Sleep(1000);
                                                    else
                                                        break;
                                                }
                                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "UserId: " + lstScrip.ClientId + " - Transaction Status: " + strST + " - intTranStatus: " + intTranStatus.ToString() + " - Error Desc: " + strFailureReason);
                                            }
                                        }

                                        // Success inserts the fund allocation in the gateway
                                        // database only.
                                        if (intTranStatus == 1)
                                        {
                                            db.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", intProdId, lstScrip.ClientId, dblAmount, lstScrip.PGTransactionRefNo, "PG", "EQSERVICE", lstScrip.GroupId);
                                        }
                                        else
                                        {
                                            // On failure, the request is flagged "N" and the
                                            // allocation rows for this reference are deleted in
                                            // the gateway database and, for IsODINUser entries, in
                                            // the manager database.
                                            db.ExecuteNonQuery("stp_PGUpdateBankRequestFlagForFailure", lstScrip.PGTransactionRefNo, "N");

                                            db.ExecuteNonQuery("stp_PGDeleteFundAllocationForPGFailure", new object[] { lstScrip.ClientId, lstScrip.GroupId, 1, lstScrip.PGTransactionRefNo, dblAmount });

                                            if (lstScrip.IsODINUser)
                                            {
                                                Database odindb = DatabaseFactory.CreateDatabase(lstScrip.ODINDBConn);
                                                odindb.ExecuteNonQuery("stp_PGDeleteFundAllocationForPGFailure", new object[] { lstScrip.ClientId, lstScrip.GroupId, 1, lstScrip.PGTransactionRefNo, dblAmount });
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A failure reply from the bank only flags the request. No
                                    // allocation or limit update is made for it.
                                    db.ExecuteNonQuery("stp_PGUpdateBankRequestFlag", lstScrip.PGTransactionRefNo, 'Y');
                                }



                                #endregion

                                // The display status inverts the response status, 1 for success
                                // and 0 for failure. The counts and the failure filter below
                                // depend on this.
                                intDisplaystatus = intResponseStatus == 0 ? 1 : 0;

                                DataRow row = dtDisplay.NewRow();
                                // Values are passed by position in dtDisplay column order, with
                                // Amount written to two decimals. strFailureReason holds the bank
                                // description on a failure reply, the status-check text on the
                                // polled path, and otherwise stays empty.
                                dtDisplay.Rows.Add(lstScrip.RecordNo, lstScrip.ClientId, lstScrip.GroupId, lstScrip.BankId, lstScrip.PGTransactionRefNo, lstScrip.BankAccountNo, lstScrip.Amount.ToString("0.00"), intDisplaystatus, lstScrip.ProductId,
                                    lstScrip.ManagerIP, lstScrip.ManagerVersion, lstScrip.BatchId, lstScrip.SIPId, lstScrip.Symbol, strFailureReason, "EQSERVICE", strTransactionDateTime);

                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", lstScrip.ClientId + " - out -> " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
                            }
                            else
                            {
                                // An entry with no reply yet gets no display row, no recorded
                                // reply and no allocation in this call.
                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Bank Response not yet received from BOB for PG Transaction Ref No - " + lstScrip.PGTransactionRefNo);
                            }
                        }

                        // Clear empties the list object the caller passed in, including entries
                        // that had no reply yet.
                        lstSIPFundHoldScrip.Clear();
                        blnStatus = true;

                        if (dtDisplay.Rows.Count > 0)
                        {
                            ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Auto Fund Hold records will now be bulk inserted in tbl_PGAutoFundHoldRequests table");
                            // A timeout of 0 lets the bulk copy run with no time limit, and rows
                            // go to the server in batches of 5000.
                            BulkCopy.BulkCopyTimeout = 0;
                            BulkCopy.BatchSize = 5000;
                            BulkCopy.WriteToServer(dtDisplay);
                            BulkCopy.Close();
                            ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Auto Fund Hold records bulk inserted in tbl_PGAutoFundHoldRequests table");

                            #region Prepare Records count table

                            // Splits the rows by the Status column into success and failure sets.
                            // Their counts go into the two-row table that MailBody renders.
                            IEnumerable<DataRow> queryResult = dtDisplay.AsEnumerable().Where(x => x.Field<int>("Status") == 1);
                            IEnumerable<DataRow> queryResult1 = dtDisplay.AsEnumerable().Where(x => x.Field<int>("Status") == 0);

                            DataTable dtRecordsCount = new DataTable();
                            dtRecordsCount.Columns.Add("Description", typeof(string));
                            dtRecordsCount.Columns.Add("Records Count", typeof(int));

                            string strSuccessDesc = "Success Records";
                            int intSuccessRowCount = 0;
                            string strFailureDesc = "Failure Records";
                            int intFailureRowCount = 0;
                            if (queryResult.Any())
                                intSuccessRowCount = queryResult.Count();

                            if (queryResult1.Any())
                                intFailureRowCount = queryResult1.Count();

                            dtRecordsCount.Rows.Add(strSuccessDesc, intSuccessRowCount);
                            dtRecordsCount.Rows.Add(strFailureDesc, intFailureRowCount);

                            #endregion

                            ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Filtered the failure records from the bulk table");

                            // The report file and mail are produced only when at least one failure
                            // row exists. A batch of only successes sends nothing.
                            if (queryResult1.Any())
                            {
                                DataTable dt = new DataTable();
                                dt = queryResult1.CopyToDataTable();
                                // Eleven of the 17 columns are dropped, leaving six. These are
                                // then ordered Row No, User Id, Scrip Name, Amount, Transaction
                                // Date, Reason for Failure for the CSV attachment.
                                dt.Columns.Remove("Group Id");
                                dt.Columns.Remove("Bank Id");
                                dt.Columns.Remove("Transaction Ref. No.");
                                dt.Columns.Remove("Account No.");
                                dt.Columns.Remove("Status");
                                dt.Columns.Remove("Product Id");
                                dt.Columns.Remove("Manager IP");
                                dt.Columns.Remove("Manager Version");
                                dt.Columns.Remove("Batch Id");
                                dt.Columns.Remove("SIP Id");
                                dt.Columns.Remove("Entered By");
                                dt.Columns["Row No"].SetOrdinal(0);
                                dt.Columns["User Id"].SetOrdinal(1);
                                dt.Columns["Scrip Name"].SetOrdinal(2);
                                dt.Columns["Amount"].SetOrdinal(3);
                                dt.Columns["Transaction Date"].SetOrdinal(4);
                                dt.Columns["Reason for Failure"].SetOrdinal(5);
                                dt.AcceptChanges();

                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Failure records count in the bulk table - " + dt.Rows.Count);

                                // An empty address skips the mail. The bulk insert has already run
                                // either way.
                                if (strSendLogToEmailId != string.Empty)
                                {
                                    if (SendFailedRecordsReport(dtRecordsCount, dt, strFundHoldLogFolderPath, strSendLogToEmailId, strEmailTemplateContent))
                                    {
                                        ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Failure records report generated successfully and sent to the mail id - " + strSendLogToEmailId);
                                    }
                                    else
                                    {
                                        ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Failed to generate Failure records report");
                                    }
                                }
                                else
                                {
                                    ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "Email Id not set for sending the Fund Hold Logs");
                                }
                            }
                            else
                            {
                                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "No Failure records found, hence report not generated");
                            }
                        }
                        BulkCopy = null;
                    }
                    else
                    {
                        ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", "No Fund Hold Requests found in BOB Request table in PG database");
                    }
                }
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "ProcessFundHoldResponses", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return blnStatus;
        }

        /// <summary>
        /// Returns the whole template file as text, or an empty string when the file cannot be
        /// read. An empty result makes MailBody send the bare counts table instead of a filled
        /// template.
        /// </summary>
        public static string GetFundHoldEmailContentFromTemplate(string strFundHoldEmailTemplatePath)
        {
            string strMailBody = string.Empty;
            StreamReader srEmailTemplateData = null;

            try
            {
                srEmailTemplateData = new StreamReader(strFundHoldEmailTemplatePath);
                strMailBody = srEmailTemplateData.ReadToEnd();
                srEmailTemplateData.Dispose();
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPFundHoldReqRes.cs", "GetFundHoldEmailContentFromTemplate", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
                strMailBody = string.Empty;
            }
            finally
            {
                if (srEmailTemplateData != null)
                {
                    srEmailTemplateData.Dispose();
                }
            }
            return strMailBody;
        }

        /// <summary>
        /// Writes the failure rows to a timestamped CSV file in the log folder, then mails the
        /// counts table as HTML with that file attached. Returns true only when the send completes.
        /// Any exception from SMTP setup, folder creation, file writing or sending is logged and
        /// gives false.
        /// </summary>
        private static bool SendFailedRecordsReport(DataTable dtRecordsCount, DataTable dtFailedRecordLog, string strFundHoldLogFolderPath, string strSendLogToEmailId, string strEmailTemplateContent)
        {
            SmtpClient smtpSrv = null;
            bool blnStatus = false;
            try
            {
                smtpSrv = new SmtpClient();
                smtpSrv.Host = GenericConfigManager.SMTP_SERVER_IPADDR;
                smtpSrv.Port = GenericConfigManager.SMTP_SERVER_PORT;
                // SSL is turned off only when the setting equals "false", ignoring case. Any other
                // value, including an empty one, turns it on.
                if (GenericConfigManager.SMTP_SSL_FLAG.ToLower() == "false".ToLower())
                {
                    smtpSrv.EnableSsl = false;
                }
                else
                {
                    smtpSrv.EnableSsl = true;
                }

                // Only the exact value "N" sends over the network. Any other value hands the mail
                // to the IIS pickup directory.
                if (GenericConfigManager.SMTP_DELIVERY_IIS_STATUS == "N")
                {
                    smtpSrv.DeliveryMethod = SmtpDeliveryMethod.Network;
                }
                else
                {
                    smtpSrv.DeliveryMethod = SmtpDeliveryMethod.PickupDirectoryFromIis;
                }

                smtpSrv.Credentials = new NetworkCredential(GenericConfigManager.SMTP_SERVER_USENAME, GenericConfigManager.SMTP_SERVER_PASSWORD);

                try
                {
                    // Creates the log folder when it is missing, then ensures a trailing backslash
                    // so the file name can be appended directly.
                    if (!System.IO.Directory.Exists(strFundHoldLogFolderPath))
                    {
                        System.IO.Directory.CreateDirectory(strFundHoldLogFolderPath);
                    }

                    if (!strFundHoldLogFolderPath.EndsWith(@"\")) { strFundHoldLogFolderPath += @"\"; }

                    bool blnRolledFlag = false;
                    // The file name is stamped to six fractional-second digits, and the same path
                    // is reused below for the attachment.
                    string strLogFileName = strFundHoldLogFolderPath + "AutoFundHold_" + DateTime.Now.ToString("ddMMyyyyHHmmssffffff") + ".csv";
                    // With no rows, no file is written and blnRolledFlag stays false, so the mail
                    // goes out without an attachment. ProcessFundHoldResponses only calls this
                    // with at least one failure row.
                    if (dtFailedRecordLog.Rows.Count > 0)
                    {
                        blnRolledFlag = true;
                        StreamWriter sw = File.CreateText(strLogFileName);
                        string[] columnNames = new string[dtFailedRecordLog.Columns.Count];
                        for (int iDtCnt = 0; iDtCnt < dtFailedRecordLog.Columns.Count; iDtCnt++)
                        {
                            columnNames[iDtCnt] = dtFailedRecordLog.Columns[iDtCnt].ColumnName;
                            // Header names and every cell pass through
                            // GenericMethods.GetWriteableValue before being joined with commas
                            // into one CSV line.
                            columnNames[iDtCnt] = GenericMethods.GetWriteableValue(columnNames[iDtCnt]);
                        }
                        sw.WriteLine(string.Join(",", columnNames));

                        for (int iDtRowCnt = 0; iDtRowCnt < dtFailedRecordLog.Rows.Count; iDtRowCnt++)
                        {
                            string[] values = new string[dtFailedRecordLog.Columns.Count];
                            for (int iDtColCnt = 0; iDtColCnt < dtFailedRecordLog.Columns.Count; iDtColCnt++)
                            {
                                object val = dtFailedRecordLog.Rows[iDtRowCnt][iDtColCnt];
                                values[iDtColCnt] = GenericMethods.GetWriteableValue(val);
                            }
                            sw.WriteLine(string.Join(",", values));
                        }
                        sw.Close();
                    }

                    string strFromMailId = GenericConfigManager.SMTP_RESETPASSMAIL_FROM;
                    string strMailSubject = "Auto Fund Hold Failure Report generated on " + DateTime.Now.ToString("dd/MMM/yyyy HH:mm");
                    // MailBody places the success and failure counts into the template's
                    // placeholder.
                    string strMailBody = MailBody(dtRecordsCount, strEmailTemplateContent);

                    using (MailMessage mailMessage = new MailMessage())
                    {
                        mailMessage.From = new MailAddress(strFromMailId);
                        mailMessage.IsBodyHtml = true;
                        mailMessage.Body = strMailBody;
                        mailMessage.Subject = strMailSubject;
                        // There is exactly one recipient. strSendLogToEmailId must be a single
                        // address accepted by MailAddress, otherwise the constructor throws and
                        // the inner catch returns false.
                        mailMessage.To.Add(new MailAddress(strSendLogToEmailId));
                        mailMessage.Priority = MailPriority.High;
                        if (blnRolledFlag)
                        {
                            Attachment att = new Attachment(strLogFileName);
                            mailMessage.Attachments.Add(att);
                        }
                        smtpSrv.Send(mailMessage);
                    }
                    blnStatus = true;
                }
                catch (Exception Ex)
                {
                    ErrorLog.WriteLog("EQService", "SendFailedRecordsReport", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
                }
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQService", "SendFailedRecordsReport", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            finally
            {
                if (smtpSrv != null)
                    smtpSrv.Dispose();
            }

            return blnStatus;
        }

        /// <summary>
        /// Renders dtRecordsCount as an HTML table, with a header row of column names and a row per
        /// data row holding each value's string form. A non-empty template has every
        /// "%%=MESSAGE=%%" replaced by the table. A template without that placeholder comes back
        /// unchanged, and an empty template returns the table alone.
        /// </summary>
        private static string MailBody(DataTable dtRecordsCount, string strEmailTemplateContent)
        {
            StringBuilder strbReqUserTable = new StringBuilder();

            strbReqUserTable.Append("<div><br>" +
                "<table border='1' bordercolor='black' cellspacing='0' width='300px'>");

            #region Column Header

            strbReqUserTable.Append("<tr>");
            for (int iCnt = 0; iCnt < dtRecordsCount.Columns.Count; iCnt++)
            {
                strbReqUserTable.Append("<td class='tddata' align='center'>" +
                    "<b>" + dtRecordsCount.Columns[iCnt].ColumnName + "</b></td>");
            }
            strbReqUserTable.Append("</tr>");

            #endregion

            for (int iRowCnt = 0; iRowCnt < dtRecordsCount.Rows.Count; iRowCnt++)
            {
                strbReqUserTable.Append("<tr>");
                for (int iColCnt = 0; iColCnt < dtRecordsCount.Columns.Count; iColCnt++)
                {
                    strbReqUserTable.Append("<td class='tddata' align='center'>" + dtRecordsCount.Rows[iRowCnt][iColCnt] + "</td>");
                }
                strbReqUserTable.Append("</tr>");
            }

            strbReqUserTable.Append("</table><div>");

            string strFinalMailBody = string.Empty;
            if (strEmailTemplateContent.Length > 0)
            {
                strFinalMailBody = strEmailTemplateContent.Replace("%%=MESSAGE=%%", strbReqUserTable.ToString());
            }
            else
            {
                strFinalMailBody = strbReqUserTable.ToString();
            }

            return strFinalMailBody;
        }
    }
}
