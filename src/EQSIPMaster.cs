/*
 * Administers equity systematic plan settings and order data. Most methods open the admin database
 * named in configuration, run one stored procedure with values taken from an EQSIPMaster instance
 * or from arguments, and return a DataSet, DataTable, flag or GenericResponse. An instance is a
 * plain holder of settings: the caller fills the relevant properties and then passes it to a
 * static Save or Get method, so no call order is needed beyond that. Save methods turn procedure
 * result codes into message codes through MsgManager. Scrip searches read the scrip master from
 * the ODIN database, filter it in memory, bulk-copy it into a staging table and read it back
 * through a procedure.
 */
#region Namespace inclusion
using System;
using System.Data;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
#endregion
namespace LORVETRO.AdminBL
{
    public class EQSIPMaster
    {
        #region Private variables
        /// <summary>
        /// Connection string given to the one-argument constructor; the methods shown take their
        /// connection from GenericConfigManager or from arguments instead of this value.
        /// </summary>
        private string WADBConn { get; set; }
        private string strTransactTypesAllowed = string.Empty;
        private string strFrequecyAllowed = string.Empty;
        private string strInvtDisplayName = string.Empty;
        private string strWithdDisplayName = string.Empty;
        /// <summary>
        /// Installment limits per frequency. Each field backs two public properties, for example
        /// DailyMin and DailyMinDur, so both names read and write the same number.
        /// </summary>
        private int nDailyminInstallment;
        private int nWeeklyminInstallment;
        private int nForthnightlyminInstallment;
        private int nMonthlyminInstallment;
        private int nDailymaxInstallment;
        private int nWeeklymaxInstallment;
        private int nMonthlymaxInstallment;
        private int nForthnightlymaxInstallment;
        private string strOrderPrice = string.Empty;
        private int nBufferValue;
        private int nProductType;
        private int nFileExportMode;
        private int nFileType;
        private DateTime dtEQExportTime;
        /// <summary>
        /// Holds a DateTime despite its prefix; it backs MFExportTime and is sent to the scheduler
        /// procedure right after the equity export time.
        /// </summary>
        private DateTime strMFExportTime;
        private int nHolidayExport;
        private int nBufferTime;
        private string strEnteredBy = string.Empty;
        private string strDaysWeekly = string.Empty;
        private string strDatesForthNightly = string.Empty;
        private string strSpecificDateMonthly = string.Empty;
        private string strSpecificWeeksMonthly = string.Empty;
        private string strSpecificDaysMonthly = string.Empty;
        private string strSpecificDayDate = string.Empty;
        /// <summary>
        /// General settings sent as a group by SaveEQSIPGeneralSetting, in the order MinValueBased,
        /// MinBasketValue, PriorNotificationDays, SIPSWPHistory, MaxScripAllowed.
        /// </summary>
        private int nSIPSWPHistory;
        private int nMinValueBased;
        private int nMinBasketValue;
        private int nPriorNotificationDays;
        private int nMaxScripAllowed;
        private int nAnyDate;
        private int nExchange;
        private string strSymbol = string.Empty;
        private string strSeries = string.Empty;
        private string strAssignedColumns = string.Empty;
        /// <summary>
        /// Manager address and file or queue paths, all written together by SaveManagerSettings.
        /// </summary>
        private string strManagerIP = string.Empty;
        private string strMapManagerIP = string.Empty;
        private string strEQSIPBSEFilePath = string.Empty;
        private string strEQSIPNSEFilePath = string.Empty;
        private string strEQSIPMSMQPath = string.Empty;
        private string strEQSIPCOMMONFilePath = string.Empty;
        private string strEQSIPMCXSXFilePath = string.Empty;
        private string strActive = string.Empty;
        /// <summary>
        /// Passed to the MIS report procedure by direct field access, not through the Asset
        /// property; both reach the same value.
        /// </summary>
        private int nAsset;
        private string strUserId;
        private string strGroupId;
        private string strFromDate;
        private string strToDate;
        private int nTransactionType;
        /// <summary>
        /// Corporate action values. strAffectedDate is exposed as EffectiveDate, and the two series
        /// values are doubles sent unchanged to the adjustment procedure.
        /// </summary>
        private string strAdjustmentFactor;
        private string strAffectedDate;
        private double nOldSeries;
        private double nNewSeries;
        private int nCategory;
        /// <summary>
        /// Sent with each corporate action request alongside the scrip details.
        /// </summary>
        private int nFlag;
        #endregion

        #region public Properties
        public string TransactionTypesAllowed
        {
            get { return strTransactTypesAllowed; }
            set { strTransactTypesAllowed = value; }
        }

        public string FrequencyAllowed
        {
            get { return strFrequecyAllowed; }
            set { strFrequecyAllowed = value; }
        }

        public string InvestmentName
        {
            get { return strInvtDisplayName; }
            set { strInvtDisplayName = value; }
        }

        public string WithdrawalName
        {
            get { return strWithdDisplayName; }
            set { strWithdDisplayName = value; }
        }

        public int DailyMin
        {
            get { return nDailyminInstallment; }
            set { nDailyminInstallment = value; }
        }

        public int WeeklyMin
        {
            get { return nWeeklyminInstallment; }
            set { nWeeklyminInstallment = value; }
        }

        public int ForthNightlyMin
        {
            get { return nForthnightlyminInstallment; }
            set { nForthnightlyminInstallment = value; }
        }

        public int MonthlyMin
        {
            get { return nMonthlyminInstallment; }
            set { nMonthlyminInstallment = value; }
        }

        public int DailyMax
        {
            get { return nDailymaxInstallment; }
            set { nDailymaxInstallment = value; }
        }

        public int WeeklyMax
        {
            get { return nWeeklymaxInstallment; }
            set { nWeeklymaxInstallment = value; }
        }

        public int ForthNightlyMax
        {
            get { return nForthnightlymaxInstallment; }
            set { nForthnightlymaxInstallment = value; }
        }

        public int MonthlyMax
        {
            get { return nMonthlymaxInstallment; }
            set { nMonthlymaxInstallment = value; }
        }

