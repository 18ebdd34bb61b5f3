using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Every member except the public bServiceStatus field is static, so the class acts as one
    /// shared module: all calls in a process read and write the same order lists, settings and
    /// database handle, and two runs at the same time would overwrite each other's state.
    /// </summary>
    public class EQSIP
    {
        #region Variables

        /// <summary>
        /// Holds the scrip being built for the current database row; GetEqSIPOrders assigns a new
        /// instance on every iteration before adding it, so each SIPList entry is a separate object
        /// even though this field is shared.
        /// </summary>
        private static EQSIPScrip Scrip = null;

        /// <summary>
        /// Created by GetEqSIPOrders on each call and reused by
        /// UpdateOrdersAddInstallmentsMaintainLogs for its stored procedure, so the update step
        /// depends on an earlier GetEqSIPOrders call in the same process.
        /// </summary>
        private static Database dbEqSIP;
        /// <summary>
        /// Second result table of the order query, one row per manager, holding the mapped manager
        /// IP and the per-market file path columns. ExportToExcel and SendOrdersToOMS loop over it,
        /// and it is only replaced when the new table has rows, so otherwise the previous run's
        /// table stays in place.
        /// </summary>
        private static DataTable dtOdinMgrSettings = null;
        /// <summary>
        /// Orders of the current run, recreated empty at the start of every GetEqSIPOrders call.
        /// CreateBulkOrderFile reads this static list directly, and the nested export-only pass
        /// replaces it with the rows its own query returns.
        /// </summary>
        private static List<EQSIPScrip> SIPList = null;

        /// <summary>
        /// Per-market partitions of SIPList built by CreateBulkOrderFile when exchange-specific
        /// files are written; they hold the same scrip objects as SIPList, so flags and remarks set
        /// later are seen through either list.
        /// </summary>
        private static List<EQSIPScrip> NSEEQList = null;
        private static List<EQSIPScrip> BSEEQList = null;
        private static List<EQSIPScrip> MSEEQList = null;
        /// <summary>
        /// True only during a pass started with IsOnlyExportMode set, as CreateBulkOrderFile does
        /// after a manual export. In that pass the query uses its second variant and pricing and
        /// retries are skipped; on the file path the files are written whatever the mode, and
        /// neither the installment update nor the fund hold step runs.
        /// </summary>
        private static bool IsOnlyExportMode = false;

        /// <summary>
        /// Keyed by Frequency names such as Monthly, with true when that frequency may be
        /// processed. A frequency with no key counts as disallowed, since TryGetValue leaves its
        /// out value false.
        /// </summary>
        private static Dictionary<string, bool> FrequenciesAllowed = null;

        /// <summary>
        /// Run settings copied from the latest GetEqSIPOrders arguments; the defaults here apply
        /// only before the first call. CreateBulkOrderFile reads them back to start the export-only
        /// pass with the same settings as the pricing pass.
        /// </summary>
        private static int nSchedulerId = (int)SchedulerMode.Auto;
        private static int nExportMode = (int)ExportMode.AUTO;
        private static int nFileType = (int)CSVStructureType.Common;
        /// <summary>
        /// Percentage added to a buy price or taken off a sell price when orders are priced from
        /// LTP or LCP; a value of 2 means 2 percent.
        /// </summary>
        private static int nBufferValue = 2;
        private static int nOrderPriceType = (int)OrderPriceType.LTP;
        /// <summary>
        /// Non-business-day setting read by GetNextInstallmentDate; the field starts at NO, while
        /// GetEqSIPOrders defaults its parameter to YES and the export-only pass always passes YES.
        /// </summary>
        private static int nHolidayExport = (int)NonBusinessDayExport.NO;

        /// <summary>
        /// Base folder for the order templates and output files; in manual export the template
        /// folder and the Import folder are both built under it.
        /// </summary>
        private static string sFolderName = string.Empty;
        /// <summary>
        /// Passed unchanged as strings to the order query, and kept so the export-only pass queries
        /// the same range as the pricing pass.
        /// </summary>
        private static string sFromDate = string.Empty;
        private static string sToDate = string.Empty;
        /// <summary>
        /// Product type text; the exchange file writers write the number of the ProductType member
        /// whose name equals it, while the common file writes the text as it is.
        /// </summary>
        private static string sProductType = string.Empty;

        //AutoFundHold Implementation
        private static bool bMELVAZOAutoFundHoldAllowed = false;
        /// <summary>
        /// Settings table whose first row is read by the auto fund hold check and which is passed
        /// on to fund hold processing; only row 0 is ever read.
        /// </summary>
        private static DataTable dtMiscConfigSettingsDetails = new DataTable();        
        /// <summary>
        /// Fund hold results collected across managers and returned by GetEqSIPOrders; it is reset
        /// only at the start of a pricing pass, so the export-only pass keeps the results the outer
        /// pass gathered.
        /// </summary>
        private static List<EQSIPFundHoldScrip> lstSIPFundHoldScrip = new List<EQSIPFundHoldScrip>();
        private static string strBankId = "MELVAZO";
        /// <summary>
        /// Batch id handed to fund hold processing; it is replaced only by a non-empty argument, so
        /// calls that pass none, such as the export-only pass, keep the last one given.
        /// </summary>
        private static string strEQSIPFundHoldBatchId = string.Empty;
        /// <summary>
        /// Turns on per-order detail logging while loading rows, updating installments and working
        /// out next dates.
        /// </summary>
        private static bool bErrorLogging = false;

        //SIP Config
        public bool bServiceStatus = false;
        #endregion

        /// <summary>
        /// The numeric values match nFrequencyTypeId from the database, and Convert.ToString of a
        /// member gives the name used as the FrequenciesAllowed key.
        /// </summary>
        private enum Frequency
        {
            Daily = 1,
            Weekly = 2,
            Fortnightly = 3,
            Monthly = 4
        }

        /// <summary>
        /// The exchange file writers compare sProductType with these names, case-sensitively, and
        /// write the number, so DELIVERY becomes 2 and MTF becomes 4; text matching no name leaves
        /// the cell empty.
        /// </summary>
        private enum ProductType
        {
            MARGIN = 1,
            DELIVERY = 2,
            MTF = 4
        }

        // create a struct  
        public struct MarketWatchData
        {
            /// <summary>
            /// Chaining to this() zero-fills the struct first, so the property setters below may
            /// run before every backing field is assigned, as the older C# definite-assignment
            /// rules for struct constructors require.
            /// </summary>
            public MarketWatchData(int nMarket, int nToken)
                : this()
            {
                MarketData = nMarket;
                TokenData = nToken;
            }

            public int MarketData { get; set; }

            public int TokenData { get; set; }

        }

        #region GetEqSIPOrders
        /// <summary>
        /// Entry point of a scheduler run: it loads due orders, validates and prices them in the
        /// pricing pass, then forwards them through files or the queue. Every exception is logged
        /// and swallowed, and the method returns lstSIPFundHoldScrip with whatever fund hold
        /// results have been gathered so far.
        /// </summary>
        public static List<EQSIPFundHoldScrip> GetEqSIPOrders(int nSchedulerId, int nExportMode, int nFileType, int nBufferValue, int nOrderPriceType, string sFolderName, Dictionary<string, bool> FrequenciesAllowed, string strFromDate = "", string strToDate = "", int nHolidayExport = (int)NonBusinessDayExport.YES, string sProductType = "", bool IsOnlyExportMode = false, string strEQSIPBatchId = "", bool bErrorLogging = false)
        {
            DataSet dsSIP = null;
            // Cleared at the start of every call, the export-only pass included, so each pass
            // works only on the rows its own query returns.
            SIPList = new List<EQSIPScrip>();

            // The arguments are copied into static fields because the export, update and next-date
            // methods read them from there rather than from parameters, and the export-only pass
            // is later started from these stored values.
            EQSIP.nSchedulerId = nSchedulerId;
            EQSIP.nExportMode = nExportMode;
            EQSIP.nFileType = nFileType;
            EQSIP.nBufferValue = nBufferValue;
            EQSIP.nOrderPriceType = nOrderPriceType;
            EQSIP.sFolderName = sFolderName;
            EQSIP.sFromDate = strFromDate;
            EQSIP.sToDate = strToDate;
            EQSIP.sProductType = sProductType;
            EQSIP.nHolidayExport = nHolidayExport;
            EQSIP.IsOnlyExportMode = IsOnlyExportMode;
            EQSIP.FrequenciesAllowed = FrequenciesAllowed;
            EQSIP.bErrorLogging = bErrorLogging;
            if (!string.IsNullOrEmpty(strEQSIPBatchId))
                strEQSIPFundHoldBatchId = strEQSIPBatchId;

            try
            {
                dbEqSIP = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                if (!IsOnlyExportMode)
                {
                    lstSIPFundHoldScrip = new List<EQSIPFundHoldScrip>();
                    // The last argument picks the query variant: 1 for the pricing pass, and 2 for
                    // the export-only pass, whose rows carry nOrderPrice and nOriginalQuantity
                    // instead of the installment columns. Fund hold results are reset only on this
                    // branch.
                    dsSIP = dbEqSIP.ExecuteDataSet("stp_WAEQSIPGetOrderDetails", strFromDate, strToDate, nSchedulerId, 1);
                }
                else if (IsOnlyExportMode)
                    dsSIP = dbEqSIP.ExecuteDataSet("stp_WAEQSIPGetOrderDetails", strFromDate, strToDate, nSchedulerId, 2);

                // Logs each disallowed frequency once per run; the orders of that frequency are
                // then rejected one by one with remark EQSIPLIC while the rows are read.
                foreach (KeyValuePair<string, bool> dictResult in FrequenciesAllowed)
                {
                    if (!dictResult.Value)
                        ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", "ALERT : License expired for Frequency Category : " + dictResult.Key);
                }

                // With no order rows SIPList stays empty and the auto fund hold check does not
                // run, so its flag keeps its previous value, yet the forwarding further down can
                // still run in EXPORT_EXCEL or MSMQ mode.
                if (dsSIP != null && dsSIP.Tables.Count > 0 && dsSIP.Tables[0].Rows.Count > 0)
                {
                    // Refreshes the static fund hold flag once per run, before the row loop reads
                    // it to set AutoFundHoldFlag on each order.
                    CheckIfMELVAZOAutoFundHoldAllowed();

                    // RecordNo counts every row from 1, including rows that are then rejected, so
                    // numbers stay tied to the query order.
                    int nRecordNo = 1;
                    foreach (DataRow drSIP in dsSIP.Tables[0].Rows)
                    {
                        Scrip = new EQSIPScrip();
                        #region SIP Details

                        Scrip.SIPId = Convert.ToString(drSIP["sSIPId"]);
                        // A rejected order stays in SIPList with IsValidationFailed set. It still
                        // goes through the update step, so its rejection and remark are recorded,
                        // but it is left out of export files and the OMS queue.
                        if (string.IsNullOrWhiteSpace(Scrip.SIPId) || Scrip.SIPId.Length < 12)
                            RejectOrder(Scrip, "EQSIPSIP", "SIP Id is not valid", "GetEqSIPOrders");

                        Scrip.ClientId = Convert.ToString(drSIP["sLoginUserId"]);
                        Scrip.GroupId = Convert.ToString(drSIP["sLoginGroupId"]);
                        if (string.IsNullOrWhiteSpace(Scrip.ClientId) || string.IsNullOrWhiteSpace(Scrip.GroupId))
                            RejectOrder(Scrip, "EQSIP101", "ClientId/GroupId is not valid", "GetEqSIPOrders");

                        // Convert.ToInt32 on a DBNull column throws InvalidCastException; inside
                        // this loop that reaches the outer handler, which logs it and ends the run
                        // before anything is forwarded or updated.
                        Scrip.TransactionType = Convert.ToInt32(drSIP["nTransactionType"]);
                        if (Scrip.TransactionType != (int)TransactionType.BUY && Scrip.TransactionType != (int)TransactionType.SELL)
                            RejectOrder(Scrip, "EQSIPTT", "Transaction Type is not valid", "GetEqSIPOrders");

                        Scrip.Symbol = Convert.ToString(drSIP["sSymbol"]);
                        Scrip.Series = Convert.ToString(drSIP["sSeries"]);
                        Scrip.ManagerIP = Convert.ToString(drSIP["sManagerIP"]);
                        // MarketId and Token together identify the instrument for the price
                        // lookup, and MarketId also decides which exchange file an order goes to.
                        Scrip.MarketId = Convert.ToInt32(drSIP["nMarketId"]);

                        Scrip.RecordNo = nRecordNo++;

                        // Installment, pricing and frequency columns are read only in the pricing
                        // pass; export-only rows leave these fields at their defaults.
                        if (!IsOnlyExportMode)
                        {
                            // Prices are whole numbers that the file writers divide by 100; a
                            // CapPrice of 0 means the pricing rules apply no cap.
                            Scrip.CapPrice = Convert.ToInt32(drSIP["nCapPrice"]);
                            Scrip.DayId = Convert.ToInt32(drSIP["nDayId"]);
                            Scrip.WeekId = Convert.ToInt32(drSIP["nWeekId"]);
                            // A missing installment date rejects the order but leaves
                            // InstallmentDate unset; the row is still added and still reaches the
                            // update step.
                            if (Convert.IsDBNull(drSIP["dtInstallmentDate"]))
                                RejectOrder(Scrip, "EQSIPID", "Installation Date is not valid", "GetEqSIPOrders");
                            else
                            {
                                // Stored as text with day, short month name and year;
                                // GetNextInstallmentDate parses it back with DateTime.Parse under
                                // the current culture.
                                Scrip.InstallmentDate = Convert.ToDateTime(drSIP["dtInstallmentDate"]).ToString("dd MMM yyyy");
                            }

                            // The actual installment date is optional; when present, fortnightly
                            // and specific-date monthly orders count their next date from it
                            // instead of from InstallmentDate when non-business days are not
                            // exported.
                            if (!Convert.IsDBNull(drSIP["dtActualInstallmentDate"]))
                                Scrip.ActualInstallmentDate = Convert.ToDateTime(drSIP["dtActualInstallmentDate"]).ToString("dd MMM yyyy");

                            // The id is cast to Frequency and turned into its name, so 4 gives
                            // Monthly; an id outside 1 to 4 gives plain digits such as 5, which is
                            // never a key, so the order is rejected with EQSIPLIC.
                            Scrip.FrequencyTypeId = Convert.ToInt32(drSIP["nFrequencyTypeId"]);
                            bool bFrequencyAllowed = false;
                            FrequenciesAllowed.TryGetValue(Convert.ToString((Frequency)Scrip.FrequencyTypeId), out bFrequencyAllowed);

                            if (!bFrequencyAllowed)
                                RejectOrder(Scrip, "EQSIPLIC", "License expired for Frequency Category : " + Convert.ToString((Frequency)Scrip.FrequencyTypeId), "GetEqSIPOrders");

                            Scrip.InvestedBy = Convert.ToInt32(drSIP["nInvestedBy"]);
                            Scrip.InvestedVal = Convert.ToInt32(drSIP["nInvestedVal"]);
                            // The remark follows the investment mode: EQSIPQTY for quantity orders
                            // and EQSIPVAL for the value-based ones.
                            if (Scrip.InvestedVal <= 0)
                                RejectOrder(Scrip, Scrip.InvestedBy == (int)InvestedBy.Quantity ? "EQSIPQTY" : "EQSIPVAL", (Scrip.InvestedBy == (int)InvestedBy.Quantity ? "Quantity" : "Invested Value") + " is not valid", "GetEqSIPOrders");

                            Scrip.TotalInstallments = Convert.ToInt32(drSIP["nNoOfInstallments"]);
                            // Zero passes this check but always fails the next one, since
                            // RemainingInstallments must lie between 1 and TotalInstallments; with
                            // 12 in total, 12 remaining passes and 13 remaining is rejected.
                            if (Scrip.TotalInstallments < 0)
                                RejectOrder(Scrip, "EQSIPTI", "Total Installments is not valid", "GetEqSIPOrders");

                            Scrip.RemainingInstallments = Convert.ToInt32(drSIP["nRemainingInstallments"]);
                            if (Scrip.RemainingInstallments <= 0 || Scrip.RemainingInstallments > Scrip.TotalInstallments)
                                RejectOrder(Scrip, "EQSIPRI", "Remaining Installments is not valid", "GetEqSIPOrders");

                            Scrip.StatusId = Convert.ToInt32(drSIP["nStatusId"]);
                            // Status 6 is rejected with remark EQSIPX; every other status passes
                            // on to UpdateOrderStatus unchanged.
                            if (Scrip.StatusId == 6)
                                RejectOrder(Scrip, "EQSIPX", "Installment Stopped", "GetEqSIPOrders");

                            Scrip.BasketName = Convert.ToString(drSIP["sBasketName"]);
                            Scrip.Token = Convert.ToInt32(drSIP["nToken"]);

                            // SpecificDate, MonthlyOpt, DayId and WeekId are used only by
                            // GetNextInstallmentDate to work out the next date.
                            Scrip.SpecificDate = Convert.ToInt32(drSIP["nSpecificDate"]);
                            Scrip.MonthlyOpt = Convert.ToInt32(drSIP["nMonthlyOpt"]);

                            // CreatedByProduct is later written into the remarks of the order sent
                            // to the queue.
                            Scrip.CreatedByProduct = Convert.ToString(drSIP["sCreatedByProduct"]);

                            if (EQSIP.bErrorLogging)
                            {
                                ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", "SIPId " + Scrip.SIPId + " MarketSegId: " + Scrip.MarketId + " ClientId " + Scrip.ClientId + " GroupId " + Scrip.GroupId + " ManagerIP " + Scrip.ManagerIP + " Symbol " + Scrip.Symbol + " InstallmentDate " + Scrip.InstallmentDate + " ActualInstallmentDate " + Scrip.ActualInstallmentDate + " FrequencyTypeId " + Scrip.FrequencyTypeId + " TotalInstallments " + Scrip.TotalInstallments + " RemainingInstallments " + Scrip.RemainingInstallments + " StatusId " + Scrip.StatusId + " Token " + Scrip.Token);
                            }
                        }

                        // The export-only pass reuses the price and quantity stored by the pricing
                        // pass instead of reading market data again.
                        if (IsOnlyExportMode)
                        {
                            Scrip.OrderPrice = Convert.ToInt32(drSIP["nOrderPrice"]);
                            Scrip.Quantity = Convert.ToInt32(drSIP["nOriginalQuantity"]);
                        }

                        // Auto fund hold is flagged only in the pricing pass, only when the
                        // feature flag is on, and only for BUY orders whose installment date is
                        // today; the dates are compared as dd-MM-yyyy text, so the time of day
                        // does not matter. Account and user columns are read only for such orders.
                        if (!IsOnlyExportMode && bMELVAZOAutoFundHoldAllowed)
                        {
                            if (!Convert.IsDBNull(drSIP["dtInstallmentDate"]) && Convert.ToDateTime(drSIP["dtInstallmentDate"]).ToString("dd-MM-yyyy") == DateTime.Now.ToString("dd-MM-yyyy") && Scrip.TransactionType == (int)TransactionType.BUY )
                            {
                                Scrip.AutoFundHoldFlag = true;
                                Scrip.BankAccountNo = Convert.ToString(drSIP["sAccountNo"]);
                                Scrip.IsODINUser = Convert.ToBoolean(drSIP["bODINUser"]);
                                // Set to 1 only when both boolean columns read here are true; any
                                // other combination gives 0.
                                Scrip.IsWebRetailUser = (Convert.ToBoolean(drSIP["bLoginThruODIN"]) && Convert.ToBoolean(drSIP["bODINUser"])) ? 1 : 0;
                            }
                            else
                            {
                                Scrip.AutoFundHoldFlag = false;
                            }
                        }
                        else
                        {
                            Scrip.AutoFundHoldFlag = false;
                        }

                        #endregion

                        // Every row is added, rejected or not, so the update step can record each
                        // order's outcome.
                        SIPList.Add(Scrip);
                    }
                }


                // In AUTO mode a run with no orders stops here, while EXPORT_EXCEL and MSMQ still
                // go on to forward an empty list through the per-manager steps.
                if (SIPList.Any() || nExportMode == (int)ExportMode.EXPORT_EXCEL || nExportMode == (int)ExportMode.MSMQ)
                {
                    ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", "Fetched " + SIPList.Count + " orders for export. ExportMode: " + nExportMode);
                    // The export-only pass skips pricing and the retry and uses the manager table
                    // loaded by the pricing pass.
                    if (!IsOnlyExportMode)
                    {
                        if (SIPList.Any())
                        {
                            // lets calculate the Quantity and or the order price
                            CalculateOrderPriceAndQuantity(SIPList, nBufferValue, nOrderPriceType, nFileType);
                        }

                        // Only orders whose remark is EQSIPMKT, a missing market price, are
                        // retried; every other rejection is final. The second list is used only
                        // for the counts in the log.
                        List<EQSIPScrip> listFilteredNullMktPrice = SIPList.Where(sip => sip.IsValidationFailed && sip.Remarks == "EQSIPMKT").ToList<EQSIPScrip>();
                        List<EQSIPScrip> listFilteredWithMktPrice = SIPList.Where(sip => sip.MarketPrice > 0).ToList<EQSIPScrip>();
                        if (listFilteredNullMktPrice.Any())
                        {
                            // Each attempt re-prices just the orders still missing a price and
                            // sleeps while any remain. With 3 attempts and a 5 second interval
                            // there are at most 3 more lookups and up to 15 seconds of waiting,
                            // since a sleep also follows an unresolved last attempt.
                            for (int i = 1; i <= GenericBL.ConfigManager.EQSIP_MKTPRICE_FROM_DB_ATTEMPTS; i++)
                            {
                                ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", "INFO : No of Attempts : " + i + " out of " + GenericBL.ConfigManager.EQSIP_MKTPRICE_FROM_DB_ATTEMPTS.ToString() + " ::: Found " + listFilteredNullMktPrice.Count() + " order(s) with NO MKT Price. ::: With Price found order(s) " + listFilteredWithMktPrice.Count());

                                // The retry list holds the same scrip objects as SIPList, so
                                // prices, flags and remarks set here show in SIPList directly.
                                CalculateOrderPriceAndQuantity(listFilteredNullMktPrice, nBufferValue, nOrderPriceType, nFileType);

                                // For each retried order that is valid again, the new MarketPrice
                                // is copied to the first SIPList entry with the same Token and
                                // MarketId; the break stops the search at that first match.
                                if (listFilteredNullMktPrice.Count(sip => !sip.IsValidationFailed) > 0)
                                {
                                    for (int j = 0; j < listFilteredNullMktPrice.Count; j++)
                                    {
                                        if (!listFilteredNullMktPrice[j].IsValidationFailed)
                                        {
                                            for (int k = 0; k < SIPList.Count; k++)
                                            {
                                                if (listFilteredNullMktPrice[j].Token == SIPList[k].Token && listFilteredNullMktPrice[j].MarketId == SIPList[k].MarketId)
                                                {
                                                    SIPList[k].MarketPrice = listFilteredNullMktPrice[j].MarketPrice;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The list is cut down to orders still marked EQSIPMKT; an order
                                // rejected for another reason during the retry, such as EQSIPDPR,
                                // drops out and keeps that remark.
                                listFilteredNullMktPrice = listFilteredNullMktPrice.Where(sip => sip.IsValidationFailed && sip.Remarks == "EQSIPMKT").ToList<EQSIPScrip>();

                                if (listFilteredNullMktPrice.Any())
                                {
                                    ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", "INFO : order(s) with NO MKT Price count " + listFilteredNullMktPrice.Count());
                                    // The configured interval is in seconds, scaled to
                                    // milliseconds for Thread.Sleep, and blocks the calling thread
                                    // for the whole wait.
                                    Thread.Sleep(GenericBL.ConfigManager.EQSIP_MKTPRICE_FROM_DB_ATTEMPTS_INTERVAL * 1000);
                                }
                                else
                                {
                                    // Leaves the retry loop as soon as every retried order has a
                                    // price; the logged count covers priced orders across the
                                    // whole list.
                                    ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", "FORLOOP EXIT : All scrips order price fetched. " + SIPList.Where(sip => sip.MarketPrice > 0).Count());
                                    break;
                                }
                            }
                        }

                        // The manager table is the second result table; if it has no rows the
                        // previous table is kept and the export or queue step works from that one.
                        if (dsSIP.Tables[1] != null && dsSIP.Tables[1].Rows.Count > 0)
                        {
                            dtOdinMgrSettings = dsSIP.Tables[1];
                        }
                        else
                        {
                            ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", "ERROR : Need File Path from Odin Manager Settings table for file export.");
                        }
                    }

                    // Runs in both passes; in the export-only pass the list carries the prices and
                    // quantities stored earlier.
                    ForwardOrdersAndUpdate(SIPList, nExportMode, nSchedulerId, nFileType, nOrderPriceType, sFolderName);
                }
                else
                {
                    ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", "INFO : No Orders for export.");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetEqSIPOrders", ex.ToString());
            }
            // Holds the fund hold results of this run, or whatever was gathered before an
            // exception stopped it.
            return lstSIPFundHoldScrip;
        }

        #endregion

        #region Reject Orders

        /// <summary>
        /// Marks the order as failed, sets its remark code and logs an alert; a later rejection
        /// overwrites the remark, so the last failing check wins. For example, a short SIP Id
        /// followed by a blank ClientId ends with remark EQSIP101. Errors while logging are
        /// swallowed.
        /// </summary>
        public static void RejectOrder(EQSIPScrip SIP, string strRemarks, string strMessage, string strMethod, string strClass = "EQSIP.cs")
        {
            try
            {
                SIP.IsValidationFailed = true;
                SIP.Remarks = strRemarks;
                ErrorLog.WriteLog(strClass, strMethod, "ALERT : " + strMessage + ". " + SIP.SIPId + " Rejected.");
            }
            catch (Exception) { }
        }

        #endregion

        #region Calculate Order Price and Quantity

        /// <summary>
        /// Calculates Quantity and or Order Price according to the requirement
        /// </summary>
        /// <param name="SIPList">List of EQSIP orders to calculate Quantity and or Order Price</param>
        /// <param name="nBuffervalue">Buffer value if calculated - market price or LCP/LTP</param>
        /// <param name="nOrderPriceType">Type of price either MKT or LCP/LTP</param>
        /// <param name="nFileType">1 for common file and 2 for exchange specific file</param>
        private static void CalculateOrderPriceAndQuantity(List<EQSIPScrip> SIPList, int nBuffervalue, int nOrderPriceType, int nFileType)
        {
            try
            {
                int nmktprice = 0, nbufferprice = 0, nltpORlcp = 0;
                // Prices are fetched for the whole list before any order is checked; the fetch
                // skips scrips already priced, through IsPriceUpdated, and clears an EQSIPMKT
                // rejection on any scrip it prices.
                GetTouchLinePriceTickMarketLot(SIPList, GenericBL.GenericConfigManager.ODINFEED_CONN_STRING, GenericBL.GenericConfigManager.ODIN_CONN_STRING);

                ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "Calulating Order Price and Quantity...");

                // Only orders still valid are priced, which includes retried orders whose EQSIPMKT
                // mark the fetch has just cleared.
                foreach (EQSIPScrip sip in SIPList.Where(sip => !sip.IsValidationFailed))
                {
                    try
                    {
                        #region Set Order Price
                        // LTP or LCP is picked per order from the price type; the MKT branches use
                        // MarketPrice instead and ignore this value.
                        if (nOrderPriceType == (int)OrderPriceType.LTP)
                            nltpORlcp = sip.LTP;
                        else if (nOrderPriceType == (int)OrderPriceType.LCP)
                            nltpORlcp = sip.LCP;

                        ErrorLog.WriteLog("EQSIP.cs", "Step 1 ", "nOrderPriceType" + nOrderPriceType + "nLTPorLCP" + nltpORlcp);
                        // Four branches by side and investment mode: quantity-based orders send
                        // InvestedVal as the quantity, while Amount and ORM orders derive the
                        // quantity from InvestedVal and the order price.
                        if (sip.TransactionType == (int)TransactionType.BUY && sip.InvestedBy == (int)InvestedBy.Quantity)
                        {
                            // MKT Based
                            if (nOrderPriceType == (int)OrderPriceType.MKT)
                            {
                                if (nFileType == (int)CSVStructureType.Exchange_Specific)
                                {
                                    // if its exchange specific file, we dont need to send order price as it is sent as 0
                                    sip.OrderPrice = 0;
                                }
                                else if (sip.MarketPrice > 0)
                                {
                                    // A buy at market is capped: market 10500 with cap 10000 gives
                                    // an order price of 10000, logged as pending; a cap of 0
                                    // leaves the market price in place.
                                    if (sip.MarketPrice > sip.CapPrice && sip.CapPrice > 0)
                                    {
                                        sip.OrderPrice = sip.CapPrice;
                                        ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Market Price is greater than Cap Price,(Pending Order)."
                                                                                                        + "SIPId : " + sip.SIPId
                                                                                                        + ", MarketPrice :" + sip.MarketPrice
                                                                                                        + ",CapPrice :" + sip.CapPrice);
                                    }
                                    else
                                    {
                                        sip.OrderPrice = sip.MarketPrice;
                                    }
                                }
                                else
                                {
                                    // Resetting IsPriceUpdated lets the retry fetch price this
                                    // scrip again. This branch has no continue, so Quantity is
                                    // still set at the end of the branch.
                                    sip.IsValidationFailed = true;
                                    sip.IsPriceUpdated = false;
                                    sip.Remarks = "EQSIPMKT";
                                    ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Market Price is not valid. " + sip.SIPId + " Rejected.");
                                }
                            }
                            else // LCP or LTP Based
                            {
                                if (nltpORlcp > 0)
                                {
                                    // Buy buffer: LTP 10000 and buffer 2 give 10000 × 1.02 =
                                    // 10200; a cap of 10100 lowers it to 10100, an upper band of
                                    // 10150 leaves 10100, and the tick step then aligns it.
                                    // Convert.ToInt32 rounds to the nearest integer, with halves
                                    // going to the even one.
                                    nbufferprice = Convert.ToInt32(nltpORlcp * (1 + (double)nBuffervalue / 100));
                                    if (sip.CapPrice > 0)
                                    {
                                        nmktprice = Math.Min(nbufferprice, sip.CapPrice);
                                    }
                                    else
                                    {
                                        nmktprice = nbufferprice;
                                    }

                                    // A DPRH of 0 means no band was parsed for the scrip, so the
                                    // order is rejected with EQSIPDPR and skipped before its
                                    // quantity is set.
                                    if (sip.DPRH > 0)
                                    {
                                        nmktprice = Math.Min(nmktprice, sip.DPRH);
                                    }
                                    else
                                    {
                                        sip.Remarks = "EQSIPDPR";
                                        sip.IsValidationFailed = true;
                                        ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : DPR is not valid. " + sip.SIPId + " Rejected.");
                                        continue;
                                    }

                                    sip.OrderPrice = nmktprice;
                                    // The tick step may reject the order with EQSIPPT, but the
                                    // code carries on and still sets the quantity.
                                    ValidateOrderPriceByPriceTick(sip);
                                }
                                else
                                {
                                    // The remark names which source price was missing, EQSIPLTP or
                                    // EQSIPLCP, following the price type.
                                    sip.Remarks = nOrderPriceType == (int)OrderPriceType.LTP ? "EQSIPLTP" : "EQSIPLCP";
                                    sip.IsValidationFailed = true;
                                    ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "1 ALERT : LTP/LCP is not valid. " + sip.SIPId + " Rejected.");
                                    continue;
                                }
                            }
                            // Quantity-based orders use InvestedVal as the quantity as it is, with
                            // no lot rounding.
                            sip.Quantity = sip.InvestedVal;
                        }
                        else if (sip.TransactionType == (int)TransactionType.SELL && sip.InvestedBy == (int)InvestedBy.Quantity)
                        {
                            // MKT Based
                            if (nOrderPriceType == (int)OrderPriceType.MKT)
                            {
                                if (nFileType == (int)CSVStructureType.Exchange_Specific)
                                {
                                    // if its exchange specific file, we dont need to send order price as it is sent as 0
                                    sip.OrderPrice = 0;
                                }
                                else if (sip.MarketPrice > 0)
                                {
                                    // For a sell the cap works as a floor: market 9800 with cap
                                    // 10000 gives 10000, logged as pending.
                                    if (sip.MarketPrice < sip.CapPrice && sip.CapPrice > 0)
                                    {
                                        sip.OrderPrice = sip.CapPrice;
                                        ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Market Price is less than Cap Price,(Pending Order)."
                                                                                                        + "SIPId : " + sip.SIPId
                                                                                                        + ", MarketPrice :" + sip.MarketPrice
                                                                                                        + ",CapPrice :" + sip.CapPrice);
                                    }
                                    else
                                    {
                                        sip.OrderPrice = sip.MarketPrice;
                                    }
                                }
                                else
                                {
                                    sip.IsValidationFailed = true;
                                    sip.IsPriceUpdated = false;
                                    sip.Remarks = "EQSIPMKT";
                                    ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Market Price is not valid. " + sip.SIPId + " Rejected.");
                                }
                            }
                            else // LCP or LTP Based
                            {
                                if (nltpORlcp > 0)
                                {
                                    // Sell buffer: LTP 10000 and buffer 2 give 9800; a higher cap
                                    // raises it, and a higher lower band DPRL raises it again, so
                                    // the price never falls below either.
                                    nbufferprice = Convert.ToInt32(nltpORlcp * (1 - (double)nBuffervalue / 100));
                                    if (sip.CapPrice > 0)
                                    {
                                        nmktprice = Math.Max(nbufferprice, sip.CapPrice);
                                    }
                                    else
                                    {
                                        nmktprice = nbufferprice;
                                    }

                                    if (sip.DPRL > 0)
                                    {
                                        nmktprice = Math.Max(nmktprice, sip.DPRL);
                                    }
                                    else
                                    {
                                        sip.Remarks = "EQSIPDPR";
                                        sip.IsValidationFailed = true;
                                        ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : DPR is not valid. " + sip.SIPId + " Rejected.");
                                        continue;
                                    }

                                    sip.OrderPrice = nmktprice;
                                    ValidateOrderPriceByPriceTick(sip);
                                }
                                else
                                {
                                    nmktprice = 0;
                                    sip.Remarks = nOrderPriceType == (int)OrderPriceType.LTP ? "EQSIPLTP" : "EQSIPLCP";
                                    sip.IsValidationFailed = true;
                                    ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "2 ALERT : LTP/LCP is not valid. " + sip.SIPId + " Rejected.");
                                    continue;
                                }
                            }
                            sip.Quantity = sip.InvestedVal;
                        }
                        else if (sip.TransactionType == (int)TransactionType.BUY && (sip.InvestedBy == (int)InvestedBy.Amount || sip.InvestedBy == (int)InvestedBy.ORM))
                        {
                            // MKT Based
                            if (nOrderPriceType == (int)OrderPriceType.MKT)
                            {
                                // Unlike the quantity branches, value-based MKT orders keep the
                                // real price here, since the quantity is divided from it; an
                                // exchange-specific file gets price 0 only after the quantity is
                                // known.
                                if (sip.MarketPrice > 0)
                                {
                                    if (sip.MarketPrice > sip.CapPrice && sip.CapPrice > 0)
                                    {
                                        sip.OrderPrice = sip.CapPrice;
                                        ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Market Price is greater than Cap Price,(Pending Order)."
                                                                                                        + "SIPId : " + sip.SIPId
                                                                                                        + ", MarketPrice :" + sip.MarketPrice
                                                                                                        + ",CapPrice :" + sip.CapPrice);
                                    }
                                    else
                                    {
                                        sip.OrderPrice = sip.MarketPrice;
                                    }
                                }
                                else
                                {
                                    // This branch ends with continue, so no quantity is derived
                                    // without a market price.
                                    sip.Remarks = "EQSIPMKT";
                                    sip.IsValidationFailed = true;
                                    sip.IsPriceUpdated = false;
                                    ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Market Price is not valid. " + sip.SIPId + " Rejected.");
                                    continue;
                                }
                            }
                            else // LCP or LTP Based
                            {
                                if (nltpORlcp > 0)
                                {
                                    nbufferprice = Convert.ToInt32(nltpORlcp * (1 + (double)nBuffervalue / 100));
                                    if (sip.CapPrice > 0)
                                    {
                                        nmktprice = Math.Min(nbufferprice, sip.CapPrice);
                                    }
                                    else
                                    {
                                        nmktprice = nbufferprice;
                                    }

                                    if (sip.DPRH > 0)
                                    {
                                        nmktprice = Math.Min(nmktprice, sip.DPRH);
                                    }
                                    else
                                    {
                                        sip.Remarks = "EQSIPDPR";
                                        sip.IsValidationFailed = true;
                                        ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : DPR is not valid. " + sip.SIPId + " Rejected.");
                                        continue;
                                    }

                                    sip.OrderPrice = nmktprice;
                                    ValidateOrderPriceByPriceTick(sip);
                                }
                                else
                                {
                                    sip.Remarks = nOrderPriceType == (int)OrderPriceType.LTP ? "EQSIPLTP" : "EQSIPLCP";
                                    sip.IsValidationFailed = true;
                                    ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "3 ALERT : LTP/LCP is not valid. " + sip.SIPId + " Rejected.");
                                    continue;
                                }
                            }

                            // The invested value must buy at least one lot. With InvestedVal
                            // 500000, price 10200 and lot 10: 500000 ≥ 102000, the quantity is
                            // 500000 / 10200 = 49 by integer division, then rounded down to 40.
                            // Passing this check also keeps a buy quantity from falling below one
                            // lot.
                            if (sip.InvestedVal >= (sip.OrderPrice * sip.RegularLot))
                            {
                                sip.Quantity = (sip.InvestedVal / sip.OrderPrice);
                                AdjustQuantityByRegularLot(sip);

                                // The price is zeroed only now, after the quantity has been worked
                                // out from it.
                                if (nFileType == (int)CSVStructureType.Exchange_Specific && nOrderPriceType == (int)OrderPriceType.MKT)
                                    sip.OrderPrice = 0;
                            }
                            else
                            {
                                // Rejected when the value cannot buy one lot: InvestedVal 90000 at
                                // price 10200 with lot 10 fails, because 90000 is less than
                                // 102000.
                                sip.Remarks = "EQSIPVAL";
                                sip.IsValidationFailed = true;
                                ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Invested Value is not valid. " + sip.SIPId + " Rejected.");
                                continue;
                            }
                        }
                        else if (sip.TransactionType == (int)TransactionType.SELL && (sip.InvestedBy == (int)InvestedBy.Amount || sip.InvestedBy == (int)InvestedBy.ORM))
                        {
                            // MKT Based
                            if (nOrderPriceType == (int)OrderPriceType.MKT)
                            {
                                if (sip.MarketPrice > 0)
                                {
                                    if (sip.MarketPrice < sip.CapPrice && sip.CapPrice > 0)
                                    {
                                        sip.OrderPrice = sip.CapPrice;
                                        ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Market Price is less than Cap Price,(Pending Order)."
                                                                                                        + "SIPId : " + sip.SIPId
                                                                                                        + ", MarketPrice :" + sip.MarketPrice
                                                                                                        + ",CapPrice :" + sip.CapPrice);
                                    }
                                    else
                                    {
                                        sip.OrderPrice = sip.MarketPrice;
                                    }
                                }
                                else
                                {
                                    sip.Remarks = "EQSIPMKT";
                                    sip.IsValidationFailed = true;
                                    sip.IsPriceUpdated = false;
                                    ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Market Price is not valid. " + sip.SIPId + " Rejected.");
                                }
                            }
                            else // LCP or LTP Based
                            {
                                if (nltpORlcp > 0)
                                {
                                    // Sell buffer as in the quantity-based branch: LTP 10000 and
                                    // buffer 2 give 9800 before the cap and DPRL floors are
                                    // applied.
                                    nbufferprice = Convert.ToInt32(nltpORlcp * (1 - (double)nBuffervalue / 100));
                                    if (sip.CapPrice > 0)
                                    {
                                        nmktprice = Math.Max(nbufferprice, sip.CapPrice);
                                    }
                                    else
                                    {
                                        nmktprice = nbufferprice;
                                    }

                                    if (sip.DPRL > 0)
                                    {
                                        nmktprice = Math.Max(nmktprice, sip.DPRL);
                                    }
                                    else
                                    {
                                        sip.Remarks = "EQSIPDPR";
                                        ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : DPR is not valid. " + sip.SIPId + " Rejected.");
                                        sip.IsValidationFailed = true;
                                        continue;
                                    }

                                    sip.OrderPrice = nmktprice;
                                    ValidateOrderPriceByPriceTick(sip);
                                }
                                else
                                {
                                    sip.Remarks = nOrderPriceType == (int)OrderPriceType.LTP ? "EQSIPLTP" : "EQSIPLCP";
                                    ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "4 ALERT : LTP/LCP is not valid. " + sip.SIPId + " Rejected.");
                                    sip.IsValidationFailed = true;
                                    continue;
                                }
                            }
                            // A sell rounds the quantity up to the lot: InvestedVal 500000 at
                            // price 9800 gives 51, and with lot 10 AdjustQuantityByRegularLot
                            // makes it 60.
                            if (sip.InvestedVal >= (sip.OrderPrice * sip.RegularLot))
                            {
                                sip.Quantity = sip.InvestedVal / sip.OrderPrice;
                                AdjustQuantityByRegularLot(sip);
                                if (nFileType == (int)CSVStructureType.Exchange_Specific && nOrderPriceType == (int)OrderPriceType.MKT)
                                    sip.OrderPrice = 0;
                            }
                            else
                            {
                                sip.Remarks = "EQSIPVAL";
                                sip.IsValidationFailed = true;
                                ErrorLog.WriteLog("EQSIP.cs", "CalculateOrderPriceAndQuantity", "ALERT : Invested Value is not valid. " + sip.SIPId + " Rejected.");
                                continue;
                            }
                        }
                        #endregion
                    }
                    catch (Exception eEQSIP)
                    {
                        // An exception on one order is logged and the loop moves on; that order
                        // keeps whatever fields were already set, and its validity flag is left as
                        // it was.
                        ErrorLog.WriteLog("EQSIP", "CalculateOrderPriceAndQuantity", eEQSIP.ToString());
                    }
                }
            }
            catch (Exception eEQSIP)
            {
                // The outer handler catches failures from the price fetch or the loop set-up, so
                // the method never throws to its caller.
                ErrorLog.WriteLog("EQSIP", "CalculateOrderPriceAndQuantity", eEQSIP.ToString());
            }
        }

        /// <summary>
        /// Validates the order price by price tick
        /// </summary>
        /// <param name="scrip">The scrip whose order price we need to validate</param>
        private static void ValidateOrderPriceByPriceTick(EQSIPScrip scrip)
        {
            // A price below one tick is rejected with EQSIPPT. Otherwise the price is aligned to
            // the tick: with tick 5 and price 10203 the remainder is 3, so a buy drops to 10200
            // and a sell rises to 10205. A tick of 0 makes the modulo throw, which the caller's
            // per-order handler logs.
            if (scrip.OrderPrice >= scrip.PriceTick)
            {
                // when order price is not in multiples of price tick
                int res = scrip.OrderPrice % scrip.PriceTick;
                if (res != 0)
                {
                    switch (scrip.TransactionType)
                    {
                        case (int)TransactionType.BUY:
                            scrip.OrderPrice = (scrip.OrderPrice - res);
                            break;
                        case (int)TransactionType.SELL:
                            scrip.OrderPrice = (scrip.OrderPrice - res) + scrip.PriceTick;
                            break;
                    }
                }
            }
            else
            {
                scrip.Remarks = "EQSIPPT";
                scrip.IsValidationFailed = true;
                ErrorLog.WriteLog("EQSIP", "ValidateOrderPriceByPriceTick", "ALERT : Order Price should be in multiple of PriceTick. " + scrip.SIPId + " Rejected.");
            }
        }

        /// <summary>
        /// Adjust Quantity as per regular lot
        /// </summary>
        /// <param name="scrip">The scrip for which we are adjusting the quantity</param>
        private static void AdjustQuantityByRegularLot(EQSIPScrip scrip)
        {
            // Buys round the quantity down to whole lots and sells round up: 49 with lot 10 gives
            // 40 for a buy and 50 for a sell. A RegularLot of 0 makes the modulo throw.
            int res = scrip.Quantity % scrip.RegularLot;
            if (res != 0)
            {
                switch (scrip.TransactionType)
                {
                    case (int)TransactionType.BUY:
                        scrip.Quantity = scrip.Quantity - res;
                        break;
                    case (int)TransactionType.SELL:
                        scrip.Quantity = (scrip.Quantity - res) + scrip.RegularLot;
                        break;
                }
            }
        }

        #endregion

        #region Get Touch line price from Odin/Odin-Feed
        /// <summary>
        /// Fills LTP, LCP, MarketPrice, the price bands, PriceTick and RegularLot for each scrip
        /// from two queries that both receive the distinct MarketId and Token pairs as XML. Each
        /// result row is matched against every scrip, and a scrip is filled only once per pricing
        /// cycle because of IsPriceUpdated. All errors are logged, never thrown.
        /// </summary>
        public static void GetTouchLinePriceTickMarketLot(List<EQSIPScrip> listSIP, string strODINFeedConnection, string strODINConnection,
                                                            string[] arrDPRDetails = null, string strSymbol = "")
        {
            try
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetTouchLinePriceTickMarketLot", "Fetching data from ODIN and ODIN FEED...");
                List<MarketWatchData> objMarketWatchData = null;
                // Grouping on the MarketId and Token pair sends each instrument once, however many
                // orders share it.
                IEnumerable<MarketWatchData> marketWatchList = from sip in listSIP
                                                               group sip by new { sip.MarketId, sip.Token }
                                                                       into sips
                                                               select new MarketWatchData
                                                               {
                                                                   MarketData = sips.Key.MarketId,
                                                                   TokenData = sips.Key.Token
                                                               };

                if (marketWatchList.Any())
                {
                    objMarketWatchData = marketWatchList.ToList();
                    // Using LINQ to XML
                    XElement x = new XElement("ScripDetails", from e in objMarketWatchData
                                                              select
                                                                  new XElement("Sequence",
                                                                               new XAttribute("SegmentId", e.MarketData),
                                                                               new XAttribute("Token", e.TokenData))
                        );

                    // Two databases are queried: the feed connection supplies prices and bands,
                    // the other connection supplies tick size and lot.
                    Database dbODINFeed = DatabaseFactory.CreateDatabase(strODINFeedConnection, true);
                    DataSet dsMarketWatch = dbODINFeed.ExecuteDataSet("stp_GetMarketWatchDetailsRevamp", x.ToString());

                    Database dbODIN = DatabaseFactory.CreateDatabase(strODINConnection, true);
                    DataSet dsPriceTick = dbODIN.ExecuteDataSet("stp_ODINEQSIPGetPriceTick", x.ToString());
                    
                    // Only the first table of the market-watch result is read; a scrip with no
                    // matching row keeps its earlier prices and IsPriceUpdated value, so the
                    // pricing checks later reject it for a missing price.
                    if (dsMarketWatch != null && dsMarketWatch.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow drDetails in dsMarketWatch.Tables[0].Rows)
                        {
                            foreach (EQSIPScrip scrip in listSIP)
                            {
                                try
                                {
                                    // This log line is written for every result row and scrip
                                    // pair, so R rows and S scrips give R × S lines whether or not
                                    // they match.
                                    ErrorLog.WriteLog("EQSIP.cs", "GetTouchLinePriceTickMarketLot", " Scrip Token: " + Convert.ToString(scrip.Token) + " DBToken " + Convert.ToString(drDetails["nToken"])
                                                                                        + " DBMarketSegmentId " + Convert.ToInt32(drDetails["nMarketSegmentId"]) + " ScripMarketSegmentId " + scrip.MarketId
                                                                                        + " IsPriceUpdated: "  + scrip.IsPriceUpdated.ToString());
                                    // IsPriceUpdated stops a scrip from being priced twice. The
                                    // retry loop relies on each EQSIPMKT rejection having reset it to
                                    // false for orders that still need a price.
                                    if (Convert.ToString(drDetails["nToken"]) == Convert.ToString(scrip.Token) && Convert.ToInt32(drDetails["nMarketSegmentId"]) == scrip.MarketId && !scrip.IsPriceUpdated)
                                    {
                                        // Convert.ToString turns DBNull into an empty string, so a
                                        // missing price column becomes 0 instead of throwing.
                                        int nBuyPrice = Convert.ToString(drDetails["nBestFiveBuyPrice1"]) != "" ? Convert.ToInt32(drDetails["nBestFiveBuyPrice1"]) : 0;
                                        int nSellPrice = Convert.ToString(drDetails["nBestFiveSellPrice1"]) != "" ? Convert.ToInt32(drDetails["nBestFiveSellPrice1"]) : 0;
                                        // LTP and LCP are both kept on the scrip, so the pricing
                                        // loop can use either one depending on the price type.
                                        scrip.LTP = Convert.ToString(drDetails["nLastTradedPrice"]) != "" ? Convert.ToInt32(drDetails["nLastTradedPrice"]) : 0;
                                        scrip.LCP = Convert.ToString(drDetails["nClose"]) != "" ? Convert.ToInt32(drDetails["nClose"]) : 0;
                                        if (scrip.LTP == 0)
                                            ErrorLog.WriteLog("EQSIP.cs", "GetTouchLinePriceTickMarketLot", " Token " + Convert.ToString(drDetails["nToken"]) + " LTP " + Convert.ToInt32(drDetails["nLastTradedPrice"]));
                                        if(scrip.LCP == 0)
                                            ErrorLog.WriteLog("EQSIP.cs", "GetTouchLinePriceTickMarketLot", " Token " + Convert.ToString(drDetails["nToken"]) + " LCP " + Convert.ToInt32(drDetails["nClose"]));
                                        // MarketPrice is the highest of best sell, LTP and best
                                        // buy: with buy 10010, sell 10020 and LTP 10015 it is
                                        // 10020. When all three are 0 it falls back to LCP.
                                        int nLTPLCP = Math.Max(nSellPrice, scrip.LTP);
                                        scrip.MarketPrice = Math.Max(nLTPLCP, nBuyPrice);
                                        string strDpr = Convert.ToString(drDetails["pDPR"]);
                                        int nDecLocator;
                                        int.TryParse(Convert.ToString(drDetails["nDecimalLocator"]), out nDecLocator);
                                        if (nDecLocator == 0)
                                            nDecLocator = 100;
                                        if (!string.IsNullOrEmpty(strDpr) && strDpr.IndexOf('-') != -1)
                                        {
                                            scrip.DPRL = (int)(Convert.ToDouble(strDpr.Split('-')[0]) * nDecLocator);
                                            scrip.DPRH = (int)(Convert.ToDouble(strDpr.Split('-')[1]) * nDecLocator);
                                        }
                                        if (scrip.MarketPrice <= 0)
                                            scrip.MarketPrice = scrip.LCP;
                                        
                                        ErrorLog.WriteLog("EQSIP.cs", "GetTouchLinePriceTickMarketLot", "MKTPrice " + scrip.MarketPrice + " SIPId " +  scrip.SIPId);
                                        scrip.IsPriceUpdated = true;
                                        // A fresh price clears an EQSIPMKT rejection so the
                                        // pricing loop checks the order again; other remarks are
                                        // left alone.
                                        if (scrip.Remarks == "EQSIPMKT")
                                        {
                                            scrip.IsValidationFailed = false;
                                            scrip.Remarks = "";
                                        }
                                        // PriceTick and RegularLot come from the first row of the
                                        // second query with the same token and segment; if none
                                        // matches, First throws after the price fields and
                                        // IsPriceUpdated are already set, and the per-scrip
                                        // handler logs it.
                                        scrip.PriceTick = dsPriceTick.Tables[0].AsEnumerable().Where(row => Convert.ToInt32(row["nToken"]) == Convert.ToInt32(drDetails["nToken"])
                                                                                                            && Convert.ToInt32(row["nMarketSegmentId"]) == Convert.ToInt32(drDetails["nMarketSegmentId"]))
                                                                                                            .Select(row => Convert.ToInt32(row["nPriceTick"])).First<int>();
                                        scrip.RegularLot = dsPriceTick.Tables[0].AsEnumerable().Where(row => Convert.ToInt32(row["nToken"]) == Convert.ToInt32(drDetails["nToken"])
                                                                                                            && Convert.ToInt32(row["nMarketSegmentId"]) == Convert.ToInt32(drDetails["nMarketSegmentId"]))
                                                                                                            .Select(row => Convert.ToInt32(row["nRegularLot"])).First<int>();
                                    }
                                }
                                catch (Exception exEQSIP)
                                {
                                    // A failure on one scrip is logged, and the remaining scrips
                                    // and rows are still processed.
                                    ErrorLog.WriteLog("EQSIP.cs", "GetTouchLinePriceTickMarketLot", exEQSIP.ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetTouchLinePriceTickMarketLot", ex.ToString());
            }
        }

        /// <summary>
        /// Runs the same market-watch procedure as the price fetch, but with CommandTimeout 0,
        /// which ADO.NET treats as no time limit. Returns null after logging on any error.
        /// </summary>
        public static DataSet GetMWDataSet(string strXmlData, string strODINFeedConnection)
        {
            try
            {
                DataSet ds = null;
                Database dbODINFeed = null;

                dbODINFeed = DatabaseFactory.CreateDatabase(strODINFeedConnection, true);
                DbCommand cmd = dbODINFeed.GetStoredProcCommand("stp_GetMarketWatchDetailsRevamp", strXmlData);
                cmd.CommandTimeout = 0;
                ds = dbODINFeed.ExecuteDataSet(cmd);

                return ds;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetMWDataSet", ex.ToString());
                return null;
            }
        }

        #endregion

        #region Forward Orders and Update Orders

        /// <summary>
        /// Forwards Orders either through export or MSMQ and update orders with calculated installments
        /// </summary>
        public static void ForwardOrdersAndUpdate(List<EQSIPScrip> SIPList, int nExportMode, int nSchedulerId, int nFileType, int nOrderPriceType, string sFolderName)
        {
            // EXPORT_EXCEL and AUTO go to the file writers and MSMQ to the queue; any other mode
            // forwards nothing and so updates nothing. Each path calls the installment update
            // itself, per manager.
            try
            {
                if (nExportMode == (int)ExportMode.EXPORT_EXCEL || nExportMode == (int)ExportMode.AUTO)
                {
                    CreateBulkOrderFile(SIPList, nFileType, nOrderPriceType, nSchedulerId, nExportMode, sFolderName);
                }
                else if (nExportMode == (int)ExportMode.MSMQ)
                {
                    SendOrdersToOMS(SIPList, nOrderPriceType, nSchedulerId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "ForwardOrdersAndUpdate", ex.ToString());
            }
        }

        #region Exports

        /// <summary>
        /// Get file structure for sending orders
        /// </summary>
        /// <param name="sFolderName">Base folder of the file formats</param>
        /// <param name="nExportMode">Export mode</param>
        /// <param name="nFileType">File format to read</param>
        /// <returns>A data table containig all the keys of sand fields to create the csv file for sending orders</returns>
        private static DataTable GetFileStructure(string sFolderName, int nExportMode, int nFileType = 0)
        {
            // Loads an XML template and turns each child of its root into a row, with Name set to
            // the element name and Value to its inner text. The file writers make one column per
            // row; a non-empty Value is written into every order as a constant, while an empty one
            // is filled from a scrip property of the same name. On any error the result is null.
            DataTable dtFileReadable = null;
            try
            {
                string strFilePath = string.Empty;
                string strCommonFormatFile = "EQSIP_COMMON.xml";
                string strNSEFormatFile = "EQSIP_NSE.xml";
                string strBSEFormatFile = "EQSIP_BSE.xml";
                string strMSEFormatFile = "EQSIP_MSE.xml";
                XmlDocument oXMLDocument = new XmlDocument();
                // Manual export reads templates from Files\EQSIP\ExchangeFileFormat under the base
                // folder; the other modes read them directly from the base folder.
                if (nExportMode == (int)ExportMode.EXPORT_EXCEL)
                {
                    sFolderName = Path.Combine(sFolderName, @"Files\EQSIP\ExchangeFileFormat");
                }

                // The exchange-specific file types pick their own template, and any other value, 0
                // included, reads the common one.
                if (nFileType == (int)CSVStructureType.Exchange_Specific_NSEFUT)
                {
                    strFilePath = sFolderName + "\\" + strNSEFormatFile;
                }
                else if (nFileType == (int)CSVStructureType.Exchange_Specific_BSE)
                {
                    strFilePath = sFolderName + "\\" + strBSEFormatFile;
                }
                else if (nFileType == (int)CSVStructureType.Exchange_Specific_MSEI)
                {
                    strFilePath = sFolderName + "\\" + strMSEFormatFile;
                }
                else
                {
                    strFilePath = sFolderName + "\\" + strCommonFormatFile;
                }
                // A missing or malformed template throws here; the handler logs it and returns
                // null, and the caller's NewRow on null then fails inside the caller's own
                // handler, so no file is written for that market.
                oXMLDocument.Load(strFilePath);
                ErrorLog.WriteLog("EQSIP.cs", "GetFileStructure", "INFO : File structure grabbed from " + strFilePath);

                // Both columns are untyped text, so template values reach the file exactly as
                // written in the XML.
                dtFileReadable = new DataTable();
                dtFileReadable.Columns.Add("Name");
                dtFileReadable.Columns.Add("Value");
                foreach (XmlNode root in oXMLDocument.DocumentElement.ChildNodes)
                {
                    DataRow dr = dtFileReadable.NewRow();
                    dr["Name"] = root.Name;
                    dr["Value"] = root.InnerText;
                    dtFileReadable.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetFileStructure", ex.ToString());
            }
            return dtFileReadable;
        }
        /// <summary>
        /// Creates the bulk order excel
        /// </summary>
        /// <param name="listScrip">List Of Scrips that we have to order</param>
        /// <param name="nFileType">The file type selected like - Common/NSE FUT-OPT/BSE/MSEI</param>
        /// <param name="nOrderPriceType">Order Price Type</param>
        private static void CreateBulkOrderFile(List<EQSIPScrip> listScrip, int nFileType, int nOrderPriceType, int nSchedulerId, int nExportMode, string sFolderName)
        {
            // Writes one common file, or one file per market, from SIPList, then after a manual
            // pricing pass starts the export-only pass.
            try
            {
                if (nFileType == (int)CSVStructureType.Common)
                {
                    CreateCommonBulkOrderFile(SIPList, nOrderPriceType, nSchedulerId, nExportMode, sFolderName: sFolderName, nFileType);
                }
                else
                {
                    NSEEQList = new List<EQSIPScrip>();
                    BSEEQList = new List<EQSIPScrip>();
                    MSEEQList = new List<EQSIPScrip>();
                    foreach (EQSIPScrip scrip in SIPList)
                    {
                        // Orders of any market other than NSE, BSE and MSE go into no exchange
                        // file.
                        switch (scrip.MarketId)
                        {
                            case (int)Market.NSE: NSEEQList.Add(scrip); break;
                            case (int)Market.BSE: BSEEQList.Add(scrip); break;
                            case (int)Market.MSE: MSEEQList.Add(scrip); break;
                            default: break;
                        }
                    }
                    if (NSEEQList.Any())
                        CreateNSEBulkOrderFile(NSEEQList, nOrderPriceType, nSchedulerId, nExportMode, sFolderName, nFileType);

                    if (BSEEQList.Any())
                        CreateBSEBulkOrderFile(BSEEQList, nOrderPriceType, nSchedulerId, nExportMode, sFolderName, nFileType);

                    if (MSEEQList.Any())
                        CreateMSEBulkOrderFile(MSEEQList, nOrderPriceType, nSchedulerId, nExportMode, sFolderName, nFileType);
                }

                // After a manual pricing pass, GetEqSIPOrders is called again with the stored
                // settings, IsOnlyExportMode true, non-business-day export YES and detail logging
                // off; that pass reads the orders back with their stored prices and writes the
                // files. Because IsOnlyExportMode is true in that pass, this block does not run
                // again inside it.
                if (nExportMode == (int)ExportMode.EXPORT_EXCEL && !IsOnlyExportMode)
                {
                    ErrorLog.WriteLog("EQSIP.cs", "CreateBulkOrderFile", "INFO : Only Export Mode is enabled");
                    GetEqSIPOrders(EQSIP.nSchedulerId, EQSIP.nExportMode, EQSIP.nFileType, nBufferValue, EQSIP.nOrderPriceType, EQSIP.sFolderName, FrequenciesAllowed: FrequenciesAllowed, strFromDate: sFromDate
                                    , strToDate: sToDate, nHolidayExport: (int)NonBusinessDayExport.YES, sProductType: sProductType, IsOnlyExportMode: true, bErrorLogging: false);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "CreateBulkOrderFile", ex.ToString());
            }
        }

        /// <summary>
        /// Create NSE bulk order file
        /// </summary>
        /// <param name="SIPList">List of EQSIP orders to export</param>
        /// <param name="nOrderPriceType">Order price type either MKT or Buffered LTP or Buffered LCP</param>
        private static void CreateNSEBulkOrderFile(List<EQSIPScrip> SIPList, int nOrderPriceType, int nSchedulerId, int nExportMode, string sFolderName, int nFileType)
        {
            // Builds one row per order from the NSE template and hands the table to ExportToExcel,
            // which splits it by manager.
            try
            {
                DataTable dt = new DataTable();
                DataRow dr;
                int nReferenceNo = 0;
                #region Columns
                // A ManagerIP column is appended so ExportToExcel can split rows by manager;
                // ExportToExcel removes it again before writing.
                DataTable dtFileReadable = GetFileStructure(sFolderName, nExportMode, (int)CSVStructureType.Exchange_Specific_NSEFUT);
                DataRow drr = dtFileReadable.NewRow();
                drr[0] = "ManagerIP";
                drr[1] = string.Empty;
                dtFileReadable.Rows.Add(drr);
                foreach (DataRow drrr in dtFileReadable.Rows)
                {
                    dt.Columns.Add((Convert.ToString(drrr[0])).Trim());
                }
                #endregion
                #region Rows
                foreach (EQSIPScrip scrip in SIPList)
                {
                    dr = dt.NewRow();
                    foreach (DataRow drrr in dtFileReadable.Rows)
                    {
                        string strPropertyName = Convert.ToString(drrr[0]).Trim();
                        string strProperyValue = Convert.ToString(drrr[1]).Trim();
                        if (strPropertyName.Equals("ProductType", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Loops over all ProductType members; the one whose name equals
                            // sProductType sets the cell to its number, and no match leaves the
                            // cell DBNull, which String.Join later writes as empty text.
                            foreach (ProductType eProductType in Enum.GetValues(typeof(ProductType)))
                                if (sProductType == Convert.ToString(eProductType))
                                    dr[strPropertyName] = Convert.ToInt32(eProductType);
                        }
                        else if (strPropertyName.Equals("ReferenceNo", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // ReferenceNo runs 1, 2, 3 over every order in this list, rejected
                            // ones and all managers included, so after ExportManagerWise drops
                            // rejected rows and splits by manager the numbers in a file can have
                            // gaps.
                            dr[strPropertyName] = ++nReferenceNo;
                        }
                        else if (strPropertyName.Equals("OrderPrice", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The stored whole number becomes a decimal: 10205 is written as
                            // 102.05.
                            dr[strPropertyName] = (decimal)scrip.OrderPrice / 100;
                        }
                        else if (!string.IsNullOrEmpty(strProperyValue))
                        {
                            // A non-empty template value is written unchanged into every row.
                            dr[strPropertyName] = strProperyValue;
                        }
                        else if (scrip.GetType().GetProperty(strPropertyName) != null)
                        {
                            // The guard before this uses a case-sensitive lookup, so a template
                            // name whose case differs from the property falls through to an empty
                            // cell even though this IgnoreCase lookup would match.
                            dr[strPropertyName] = scrip.GetType().GetProperty(strPropertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase).GetValue(scrip, null);
                        }
                        else
                        {
                            dr[strPropertyName] = string.Empty;
                        }
                    }
                    dt.Rows.Add(dr);
                }
                #endregion
                // The file-type value is passed as ExportToExcel's market argument, which
                // ExportToExcel compares with the Market values to choose path, suffix and
                // separator.
                ExportToExcel(dt, SIPList, nSchedulerId, nExportMode, sFolderName, nFileType, (int)CSVStructureType.Exchange_Specific_NSEFUT);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "CreateNSEBulkOrderFile", ex.ToString());
            }
        }

        /// <summary>
        /// Create BSE bulk order file
        /// </summary>
        /// <param name="SIPList">EQSIP orders to export</param>
        private static void CreateBSEBulkOrderFile(List<EQSIPScrip> SIPList, int nOrderPriceType, int nSchedulerId, int nExportMode, string sFolderName, int nFileType)
        {
            // Same row building as the NSE writer, with B or S for TransactionType and M or L for
            // OrderType, and no ReferenceNo numbering.
            try
            {
                DataTable dt = new DataTable();
                DataRow dr;
                #region Columns
                DataTable dtFileReadable = GetFileStructure(sFolderName, nExportMode, (int)CSVStructureType.Exchange_Specific_BSE);
                DataRow drr = dtFileReadable.NewRow();
                drr[0] = "ManagerIP";
                drr[1] = string.Empty;
                dtFileReadable.Rows.Add(drr);
                foreach (DataRow drrr in dtFileReadable.Rows)
                {
                    dt.Columns.Add((drrr[0]).ToString().Trim());
                }
                #endregion
                #region Rows
                foreach (EQSIPScrip scrip in SIPList)
                {
                    dr = dt.NewRow();
                    foreach (DataRow drrr in dtFileReadable.Rows)
                    {
                        string strPropertyName = Convert.ToString(drrr[0]).Trim();
                        string strProperyValue = Convert.ToString(drrr[1]).Trim();
                        if (strPropertyName.Equals("TransactionType", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Anything other than BUY is written as S.
                            if (scrip.TransactionType == (int)TransactionType.BUY)
                                dr[strPropertyName] = "B";
                            else
                                dr[strPropertyName] = "S";
                        }
                        else if (strPropertyName.Equals("ProductType", StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (ProductType eProductType in Enum.GetValues(typeof(ProductType)))
                                if (sProductType == Convert.ToString(eProductType))
                                    dr[strPropertyName] = Convert.ToInt32(eProductType);
                        }
                        else if (strPropertyName.Equals("OrderType", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // M marks MKT pricing; every other price type is written as L.
                            if (nOrderPriceType == (int)OrderPriceType.MKT)
                                dr[strPropertyName] = "M";
                            else
                                dr[strPropertyName] = "L";
                        }
                        else if (strPropertyName.Equals("OrderPrice", StringComparison.InvariantCultureIgnoreCase))
                        {
                            dr[strPropertyName] = (decimal)scrip.OrderPrice / 100;
                        }
                        else if (!string.IsNullOrEmpty(strProperyValue))
                        {
                            dr[strPropertyName] = strProperyValue;
                        }
                        else if (scrip.GetType().GetProperty(strPropertyName) != null)
                        {
                            dr[strPropertyName] = scrip.GetType().GetProperty(strPropertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase).GetValue(scrip, null);
                        }
                        else
                        {
                            dr[strPropertyName] = string.Empty;
                        }
                    }
                    dt.Rows.Add(dr);
                }

                #endregion
                ExportToExcel(dt, SIPList, nSchedulerId, nExportMode, sFolderName, nFileType, (int)CSVStructureType.Exchange_Specific_BSE);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "CreateBSEBulkOrderFile", ex.ToString());
            }
        }

        /// <summary>
        /// Create MSEI bulk order file
        /// </summary>
        /// <param name="SIPList">EQSIP orders to export</param>
        private static void CreateMSEBulkOrderFile(List<EQSIPScrip> SIPList, int nOrderPriceType, int nSchedulerId, int nExportMode, string sFolderName, int nFileType)
        {
            // Same layout rules as the NSE writer, with the MSEI template and its own reference
            // numbering.
            try
            {
                DataTable dt = new DataTable();
                DataRow dr;
                int nReferenceNo = 0;
                #region Columns
                DataTable dtFileReadable = GetFileStructure(sFolderName, nExportMode, (int)CSVStructureType.Exchange_Specific_MSEI);
                DataRow drr = dtFileReadable.NewRow();
                drr[0] = "ManagerIP";
                drr[1] = string.Empty;
                dtFileReadable.Rows.Add(drr);
                foreach (DataRow drrr in dtFileReadable.Rows)
                {
                    dt.Columns.Add(drrr[0].ToString().Trim());
                }
                #endregion
                #region Rows
                foreach (EQSIPScrip scrip in SIPList)
                {
                    dr = dt.NewRow();
                    foreach (DataRow drrr in dtFileReadable.Rows)
                    {

                        string strPropertyName = Convert.ToString(drrr[0]).Trim();
                        string strProperyValue = Convert.ToString(drrr[1]).Trim();
                        if (strPropertyName.Equals("ProductType", StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (ProductType eProductType in Enum.GetValues(typeof(ProductType)))
                                if (sProductType == Convert.ToString(eProductType))
                                    dr[strPropertyName] = Convert.ToInt32(eProductType);
                        }
                        else if (strPropertyName.Equals("ReferenceNo", StringComparison.InvariantCultureIgnoreCase))
                        {
                            dr[strPropertyName] = ++nReferenceNo;
                        }
                        else if (strPropertyName.Equals("OrderPrice", StringComparison.InvariantCultureIgnoreCase))
                        {
                            dr[strPropertyName] = (decimal)scrip.OrderPrice / 100;
                        }
                        else if (!string.IsNullOrEmpty(strProperyValue))
                        {
                            dr[strPropertyName] = strProperyValue;
                        }
                        else if (scrip.GetType().GetProperty(strPropertyName) != null)
                        {
                            dr[strPropertyName] = scrip.GetType().GetProperty(strPropertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase).GetValue(scrip, null);
                        }
                        else
                        {
                            dr[strPropertyName] = string.Empty;
                        }
                    }
                    dt.Rows.Add(dr);
                }
                #endregion
                ExportToExcel(dt, SIPList, nSchedulerId, nExportMode, sFolderName, nFileType, (int)CSVStructureType.Exchange_Specific_MSEI);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "CreateMSEBulkOrderFile", ex.ToString());
            }
        }
        /// <summary>
        /// Builds the single common file: exchange name text for MarketId, sProductType as given,
        /// BUY or SELL, a per-market Validity, and COL set to 1 for MKT pricing.
        /// </summary>
        private static void CreateCommonBulkOrderFile(List<EQSIPScrip> SIPList, int nOrderPriceType, int nSchedulerId, int nExportMode, string sFolderName, int nFileType)
        {
            try
            {
                DataTable dt = new DataTable();
                DataRow dr;
                #region Columns
                // File type 0 loads the common template.
                DataTable dtFileReadable = GetFileStructure(sFolderName, nExportMode, 0);
                DataRow drr = dtFileReadable.NewRow();
                drr["Name"] = "ManagerIP";
                drr["Value"] = string.Empty;
                dtFileReadable.Rows.Add(drr);
                foreach (DataRow drrr in dtFileReadable.Rows)
                {
                    dt.Columns.Add(drrr[0].ToString().Trim());
                }
                #endregion
                #region Rows
                foreach (EQSIPScrip scrip in SIPList)
                {
                    dr = dt.NewRow();
                    foreach (DataRow drrr in dtFileReadable.Rows)
                    {
                        string strPropertyName = Convert.ToString(drrr[0]).Trim();
                        string strProperyValue = Convert.ToString(drrr[1]).Trim();

                        if (strPropertyName.Equals("MarketId", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A MarketId other than the three listed leaves the cell empty.
                            if (scrip.MarketId == (int)Market.NSE)
                                dr[strPropertyName] = "NSE";
                            else if (scrip.MarketId == (int)Market.BSE)
                                dr[strPropertyName] = "BSE";
                            else if (scrip.MarketId == (int)Market.MSE)
                                dr[strPropertyName] = "MSE";
                        }
                        else if (strPropertyName.Equals("ProductType", StringComparison.InvariantCultureIgnoreCase))
                        {
                            dr[strPropertyName] = sProductType;
                        }
                        else if (strPropertyName.Equals("TransactionType", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (scrip.TransactionType == (int)TransactionType.BUY)
                                dr[strPropertyName] = "BUY";
                            else
                                dr[strPropertyName] = "SELL";
                        }
                        else if (strPropertyName.Equals("OrderPrice", StringComparison.InvariantCultureIgnoreCase))
                        {
                            dr[strPropertyName] = (decimal)scrip.OrderPrice / 100;
                        }
                        else if (strPropertyName.Equals("Validity", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // NSE and MSE orders get DAY and BSE orders EOTODY; other markets stay
                            // empty.
                            if (scrip.MarketId == (int)Market.NSE)
                                dr[strPropertyName] = "DAY";
                            else if (scrip.MarketId == (int)Market.BSE)
                                dr[strPropertyName] = "EOTODY";
                            else if (scrip.MarketId == (int)Market.MSE)
                                dr[strPropertyName] = "DAY";
                        }
                        else if (strPropertyName.Equals("COL", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // COL is 1 for MKT pricing and 0 for LTP or LCP pricing, matching the
                            // flag sent to the queue.
                            if (nOrderPriceType == (int)OrderPriceType.MKT)
                                dr[strPropertyName] = 1;
                            else
                                dr[strPropertyName] = 0;
                        }
                        else if (!string.IsNullOrEmpty(strProperyValue))
                        {
                            dr[strPropertyName] = strProperyValue;
                        }
                        else if (scrip.GetType().GetProperty(strPropertyName) != null)
                        {
                            dr[strPropertyName] = scrip.GetType().GetProperty(strPropertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase).GetValue(scrip, null);
                        }
                        else
                        {
                            dr[strPropertyName] = string.Empty;
                        }
                    }
                    dt.Rows.Add(dr);
                }
                #endregion
                // Market 0 tells ExportToExcel this is the common file.
                ExportToExcel(dt, SIPList, nSchedulerId, nExportMode, sFolderName, nFileType, 0);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "CreateCommonBulkOrderFile", ex.ToString());
            }
        }

        /// <summary>
        /// Exports the manager wise EQSIP Orders to excel
        /// </summary>
        /// <param name="dt">Export orders datatable</param>
        /// <param name="SIPList">List of EQSIP orders to export</param>
        /// <param name="nSchedulerId">Scheduler Id</param>
        /// <param name="nExportMode">Export mode</param>
        /// <param name="sFolderName">Base folder for manual export</param>
        /// <param name="nFileType">File type - common/Exchange Specific File</param>
        /// <param name="nMarketId">Market of the file, 0 for the common file</param>
        public static void ExportToExcel(DataTable dt, List<EQSIPScrip> SIPList, int nSchedulerId, int nExportMode, string sFolderName, int nFileType, int nMarketId = 0)
        {
            // Walks the manager settings rows: for each manager it picks that manager's scrips and
            // table rows by trimmed IP, drops the ManagerIP column, builds the file name and path,
            // and calls ExportManagerWise, which writes the file and runs the update for that
            // manager. Managers with no orders get nothing.
            try
            {
                List<EQSIPScrip> filteredSIPListForExport = null;
                DataTable dtFileExport = new DataTable();
                string strSeparator = ",";
                string strBulkOrderFileName = string.Empty;
                foreach (DataRow drEqSIP in dtOdinMgrSettings.Rows)
                {
                    string strFilePath = string.Empty;
                    // File names start with a ddMMyyyyhhmmssfff stamp, which uses the 12-hour hh
                    // with no AM/PM marker, then an underscore, the manager IP and, in manual
                    // mode, a market suffix.
                    strBulkOrderFileName = DateTime.Now.ToString("ddMMyyyyhhmmssfff");
                    filteredSIPListForExport = SIPList.Where(x => x.ManagerIP == Convert.ToString(drEqSIP["sMappedManagerIP"]).Trim())
                                                      .ToList<EQSIPScrip>();

                    var rows = dt.AsEnumerable().Where(myRow => myRow.Field<string>("ManagerIP") == Convert.ToString(drEqSIP["sMappedManagerIP"]).Trim());
                    if (rows.Any())
                    {
                        // dtFileExport is only replaced when this manager has rows; otherwise the
                        // previous manager's table is left in place.
                        dtFileExport = rows.CopyToDataTable();
                        dtFileExport.Columns.Remove("ManagerIP");
                    }
                    strBulkOrderFileName += "_" + Convert.ToString(drEqSIP["sMappedManagerIP"]).Trim();
                    if (filteredSIPListForExport.Any())
                    {
                        // In manual mode only a suffix is added and the path comes from the Import
                        // folder further down; in other modes the path is read from the manager's
                        // column for that market, and a blank column leaves it empty and logs an
                        // alert.
                        if (nMarketId == 0)
                        {
                            if (nExportMode == (int)ExportMode.EXPORT_EXCEL)
                                strBulkOrderFileName += "_COM";
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(drEqSIP["sEQSIPCOMFilePath"])))
                                {
                                    strFilePath = Convert.ToString(drEqSIP["sEQSIPCOMFilePath"]);
                                }
                                else
                                {
                                    ErrorLog.WriteLog("EQSIP.cs", "ExportToExcel", "ALERT : Check Common file path in tbl_OdinManagerSettings");
                                }
                            }
                        }
                        else
                        {
                            switch (nMarketId)
                            {
                                case (int)Market.NSE:
                                    if (nExportMode == (int)ExportMode.EXPORT_EXCEL)
                                        strBulkOrderFileName += "_NSE";
                                    else
                                    {
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(drEqSIP["sEQSIPNSEFilePath"])))
                                        {
                                            strFilePath = Convert.ToString(drEqSIP["sEQSIPNSEFilePath"]);
                                        }
                                        else
                                        {
                                            ErrorLog.WriteLog("EQSIP.cs", "ExportToExcel", "ALERT : Check NSE file path in tbl_OdinManagerSettings");
                                        }
                                    }
                                    break;
                                case (int)Market.BSE:
                                    // BSE files are pipe-separated; every other file uses commas.
                                    strSeparator = "|";
                                    if (nExportMode == (int)ExportMode.EXPORT_EXCEL)
                                        strBulkOrderFileName += "_BSE";
                                    else
                                    {
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(drEqSIP["sEQSIPBSEFilePath"])))
                                        {
                                            strFilePath = Convert.ToString(drEqSIP["sEQSIPBSEFilePath"]);
                                        }
                                        else
                                        {
                                            ErrorLog.WriteLog("EQSIP.cs", "ExportToExcel", "ALERT : Check BSE file path in tbl_OdinManagerSettings");
                                        }
                                    }
                                    break;
                                case (int)Market.MSE:
                                    if (nExportMode == (int)ExportMode.EXPORT_EXCEL)
                                        strBulkOrderFileName += "_MSE";
                                    // For MSE the configured path is read in every mode. In Excel
                                    // mode it is then replaced by the Import folder below.
                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(drEqSIP["sEQSIPMSEFilePath"])))
                                    {
                                        strFilePath = Convert.ToString(drEqSIP["sEQSIPMSEFilePath"]);
                                    }
                                    else
                                    {
                                        ErrorLog.WriteLog("EQSIP.cs", "ExportToExcel", "ALERT : Check MSE file path in tbl_OdinManagerSettings");
                                    }
                                    break;
                            }
                        }
                        // Manual exports all go to Files/EQSIP/Import under the base folder,
                        // replacing any path read from the settings.
                        if (nExportMode == (int)ExportMode.EXPORT_EXCEL)
                            strFilePath = Path.Combine(sFolderName, @"Files/EQSIP/Import");

                        // Only the Common and Exchange_Specific file types add an extension here.
                        if (nFileType == (int)CSVStructureType.Common)
                            strBulkOrderFileName += ".csv";
                        else if (nFileType == (int)CSVStructureType.Exchange_Specific)
                            strBulkOrderFileName += ".txt";
                        ExportManagerWise(dtFileExport, filteredSIPListForExport, nSchedulerId, strFilePath, nExportMode, strBulkOrderFileName, nFileType, strSeparator);
                        strBulkOrderFileName = string.Empty;
                    }
                }
                // Orders whose manager IP is missing from the settings are listed in the log; on
                // this path they are neither written nor updated.
                if (!IsOnlyExportMode)
                {
                    HashSet<string> sManagerIp = new HashSet<string>((from s in dtOdinMgrSettings.AsEnumerable()
                                                                       select Convert.ToString(s["sMappedManagerIP"]).Trim()).ToList<string>());
                    List<string> sEQSIPWithoutOrders = SIPList.Where(sip => !sManagerIp.Contains(sip.ManagerIP)).Select(sip => sip.SIPId).ToList();
                    if (sEQSIPWithoutOrders.Any())
                        ErrorLog.WriteLog("EQSIP.cs", "ExportToExcel", "ALERT : EQSIP orders unable to export due to inactive manager : " + string.Join("|", sEQSIPWithoutOrders));
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "ExportToExcel", ex.ToString());
            }
        }
        public static void ExportManagerWise(DataTable dt, List<EQSIPScrip> SIPList, int nSchedulerId, string strFilePath, int nExportMode, string strBulkOrderFileName, int nFileType, string strSeparator)
        {
            // Writes one manager's valid orders as separator-joined lines with a checksum, then in
            // the pricing pass updates all of that manager's orders in the database and, when
            // enabled, runs fund hold for them.
            try
            {
                string strExcelName = strFilePath;
                List<string> strnewcontent = new List<string>();
                // A row is kept only if its SIPId belongs to a valid order; the list of valid ids
                // is rebuilt for each row checked.
                var rows = dt.AsEnumerable().Where(row => SIPList.Where(allsip => !allsip.IsValidationFailed).Select(sip => sip.SIPId).ToList<string>().Contains(row["SIPId"] as string));
                if (rows.Any())
                {
                    // Each line is the row's values joined in column order, then passed through
                    // AddCheckSum together with the file type.
                    var newLinesExport = rows.Select(row => AddCheckSum(string.Join(strSeparator, row.ItemArray), nFileType));
                    strnewcontent.AddRange(newLinesExport);
                }
                // A missing manual folder is created as given; in AUTO mode the replacement folder
                // is created instead of the configured one.
                if (!Directory.Exists(strExcelName))
                {
                    if (nExportMode == (int)ExportMode.EXPORT_EXCEL)
                    {
                        Directory.CreateDirectory(strExcelName);
                    }
                    else if (nExportMode == (int)ExportMode.AUTO)
                    {
                        // The files go to the BulkOrderFiles subfolder of the base folder.
                        strExcelName = Path.Combine(sFolderName, "BulkOrderFiles");
                        Directory.CreateDirectory(strExcelName);
                    }
                }
                // A separator is appended because the file name is concatenated directly: the
                // manual path built with Path.Combine contains a forward slash, so a forward slash
                // is added.
                strExcelName = CheckDirectorySeparator(strExcelName);

                try
                {
                    // In the manual pricing pass nothing is written here; the file comes from the
                    // export-only pass started afterwards. A manager whose orders were all
                    // rejected gets no file.
                    if (rows.Any() && (nExportMode == (int)ExportMode.AUTO || IsOnlyExportMode))
                    {
                        // File.WriteAllLines replaces any existing file with the same name.
                        File.WriteAllLines((strExcelName + strBulkOrderFileName), strnewcontent);
                        ErrorLog.WriteLog("EQSIP.cs", "ExportManagerWise", "INFO : '" + SIPList.Count(sip => !sip.IsValidationFailed)
                        + "' orders out of '" + SIPList.Count() + "' are successfully exported to file '"
                        + strBulkOrderFileName + "' at path '" + strExcelName + "'");
                    }
                    if (!IsOnlyExportMode)
                    {
                        // nExportMode is fixed at AUTO here, whatever mode the run uses. The file and
                        // MSMQ paths differ only in the flags they pass.
                        UpdateOrdersAddInstallmentsMaintainLogs(nSchedulerId,SIPList, nExportMode: (int)ExportMode.AUTO);
                    }
                    ErrorLog.WriteLog("EQSIP.cs", "ExportManagerWise", "Auto Fund Hold License - "+ bMELVAZOAutoFundHoldAllowed.ToString());
                    if (bMELVAZOAutoFundHoldAllowed && !IsOnlyExportMode)
                    {
                        // SIPList is never empty here, since ExportToExcel calls this only when
                        // the manager has orders, so element 0 supplies the manager IP.
                        ProcessFundAutoHoldforOrders(SIPList[0].ManagerIP, SIPList);
                    }
                    else
                    {
                        if (!bMELVAZOAutoFundHoldAllowed)
                            ErrorLog.WriteLog("EQSIP.cs", "ExportManagerWise", "Auto Fund Hold License is OFF, so action required on the pending orders");
                    }
                }
                catch (Exception )
                {
                    // The inner handler adds the order count and file name to the log, then
                    // rethrows so the outer handler logs the full exception.
                    ErrorLog.WriteLog("EQSIP.cs", "ExportManagerWise", "Error exporting " + SIPList.Count + " orders belonging to " + strBulkOrderFileName);
                    throw;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "ExportManagerWise", ex.ToString());
            }
        }

        /// <summary>
        /// For Exchange_Specific the line is returned unchanged. Otherwise the last character is
        /// dropped and a three-digit checksum plus a comma is appended: X,, becomes X, with sum 88
        /// + 44 = 132, giving X,132, as the result. An empty line makes Remove throw, and the text
        /// CheckSum error for this order is returned instead.
        /// </summary>
        public static string AddCheckSum(string strOrderInString, int bReturnSameString)
        {
            string strRetValue;
            try
            {
                if (bReturnSameString == (int)CSVStructureType.Exchange_Specific)
                {
                    strRetValue = strOrderInString;
                }
                else
                {
                    strOrderInString = strOrderInString.Remove(strOrderInString.Length - 1);
                    char[] buf = strOrderInString.ToCharArray();
                    long bufLen = buf.Length;
                    strRetValue = strOrderInString + GenerateCheckSum(buf, bufLen) + ",";
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "AddCheckSum", ex.ToString());
                strRetValue = "CheckSum error for this order";
            }

            return strRetValue;
        }

        public static string GenerateCheckSum(char[] buf, long bufLen)
        {
            // Adds the UTF-16 code of every character, keeps the remainder modulo 256 and pads it
            // to three digits: a total of 520 gives 8, written as 008.
            char[] checkSumBuf = new char[4];
            try
            {
                long i = 0;
                uint totsum = 0;
                while (i < bufLen)
                {
                    totsum = totsum + buf[i++];
                }
                totsum = totsum % 256;
                string strSum = totsum.ToString("d3");
                return strSum;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GenerateCheckSum", ex.ToString());
                return "ERROR";
            }
        }

        public static string CheckDirectorySeparator(string strDirectory)
        {
            // Returns the path with one trailing separator: Out becomes Out\ on Windows, a path
            // already containing a forward slash gets a forward slash, and a path already ending
            // in either separator is returned as it is after trailing spaces are trimmed.
            string sSeparatorChar, sSeparatorAltChar;
            sSeparatorChar = System.IO.Path.DirectorySeparatorChar.ToString();
            sSeparatorAltChar = System.IO.Path.AltDirectorySeparatorChar.ToString();
            strDirectory = strDirectory.TrimEnd();
            if (strDirectory.EndsWith(sSeparatorChar) || strDirectory.EndsWith(sSeparatorAltChar))
                return strDirectory;
            else if (strDirectory.Contains(sSeparatorAltChar))
                return strDirectory + sSeparatorAltChar;
            else
                return strDirectory + sSeparatorChar;
        }
        #endregion

        #region Update Orders with installments

        /// <summary>
        /// Updates orders with calculated installments, updates scheduler log table with success/failure and error codes for individual orders in log table.
        /// </summary>
        /// <param name="nSchedulerId">Scheduler Id</param>
        /// <param name="SIPList">List of EQSIP orders</param>
        /// <param name="bServiceStatus">Service Is running or not in case of MSMQ based scheduling</param>
        /// <param name="nExportMode">Export mode</param>
        private static void UpdateOrdersAddInstallmentsMaintainLogs(int nSchedulerId, List<EQSIPScrip> SIPList, bool bServiceStatus = false, int nExportMode = (int)ExportMode.AUTO)
        {
            // For each order it works out the next installment date, the new status and the
            // installment number, then sends all orders as one XML batch to a stored procedure.
            // Rejected orders go too, carrying their remark.
            try
            {
                // The holiday table is loaded once and shared by every order's date calculation.
                DataTable dtHolidayMaster = EQSIP.GetNonBusinessDays();

                foreach (EQSIPScrip scrip in SIPList)
                {
                    // The date is worked out from the remaining count before it is decreased; an
                    // order with 1 remaining gets an empty date.
                    scrip.CalculatedNextInstallmentDate = GetNextInstallmentDate(dtHolidayMaster, scrip.InstallmentDate, scrip.ActualInstallmentDate, scrip.SIPId, scrip.FrequencyTypeId, scrip.RemainingInstallments
                                                                        , scrip.MonthlyOpt, scrip.DayId, scrip.WeekId, scrip.SpecificDate);

                    // Status also uses the counts before the decrease: 12 in total with 1
                    // remaining becomes Completed, and 12 with 5 remaining becomes Active unless
                    // it is paused.
                    scrip.StatusId = UpdateOrderStatus(scrip.TotalInstallments, scrip.RemainingInstallments, scrip.StatusId);
                    // do not update installment no and remaining installments if order id Paused
                    if (scrip.StatusId != (int)OrderStatus.Pause && scrip.Remarks != "EQSIPMKT")
                    {
                        // With 12 in total and 5 remaining, InstallmentNo is 8 and 4 remain.
                        // Rejected orders other than EQSIPMKT are counted the same way, so their
                        // counts advance too.
                        scrip.InstallmentNo = (scrip.TotalInstallments - scrip.RemainingInstallments) + 1;
                        scrip.RemainingInstallments = scrip.RemainingInstallments - 1;
                    }

                    if (bErrorLogging)
                    {
                        ErrorLog.WriteLog("EQSIP.cs", "UpdateOrdersAddInstallmentsMaintainLogs", "INFO : SIPId : " + scrip.SIPId + " ClientId " + scrip.ClientId + " GroupId " + scrip.GroupId
                                                                                    + " Token " + scrip.Token + " Symbol " + scrip.Symbol + " TotalInstallments " + scrip.TotalInstallments
                                                                                    + " RemainingInstallments " + scrip.RemainingInstallments + " InstallmentNo " + scrip.InstallmentNo
                                                                                    + " InstallmentDate " + scrip.InstallmentDate + ",  ActualInstallmentDate "
                                                                                    + scrip.ActualInstallmentDate + ",  FrequencyTypeId " + scrip.FrequencyTypeId
                                                                                    + ",  DayId " + scrip.DayId + ",  WeekId " + scrip.WeekId + ",  SpecificDate"+ scrip.SpecificDate + ",  MonthlyOpt "
                                                                                    + scrip.MonthlyOpt + " CalculatedNextInstallmentDate " + scrip.CalculatedNextInstallmentDate
                                                                                    + " StatusId " + scrip.StatusId + " Remarks " + scrip.Remarks);
                    }
                }

                // One SIP element per order. The creator and modifier names depend on whether the
                // scheduler is Auto, the sent status is 2 from the queue path and 1 from the file
                // path, and sExportmode is AUTOMATIC, MSMQ or MANUAL.
                var x = new XElement("EQSIPList", from SIP in SIPList
                                                  select new XElement("SIP",
                                                                               new XAttribute("sSIPId", SIP.SIPId),
                                                                               new XAttribute("nAutoMode", nSchedulerId),
                                                                               new XAttribute("nStatusId", SIP.StatusId),
                                                                               new XAttribute("nInstallmentNo", SIP.InstallmentNo),
                                                                               new XAttribute("nOrderPrice", SIP.OrderPrice),
                                                                               new XAttribute("nOriginalQuantity", SIP.Quantity),
                                                                               SIP.IsValidationFailed ? new XAttribute("nRequest", 0) : new XAttribute("nRequest", 1),
                                                                               new XAttribute("sRemarks", SIP.Remarks),
                                                                               new XAttribute("nRemainingInstallments", SIP.RemainingInstallments),
                                                                               new XAttribute("dtInstallmentDate", SIP.CalculatedNextInstallmentDate),
                                                                               new XAttribute("dtActualInstallmentDate", SIP.InstallmentDate ?? string.Empty),
                                                                               nSchedulerId == (int)SchedulerMode.Auto ? new XAttribute("sModifiedBy", "EQSERVICE") : new XAttribute("sModifiedBy", "EQADMIN"),
                                                                               nSchedulerId == (int)SchedulerMode.Auto ? new XAttribute("sCreatedBy", "EQSERVICE") : new XAttribute("sCreatedBy", "EQADMIN"),
                                                                               new XAttribute("nOdinSentStatus", bServiceStatus ? 2 : 1),
                                                                               new XAttribute("sExportmode", nExportMode == (int)ExportMode.AUTO ? "AUTOMATIC" : (nExportMode == (int)ExportMode.MSMQ ? "MSMQ" : "MANUAL"))
                                                                        )
                                    );

                // The procedure's scalar result must unbox to an integer; anything else, or a
                // failure, is logged by the handler and no count is reported.
                int nRowsEffected = (int)(dbEqSIP.ExecuteScalar("stp_WAEQSIPUpdateOrdersAddInstallmentsMaintainLogs", new object[] { x.ToString() }));
                ErrorLog.WriteLog("EQSIP.cs", "UpdateOrdersAddInstallmentsMaintainLogs", "INFO : Records updated in database : " + nRowsEffected);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "UpdateOrdersAddInstallmentsMaintainLogs", ex.ToString());
            }
        }

        private static int UpdateOrderStatus(int nTotalInstallments, int nRemainingInstallments, int nStatusId)
        {
            try
            {
                // Rules: 1 remaining out of at least 1 gives Completed; any remaining count up to
                // the total, with a total of at least 1, keeps Pause or otherwise gives Active;
                // other cases, such as a total of 0, return the status unchanged.
                if (nRemainingInstallments == 1 && nTotalInstallments >= 1)        // Orders getting completed
                {
                    nStatusId = (int)OrderStatus.Completed;
                }
                else if ((nRemainingInstallments < nTotalInstallments && nTotalInstallments >= 1) || (nRemainingInstallments == nTotalInstallments && nTotalInstallments >= 1)) // SIP started but not completed.
                {
                    if (nStatusId == (int)OrderStatus.Pause)          // Orders with status Pause should be picked, with status Paused
                    {
                        nStatusId = (int)OrderStatus.Pause;
                    }
                    else
                    {
                        nStatusId = (int)OrderStatus.Active;            // Orders with status = "Paused from client."  or other status should be picked, with status ACTIVE
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "UpdateOrderStatus", ex.ToString());
            }
            return nStatusId;
        }

        /// <summary>
        /// Gets the next installment date according to available parameters
        /// </summary>
        /// <param name="dtHolidayMaster">Non business days</param>
        /// <param name="InstallmentDate">Installment Date</param>
        /// <param name="ActualInstallmentDate">Actual Installment Date</param>
        /// <param name="SIPId">SIP Id</param>
        /// <param name="FrequencyTypeId">Frequency Type as Daily - 1, Weekly - 2, Fortnightly - 3, Monthly - 4</param>
        /// <param name="RemainingInstallments">Remaining installments</param>
        /// <param name="nMonthlyOpt">If we take monthly installments then the option to choose - SpecificDate - 1, MonthIdDayId - 2</param>
        /// <param name="nDayId">Day Id of the week</param>
        /// <param name="nWeekId">Week Id of the month</param>
        /// <param name="nSpecificDate">Specific date for every ending month</param>
        /// <returns>Next Date available for installment</returns>
        public static string GetNextInstallmentDate(DataTable dtHolidayMaster, string InstallmentDate, string ActualInstallmentDate, string SIPId, int FrequencyTypeId, int RemainingInstallments, int nMonthlyOpt, int nDayId, int nWeekId, int nSpecificDate)
        {
            // Returns the next date as MM/dd/yyyy text with literal slashes, or empty for the last
            // installment. When non-business days are exported it steps by fixed amounts;
            // otherwise it uses the holiday table or the stored procedure. Any exception is logged
            // and today's date is returned.
            if (bErrorLogging)
                ErrorLog.WriteLog("EQSIP.cs", "GetNextInstallmentDate", "SIPId " + SIPId + " RemainingInstallments "
                    + RemainingInstallments + " FrequencyType " + Convert.ToString(FrequencyTypeId) + " HolidayExport " + nHolidayExport);

            if (RemainingInstallments == 1)
            {
                return string.Empty;
            }

            // Today's date with the time stripped, which stays the result if parsing or the lookup
            // fails.
            DateTime dtInstallmentDate = Convert.ToDateTime(DateTime.Now.ToString("dd MMM yyyy"));
            DateTime dtNextInstallmentDate = Convert.ToDateTime(DateTime.Now.ToString("dd MMM yyyy"));
            DateTime dtReferenceDate = Convert.ToDateTime(DateTime.Now.ToString("dd MMM yyyy"));

            try
            {
                DateTime dtSystemDate = Convert.ToDateTime(DateTime.Now.ToString("dd MMM yyyy"));
                dtNextInstallmentDate = dtSystemDate;
                // DateTime.Parse follows the current culture, matching the text stored when the
                // rows were read.
                dtInstallmentDate = DateTime.Parse(InstallmentDate);
                if(!String.IsNullOrEmpty(ActualInstallmentDate))
                    dtReferenceDate = DateTime.Parse(ActualInstallmentDate);
                // Daily: the next day when non-business days are exported, otherwise the first
                // non-holiday day from the next day on.
                if (FrequencyTypeId == (int)Frequency.Daily) // DAILY
                {
                    if (nHolidayExport == (int)NonBusinessDayExport.YES)
                        dtNextInstallmentDate = dtInstallmentDate.AddDays(1);
                    else
                        dtNextInstallmentDate = GetNextBusinessDateFromThisDate(dtInstallmentDate.AddDays(1), dtHolidayMaster);
                }
                else if (FrequencyTypeId == (int)Frequency.Weekly) // WEEKLY
                {
                    // Weekly: seven days on, or the procedure's date; no SIP id is passed for
                    // weekly orders.
                    if (nHolidayExport == (int)NonBusinessDayExport.YES)
                        dtNextInstallmentDate = dtInstallmentDate.AddDays(7);
                    else
                    {
                        dtNextInstallmentDate = GetNextBusinessDateFromProcedure(dtInstallmentDate,FrequencyTypeId,nDayId,nSpecificDate,nMonthlyOpt);
                    }
                }
                else if (FrequencyTypeId == (int)Frequency.Fortnightly) // FORTNIGHT
                {
                    // Fortnightly: fourteen days on, or the procedure's date counted from the
                    // actual installment date when there is one.
                    if (nHolidayExport == (int)NonBusinessDayExport.YES)
                        dtNextInstallmentDate = dtInstallmentDate.AddDays(14);
                    else
                    {
                        if (!string.IsNullOrEmpty(ActualInstallmentDate))
                            dtNextInstallmentDate = GetNextBusinessDateFromProcedure(dtReferenceDate, FrequencyTypeId, nDayId, nSpecificDate, nMonthlyOpt, SIPId);
                        else
                            dtNextInstallmentDate = GetNextBusinessDateFromProcedure(dtInstallmentDate, FrequencyTypeId, nDayId, nSpecificDate, nMonthlyOpt, SIPId);
                    }
                }
                else // MONTHLY
                {
                    // Monthly by weekday: the first day of next month is moved forward to weekday
                    // nDayId, where Sunday is 0, then by whole weeks nWeekId minus 1 times without
                    // leaving the month. With nDayId 1 and nWeekId 2 this is the second Monday;
                    // asking for a fifth week in a month with four such weekdays stays on the
                    // fourth.
                    if (nMonthlyOpt == (int)MonthlyOption.NUMBER_DAYID_MONTH) // refer to SIP CompleteInfo Page for understanding
                    {
                        if (nHolidayExport == (int)NonBusinessDayExport.YES)
                        {
                            dtNextInstallmentDate = dtInstallmentDate.AddMonths(1);
                            dtNextInstallmentDate = new DateTime(dtNextInstallmentDate.Year, dtNextInstallmentDate.Month, 1);

                            while ((int)dtNextInstallmentDate.DayOfWeek != nDayId)
                                dtNextInstallmentDate = dtNextInstallmentDate.AddDays(1);

                            // monthly logic
                            for (int i = 1; i < nWeekId; i++)
                            {
                                int month = dtNextInstallmentDate.Month;
                                if (dtNextInstallmentDate.AddDays(7).Month == month)
                                    dtNextInstallmentDate = dtNextInstallmentDate.AddDays(7);
                            }
                        }
                        else
                        {
                            // Here we are using Store Procedure as this functionality affects lot of existing systems and week's logic has been changed
                            dtNextInstallmentDate = GetNextBusinessDateFromProcedure(dtInstallmentDate, FrequencyTypeId, nDayId, nWeekId, nMonthlyOpt);
                        }
                    }
                    else // when SPECIFIC DATE IS PROVIDED.
                    {
                        // Specific date: AddMonths keeps the day where it can and clamps at month
                        // end, so day 31 becomes day 30 when the next month has 30 days.
                        if (nHolidayExport == (int)NonBusinessDayExport.YES)
                            dtNextInstallmentDate = dtInstallmentDate.AddMonths(1);
                        else
                        {
                            if (!string.IsNullOrEmpty(ActualInstallmentDate))
                                dtNextInstallmentDate = GetNextBusinessDateFromProcedure(dtReferenceDate, FrequencyTypeId, nDayId, nSpecificDate, nMonthlyOpt, SIPId);
                            else
                                dtNextInstallmentDate = GetNextBusinessDateFromProcedure(dtInstallmentDate, FrequencyTypeId, nDayId, nSpecificDate, nMonthlyOpt, SIPId);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetNextInstallmentDate", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            if (bErrorLogging)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetNextInstallmentDate", "SIPId " + SIPId + " NextInstallment "
                    + dtNextInstallmentDate.ToString("MM'/'dd'/'yyyy"));
            }
            return dtNextInstallmentDate.ToString("MM'/'dd'/'yyyy");
        }
        public static DateTime GetNextBusinessDateFromProcedure(DateTime dtDate, int FrequencyTypeId, int nDayId, int nSpecificDate, int nMonthlyOpt, string sSIPId = "")
        {
            // Asks the stored procedure for the next installment date, sending the date as
            // dd-MM-yyyy and a fixed non-business-day flag of 1 that shadows the static setting,
            // plus the SIP id when one is given. The reply must be dd-MM-yyyy text; a null reply
            // or any failure is logged and today's date is returned.
            DateTime dtNextInstallmentDate = Convert.ToDateTime(DateTime.Now.ToString("dd MMM yyyy"));
            try
            {
                string strInstallmentDt = string.Empty;
                int nHolidayExport = 1;
                Database dbBackOffice = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
                if (sSIPId != "")
                {
                    ErrorLog.WriteLog("EQSIP.cs", "GetNextBusinessDateFromProcedure", " Procedure:- stp_WAEQSIPInstallmentDate " + dtDate.ToString("dd-MM-yyyy") + ", " + FrequencyTypeId + ", " + nDayId + ", " + nSpecificDate + ", " + nMonthlyOpt + ", " + Convert.ToString(nHolidayExport) + ", " + sSIPId);
                    strInstallmentDt = (string)dbBackOffice.ExecuteScalar("stp_WAEQSIPInstallmentDate", dtDate.ToString("dd-MM-yyyy"), FrequencyTypeId, nDayId, nSpecificDate, nMonthlyOpt, nHolidayExport, sSIPId);
                }
                else
                {
                    ErrorLog.WriteLog("EQSIP.cs", "GetNextBusinessDateFromProcedure", " Procedure:- stp_WAEQSIPInstallmentDate " + dtDate.ToString("dd-MM-yyyy") + ", " + FrequencyTypeId + ", " + nDayId + ", " + nSpecificDate + ", " + nMonthlyOpt + ", " + Convert.ToString(nHolidayExport));
                    strInstallmentDt = (string)dbBackOffice.ExecuteScalar("stp_WAEQSIPInstallmentDate", dtDate.ToString("dd-MM-yyyy"), FrequencyTypeId, nDayId, nSpecificDate, nMonthlyOpt, nHolidayExport);
                }
                ErrorLog.WriteLog("EQSIP.cs", "GetNextBusinessDateFromProcedure", "strInstallmentDt=> "+ strInstallmentDt.Trim());
                dtNextInstallmentDate = DateTime.ParseExact(strInstallmentDt.Trim(), "dd-MM-yyyy", null);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetNextBusinessDateFromProcedure", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return dtNextInstallmentDate;
        }
        /// <summary>
        /// Gets Non Business Days
        /// </summary>
        /// <returns></returns>
        public static DataTable GetNonBusinessDays()
        {
            // Returns the first table of the non-business-day procedure, or null when there is
            // none or the call fails.
            DataTable dtHolidayMaster = null;
            try
            {
                DataSet ds = new DataSet();
                Database dbBackOffice = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
                ds = dbBackOffice.ExecuteDataSet("stp_WAEQSIPGetNonBusinessDays");
                if (ds != null && ds.Tables.Count > 0)
                {
                    dtHolidayMaster = ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetNonBusinessDays", ex.Message);
            }
            return dtHolidayMaster;
        }
        /// <summary>
        /// Gets the holiday status.
        /// </summary>
        /// <param name="dtDateToCheck">The dt date to check.</param>
        /// <param name="dtHolidayMaster">The non business days.</param>
        /// <returns></returns>
        public static bool GetHolidaysStatus(DateTime dtDateToCheck, DataTable dtHolidayMaster = null)
        {
            // A date counts as a holiday when a row's dtNonBusinessDate equals it in MM/dd/yyyy
            // form, where the slash is the culture's date separator. A null table is loaded here,
            // and a missing or empty table, or any error, gives false.
            bool holiday = false;
            try
            {
                if (dtHolidayMaster == null)
                    dtHolidayMaster = GetNonBusinessDays();
                string strdtDateToCheck = dtDateToCheck.ToString("MM/dd/yyyy");
                if (dtHolidayMaster != null && dtHolidayMaster.Rows.Count > 0)
                {
                    DataRow[] foundDay = dtHolidayMaster.Select("dtNonBusinessDate = '" + strdtDateToCheck + "'");
                    if (foundDay != null && foundDay.Length > 0)
                        holiday = true;
                }
                
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetHolidaysStatus", ex.Message);
            }
            return holiday;
        }
        // to get last valid business date before the backOffice date
        public static DateTime GetLastBusinessDateBeforeThisDate(DateTime dtBusinessDate)
        {
            // Steps back one day at a time from the day before dtBusinessDate until a non-holiday:
            // from a Monday with Sunday and Saturday listed, it checks Sunday, then Saturday, and
            // returns Friday. The counter only grows more negative, so only finding a non-holiday
            // ends the loop.
            int nDaysToAdd = 0;
            bool bHoliday = true;
            DataTable dtHolidayMaster = null;
            DateTime dtCurretDate = DateTime.Now; // till GetHolidaysStatus(dtTestDate) returns a false...

            if (dtHolidayMaster == null)
                dtHolidayMaster = GetNonBusinessDays();

            while (bHoliday && nDaysToAdd-- < 1)
                bHoliday = GetHolidaysStatus((dtCurretDate = dtBusinessDate.AddDays(nDaysToAdd)), dtHolidayMaster);

            return dtCurretDate;
        }
        /// <summary>
        /// This function checks whether the date is a Holiday or not, if date is a
        /// Holiday it returns the next working date otherwise returns itself
        /// </summary>
        /// <param name="dtBusinessDate"></param>
        /// <param name="dtHolidayMaster"></param>
        /// <returns></returns>
        public static DateTime GetNextBusinessDateFromThisDate(DateTime dtBusinessDate, DataTable dtHolidayMaster)
        {
            // Starts at dtBusinessDate itself and moves forward a day at a time until a
            // non-holiday: with Saturday and Sunday listed, a Saturday gives the following Monday,
            // and a working day is returned unchanged.
            int nDays = 0;
            bool bHoliday = true;//if bNextDay returns true that means in the calculated Future date there is a holiday
            DateTime dtHolidayDate = Convert.ToDateTime(DateTime.Now.ToString("dd MMM yyyy"));
            while (bHoliday && nDays++ > -1)
            {
                bHoliday = EQSIP.GetHolidaysStatus((dtHolidayDate = dtBusinessDate.AddDays(nDays - 1)), dtHolidayMaster);
            }
            return dtHolidayDate;
        }

        public static bool CheckIfMELVAZOAutoFundHoldAllowed()
        {
            // The flag is cleared first and set only when the configuration setting and the first
            // settings row both read exactly ON; an empty table makes Rows[0] throw, which leaves
            // it false. The settings table stays shared for fund hold processing.
            bMELVAZOAutoFundHoldAllowed = false;
            try
            {
                 DataSet ds = EQSIPMaster.GetEQSIPMiscConfigSettingsDetails();
                 if (ds != null && ds.Tables.Count > 0)
                    dtMiscConfigSettingsDetails = ds.Tables[0];

                if ((PGConfigManager.PG_MELVAZO_AUTO_FUNDHOLD == "ON") && 
                        !string.IsNullOrEmpty(Convert.ToString(dtMiscConfigSettingsDetails.Rows[0]["sAutoFundHoldAllowed"])) && 
                        Convert.ToString(dtMiscConfigSettingsDetails.Rows[0]["sAutoFundHoldAllowed"]) == "ON")
                {
                    bMELVAZOAutoFundHoldAllowed = true;
                }


            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "CheckIfMELVAZOAutoFundHoldAllowed", ex.ToString());
            }
            return bMELVAZOAutoFundHoldAllowed;
        }
        public static string[] GetEQSIPMiscConfigSettingsDetails()
        {
            // Returns two strings: element 0 is true or false by the same rule as the flag check,
            // element 1 the sEmailId of the first row. On an error element 1 may stay null. This
            // call refreshes the shared settings table but not the flag.
            string[] arrMiscConfigSettingsDetails = new string[2];
            try
            {
                arrMiscConfigSettingsDetails[0] = "false";
                DataSet ds = EQSIPMaster.GetEQSIPMiscConfigSettingsDetails();
                if (ds != null && ds.Tables.Count > 0)
                    dtMiscConfigSettingsDetails = ds.Tables[0];

                if ((PGConfigManager.PG_MELVAZO_AUTO_FUNDHOLD == "ON") &&
                        !string.IsNullOrEmpty(Convert.ToString(dtMiscConfigSettingsDetails.Rows[0]["sAutoFundHoldAllowed"])) &&
                        Convert.ToString(dtMiscConfigSettingsDetails.Rows[0]["sAutoFundHoldAllowed"]) == "ON")
                {
                    arrMiscConfigSettingsDetails[0] = "true";
                }
                arrMiscConfigSettingsDetails[1] = Convert.ToString(dtMiscConfigSettingsDetails.Rows[0]["sEmailId"]);

            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "GetEQSIPMiscConfigSettingsDetails", ex.ToString());
            }
            return arrMiscConfigSettingsDetails;
        }

        #endregion

        private static void ProcessFundAutoHoldforOrders(string strManagerIPToProcess, List<EQSIPScrip> SIPListMgrWise)
        {
            // Passes the manager's whole order list, rejected orders included, to fund hold
            // processing with the shared settings, bank id, batch id and price type, adds the
            // results to the run's list, then waits 2 seconds per manager.
            try
            {
                ErrorLog.WriteLog("EQSIP.cs", "ProcessFundAutoHoldforOrders", "Total No. Of Scrips sent for Fund Hold - " + SIPListMgrWise.Count + " -> For Manager IP - " + strManagerIPToProcess);

                List<EQSIPFundHoldScrip> listTempSIPFundHoldScrip = new List<EQSIPFundHoldScrip>();
                listTempSIPFundHoldScrip = EQSIPFundHoldReqRes.ProcessFundHoldRequests(strManagerIPToProcess, SIPListMgrWise, dtMiscConfigSettingsDetails, strBankId, strEQSIPFundHoldBatchId, nOrderPriceType);
                lstSIPFundHoldScrip.AddRange(listTempSIPFundHoldScrip);

                Thread.Sleep(2 * 1000);
                ErrorLog.WriteLog("EQSIP.cs", "ProcessFundAutoHoldforOrders", "Scrips processing done for Fund Hold -> For Manager IP - " + strManagerIPToProcess);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "ProcessFundAutoHoldforOrders", ex.ToString());
            }
        }

        #region Export to MSMQ Odin
        private static void SendOrdersToOMS(List<EQSIPScrip> SIPList, int nOrderPriceType, int nSchedulerId)
        {
            // For each manager it checks the queue service, sends that manager's valid orders in
            // batches, then updates them in the database and runs fund hold; nothing is sent or
            // updated for a manager while the service is down.
            try
            {
                ErrorLog.WriteLog("EQSIP.cs", "SendOrdersToOMS", "START");
                List<EQSIPScrip> filteredSIPListForExport = null;
                EQSIPOrder objEQSIPOrder = null;
                objEQSIPOrder = new EQSIPOrder(PGConfigManager.PG_MSMQ_PATH, (Int16)EQSIPMessageCode.EQSIP_ORDER);
                EQSIPtagDepositStruct objDepositStrut = new EQSIPtagDepositStruct();
                int nBatchCount = 0;
                if (dtOdinMgrSettings.Rows.Count > 0)
                {
                    foreach (DataRow drEqSIP in dtOdinMgrSettings.Rows)
                    {
                        filteredSIPListForExport = SIPList.Where(x => x.ManagerIP == Convert.ToString(drEqSIP["sMappedManagerIP"]).Trim()).ToList<EQSIPScrip>();
                        // The service is checked again for each manager, so a stop during the run
                        // only affects managers handled afterwards.
                        bool bServiceStatus = RefreshServiceStatus();

                        if (bServiceStatus)
                        {
                            // Index of the manager's last valid order, or -1 when all are
                            // rejected, in which case nothing is added or sent.
                            int nLastValidIndex = filteredSIPListForExport.FindLastIndex(x => !x.IsValidationFailed);
                            int nBatchStart = 0;
                            for (int i = 0; i < filteredSIPListForExport.Count; i++)
                            {
                                if (filteredSIPListForExport[i].IsValidationFailed)
                                    continue;
                                #region Order Details
                                objDepositStrut.ManagerId = Convert.ToString(drEqSIP["sMappedManagerIP"]).Trim();
                                objDepositStrut.MarketSegmentId = filteredSIPListForExport[i].MarketId;
                                // The product type sent is always 2, whatever sProductType holds.
                                objDepositStrut.ProductType = 2;
                                if (filteredSIPListForExport[i].TransactionType == (int)TransactionType.BUY)
                                {
                                    // BUY sets both OrderType and BuySell to 1; anything else sets
                                    // both to 2.
                                    objDepositStrut.OrderType = "1";
                                    objDepositStrut.BuySell = "1";
                                }
                                else
                                {
                                    objDepositStrut.OrderType = "2";
                                    objDepositStrut.BuySell = "2";
                                }
                                // The OMS price is the stored integer, not divided by 100 as in
                                // the files.
                                objDepositStrut.Price = (decimal)filteredSIPListForExport[i].OrderPrice;
                                objDepositStrut.Validity = "1"; //"EOTODY"

                                // COL is 1 for MKT pricing and 0 otherwise, as in the common file.
                                if (nOrderPriceType == (int)OrderPriceType.MKT)
                                    objDepositStrut.COL = 1;
                                else
                                    objDepositStrut.COL = 0;

                                objDepositStrut.Symbol = filteredSIPListForExport[i].Symbol == null ? string.Empty : filteredSIPListForExport[i].Symbol;
                                objDepositStrut.Series = filteredSIPListForExport[i].Series == null ? string.Empty : filteredSIPListForExport[i].Series;
                                objDepositStrut.ClientId = filteredSIPListForExport[i].ClientId == null ? string.Empty : filteredSIPListForExport[i].ClientId;//Client ID
                                objDepositStrut.GroupId = filteredSIPListForExport[i].GroupId == null ? string.Empty : filteredSIPListForExport[i].GroupId;
                                //transaction id is being Trimed in ODIN to 15 char.
                                int InstallmentNo = (filteredSIPListForExport[i].TotalInstallments - filteredSIPListForExport[i].RemainingInstallments) + 1;
                                objDepositStrut.TransactionId = filteredSIPListForExport[i].SIPId + "_" + InstallmentNo;
                                // UserRemarks is the first 12 characters of the TransactionId, a
                                // run of spaces, then CreatedByProduct twice; SIP ids under 12
                                // characters were rejected on loading, so Substring has enough
                                // text for every valid order.
                                objDepositStrut.UserRemarks = objDepositStrut.TransactionId.Substring(0, 12)+ "           " + filteredSIPListForExport[i].CreatedByProduct + filteredSIPListForExport[i].CreatedByProduct;
                                objDepositStrut.TotalQuantity = filteredSIPListForExport[i].Quantity;
                               
                                ErrorLog.WriteLog("EQSIP.cs", "SendOrdersToOMS", "SIPId " +filteredSIPListForExport[i].SIPId + " Price " + filteredSIPListForExport[i].OrderPrice + " TransactionId "+ objDepositStrut.TransactionId + " UserRemarks "+ objDepositStrut.UserRemarks);
                       
                                // Fields of the queue format that carry no data here are sent as
                                // empty strings.
                                objDepositStrut.ParticipantCode = string.Empty;
                                objDepositStrut.cAccountCode = string.Empty;
                                objDepositStrut.ErrorCode = string.Empty;
                                objDepositStrut.cReserved = string.Empty;
                                #endregion

                                objEQSIPOrder.Add(objDepositStrut);
                                nBatchCount++;
                                // Orders are sent in batches of ten, and the last valid order of
                                // each manager flushes any partial batch. The counter carries over
                                // between managers.
                                if (((nBatchCount == 10) || (i == nLastValidIndex)) && bServiceStatus)
                                {
                                    // A batch the queue did not take is rejected, so its orders
                                    // stay due and the update step records why.
                                    if (!objEQSIPOrder.SendDataToOMS())
                                        foreach (EQSIPScrip sip in filteredSIPListForExport.GetRange(nBatchStart, i + 1 - nBatchStart).Where(x => !x.IsValidationFailed))
                                            RejectOrder(sip, "EQSIPOMS", "Order not queued to the OMS", "SendOrdersToOMS");
                                    // The next batch starts after the order just flushed, so a
                                    // refused batch covers only its own orders.
                                    nBatchStart = i + 1;
                                    nBatchCount = 0;
                                    objEQSIPOrder = null;
                                    objEQSIPOrder = new EQSIPOrder(PGConfigManager.PG_MSMQ_PATH, (Int16)EQSIPMessageCode.EQSIP_ORDER);

                                }
                            }
                        }
                        else
                            ErrorLog.WriteLog("EQSIP.cs", "SendOrdersToOMS", "NetNet Service is not running, Kindly contact administrator");

                        // The update covers all of this manager's orders, including rejected ones
                        // and those of any batch the queue refused, and runs only when the service
                        // was up.
                        if (bServiceStatus)
                            UpdateOrdersAddInstallmentsMaintainLogs(nSchedulerId, filteredSIPListForExport, bServiceStatus, nExportMode: (int)ExportMode.MSMQ);

                        if (bMELVAZOAutoFundHoldAllowed && !IsOnlyExportMode && bServiceStatus)
                        {
                            if (filteredSIPListForExport.Any())
                                ProcessFundAutoHoldforOrders(filteredSIPListForExport[0].ManagerIP, filteredSIPListForExport);
                        }
                        else
                        {
                            if (!bMELVAZOAutoFundHoldAllowed)
                                ErrorLog.WriteLog("EQSIP.cs", "SendOrdersToOMS", "Auto Fund Hold License is OFF, so action required on the pending orders");
                        }
                    }
                }
                else
                {
                    ErrorLog.WriteLog("EQSIP.cs", "SendOrdersToOMS", "NetNet Service is not running, Kindly contact administrator");
                }
                // Orders whose manager IP is not in the settings are logged; they are neither
                // queued nor updated.
                HashSet<string> sManagerIp = new HashSet<string>((from s in dtOdinMgrSettings.AsEnumerable()
                                                                  select Convert.ToString(s["sMappedManagerIP"]).Trim()).ToList<string>());
                List<string> sEQSIPWithoutOrders = SIPList.Where(sip => !sManagerIp.Contains(sip.ManagerIP)).Select(sip => sip.SIPId).ToList();
                if (sEQSIPWithoutOrders.Any())
                    ErrorLog.WriteLog("EQSIP.cs", "SendOrdersToOMS", "ALERT : EQSIP orders unable to SendOrdersToOMS due to inactive manager : " + string.Join("|", sEQSIPWithoutOrders));

                ErrorLog.WriteLog("EQSIP.cs", "SendOrdersToOMS", "END");
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "SendOrdersToOMS", ex.ToString());
            }
        }


        /// <summary>
        /// Check whether service is running or not...
        /// </summary>
        /// <returns>status</returns>
        private static bool RefreshServiceStatus()
        {
            bool _bServiceStatus = false;
            try
            {
                // The machine name "." means the local computer, so only services and processes on
                // this machine are checked.
                ServiceController[] services = ServiceController.GetServices(".");
                System.Diagnostics.Process[] serviceExe = System.Diagnostics.Process.GetProcessesByName("NetNetServiceExe");
                for (int i = 0; i < services.Length; i++)
                {
                    // Either a running service named NetNetService or any running NetNetServiceExe
                    // process counts as running. An empty service list always gives false.
                    if ((services[i].ServiceName == "NetNetService" && services[i].Status == ServiceControllerStatus.Running) || serviceExe.Length != 0)
                    {
                        _bServiceStatus = true;
                        break;
                    }
                }
                if (!_bServiceStatus)
                {
                    ErrorLog.WriteLog("EQSIP.cs", "RefreshServiceStatus", "Service not found");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIP.cs", "RefreshServiceStatus", ex.ToString());
            }
            return _bServiceStatus;
        }
        #endregion
        #endregion
    }
}
