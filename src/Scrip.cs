/*
 * Holds one tradable instrument's details and looks instruments up through stored procedures
 * called via the Enterprise Library Database API. The search methods first normalise the caller's
 * Scrip in place, for example blank expiry and strike become "0", a token of -1 becomes 0, and
 * "EQUITIES" becomes an empty string. They then run a symbol lookup procedure and pass the view's
 * rows to CreateScripCol, which builds one Scrip per row and derives display and flag fields.
 * Other static methods return raw DataSets, DataTables or scalars. Failure handling differs by
 * method: some log and return an empty or null result, some rethrow, and some swallow the error
 * silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections.ObjectModel;
using System.Collections;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;


namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Represents a Scrip table entry
    /// </summary>
    [Serializable]
    public class Scrip
    {
        /// <summary>
        /// Integer fields start at -1 and string fields at empty, so an unset search value can be
        /// recognised; the lookup methods turn a TokenNo of -1 into 0 before querying.
        /// </summary>
        private int iMarketSegmentId = -1;
        private int iTokenNo = -1;
        private string strDecimalLocator = "";
        private string strSymbol = "";
        private string strSeries = "";
        private string strInstrumentName = "";
        private string strExpiryDate = "";
        private string strOptionType = "";
        private string strMarketLot = "";
        private string strPriceTick = "";
        private string strSecurityDesc = "";
        private string strMWScripDesc = "";
        private string strStrikePrice = "";
        /// <summary>
        /// Filled from the nMarketSegmentId column in CreateScripCol; MarketSegmentId is then
        /// derived from it through CommonMethods.ConvertFromMappedSegmentIdToNormal, so the two ids
        /// differ in meaning and must not be swapped.
        /// </summary>
        private int iMapMarketSegmentId = -1;
        private string strExchangeName = "";
        private int iInstrumentId = -1;
        private string strISIN = "";
        /// <summary>
        /// OldToken, InstrumentType and ExpDate are read from rows only when the configured lookup
        /// type is "5"; otherwise they keep their -1 defaults.
        /// </summary>
        private int iOldToken = -1;
        private int iInstrumentType = -1;
        private int iExpiryDate = -1;
        /// <summary>
        /// Set from the sGlobalNormalFlag column, becoming 0 when that column's text is empty.
        /// </summary>
        private int _GlobalScrip = 0; 
        /// <summary>
        /// CreateScripCol overwrites this with "12" or "0" and overwrites _PreOpen with "1" or "0",
        /// based on the SPOS and SPOSTYPE columns.
        /// </summary>
        private string _SPOS = "0"; 
        private string _PreOpen = "0"; 
        private string strGlobalNormalFlag = ""; 
        private int nFIIFlag = 0;
        /// <summary>
        /// Keeps "0" unless the result set has an nMarginTypeIndicator column.
        /// </summary>
        private string _MarginTypeIndicator = "0";

        // For GSec / T-Bills

        private string strFaceValue = "";
        /// <summary>
        /// These text copies of bond fields come from the same columns that CreateScripCol also
        /// converts to integers in _MSXFIMParameters, so one value can exist both here as text and
        /// in that dictionary as an int.
        /// </summary>
        private string strCoupon = "";
        private string strFrequency = "";
        private string strRedumption = "";
        private string strSettlementDate = "";
        private string strMonthsInYear = "";
        /// <summary>
        /// Filled from the DaysInMonth column, so despite the name it holds that column's value.
        /// </summary>
        private string strDaysYear = "";
        /// <summary>
        /// Filled from the LIP column, which also feeds the LIP property; NextIntPaymentDate
        /// likewise mirrors NIP.
        /// </summary>
        private string strLastIntPaymentDate = "";
        private string strNextIntPaymentDate = "";
        private string strPeriod = "";
        private string strNoCoupon = "";
        private string strAssetToken = "";

        /// <summary>
        /// Each instance gets its own dictionary; CreateScripCol adds keys with Add, which throws
        /// on a repeated key, so each key is added at most once per row.
        /// </summary>
        private Dictionary<string, int> _MSXFIMParameters = new Dictionary<string, int>();

        // Global variable for margin calculation
        private int _valueMethod = 1;
        /// <summary>
        /// All state comes from the field initialisers above.
        /// </summary>
        public Scrip()
        {

        }

        public string Symbol
        {
            get { return strSymbol; }
            set { strSymbol = value; }

        }

        /// <summary>
        /// Face Value For GSec/TBill
        /// </summary>
        public string FaceValue
        {
            get { return strFaceValue; }
            set { strFaceValue = value; }

        }

        /// <summary>
        /// Coupon For GSec/TBill
        /// </summary>
        public string Coupon
        {
            get { return strCoupon; }
            set { strCoupon = value; }

        }

        /// <summary>
        /// Period For GSec/TBill
        /// </summary>
        public string Period
        {
            get { return strPeriod; }
            set { strPeriod = value; }

        }

        /// <summary>
        /// NoCoupon For GSec/TBill
        /// </summary>
        public string NoCoupon
        {
            get { return strNoCoupon; }
            set { strNoCoupon = value; }

        }

        /// <summary>
        /// Frequency For GSec/TBill
        /// </summary>
        public string Frequency
        {
            get { return strFrequency; }
            set { strFrequency = value; }

        }

        /// <summary>
        /// Redumption For GSec/TBill
        /// </summary>
        public string Redumption
        {
            get { return strRedumption; }
            set { strRedumption = value; }

        }
        /// <summary>
        /// Settlement date For GSec/TBill
        /// </summary>
        public string SettlementDate
        {
            get { return strSettlementDate; }
            set { strSettlementDate = value; }

        }

        /// <summary>
        /// MonthsInYear For GSec/TBill
        /// </summary>
        public string MonthsInYear
        {
            get { return strMonthsInYear; }
            set { strMonthsInYear = value; }

        }

        /// <summary>
        /// Days In Year For GSec/TBill
        /// </summary>
        public string DaysYear
        {
            get { return strDaysYear; }
            set { strDaysYear = value; }

        }

        /// <summary>
        /// LastIntPaymentDate For GSec/TBill
        /// </summary>
        public string LastIntPaymentDate
        {
            get { return strLastIntPaymentDate; }
            set { strLastIntPaymentDate = value; }

        }

        /// <summary>
        /// NextIntPaymentDate For GSec/TBill
        /// </summary>
        public string NextIntPaymentDate
        {
            get { return strNextIntPaymentDate; }
            set { strNextIntPaymentDate = value; }

        }


        public string GlobalNormalFlag
        {
            get { return strGlobalNormalFlag; }
            set { strGlobalNormalFlag = value; }

        }

        public string Series
        {
            get { return strSeries; }
            set { strSeries = value; }

        }

        public string InstrumentName
        {
            get { return strInstrumentName; }
            set { strInstrumentName = value; }

        }

        /// <summary>
        /// After CreateScripCol this holds an upper-case formatted date or empty; the search
        /// methods replace an empty value with "0" before calling the procedure.
        /// </summary>
        public string ExpiryDate
        {
            get { return strExpiryDate; }
            set { strExpiryDate = value; }

        }

        public string OptionType
        {
            get { return strOptionType; }
            set { strOptionType = value; }

        }

        public string MarketLot
        {
            get { return strMarketLot; }
            set { strMarketLot = value; }

        }

        public string PriceTick
        {
            get { return strPriceTick; }
            set { strPriceTick = value; }

        }

        public string SecurityDesc
        {
            get { return strSecurityDesc; }
            set { strSecurityDesc = value; }

        }

        /// <summary>
        /// when plugin integrates with PA this varaiable will be used..Minweek date was showing incorrectly
        /// </summary>
        public string MWSecurityDesc
        {
            get { return strMWScripDesc; }
            set { strMWScripDesc = value; }

        }

        /// <summary>
        /// Empty after CreateScripCol when the row's strike text is "-1" or "0"; the search methods
        /// send "0" when it is blank.
        /// </summary>
        public string StrikePrice
        {
            get { return strStrikePrice; }
            set { strStrikePrice = value; }

        }

        public string DecimalLocator
        {
            get { return strDecimalLocator; }
            set { strDecimalLocator = value; }

        }

        public int MarketSegmentId
        {
            get { return iMarketSegmentId; }
            set { iMarketSegmentId = value; }

        }

        public int MapMarketSegmentId
        {
            get { return iMapMarketSegmentId; }
            set { iMapMarketSegmentId = value; }

        }


        public int TokenNo
        {
            get { return iTokenNo; }
            set { iTokenNo = value; }

        }

        public string ExchangeName
        {
            get { return strExchangeName; }
            set { strExchangeName = value; }

        }


        public int InstrumentId
        {
            get { return iInstrumentId; }
            set { iInstrumentId = value; }

        }

        public string ISIN
        {
            get { return strISIN; }
            set { strISIN = value; }

        }

        /// <summary>
        /// FII Flag for allowing FII orders
        /// </summary>
        public int FIIFLAG
        {
            get { return nFIIFlag; }
            set { nFIIFlag = value; }

        }

        public int OldToken
        {
            get { return iOldToken; }
            set { iOldToken = value; }

        }

        public int InstrumentType
        {
            get { return iInstrumentType; }
            set { iInstrumentType = value; }

        }

        /// <summary>
        /// Security season date to check for expired currency contracts
        /// </summary>
        public int ExpDate
        {
            get { return iExpiryDate; }
            set { iExpiryDate = value; }

        }


        /// <summary>
        /// Gets the GlobalScrip flag setting
        /// </summary>
        public int GlobalScrip
        {
            get
            {
                return _GlobalScrip;
            }
            set
            {
                _GlobalScrip = value;
            }
        }
        /// <summary>
        /// Gets the SPOS flag setting
        /// </summary>
        /// 
        public string SPOS
        {
            get
            {
                return _SPOS;
            }
            set
            {
                _SPOS = value;
            }
        }

        /// <summary>
        /// Gets the Pre Open Flag Setting
        /// </summary>
        public string PreOpen
        {
            get
            {
                return _PreOpen;
            }
            set
            {
                _PreOpen = value;
            }
        }


        /// <summary>
        /// Sets the MarginTypeIndicator for MCXSX
        /// </summary>
        public string MarginTypeIndicator
        {
            get
            {
                return _MarginTypeIndicator;
            }
            set
            {
                _MarginTypeIndicator = value;
            }
        }

        /// <summary>
        /// Stores the Value Method
        /// </summary>
        public int ValueMethod
        {
            get
            {
                return _valueMethod;
            }
            set
            {
                _valueMethod = value;
            }
        }

        /// <summary>
        /// Last Int Payment date
        /// </summary>
        public string LIP
        {
            get;
            set;
        }

        /// <summary>
        /// next int payment date
        /// </summary>
        public string NIP
        {
            get;
            set;
        }


        /// <summary>
        /// asset token for MCXSX
        /// </summary>
        public string AssetToken
        {
            get
            {
                return strAssetToken;
            }
            set
            {
                strAssetToken = value;
            }
        }

        /// <summary>
        /// Stores the MSXFIM Parameters
        /// </summary>
        public Dictionary<string, int> MSXFIMParameters
        {
            // The getter hands out the live dictionary, so callers that add keys change this
            // Scrip's parameters; the setter replaces the whole dictionary.
            get
            {
                return _MSXFIMParameters;
            }
            set
            {
                _MSXFIMParameters = value;
            }
        }



        /// <summary>
        /// Filled from the sSecurityDesc column when present; SecurityDesc itself is built by
        /// CommonMethods.FormatScripDesc instead.
        /// </summary>
        string strCompanyName = string.Empty;
        public string CompanyName
        {
            get
            {
                return strCompanyName;
            }
            set
            {
                strCompanyName = value;
            }
        }


        /// <summary>
        /// Normalises the caller's search object in place and then runs stp_SymbolLookUpforNetNet.
        /// It returns Scrips built by CreateScripCol, an empty collection when there are no rows or
        /// an error is logged, or null when CreateScripCol itself fails.
        /// </summary>
        public static Collection<Scrip> GetLookupFromDb(string strOdinCon, Scrip srchDetails)
        {
            Collection<Scrip> colScripLookup = null;

            try
            {
                // The empty collection is created before anything that can throw, so a database
                // failure returns an empty collection rather than null.
                colScripLookup = new Collection<Scrip>();

                DataSet dsScripResult = null;

                Database dbOdin = DatabaseFactory.CreateDatabase(strOdinCon, true);

                int iTypeFlag = 0;


                // Trim throws on a null ExpiryDate; that exception is caught and logged below. All
                // the edits in this block change the caller's Scrip, not a copy.
                if (string.IsNullOrEmpty(srchDetails.ExpiryDate.Trim()))
                {
                    srchDetails.ExpiryDate = "0";
                }

                // With lookup type "5", any segment id other than 1, 3, 15 or 17 ignores the
                // expiry filter by forcing "0", and tells the procedure so through iTypeFlag = 1,
                // the last argument.
                if (GenericConfigManager.DEFAULT_PROFILE_LOOKREQ_TYPE.ToString() == "5")
                {

                    if (srchDetails.MarketSegmentId !=1 && srchDetails.MarketSegmentId !=3 && srchDetails.MarketSegmentId !=15 && srchDetails.MarketSegmentId !=17)
                    {
                        srchDetails.ExpiryDate = "0";
                        iTypeFlag = 1; 
                    }

                }
                if (string.IsNullOrEmpty(srchDetails.StrikePrice.Trim()))
                {
                    srchDetails.StrikePrice = "0";
                }

                if (srchDetails.TokenNo == -1)
                {
                    srchDetails.TokenNo = 0;
                }
                // "EQUITIES" is the display name CreateScripCol assigns, so it is cleared here
                // before it goes back to the procedure as a filter.
                if (srchDetails.InstrumentName.Trim() == "EQUITIES")
                {
                    srchDetails.InstrumentName = string.Empty;
                }

                // This runs after the "EQUITIES" check, so segment 15 always ends up searching
                // with "EQUITY" whatever name was supplied.
                if (srchDetails.MarketSegmentId == 15)
                {
                    srchDetails.InstrumentName = "EQUITY";
                }

                // Arguments are positional and must match the procedure's parameter order; the
                // ninth is the char 'N', and the two zeros fill the slots that the four-argument
                // overload fills with ntradeable and iFromiWin.
                dsScripResult = dbOdin.ExecuteDataSet("stp_SymbolLookUpforNetNet",
                                            srchDetails.MarketSegmentId,
                                            srchDetails.InstrumentName, 
                                            srchDetails.TokenNo.ToString(),
                                            srchDetails.Symbol, 
                                            srchDetails.Series, 
                                            srchDetails.ExpiryDate.ToUpper(), 
                                            srchDetails.StrikePrice, 
                                            srchDetails.OptionType, 'N',
                                            srchDetails.SecurityDesc,
                                            0,
                                            0,
                                            iTypeFlag);



                // A result with no tables throws here, which ends in the catch and returns the
                // empty collection.
                DataTable dtScripResult = dsScripResult.Tables[0];
                DataView dvScrpResultTable = dtScripResult.DefaultView;

                // Counts rows on the underlying table; DefaultView has no filter here, so the
                // count matches what the enumerator will yield.
                if (dvScrpResultTable.Table.Rows.Count > 0)
                {
                    // The view's enumerator yields DataRowView items, which is the type
                    // CreateScripCol casts each Current to.
                    IEnumerator enumScripResult = dvScrpResultTable.GetEnumerator();
                    colScripLookup = CreateScripCol(enumScripResult);
                }
            }
            catch (Exception excp)
            {
                // The error is logged under the page name and method name and not rethrown, so
                // callers cannot tell a failure from an empty result.
                ErrorLog.WriteLog("Lookup.aspx", "GetLookupFromDb", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, excp);
            }


            return colScripLookup;
        }

        /// <summary>
        /// Applies the same in-place normalisation as GetLookupFromDb, except for the
        /// lookup-type-"5" rule, and returns the procedure's first table without building Scrips.
        /// It passes only ten arguments, with no tradeable, iWin or type-flag values.
        /// </summary>
        public static DataTable GetEQSIPLookupFromDb(string strOdinCon, Scrip srchDetails)
        {
            // Starting with an empty table means any failure returns an empty DataTable rather
            // than null.
            DataTable dtScripResult = new DataTable();

            try
            {
                DataSet dsScripResult = null;

                Database dbOdin = DatabaseFactory.CreateDatabase(strOdinCon, true);

                if (string.IsNullOrEmpty(srchDetails.ExpiryDate.Trim()))
                {
                    srchDetails.ExpiryDate = "0";
                }

                if (string.IsNullOrEmpty(srchDetails.StrikePrice.Trim()))
                {
                    srchDetails.StrikePrice = "0";
                }

                if (srchDetails.TokenNo == -1)
                {
                    srchDetails.TokenNo = 0;
                }
                if (srchDetails.InstrumentName.Trim() == "EQUITIES")
                {
                    srchDetails.InstrumentName = string.Empty;
                }

                if (srchDetails.MarketSegmentId == 15)
                {
                    srchDetails.InstrumentName = "EQUITY";
                }

                dsScripResult = dbOdin.ExecuteDataSet("stp_SymbolLookUpforNetNet",
                                            srchDetails.MarketSegmentId,
                                            srchDetails.InstrumentName,
                                            srchDetails.TokenNo.ToString(),
                                            srchDetails.Symbol,
                                            srchDetails.Series,
                                            srchDetails.ExpiryDate.ToUpper(),
                                            srchDetails.StrikePrice,
                                            srchDetails.OptionType, 'N',
                                            srchDetails.SecurityDesc);

                dtScripResult = dsScripResult.Tables[0];

            }
            catch (Exception excp)
            {
                ErrorLog.WriteLog("Lookup.aspx", "GetLookupFromDb", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, excp);
            }


            return dtScripResult;
        }

        /// <summary>
        /// Unlike the two-argument overload, this skips both the lookup-type-"5" expiry rule and
        /// the segment-15 "EQUITY" override, and passes the caller's ntradeable and iFromiWin as
        /// the last two procedure arguments.
        /// </summary>
        public static Collection<Scrip> GetLookupFromDb(string strOdinCon, Scrip srchDetails, int ntradeable, int iFromiWin)
        {
            Collection<Scrip> colScripLookup = null;

            try
            {
                // Same result contract as the two-argument overload: empty on no rows or a logged
                // failure, and null only when CreateScripCol fails.
                colScripLookup = new Collection<Scrip>();

                DataSet dsScripResult = null;

                Database dbOdin = DatabaseFactory.CreateDatabase(strOdinCon, true);


                if (string.IsNullOrEmpty(srchDetails.ExpiryDate.Trim()))
                {
                    srchDetails.ExpiryDate = "0";
                }

                if (string.IsNullOrEmpty(srchDetails.StrikePrice.Trim()))
                {
                    srchDetails.StrikePrice = "0";
                }

                if (srchDetails.TokenNo == -1)
                {
                    srchDetails.TokenNo = 0;
                }
                if (srchDetails.InstrumentName.Trim() == "EQUITIES")
                {
                    srchDetails.InstrumentName = string.Empty;
                }

                dsScripResult = dbOdin.ExecuteDataSet("stp_SymbolLookUpforNetNet",
                                            srchDetails.MarketSegmentId,
                                            srchDetails.InstrumentName,
                                            srchDetails.TokenNo.ToString(),
                                            srchDetails.Symbol,
                                            srchDetails.Series,
                                            srchDetails.ExpiryDate.ToUpper(),
                                            srchDetails.StrikePrice,
                                            srchDetails.OptionType, 'N',
                                            srchDetails.SecurityDesc,
                                            ntradeable,
                                            iFromiWin);

                DataTable dtScripResult = dsScripResult.Tables[0];
                DataView dvScrpResultTable = dtScripResult.DefaultView;

                if (dvScrpResultTable.Table.Rows.Count > 0)
                {
                    IEnumerator enumScripResult = dvScrpResultTable.GetEnumerator();
                    colScripLookup = CreateScripCol(enumScripResult);
                }
            }
            catch (Exception excp)
            {
                ErrorLog.WriteLog("Lookup.aspx", "GetLookupFromDb", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, excp);
            }


            return colScripLookup;
        }

        /// <summary>
        /// Uses the bulk-order lookup procedure with the same ten leading arguments and the same
        /// normalisation as the four-argument overload, without the segment-15 override. It returns
        /// Scrips built by CreateScripCol.
        /// </summary>
        public static Collection<Scrip> GetLookupFromDbForBulkOrder(string strOdinCon, Scrip srchDetails)
        {
            Collection<Scrip> colScripLookup = null;

            try
            {
                colScripLookup = new Collection<Scrip>();

                DataSet dsScripResult = null;

                Database dbOdin = DatabaseFactory.CreateDatabase(strOdinCon, true);


                if (string.IsNullOrEmpty(srchDetails.ExpiryDate.Trim()))
                {
                    srchDetails.ExpiryDate = "0";
                }

                if (string.IsNullOrEmpty(srchDetails.StrikePrice.Trim()))
                {
                    srchDetails.StrikePrice = "0";
                }

                if (srchDetails.TokenNo == -1)
                {
                    srchDetails.TokenNo = 0;
                }
                if (srchDetails.InstrumentName.Trim() == "EQUITIES")
                {
                    srchDetails.InstrumentName = string.Empty;
                }

                dsScripResult = dbOdin.ExecuteDataSet("stp_SymbolLookUpForBulkOrder",
                                            srchDetails.MarketSegmentId,
                                            srchDetails.InstrumentName,
                                            srchDetails.TokenNo.ToString(),
                                            srchDetails.Symbol,
                                            srchDetails.Series,
                                            srchDetails.ExpiryDate.ToUpper(),
                                            srchDetails.StrikePrice,
                                            srchDetails.OptionType, 'N',
                                            srchDetails.SecurityDesc);

                DataTable dtScripResult = dsScripResult.Tables[0];
                DataView dvScrpResultTable = dtScripResult.DefaultView;

                if (dvScrpResultTable.Table.Rows.Count > 0)
                {
                    IEnumerator enumScripResult = dvScrpResultTable.GetEnumerator();
                    colScripLookup = CreateScripCol(enumScripResult);
                }
            }
            catch (Exception excp)
            {
                ErrorLog.WriteLog("Lookup.aspx", "GetLookupFromDb", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, excp);
            }


            return colScripLookup;
        }

   
        /// <summary>
        /// Reads the scrip master from the configured profile database. It passes mapMktSegid only
        /// when IsSegment is true and an empty string otherwise, and any exception returns null, so
        /// callers must check for null.
        /// </summary>
        internal static DataTable GetScripMasterFromDb(bool IsSegment, string mapMktSegid)
        {
            try
            {
               
                DataTable scripTable = new DataTable();
                DataSet scripSet;
                
                Database dbOdinProfile = DatabaseFactory.CreateDatabase(GenericConfigManager.OCPROFILEDB_CONN_STRING, true);
                if (IsSegment)
                    scripSet = dbOdinProfile.ExecuteDataSet("stp_GetScripMasterRevamp", mapMktSegid);
                else
                    scripSet = dbOdinProfile.ExecuteDataSet("stp_GetScripMasterRevamp", "");
                scripTable = scripSet.Tables[0];
                return scripTable;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same shape as GetScripMasterFromDb but calls the Min variant of the procedure; it also
        /// returns null on any failure.
        /// </summary>
        internal static DataTable GetScripMasterFromDbForReports(bool IsSegment, string mapMktSegid)
        {
            try
            {
                DataTable scripTable = new DataTable();
                DataSet scripSet;

                Database dbOdinProfile = DatabaseFactory.CreateDatabase(GenericConfigManager.OCPROFILEDB_CONN_STRING, true);
                if (IsSegment)
                    scripSet = dbOdinProfile.ExecuteDataSet("stp_GetScripMasterMinRevamp", mapMktSegid);
                else
                    scripSet = dbOdinProfile.ExecuteDataSet("stp_GetScripMasterMinRevamp", "");
                scripTable = scripSet.Tables[0];
                return scripTable;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ExecuteScalar returns an object: a DBNull result turns into an empty string through
        /// ToString, while a null result throws inside the try and ends as a null return.
        /// </summary>
        internal static string GetISINCodeForToken(int nToken, int nMktSegId)
        {
            try
            {
                Database dbOdin = DatabaseFactory.CreateDatabase(GenericConfigManager.OCPROFILEDB_CONN_STRING, true);
                return dbOdin.ExecuteScalar("stp_GetISINCodeForToken", nToken, nMktSegId).ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }


 
        /// <summary>
        /// Builds one Scrip per DataRowView from the enumerator, reading required columns directly
        /// and optional ones only when the table contains them. Any exception that escapes the
        /// inner try blocks discards every Scrip built so far and returns null.
        /// </summary>
        public static Collection<Scrip> CreateScripCol(IEnumerator enumScripResult)
        {
            try
            {
                // These locals are reset at the start of each row so values from a previous row
                // cannot leak into the next.
                string sExpiryDate = string.Empty;
                string sStrikePrice = string.Empty;
                string strSeries = string.Empty;

                Collection<Scrip> colScripTemp = new Collection<Scrip>();
                while (enumScripResult.MoveNext())
                {
                    Scrip objScrip = new Scrip();
                    sExpiryDate = string.Empty;
                    sStrikePrice = string.Empty;
                    strSeries = string.Empty;
                    // Symbol and sSeries are required columns; if either is missing, the indexer
                    // throws and the whole call returns null.
                    objScrip.Symbol = ((DataRowView)(enumScripResult.Current)).Row["sSymbol"].ToString().Trim();
                    strSeries = ((DataRowView)(enumScripResult.Current)).Row["sSeries"].ToString().Trim();

                    // Optional integer columns are parsed with Convert.ToInt32 on trimmed text. A
                    // value such as "7.5", or an empty DBNull text, throws FormatException and so
                    // nulls the entire result.
                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("Frequency"))
                        objScrip._MSXFIMParameters.Add("Frequency", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["Frequency"].ToString().Trim()));

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("CouponRate"))
                        objScrip._MSXFIMParameters.Add("CouponRate", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["CouponRate"].ToString().Trim()));

                    // The ActualFaceValue column is stored under the key "FaceValue", so readers
                    // of the dictionary must use that key.
                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("ActualFaceValue"))
                        objScrip._MSXFIMParameters.Add("FaceValue", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["ActualFaceValue"].ToString().Trim()));

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("Redumption"))
                        objScrip._MSXFIMParameters.Add("Redumption", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["Redumption"].ToString().Trim()));

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("DaysInMonth"))
                        objScrip._MSXFIMParameters.Add("DaysInMonth", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["DaysInMonth"].ToString().Trim()));

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("MonthsInYear"))
                        objScrip._MSXFIMParameters.Add("MonthsInYear", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["MonthsInYear"].ToString().Trim()));

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("Period"))
                        objScrip._MSXFIMParameters.Add("Period", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["Period"].ToString().Trim()));

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("NoOfCoupons"))
                        objScrip._MSXFIMParameters.Add("NoOfCoupons", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["NoOfCoupons"].ToString().Trim()));

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("Redumption_100"))
                        objScrip._MSXFIMParameters.Add("Redumption_100", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["Redumption_100"].ToString().Trim()));

                    // For these two keys only the column's presence is checked; the fixed values
                    // 120 and 4 are stored, not the row's contents.
                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("AccuredDays"))
                        objScrip._MSXFIMParameters.Add("AccuredDays", 120);
                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("AccuredInterest"))
                        objScrip._MSXFIMParameters.Add("AccuredInterest", 4);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("LIP"))
                        objScrip.LIP = ((DataRowView)(enumScripResult.Current)).Row["LIP"].ToString().Trim();

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("NIP"))
                        objScrip.NIP = ((DataRowView)(enumScripResult.Current)).Row["NIP"].ToString().Trim();

                    // A series of "XX" is shown as empty; any other value is kept trimmed.
                    if (strSeries.Trim() != "XX")
                        objScrip.Series = strSeries.Trim();
                    else
                        objScrip.Series = string.Empty;
                    try
                    {
                        // The expiry is parsed as a double for CommonMethods.ConvertToDate; if
                        // parsing or conversion throws, the raw column text is kept instead.
                        sExpiryDate = CommonMethods.ConvertToDate(Convert.ToDouble(((DataRowView)(enumScripResult.Current)).Row["nExpiryDate"].ToString()));
                    }
                    catch (Exception)
                    {
                        sExpiryDate = ((DataRowView)(enumScripResult.Current)).Row["nExpiryDate"].ToString();
                    }
                    string strMktSegId = string.Empty;
                    // Both branches read the same column. If nMarketSegmentId is missing, the
                    // fallback read throws again outside this try and the method ends in the outer
                    // catch.
                    try
                    {
                        strMktSegId = ((DataRowView)(enumScripResult.Current)).Row["nMarketSegmentId"].ToString().Trim();
                    }
                    catch (Exception)
                    {
                        strMktSegId = ((DataRowView)(enumScripResult.Current)).Row["nMarketSegmentId"].ToString();
                    }
                    // Expiry is blanked when it equals "0" or either of the two listed date
                    // strings. The first string is compared without upper-casing, while the last
                    // is compared against the upper-cased value.
                    if (sExpiryDate.Trim() != "01Jan1980" && sExpiryDate.Trim() != "0" && sExpiryDate.ToUpper().Trim() != "01JAN2020")
                        objScrip.ExpiryDate = sExpiryDate.ToUpper().Trim();
                    else
                        objScrip.ExpiryDate = string.Empty;

                    // For the Market.MSE segment the expiry is always cleared; the raw column text
                    // is compared with the enum's integer value written as a string.
                    if (strMktSegId == ((int)Market.MSE).ToString())
                        objScrip.ExpiryDate = string.Empty;
                    
                    string sOptionType = ((DataRowView)(enumScripResult.Current)).Row["sOptionType"].ToString();
                    // Only CE, PE and CA are kept as option types; any other text, including
                    // empty, becomes empty.
                    if (sOptionType.Trim() == "CE" || sOptionType.Trim() == "PE" || sOptionType.Trim() == "CA") 
                        objScrip.OptionType = sOptionType.Trim();
                    else
                        objScrip.OptionType = string.Empty;
                        

                    sStrikePrice = ((DataRowView)(enumScripResult.Current)).Row["nStrikePrice"].ToString();
                    // Only the exact strings "-1" and "0" are blanked, so a strike stored as
                    // "0.00" would be kept as text.
                    if (sStrikePrice.Trim() != "-1" && sStrikePrice.Trim() != "0")
                        objScrip.StrikePrice = sStrikePrice.Trim();
                    else
                        objScrip.StrikePrice = string.Empty;

                    // If any of the three reads fails, OldToken is reset to -1 while fields
                    // already assigned keep their values. For example, a bad nInstrumentType
                    // leaves InstrumentType at -1 and ExpDate unread.
                    if (GenericConfigManager.DEFAULT_PROFILE_LOOKREQ_TYPE.ToString() == "5")
                    {
                        try
                        {


                            objScrip.OldToken = Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["nOldToken"].ToString().Trim());
                            objScrip.InstrumentType = Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["nInstrumentType"].ToString().Trim());
                            objScrip.ExpDate = Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["ExpiryDate"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            objScrip.OldToken = -1;
                        }
                    }

                    // nToken and nMarketSegmentId are required integers; a parse failure here
                    // nulls the whole result.
                    objScrip.TokenNo = Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["nToken"].ToString().Trim());
                    objScrip.MapMarketSegmentId = Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["nMarketSegmentId"].ToString().Trim());
                    // MarketSegmentId must be derived after MapMarketSegmentId is set, because the
                    // conversion reads the mapped id.
                    objScrip.MarketSegmentId = CommonMethods.ConvertFromMappedSegmentIdToNormal(objScrip.MapMarketSegmentId);
                    objScrip.MarketLot = ((DataRowView)(enumScripResult.Current)).Row["nRegularLot"].ToString().Trim();
                    objScrip.PriceTick = ((DataRowView)(enumScripResult.Current)).Row["nPriceTick"].ToString().Trim();
                    objScrip.DecimalLocator = ((DataRowView)(enumScripResult.Current)).Row["nPriceBdAttribute"].ToString().Trim();
                    // The same column is stored twice: as text in MarginTypeIndicator and as an
                    // int under "MarginTypeIndicator" in the parameters dictionary.
                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("nMarginTypeIndicator"))
                        objScrip.MarginTypeIndicator = ((DataRowView)(enumScripResult.Current)).Row["nMarginTypeIndicator"].ToString().Trim();

                    // Every Scrip from this method gets ValueMethod 0, overriding the field's
                    // default of 1.
                    objScrip.ValueMethod = 0;

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("nMarginTypeIndicator"))
                        objScrip.MSXFIMParameters.Add("MarginTypeIndicator", Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["nMarginTypeIndicator"].ToString().Trim()));
                    
                    

                    try
                    {
                        // Any failure, including a missing ISINCode column, leaves ISIN empty
                        // instead of ending the row.
                        if (((DataRowView)(enumScripResult.Current)).Row["ISINCode"] != null && ((DataRowView)(enumScripResult.Current)).Row["ISINCode"] != string.Empty)
                            objScrip.ISIN = Convert.ToString(((DataRowView)(enumScripResult.Current)).Row["ISINCode"]).Trim();
                    }
                    catch
                    {
                        objScrip.ISIN = string.Empty;
                    }
                    try
                    {
                        // Convert.ToInt32 on a DBNull value throws InvalidCastException, so a null
                        // flag, like a missing column, ends in the catch and gives 0.
                        if ((((DataRowView)(enumScripResult.Current)).Row["nFIIFlag"] != null) && (((DataRowView)(enumScripResult.Current)).Row["nFIIFlag"] != string.Empty))
                            objScrip.FIIFLAG = Convert.ToInt32(((DataRowView)(enumScripResult.Current)).Row["nFIIFlag"]);
                    }
                    catch
                    {
                        objScrip.FIIFLAG = 0;
                    }
                    // The instrument name "COM" is shown as "SPOT". Otherwise, rows whose mapped
                    // segment is Market.MSE or 8192 are shown as "EQUITIES", and all others keep
                    // the column value.
                    string strTempInstrumentName = ((DataRowView)(enumScripResult.Current)).Row["sInstrumentName"].ToString().Trim();
                    if (strTempInstrumentName == "COM")
                        strTempInstrumentName = "SPOT";

                    else if ((strTempInstrumentName == "COM") && (objScrip.MapMarketSegmentId != 257))
                        strTempInstrumentName = "SPOT";

                    else if ((objScrip.MapMarketSegmentId == (int)Market.MSE) || (objScrip.MapMarketSegmentId == 8192))
                        strTempInstrumentName = "EQUITIES";
                    objScrip.InstrumentName = strTempInstrumentName;


                    // The formatters receive this partly built object; symbol, series, expiry,
                    // option type, strike, token, segment and instrument name are already set, but
                    // the flags and bond fields assigned below are not yet.
                    objScrip.SecurityDesc = CommonMethods.FormatScripDesc(objScrip);
                    objScrip.MWSecurityDesc = CommonMethods.FormatScripDescForMW(objScrip);
                    objScrip.ExchangeName = CommonMethods.GetExchangeName(objScrip.MarketSegmentId, false);
                    // Convert.ToString turns DBNull into an empty string, which gives 0;
                    // non-numeric text throws and nulls the whole result.
                    string sTmpGlobalScrip = Convert.ToString(((DataRowView)(enumScripResult.Current)).Row["sGlobalNormalFlag"]);
                    objScrip._GlobalScrip = (sTmpGlobalScrip != string.Empty ? Convert.ToInt32(sTmpGlobalScrip) : 0);
                    string sTmpSPOS = "";
                    string sTmpSPOSType = "";
                    // If either column is missing, the empty catch leaves the value(s) not yet
                    // read as empty strings, so the checks below treat them as not "12".
                    try
                    {
                        sTmpSPOS = Convert.ToString(((DataRowView)(enumScripResult.Current)).Row["SPOS"]);
                        sTmpSPOSType = Convert.ToString(((DataRowView)(enumScripResult.Current)).Row["SPOSTYPE"]);
                    }
                    catch (Exception)
                    { }
                    // Trace: SPOS "12" with SPOSTYPE "12" gives PreOpen "1" and SPOS "12"; SPOS
                    // "12" with type "0" gives PreOpen "1" and SPOS "0"; SPOS "0" with type "12"
                    // on the Market.NSE mapped segment gives PreOpen "0" and SPOS "12".
                    if (sTmpSPOS == "12")
                        objScrip._PreOpen = "1";
                    else
                        objScrip._PreOpen = "0";
                    if (sTmpSPOS == "12" && sTmpSPOSType == "12")
                        objScrip._SPOS = "12";
                    else
                        objScrip._SPOS = "0";
                    if ((objScrip.MapMarketSegmentId == (int)Market.NSE) && sTmpSPOSType == "12")
                    {
                        objScrip._SPOS = "12"; 
                       
                    }


                    // These text copies are read through the DataRowView indexer rather than the
                    // Row, but from the same columns that fed the dictionary earlier.
                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("ActualFaceValue"))
                        objScrip.FaceValue = Convert.ToString(((DataRowView)(enumScripResult.Current))["ActualFaceValue"]);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("CouponRate"))
                        objScrip.Coupon = Convert.ToString(((DataRowView)(enumScripResult.Current))["CouponRate"]);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("Frequency"))
                        objScrip.Frequency = Convert.ToString(((DataRowView)(enumScripResult.Current))["Frequency"]);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("Redumption"))
                        objScrip.Redumption = Convert.ToString(((DataRowView)(enumScripResult.Current))["Redumption"]);

                    // Settlement date is never read from the row and is always blank here.
                    objScrip.SettlementDate = "";

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("MonthsInYear"))
                        objScrip.MonthsInYear = Convert.ToString(((DataRowView)(enumScripResult.Current))["MonthsInYear"]);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("DaysInMonth"))
                        objScrip.DaysYear = Convert.ToString(((DataRowView)(enumScripResult.Current))["DaysInMonth"]);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("LIP"))
                        objScrip.LastIntPaymentDate = Convert.ToString(((DataRowView)(enumScripResult.Current))["LIP"]);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("NIP"))
                        objScrip.NextIntPaymentDate = Convert.ToString(((DataRowView)(enumScripResult.Current))["NIP"]);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("Period"))
                        objScrip.Period = Convert.ToString(((DataRowView)(enumScripResult.Current))["Period"]);


                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("NoOfCoupons"))
                        objScrip.NoCoupon = Convert.ToString(((DataRowView)(enumScripResult.Current))["NoOfCoupons"]);

                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("nAssetToken"))
                        objScrip.AssetToken = Convert.ToString(((DataRowView)(enumScripResult.Current))["nAssetToken"]);


                    if (((DataRowView)(enumScripResult.Current)).Row.Table.Columns.Contains("sSecurityDesc"))
                      objScrip.CompanyName = ((DataRowView)(enumScripResult.Current)).Row["sSecurityDesc"].ToString().Trim();
                    

                    // Scrips are added in the view's enumeration order, which is the procedure's
                    // row order since the view is unsorted.
                    colScripTemp.Add(objScrip);
                }


                return colScripTemp;
            }
            catch (Exception)
            {
                // Returning null here is why the lookup methods can hand back null instead of an
                // empty collection.
                return null;
            }
        }



        /// <summary>
        /// The literal string "NULL" for expiry or strike is sent to stp_GetContractInfo as DBNull.
        /// When expiry is "NULL", the strike is sent as DBNull whatever its value. Parse errors on
        /// the segment id or strike, and database errors, are rethrown unchanged.
        /// </summary>
        public static System.Data.DataSet GetContractInfoData(string strODINConnection, string strMarketSegmentId, string strSymbol, string strExpiryDate, string strInstrumentName, string strStrikePrice, string strOptionType)
        {
            DataSet dsScripInfo = new DataSet();
            try
            {
                Database DbOdin = DatabaseFactory.CreateDatabase(strODINConnection, true);


                if (!strExpiryDate.Equals("NULL"))
                {
                    if (strStrikePrice.Equals("NULL"))
                    {
                        dsScripInfo = DbOdin.ExecuteDataSet("stp_GetContractInfo", Convert.ToInt32(strMarketSegmentId), strSymbol, strExpiryDate, strInstrumentName, Convert.DBNull, strOptionType);

                    }
                    else
                    {

                        dsScripInfo = DbOdin.ExecuteDataSet("stp_GetContractInfo", Convert.ToInt32(strMarketSegmentId), strSymbol, strExpiryDate, strInstrumentName, Convert.ToDouble(strStrikePrice), strOptionType);
                    }
                }
                else
                {
                    dsScripInfo = DbOdin.ExecuteDataSet("stp_GetContractInfo", Convert.ToInt32(strMarketSegmentId), strSymbol, Convert.DBNull, strInstrumentName, Convert.DBNull, strOptionType);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
            return dsScripInfo;
        }

        /// <summary>
        /// Runs stp_GetSecurityInfo for a mapped segment and token; exceptions are rethrown with
        /// their original stack trace.
        /// </summary>
        public static System.Data.DataSet GetSecurityInfoData(string strODINConnection, int iMappedMarketSegmentId, int iScripTokenId)
        {
            DataSet dsScripInfo = new DataSet();
            try
            {
                Database DbOdin = DatabaseFactory.CreateDatabase(strODINConnection, true);

                dsScripInfo = DbOdin.ExecuteDataSet("stp_GetSecurityInfo", iMappedMarketSegmentId, iScripTokenId);
            }
            catch (Exception ex)
            {
                throw;
            }

            return dsScripInfo;
        }
        /// <summary>
        /// if 1 - TOKEN SPOS IS SWITCHED ON. IF 2 - SPOSFLAG  12 - SWITCHED ON IF 3 - POSFLAG 12 AND SPOSFLAG12 THEN SWITCHED ON. IF 4 - POS IN BROADCAST DATA BREAKUP
        /// </summary>
        /// <param name="strOCConnection"></param>
        /// <param name="iMappedMarketSegmentId"></param>
        /// <param name="iScripTokenId"></param>
        /// <returns></returns>
        public static int GetMCXSXSPOSStatus(string strOCConnection, int iMappedMarketSegmentId, int iScripTokenId)
        {
            int status = 0;
            try
            {
                Database DbOCProfile = DatabaseFactory.CreateDatabase(strOCConnection, true);

                status = (int)DbOCProfile.ExecuteScalar("stp_GetMCXSXSPOSStatus", iMappedMarketSegmentId, iScripTokenId);
            }
            catch (Exception ee)
            {
                throw;
            }

            return status;
        }

        /// <summary>
        /// Get the SPOS status for MCXSX
        /// </summary>
        /// <param name="strOCConnection"></param>
        /// <param name="iMappedMarketSegmentId"></param>
        /// <param name="iScripTokenId"></param>
        /// <returns></returns>

        public static string GetMSXSPOS_PREOPENStatus(string strToken, string strMktSegId, string OMString, String OCString)
        {

            string statusString = "0";


            try
            {
                Database DbOCProfile = DatabaseFactory.CreateDatabase(OCString, true);

                statusString = DbOCProfile.ExecuteScalar("stp_GetMCXSXSPOSStatus", strMktSegId, strToken,1).ToString();


            }
            catch (Exception ee)
            {
                statusString = "0";



            }

            try
            {
                Database dbOMProfile = DatabaseFactory.CreateDatabase(OMString, true);

                statusString = statusString + "|" + dbOMProfile.ExecuteScalar("stp_GetMCXSXPreOpenStatus", strMktSegId, strToken).ToString();




            }
            catch (Exception ee)
            {


                statusString = statusString + "|0";

            }
            return statusString;

        }

        /// <summary>
        /// Errors are swallowed, so a failure returns a DataSet with no tables; callers reading
        /// Tables[0] must check the table count first.
        /// </summary>
        public static DataSet GetScripExpDateForFutAndOptions(string strOMConString, string strMktSegId, string strSymbol)
        {
            DataSet dsExpires = new DataSet();
            try
            {
                Database dbOMProfile = DatabaseFactory.CreateDatabase(strOMConString, true);

                dsExpires = dbOMProfile.ExecuteDataSet("stp_GetScripExpiryForFutNOpt", strMktSegId, strSymbol);


            }
            catch (Exception ex)
            {

            }


            return dsExpires;

        }

        /// <summary>
        /// Like the expiry query, a failure returns an empty DataSet with no tables rather than
        /// throwing.
        /// </summary>
        public static DataSet GetScripSymbolsForFutAndOptions(string strOMConString, string strMktSegId)
        {
            DataSet dsScrips = new DataSet();
            try
            {
                Database dbOMProfile = DatabaseFactory.CreateDatabase(strOMConString, true);

                dsScrips = dbOMProfile.ExecuteDataSet("stp_GetScripSymbolsForFutNOpt", strMktSegId);


            }
            catch (Exception ex)
            {

            }
            return dsScrips;
        }

        /// <summary>
        /// Unboxes the procedure's scalar to int and rethrows any error, so a null or non-int
        /// result reaches the caller as an exception.
        /// </summary>
        public static int GetBannedScripStatus(string strODINConnection, int iMappedMarketSegmentId, int iScripTokenId)
        {
            int status = 0;
            try
            {
                Database DbOCProfile = DatabaseFactory.CreateDatabase(strODINConnection, true);

                status = (int)DbOCProfile.ExecuteScalar("stp_ODINCheckBannedSecurity", iMappedMarketSegmentId, iScripTokenId);
            }
            catch (Exception ee)
            {
                throw;
            }

            return status;
        }

        /// <summary>
        /// Sends only segment and instrument name to the EQSIP lookup, after the same "EQUITIES"
        /// and segment-15 rewrites of the caller's object. It returns null when anything fails,
        /// because the table variable is only assigned on success.
        /// </summary>
        public static System.Data.DataTable GetLookupGroupWiseFromDb(string strOdinCon, Scrip srchDetails)
        {
            DataSet dsScripResult = null;
            DataTable dtScripResult = null;

            try
            {

                Database dbOdin = DatabaseFactory.CreateDatabase(strOdinCon, true);

                if (srchDetails.InstrumentName.Trim() == "EQUITIES")
                {
                    srchDetails.InstrumentName = string.Empty;
                }

                if (srchDetails.MarketSegmentId == 15)
                {
                    srchDetails.InstrumentName = "EQUITY";
                }

                dsScripResult = dbOdin.ExecuteDataSet("stp_SymbolLookUpforEQSIP",
                                            srchDetails.MarketSegmentId,
                                            srchDetails.InstrumentName);

                dtScripResult = dsScripResult.Tables[0];
            }
            catch (Exception excp)
            {
                ErrorLog.WriteLog("Lookup.aspx", "GetLookupGroupWiseFromDb", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, excp);
            }

            return dtScripResult;
        }
    }
}