        /// <summary>
        /// Alias of DailyMin: it uses the same field, so setting DailyMinDur after DailyMin
        /// overwrites the minimum installment that SaveFrequencyDetails sends, and the same holds
        /// for every property ending in Dur below.
        /// </summary>
        public int DailyMinDur
        {
            get { return nDailyminInstallment; }
            set { nDailyminInstallment = value; }
        }

        public int WeeklyMinDur
        {
            get { return nWeeklyminInstallment; }
            set { nWeeklyminInstallment = value; }
        }

        public int ForthNightlyMinDur
        {
            get { return nForthnightlyminInstallment; }
            set { nForthnightlyminInstallment = value; }
        }

        public int MonthlyMinDur
        {
            get { return nMonthlyminInstallment; }
            set { nMonthlyminInstallment = value; }
        }

        /// <summary>
        /// Shares its field with DailyMax; a value of 12 set here is what DailyMax returns.
        /// </summary>
        public int DailyMaxDur
        {
            get { return nDailymaxInstallment; }
            set { nDailymaxInstallment = value; }
        }

        public int WeeklyMaxDur
        {
            get { return nWeeklymaxInstallment; }
            set { nWeeklymaxInstallment = value; }
        }

        public int ForthNightlyMaxDur
        {
            get { return nForthnightlymaxInstallment; }
            set { nForthnightlymaxInstallment = value; }
        }

        public int MonthlyMaxDur
        {
            get { return nMonthlymaxInstallment; }
            set { nMonthlymaxInstallment = value; }
        }

        public string DaysWeekly
        {
            get { return strDaysWeekly; }
            set { strDaysWeekly = value; }
        }

        public string DatesForthNightly
        {
            get { return strDatesForthNightly; }
            set { strDatesForthNightly = value; }
        }

        public string SpecificDateMonthly
        {
            get { return strSpecificDateMonthly; }
            set { strSpecificDateMonthly = value; }
        }

        /// <summary>
        /// Integer flag sent to the frequency procedure between SpecificDateMonthly and
        /// SpecificWeeksMonthly; its meaning is decided by that procedure.
        /// </summary>
        public int IsAnyDate
        {
            get { return nAnyDate; }
            set { nAnyDate = value; }
        }


        public string SpecificWeeksMonthly
        {
            get { return strSpecificWeeksMonthly; }
            set { strSpecificWeeksMonthly = value; }
        }

        public string SpecificDaysMonthly
        {
            get { return strSpecificDaysMonthly; }
            set { strSpecificDaysMonthly = value; }
        }

        public string SpecificDayDate
        {
            get { return strSpecificDayDate; }
            set { strSpecificDayDate = value; }
        }

        public string OrderPrice
        {
            get { return strOrderPrice; }
            set { strOrderPrice = value; }
        }

        public int BufferValue
        {
            get { return nBufferValue; }
            set { nBufferValue = value; }
        }

        public int ProductType
        {
            get { return nProductType; }
            set { nProductType = value; }
        }

        public int FileExportMode
        {
            get { return nFileExportMode; }
            set { nFileExportMode = value; }
        }

        public int FileType
        {
            get { return nFileType; }
            set { nFileType = value; }
        }

        public DateTime EQExportTime
        {
            get { return dtEQExportTime; }
            set { dtEQExportTime = value; }
        }

        /// <summary>
        /// Reads and writes the DateTime field strMFExportTime.
        /// </summary>
        public DateTime MFExportTime
        {
            get { return strMFExportTime; }
            set { strMFExportTime = value; }
        }

        public int HolidayExport
        {
            get { return nHolidayExport; }
            set { nHolidayExport = value; }
        }

        public int BufferTime
        {
            get { return nBufferTime; }
            set { nBufferTime = value; }
        }

        public string EnteredBy
        {
            get { return strEnteredBy; }
            set { strEnteredBy = value; }
        }

        public int MinValueBased
        {
            get { return nMinValueBased; }
            set { nMinValueBased = value; }
        }

        public int MinBasketValue
        {
            get { return nMinBasketValue; }
            set { nMinBasketValue = value; }
        }

        public int PriorNotificationDays
        {
            get { return nPriorNotificationDays; }
            set { nPriorNotificationDays = value; }
        }

        public int SIPSWPHistory
        {
            get { return nSIPSWPHistory; }
            set { nSIPSWPHistory = value; }
        }

        public int MaxScripAllowed
        {
            get { return nMaxScripAllowed; }
            set { nMaxScripAllowed = value; }
        }

        public int Exchange
        {
            get { return nExchange; }
            set { nExchange = value; }
        }

        public string Symbol
        {
            get { return strSymbol; }
            set { strSymbol = value; }
        }

        public string Series
        {
            get { return strSeries; }
            set { strSeries = value; }
        }

        public string AssignedColumns
        {
            get { return strAssignedColumns; }
            set { strAssignedColumns = value; }
        }

        public string ManagerIP
        {
            get { return strManagerIP; }
            set { strManagerIP = value; }
        }

        public string MappedManagerIP
        {
            get { return strMapManagerIP; }
            set { strMapManagerIP = value; }
        }

        public string Active
        {
            get { return strActive; }
            set { strActive = value; }
        }

        public string EQSIPBSEFilePath
        {
            get { return strEQSIPBSEFilePath; }
            set { strEQSIPBSEFilePath = value; }
        }

        public string EQSIPNSEFilePath
        {
            get { return strEQSIPNSEFilePath; }
            set { strEQSIPNSEFilePath = value; }
        }

        public string EQSIPMSMQPath
        {
            get { return strEQSIPMSMQPath; }
            set { strEQSIPMSMQPath = value; }
        }

        public string EQSIPCOMMONFilePath
        {
            get { return strEQSIPCOMMONFilePath; }
            set { strEQSIPCOMMONFilePath = value; }
        }

        public string EQSIPMCXSXFilePath
        {
            get { return strEQSIPMCXSXFilePath; }
            set { strEQSIPMCXSXFilePath = value; }
        }

        public int Asset
        {
            get { return nAsset; }
            set { nAsset = value; }
        }

        public string UserId
        {
            get { return strUserId; }
            set { strUserId = value; }
        }

        public string GroupId
        {
            get { return strGroupId; }
            set { strGroupId = value; }
        }

        public string FromDate
        {
            get { return strFromDate; }
            set { strFromDate = value; }
        }

        public string ToDate
        {
            get { return strToDate; }
            set { strToDate = value; }
        }

        public int TransactionType
        {
            get { return nTransactionType; }
            set { nTransactionType = value; }
        }
        public string AdjustmentFactor
        {
            get { return strAdjustmentFactor; }
            set { strAdjustmentFactor = value; }
        }
        /// <summary>
        /// Backs the field strAffectedDate and is the first argument of the corporate action
        /// procedure.
        /// </summary>
        public string EffectiveDate
        {
            get { return strAffectedDate; }
            set { strAffectedDate = value; }
        }
        public Double OldSeries
        {
            get { return nOldSeries; }
            set { nOldSeries = value; }
        }
        public Double NewSeries
        {
            get { return nNewSeries; }
            set { nNewSeries = value; }
        }
        public int Category
        {
            get { return nCategory; }
            set { nCategory = value; }
        }

        public int Flag
        {
            get { return nFlag; }
            set { nFlag = value; }
        }
        /// <summary>
        /// Miscellaneous settings saved together by SaveEQSIPMiscConfigSettings with EnteredBy.
        /// </summary>
        public string AutoFundHoldAllowed { get; set; }

        public string AutoFundHoldDefaultProduct { get; set; }

        public string LogToEmailId { get; set; }

        #endregion
        /// <summary>
        /// Read once from configuration when the type initialises; only SaveDefaultColumnPreference
        /// uses this cached copy, while the other methods read the configuration value at each
        /// call.
        /// </summary>
        private static bool bIncludeStackTrace = GenericConfigManager.EXCEPTION_STACKTRACE_STATUS;

        #region Constructor
        /// <summary>
        /// Stores the given connection string in WADBConn; the parameterless constructor leaves it
        /// null.
        /// </summary>
        public EQSIPMaster(string strWAConn)
        {
            this.WADBConn = strWAConn;
        }
        public EQSIPMaster()
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns every table of the settings procedure, or null if opening the database or
        /// running the procedure throws; the exception is logged first. GetSIPSettingDetails runs
        /// the same procedure but wraps the result in a GenericResponse.
        /// </summary>
        public static DataSet GetEQSIPSettingsDetails()
        {
            DataSet ChildDetails = new DataSet();
            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
                ChildDetails = dbWeb.ExecuteDataSet("stp_WAEQSIPGetSettingDetails");
            }
            catch (Exception Ex)
            {
                ChildDetails = null;
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetEQSIPSettingsDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return ChildDetails;
        }

        /// <summary>
        /// Same pattern as GetEQSIPSettingsDetails for the miscellaneous configuration: all result
        /// tables on success, null after logging on any exception.
        /// </summary>
        public static DataSet GetEQSIPMiscConfigSettingsDetails()
        {
            DataSet dsResult = new DataSet();
            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);

                dsResult = dbWeb.ExecuteDataSet("stp_WAEQSIPGetMiscConfigSettingDetails");
            }
            catch (Exception Ex)
            {
                dsResult = null;
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetEQSIPMiscConfigSettingsDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return dsResult;
        }

        /// <summary>
        /// Saves the allowed transaction types and their display names. No exception is caught
        /// here, so database failures reach the caller.
        /// </summary>
        public static GenericResponse SaveTransactionDetails(EQSIPMaster ObjEQSIPMaster)
        {
            string strResult = string.Empty;
            GenericResponse gr = new GenericResponse();

            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            strResult = (string)dbWeb.ExecuteScalar("stp_WAEQSIPSaveTransactionDetails"
                                            , ObjEQSIPMaster.TransactionTypesAllowed
                                            , ObjEQSIPMaster.InvestmentName
                                            , ObjEQSIPMaster.WithdrawalName);
            // The two checks are independent: "0" gives success with message WA3, "2" gives
            // failure with WA23 and code 2, and any other scalar returns the response with the
            // defaults GenericResponse sets.
            if (strResult == "0")
            {
                gr.ResponseStatus = true;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            if (strResult == "2")
            {
                gr.ResponseStatus = false;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
                gr.ResponseCode = 2;
            }
            return gr;
        }

        /// <summary>
        /// Sends the frequency settings as positional procedure arguments, so their order here must
        /// match the procedure's parameter order. Because the Min and MinDur properties share
        /// fields, whichever was set last is sent. Exceptions are not caught.
        /// </summary>
        public static GenericResponse SaveFrequencyDetails(EQSIPMaster ObjEQSIPMaster)
        {
            string strResult = string.Empty;
            GenericResponse gr = new GenericResponse();

            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            strResult = (string)dbWeb.ExecuteScalar("stp_WAEQSIPSaveFrequencyDetails"
                                                            , ObjEQSIPMaster.FrequencyAllowed
                                                            , ObjEQSIPMaster.DailyMin
                                                            , ObjEQSIPMaster.DailyMax
                                                            , ObjEQSIPMaster.WeeklyMin
                                                            , ObjEQSIPMaster.WeeklyMax
                                                            , ObjEQSIPMaster.ForthNightlyMin
                                                            , ObjEQSIPMaster.ForthNightlyMax
                                                            , ObjEQSIPMaster.MonthlyMin
                                                            , ObjEQSIPMaster.MonthlyMax
                                                            , ObjEQSIPMaster.DaysWeekly
                                                            , ObjEQSIPMaster.DatesForthNightly
                                                            , ObjEQSIPMaster.SpecificDayDate
                                                            , ObjEQSIPMaster.SpecificDateMonthly
                                                            , ObjEQSIPMaster.IsAnyDate
                                                            , ObjEQSIPMaster.SpecificWeeksMonthly
                                                            , ObjEQSIPMaster.SpecificDaysMonthly);
            // Same result mapping as SaveTransactionDetails: "0" success with WA3, "2" failure
            // with WA23 and code 2.
            if (strResult == "0")
            {
                gr.ResponseStatus = true;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            if (strResult == "2")
            {
                gr.ResponseStatus = false;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
                gr.ResponseCode = 2;
            }
            return gr;
        }

        /// <summary>
        /// Saves the order price rule together with the buffer value, product type and user.
        /// Exceptions reach the caller; result codes map as in the other Save methods.
        /// </summary>
        public static GenericResponse SaveOrderPriceDetails(EQSIPMaster ObjEQSIPMaster)
        {
            string strResult = string.Empty;
            GenericResponse gr = new GenericResponse();

            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            strResult = (string)dbWeb.ExecuteScalar("stp_WAEQSIPSaveOrderPriceDetails"
                                                            , ObjEQSIPMaster.OrderPrice
                                                            , ObjEQSIPMaster.BufferValue
                                                            , ObjEQSIPMaster.ProductType
                                                            , ObjEQSIPMaster.EnteredBy);
            if (strResult == "0")
            {
                gr.ResponseStatus = true;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            if (strResult == "2")
            {
                gr.ResponseStatus = false;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
                gr.ResponseCode = 2;
            }
            return gr;
        }

        /// <summary>
        /// Logs the scheduler values before saving them, then reads the result from the first cell
        /// of the first returned table rather than from a scalar. If the procedure returns no table
        /// or no row, the indexing throws and, with no catch here, the exception reaches the
        /// caller.
        /// </summary>
        public static GenericResponse SaveSchedulerDetails(EQSIPMaster ObjEQSIPMaster)
        {
            DataSet returnDataset = null;
            GenericResponse gr = new GenericResponse();
            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            // Uses the message overload of ErrorLog.WriteLog as a trace of the incoming values; it
            // is written even when the save later fails.
            ErrorLog.WriteLog("EQSIPMaster.cs", "SaveSchedulerDetails", "Scheduler Settings File exportmode: " + ObjEQSIPMaster.FileExportMode + " Buffer Time: "
                + ObjEQSIPMaster.BufferTime + " Export Time: " + ObjEQSIPMaster.EQExportTime + " HolidayExport: " +
                ObjEQSIPMaster.HolidayExport + " EnteredBy: " + ObjEQSIPMaster.EnteredBy);
            returnDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPSaveSchedulerDetails"
                                                            , ObjEQSIPMaster.FileExportMode
                                                            , ObjEQSIPMaster.FileType
                                                            , ObjEQSIPMaster.EQExportTime
                                                            , ObjEQSIPMaster.MFExportTime
                                                            , ObjEQSIPMaster.HolidayExport
                                                            , ObjEQSIPMaster.BufferTime
                                                            , ObjEQSIPMaster.EnteredBy);
            // Convert.ToString turns the cell into text so both numeric and string codes compare
            // against "0" and "2"; a DBNull cell becomes an empty string and matches neither.
            if (Convert.ToString(returnDataset.Tables[0].Rows[0][0]) == "0")
            {
                gr.ResponseStatus = true;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));

            }
            if (Convert.ToString(returnDataset.Tables[0].Rows[0][0]) == "2")
            {
                gr.ResponseStatus = false;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
                gr.ResponseCode = 2;
            }
            return gr;
        }

        /// <summary>
        /// Saves the five general settings in one call; the result codes map as in
        /// SaveTransactionDetails and exceptions reach the caller.
        /// </summary>
        public static GenericResponse SaveEQSIPGeneralSetting(EQSIPMaster ObjEQSIPMaster)
        {
            string strResult = string.Empty;
            GenericResponse gr = new GenericResponse();
            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            strResult = (string)dbWeb.ExecuteScalar("stp_WAEQSIPSaveGeneralSettings"
                                                            , ObjEQSIPMaster.MinValueBased
                                                            , ObjEQSIPMaster.MinBasketValue
                                                            , ObjEQSIPMaster.PriorNotificationDays
                                                            , ObjEQSIPMaster.SIPSWPHistory
                                                            , ObjEQSIPMaster.MaxScripAllowed);
            if (strResult == "0")
            {
                gr.ResponseStatus = true;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            if (strResult == "2")
            {
                gr.ResponseStatus = false;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
                gr.ResponseCode = 2;
            }
            return gr;
        }

        /// <summary>
        /// Unlike the other Save methods this one catches exceptions: it logs them and returns the
        /// response unchanged, so a caller sees the same defaults as for an unknown result code.
        /// </summary>
        public static GenericResponse SaveEQSIPMiscConfigSettings(EQSIPMaster objEQSIPMaster)
        {
            GenericResponse gr = new GenericResponse();
            try
            {
                string strResult = string.Empty;
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
                strResult = (string)dbWeb.ExecuteScalar("stp_WAEQSIPSaveMiscConfigSettings"
                                                                , objEQSIPMaster.AutoFundHoldAllowed
                                                                , objEQSIPMaster.AutoFundHoldDefaultProduct
                                                                , objEQSIPMaster.LogToEmailId
                                                                , objEQSIPMaster.EnteredBy);
                // An else-if chain, so exactly one branch runs at most; "0" gives WA3, "2" gives
                // WA23 with code 2.
                if (strResult == "0")
                {
                    gr.ResponseStatus = true;
                    gr.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
                }
                else if (strResult == "2")
                {
                    gr.ResponseStatus = false;
                    gr.Messages.Add(MsgManager.GetMsgCodeValue("WA23"));
                    gr.ResponseCode = 2;
                }
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "SaveEQSIPMiscConfigSettings", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return gr;
        }

        /// <summary>
        /// Returns only the first result table. Exceptions are not caught.
        /// </summary>
        public static DataTable GetScrips(EQSIPMaster ObjEQSIPMaster)
        {
            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            DataSet ds = dbWeb.ExecuteDataSet("stp_WAEQSIPGetScripsForAssign"
                                                            , ObjEQSIPMaster.Exchange
                                                            , ObjEQSIPMaster.Symbol
                                                            , ObjEQSIPMaster.Series
                                                            , ObjEQSIPMaster.Category);
            return ds.Tables[0];

        }

        /// <summary>
        /// Instance method that works only with its arguments. It bulk-copies the first three
        /// columns of dtAssignedScrips into the staging table, then runs the save procedure that
        /// takes the rows from there. Returns 1 when both steps complete and 0 when either throws,
        /// after logging.
        /// </summary>
        public int SaveDefaultColumnPreference(string strWAConnection, DataTable dtAssignedScrips, EQSIPMaster eqsip, string sCreatedBy, int Category, string strFilteredSearch)
        {
            int sResult = 0;
            try
            {
                // The bulk copy uses the connection string passed in while the procedure below
                // uses the configured admin connection, so the staged rows are visible to the
                // procedure only when both reach the same database.
                SqlBulkCopy sbc = new SqlBulkCopy(strWAConnection, SqlBulkCopyOptions.CheckConstraints);
                //define the destination table
                sbc.DestinationTableName = "dbo.tbl_WAEQSIPBulkScrips";

                //Mapping
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2));

                // A timeout of 0 lets the copy run without a time limit; rows are sent in batches
                // of 5000, so 12000 rows go in three batches.
                sbc.BulkCopyTimeout = 0;
                sbc.BatchSize = 5000;
                // The finally block closes the bulk copy even when WriteToServer throws; the
                // exception then reaches the outer catch and the method returns 0.
                try { sbc.WriteToServer(dtAssignedScrips); }
                finally { sbc.Close(); }

                GenericResponse gr = new GenericResponse();
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
                // Series and symbol are uppercased before saving; Convert.ToString turns a null
                // into an empty string, so a null here does not throw. The procedure result is
                // placed in a response that is not returned.
                gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPSaveAssignedScrips"
                                                          , eqsip.Exchange
                                                          , Convert.ToString(eqsip.Series).ToUpper()
                                                          , Convert.ToString(eqsip.Symbol).ToUpper()
                                                          , sCreatedBy
                                                          , Category
                                                          , strFilteredSearch);
                sResult = 1;
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "SaveDefaultColumnPreference", bIncludeStackTrace, Ex);
            }
            return sResult;
        }

        /// <summary>
        /// Returns the manager IP and path settings as the response dataset; exceptions are not
        /// caught.
        /// </summary>
        public static GenericResponse GetManagerSettings()
        {
            GenericResponse gr = new GenericResponse();
            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGetManagerMappedPath");
            return gr;
        }
        /// <summary>
        /// Saves the manager IPs and the five file and queue paths in one call. On result "2" it
        /// reports message WA98 rather than WA23 used by the other Save methods.
        /// </summary>
        public static GenericResponse SaveManagerSettings(EQSIPMaster objEQSIP)
        {
            string strResult = string.Empty;
            GenericResponse gr = new GenericResponse();
            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            strResult = (string)dbWeb.ExecuteScalar("stp_WAEQSIPSavePath"
                                                        , objEQSIP.ManagerIP
                                                        , objEQSIP.MappedManagerIP
                                                        , objEQSIP.EQSIPBSEFilePath
                                                        , objEQSIP.EQSIPNSEFilePath
                                                        , objEQSIP.EQSIPMSMQPath
                                                        , objEQSIP.EQSIPCOMMONFilePath
                                                        , objEQSIP.EQSIPMCXSXFilePath);
            if (strResult == "0")
            {
                gr.ResponseStatus = true;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            if (strResult == "2")
            {
                gr.ResponseStatus = false;
                gr.Messages.Add(MsgManager.GetMsgCodeValue("WA98"));
                gr.ResponseCode = 2;
            }
            return gr;
        }
        /// <summary>
        /// Returns the asset list in the response dataset; exceptions reach the caller.
        /// </summary>
        public static GenericResponse GetAsset()
        {
            GenericResponse gr = new GenericResponse();
            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGetAsset");
            return gr;
        }
        /// <summary>
        /// Runs the MIS report for the user, group, asset, date range and transaction type held by
        /// objEQSIP. Dates are passed as strings, so their format is whatever the procedure
        /// accepts.
        /// </summary>
        public static GenericResponse GetMISReport(EQSIPMaster objEQSIP)
        {
            GenericResponse gr = new GenericResponse();
            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGetMISReport"
                                                    , objEQSIP.UserId
                                                    , objEQSIP.GroupId
                                                    , objEQSIP.nAsset, objEQSIP.FromDate
                                                    , objEQSIP.ToDate
                                                    , objEQSIP.TransactionType);
            return gr;
        }

        /// <summary>
        /// Every filter defaults to an empty string or 0, so a call without arguments passes those
        /// defaults and the procedure decides which log rows they select.
        /// </summary>
        public static GenericResponse GetCorporateActionLog(string sScrip = "", string sSeries = "", string sExchange = "", int nToken = 0)
        {
            GenericResponse gr = new GenericResponse();
            string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
            gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGETCAALogs"
                                                      , sScrip
                                                      , sSeries
                                                      , sExchange
                                                      , nToken);
            return gr;
        }

        /// <summary>
        /// Applies a corporate action to one scrip. ScripDetails supplies index 3 as an integer,
        /// then indexes 0 and 2 as text; index 1 is not sent. A non-numeric index 3 or an array
        /// shorter than four items throws, which is logged, and the response is returned with its
        /// defaults.
        /// </summary>
        public static GenericResponse ApplyCorporateActionAdjustment(EQSIPMaster objEqsip, string[] ScripDetails)
        {
            GenericResponse gr = new GenericResponse();
            try
            {
                string strResult = string.Empty;
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
                // Convert.ToString is used here instead of a cast, so a numeric or null scalar
                // still compares as text; a null becomes an empty string and matches none of the
                // codes.
                strResult = Convert.ToString(dbWeb.ExecuteScalar("stp_WAEQSIPApplyCAA"
                                                      , objEqsip.EffectiveDate
                                                      , objEqsip.OldSeries
                                                      , objEqsip.NewSeries
                                                      , Convert.ToInt32(ScripDetails[3])
                                                      , ScripDetails[0]
                                                      , ScripDetails[2]
                                                      , objEqsip.EnteredBy
                                                      , objEqsip.Flag));
                // Result codes: "0" is success with code 0, "1" means the same action was already
                // applied and asks whether to reapply, "2" reports an error, and "3" to "5" only
                // set the matching ResponseCode with no message, leaving the caller to explain
                // them.
                if (strResult == "0")
                {
                    gr.ResponseStatus = true;
                    gr.ResponseCode = 0;
                }
                else if (strResult == "1")
                {
                    gr.ResponseStatus = false;
                    gr.Messages.Add("The Same Set of Corporate Action have already been applied do you want to Reapply");                    
                    gr.ResponseCode = 1;
                }
                else if (strResult == "2")
                {
                    gr.ResponseStatus = false;
                    gr.Messages.Add("Error Occurred in Applying Message");
                    gr.ResponseCode = 2;
                }
                else if (strResult == "3")
                {
                    gr.ResponseStatus = false;
                    gr.ResponseCode = 3;
                }
                else if (strResult == "4")
                {
                    gr.ResponseStatus = false;
                    gr.ResponseCode = 4;
                }
                else if (strResult == "5")
                {
                    gr.ResponseStatus = false;
                    gr.ResponseCode = 5;
                }
               

            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "ApplyCorporateActionAdjustment()", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return gr;
        }

        /// <summary>
        /// Loads the order book filter lists. A failure of the procedure is swallowed by the inner
        /// catch without logging; only failures while creating the database object reach the outer
        /// catch and are logged. Both paths return null.
        /// </summary>
        public static DataSet CreateMasterCache()
        {
            DataSet dstMaster = null;
            try
            {
                string strWAReadConn = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database databaseWriteconn = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(strWAReadConn, true);
                try
                {
                    dstMaster = databaseWriteconn.ExecuteDataSet("stp_WAEQSIPGetSystematicOrderBookFilters");
                }
                catch
                {
                    dstMaster = null;
                }
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "CreateMasterCache", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return dstMaster;
        }

        /// <summary>
        /// Passes the order book filters straight to the procedure; on any exception the error is
        /// logged and the response is returned without a dataset.
        /// </summary>
        public static GenericResponse GetSystematicOrderBook(string strUserID, string strGroupID, int nAsset, int nStatus, int nTransactionType, string strFromDate, string strToDate, int nDateType)
        {
            GenericResponse gr = new GenericResponse();

            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);

                gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGetSystematicOrderBook"
                                                         , strUserID
                                                         , strGroupID
                                                         , nAsset
                                                         , nStatus
                                                         , nTransactionType
                                                         , strFromDate
                                                         , strToDate
                                                         , nDateType);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetSystematicOrderBook", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return gr;
        }

        /// <summary>
        /// Looks up one request by its id and mode; failures are logged and leave ResponseDataset
        /// unset.
        /// </summary>
        public static GenericResponse GetSIPRequestDetails(string strSIPId, string sMode)
        {
            GenericResponse gr = new GenericResponse();

            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);

                gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGetSIPRequestDetails"
                                                         , strSIPId, sMode);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetSIPRequsetDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return gr;
        }

        /// <summary>
        /// Same procedure as GetEQSIPSettingsDetails, but failures leave the response without a
        /// dataset instead of returning null.
        /// </summary>
        public static GenericResponse GetSIPSettingDetails()
        {
            GenericResponse gr = new GenericResponse();

            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);

                gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGetSettingDetails");
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetSIPSettingDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return gr;
        }

        /// <summary>
        /// Returns the detailed order book for one id; nMode is passed through to the procedure
        /// unchanged.
        /// </summary>
        public static GenericResponse GetSystematicDetailedOrderBook(string strSIPId, int nMode)
        {
            GenericResponse gr = new GenericResponse();

            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);

                gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGetSystematicDetailedOrderBook"
                                                         , strSIPId, nMode);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetSystematicDetailedOrderBook", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return gr;
        }

        /// <summary>
        /// Unlike GetEQSIPSettingsDetails, a failure here returns the empty DataSet created at the
        /// start, not null.
        /// </summary>
        private static DataSet GetSchedularTime(int nTransactionType)
        {
            DataSet sch = new DataSet();
            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);
                sch = dbWeb.ExecuteDataSet("stp_WAEQSIPGetSchedularDetails", nTransactionType);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetSchedularTime", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return sch;
        }

        /// <summary>
        /// Returns the date of the chosen weekday in the following week, moved forward by nDiff - 1
        /// more days. An unrecognised day name keeps the offset at 0, the value for Sunday.
        /// </summary>
        private static DateTime GetInstallmentdt(int nDiff, string strFrequencyDayName, DateTime dt)
        {
            DateTime dtNext;
            int nFirstDayDiference = 0;
            switch (strFrequencyDayName)
            {
                case "Sunday":
                    nFirstDayDiference = 0;
                    break;
                case "Monday":
                    nFirstDayDiference = 1;
                    break;
                case "Tuesday":
                    nFirstDayDiference = 2;
                    break;
                case "Wednesday":
                    nFirstDayDiference = 3;
                    break;
                case "Thursday":
                    nFirstDayDiference = 4;
                    break;
                case "Friday":
                    nFirstDayDiference = 5;
                    break;
                case "Saturday":
                    nFirstDayDiference = 6;
                    break;
            }
            // Example: dt on a Wednesday (3) with "Monday" (1) and nDiff 1 gives 3 - 1 = 2, so 7 -
            // 2 + 0 = 5 days are added, reaching the next Monday. If dt is already a Monday, 7
            // days are added. dt on a Sunday with "Saturday" gives 0 - 6 = -6, so 13 days are
            // added.
            int nmydayofweek = (int)dt.DayOfWeek - nFirstDayDiference;
            dtNext = dt.AddDays(7 - nmydayofweek + (nDiff - 1));
            return dtNext;

        }

        /// <summary>
        /// Creating the database object sits outside the try, so a failure there reaches the
        /// caller; a failing procedure is logged and returns null.
        /// </summary>
        public static DataSet GetEQSIPFrequencyDetails(int nFeqId)
        {
            string WAReadConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
            Database WABeginReadDBRead = DatabaseFactory.CreateDatabase(WAReadConStr, true);
            DataSet SetSIPBasket = new DataSet();
            try
            {
                SetSIPBasket = WABeginReadDBRead.ExecuteDataSet("stp_WAEQSIPGetFrequencyDetails", nFeqId);
            }
            catch (Exception Ex)
            {
                SetSIPBasket = null;
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetEQSIPFrequencyDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return SetSIPBasket;
        }

        /// <summary>
        /// Inserts or updates the status of one order and returns what the procedure sends back;
        /// failures are logged and leave the dataset unset.
        /// </summary>
        public static GenericResponse UpdateOrderStatus(string strSIPId, int nStatus, string strUserID)
        {
            GenericResponse gr = new GenericResponse();

            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);

                gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPInsertAndUpdateOrderStatus", strSIPId, nStatus, strUserID);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "UpdateOrderStatus", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return gr;
        }

        /// <summary>
        /// Writes the given list to the message log procedure. On failure it logs only the
        /// exception message through the string overload, so no stack trace is recorded.
        /// </summary>
        public static void LogMessage(string strSIPList)
        {
            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);

                dbWeb.ExecuteNonQuery("stp_WAEQSIPMessageLog", strSIPList);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "LogMessage", Ex.Message);
            }
        }

        /// <summary>
        /// Fetches one order's details by id; exceptions are logged and the response is returned
        /// without a dataset.
        /// </summary>
        public static GenericResponse GetSystematicOrderDetails(string sSIPId)
        {
            GenericResponse gr = new GenericResponse();
            try
            {
                string WAWriteConStr = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database dbWeb = DatabaseFactory.CreateDatabase(WAWriteConStr, true);

                gr.ResponseDataset = dbWeb.ExecuteDataSet("stp_WAEQSIPGetSystematicOrderDetailsBySIPId", sSIPId);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetSystematicOrderDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }

            return gr;
        }

        /// <summary>
        /// Search used while typing. It filters the scrip master, stages the matches in the OM bulk
        /// table, reads them back with the symbol procedure and returns at most ten entries as
        /// "SYMBOL:SERIES:SEGMENT:TOKEN" joined by "#", for example "ABC:EQ:1:22#ABD:EQ:1:31". Any
        /// failure is logged and yields an empty string.
        /// </summary>
        public static string GetScripSymbolsForEQSIP(string strLastUpdateTime, string strInstrument, string strFilter, string strPageSource = "")
        {
            // Getting values from database filtered and search on key pressed
            List<string> strScripInformation = null; List<string> strSymbolIdentifers = new List<string>();
            string strSymbolResult = string.Empty; DataSet outputDataSet = null;

            // The filter is uppercased so it matches symbols stored in upper case; prefix matching
            // below is case-sensitive.
            strFilter = (strFilter != string.Empty) ? strFilter.ToUpper() : string.Empty;
            // The case-sensitive comparison turns exactly "EQUITIES" into an empty instrument;
            // later only rows whose trimmed instrument name is empty match that value.
            if (string.Compare(strInstrument, "EQUITIES", false) == 0) strInstrument = string.Empty;
            strInstrument = (strInstrument != string.Empty) ? strInstrument.ToUpper() : string.Empty;
            try
            {
                // Arguments go in the order the helper expects: filter, then instrument, then last
                // update time.
                DataTable tblScripMaster = GetScripMasterForEQSIP(true, strFilter, strInstrument, strLastUpdateTime);

                if (tblScripMaster != null)
                {
                    if (tblScripMaster.Rows.Count > 0)
                    {
                        Database databaseWriteconn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        // Copies fifteen columns: source columns 0 to 8 keep their positions,
                        // source 10 to 13 go to 9 to 12, and source 15 and 16 go to 13 and 14.
                        // Source columns 9 and 14 are not copied, so the destination table's
                        // column order must follow this mapping.
                        SqlBulkCopy sbc = new SqlBulkCopy(GenericConfigManager.WEBADMIN_CONN_STRING, SqlBulkCopyOptions.CheckConstraints);
                        sbc.DestinationTableName = "dbo.tbl_WAEQSIPBulkScripsOM";
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 4));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 5));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 6));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(7, 7));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(8, 8));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(10, 9));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(11, 10));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(12, 11));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(13, 12));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(15, 13));
                        sbc.ColumnMappings.Add(new SqlBulkCopyColumnMapping(16, 14));
                        // No time limit on the copy and batches of 5000 rows, as in
                        // SaveDefaultColumnPreference; the finally block closes the copy even when
                        // writing fails.
                        sbc.BulkCopyTimeout = 0; sbc.BatchSize = 5000;
                        try { sbc.WriteToServer(tblScripMaster); }
                        finally { sbc.Close(); }

                        if (tblScripMaster.Rows.Count > 0)
                        {
                            outputDataSet = databaseWriteconn.ExecuteDataSet("stp_WAEQSIPGetScripsMasterWithSymbols");
                            if (outputDataSet.Tables.Count > 0 && outputDataSet.Tables[0].Rows.Count > 0)
                            {
                                // Keeps rows of the requested instrument whose symbol or token
                                // starts with the filter, sorts by symbol then segment id, formats
                                // each row as colon-separated text and removes duplicate strings.
                                // Field<int> on nToken and nMarketSegmentId throws if either is
                                // DBNull, which is caught and logged below.
                                strScripInformation = outputDataSet.Tables[0].AsEnumerable()
                                                                    .Where(x => x.Field<string>("sInstrumentName").Trim().Equals(strInstrument)
                                                                        && (x.Field<string>("sSymbol").Trim().StartsWith(strFilter)
                                                                        || (Convert.ToString(x.Field<int>("nToken")).StartsWith(strFilter))))
                                                                    .OrderBy(x => x.Field<string>("sSymbol"))
                                                                    .ThenBy(x => x.Field<int>("nMarketSegmentId"))
                                                                    .Select(x => x.Field<string>("sSymbol").Trim() + ":" + x.Field<string>("sSeries").Trim() + ":"
                                                                        + x.Field<int>("nMarketSegmentId").ToString().Trim() + ":" + x.Field<int>("nToken").ToString().Trim())
                                                                    .Distinct().ToList();


                                // Take(10) caps the result at ten entries; the second Take(10) in
                                // the join changes nothing further.
                                strSymbolIdentifers = strScripInformation.Select(x => x.ToString()).ToArray().Take(10).ToList();
                                strSymbolResult = string.Join("#", strSymbolIdentifers.Take(10));
                            }
                            else
                            {
                                strSymbolResult = string.Empty;
                            }
                        }
                        else strSymbolResult = string.Empty;

                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetScripSymbolsForEQSIP", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return strSymbolResult;
        }

        /// <summary>
        /// Returns the scrip master rows whose symbol starts with the filter or whose description
        /// contains it, with symbol-prefix matches sorted first. When nothing matches, or on error,
        /// it returns a new DataTable with no columns and no rows.
        /// </summary>
        internal static DataTable GetScripMasterForEQSIP(bool IsSegment, string strSymbolFilter, string strInstrument, string strLastUpdateTime)
        {
            DataTable tblScripMasterfinal = new DataTable();
            try
            {
                DataTable tblScripMaster = new DataTable();
                // The helper's third parameter is the last update time, so passing string.Empty
                // here always makes it take the branch without a time filter.
                tblScripMaster = GetScripMasterTableForEQSIP(IsSegment, strInstrument, string.Empty, strSymbolFilter);


                if (tblScripMaster.Rows.Count > 0)
                {
                    IEnumerable<DataRow> scripInformationResult = null;
                    // With no instrument a numeric filter can also match by token prefix; with an
                    // instrument only symbol and description are checked. Example: filter "12"
                    // matches token 1234 only when the instrument is empty.
                    if (strInstrument == string.Empty)
                        scripInformationResult = tblScripMaster.AsEnumerable()
                                 .Where(x => (x.Field<string>("sSymbol").StartsWith(strSymbolFilter.Trim()) || x.Field<string>("sSecurityDesc").Contains(strSymbolFilter) || (x.Field<int>("nToken").ToString().StartsWith(strSymbolFilter))))
                                 .OrderByDescending(x => ((x.Field<string>("sSymbol").StartsWith(strSymbolFilter)) ? 1 : 0))
                                 .ToList();
                    else scripInformationResult = tblScripMaster.AsEnumerable()
                                 .Where(x => (x.Field<string>("sSymbol").StartsWith(strSymbolFilter.Trim()) || x.Field<string>("sSecurityDesc").Contains(strSymbolFilter)))
                                 .OrderByDescending(x => ((x.Field<string>("sSymbol").StartsWith(strSymbolFilter)) ? 1 : 0))
                                 .ToList();

                    // CopyToDataTable throws on an empty sequence, which is why the count is
                    // checked before copying.
                    if (scripInformationResult != null)
                    {
                        if (scripInformationResult.Count() > 0)
                            tblScripMasterfinal = scripInformationResult.CopyToDataTable();
                    }
                }


            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetScripMasterForEQSIP", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return tblScripMasterfinal;
        }

        /// <summary>
        /// Reads the scrip master from the ODIN database. The procedure receives null and an empty
        /// string first, then the filter, and the update time as an integer only when one is given.
        /// When IsSegment is false no procedure runs, the null dataset throws, the error is logged
        /// and an empty table is returned.
        /// </summary>
        internal static DataTable GetScripMasterTableForEQSIP(bool IsSegment, string strInstrument, string strLastUpdateTime, string strSymbolFilter)
        {
            DataTable outputDataTable = new DataTable();
            try
            {
                DataSet outputDataSet = null;

                string strSPName = "stp_ODINGetScripMasterRevampForEQSIP";

                Database databaseOdinWrite = DatabaseFactory.CreateDatabase(GenericConfigManager.ODIN_CONN_STRING, true);

                if (IsSegment && strLastUpdateTime.Trim() != string.Empty)
                {
                    // Convert.ToInt32 throws on a non-numeric time string; the catch below logs it
                    // and an empty table is returned.
                    outputDataSet = databaseOdinWrite.ExecuteDataSet(strSPName, null, "", strSymbolFilter, Convert.ToInt32(strLastUpdateTime));
                }
                else if (IsSegment)
                {
                    outputDataSet = databaseOdinWrite.ExecuteDataSet(strSPName, null, "", strSymbolFilter);
                }
                outputDataTable = outputDataSet.Tables[0];
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIPMaster.cs", "GetScripMasterTableForEQSIP", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return outputDataTable;
        }
        /// <summary>
        /// Maps the three equity segment codes to the integer values of the Market enum; any other
        /// code, including one in different case, returns 0.
        /// </summary>
        public static int GetMarketSegmentId(string strMarketSegmentId)
        {
            int nReturn = 0;
            switch (strMarketSegmentId)
            {
                case "NSEEQ":
                    nReturn = (int)Market.NSE;
                    break;
                case "BSEEQ":
                    nReturn = (int)Market.BSE;
                    break;
                case "MSEEQ":
                    nReturn = (int)Market.MSE;
                    break;
                default:
                    break;
            }
            return nReturn;
        }

        /// <summary>
        /// Calls the validity procedure only when segment, code and symbol are all non-empty;
        /// otherwise it returns false without touching the database. A scalar of "0" means invalid
        /// and any other value, including null or DBNull which convert to an empty string, means
        /// valid. A null argument throws on Length.
        /// </summary>
        public static bool IsValidScrip(string strSegmentId, string strCode, string strSymbol, string strConnectionString)
        {
            String strODINDBRead = strConnectionString;
            Boolean bIsIfind = false;
            if (strSegmentId.Length > 0 && strCode.Length > 0 && strSymbol.Length > 0)
            {
                Database databaseOdinread = DatabaseFactory.CreateDatabase(strODINDBRead, true);
                // The symbol is uppercased before the lookup, while segment and code are sent as
                // given.
                object strIsValidScrip = databaseOdinread.ExecuteScalar("stp_IsValidScrip", strSegmentId, strCode, strSymbol.ToUpper());
                if (Convert.ToString(strIsValidScrip) == "0")
                    bIsIfind = false;
                else
                    bIsIfind = true;
            }
            return bIsIfind;
        }


        #endregion

    }
}
