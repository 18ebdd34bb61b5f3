/*
 * Uploads index constituent lists and pushes the resolved constituents to one or more feed
 * databases, with three lookups alongside. Each of the four UploadIndexDetailsFor methods
 * bulk-copies scrip mapping rows and reshaped index rows into staging tables on the given
 * connection. It then runs a token-mapping procedure and a fill procedure there and hands the
 * fill's first table to SaveConstituentsInFEEDdb. That method either walks the templates from
 * SetManagerDetails or uses one configured feed connection, calling UploadConstituentsInFEEDdB for
 * each, which loads the feed and then writes one upload log row. The outcome, server and database
 * reach that log call through the thread-static fields, and both the choice between templates and
 * a single feed and how GetDSNVariables parses a connection string depend on the flag read by
 * GetSingleInterFaceStatus.
 */
using LORVETRO.GenericBL;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LORVETRO.UserBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Each method catches the exceptions of its own work, so callers learn of failure through
    /// ResponseStatus on the lookups, ResponseCode on the uploads, an empty return value or an
    /// upload log row, not through a thrown exception.
    /// </summary>
    public class UploadIndex
    {
        /// <summary>
        /// These static fields are kept per thread and carry the result of the thread's latest feed
        /// upload into the log call.
        /// </summary>
        [ThreadStatic]
        public  static string sStatus="Fail";
        /// <summary>
        /// A [ThreadStatic] field's initializer runs only on the thread that first initializes the
        /// class; on any other thread these fields start as null until a method below assigns them.
        /// </summary>
        [ThreadStatic]
        public  static  string strErrMsg=string.Empty;
        /// <summary>
        /// These hold the server and database parsed from a feed connection string by
        /// UploadConstituentsInFEEDdB. SaveConstituentsInFEEDdb clears both before each template,
        /// so a row with no connection string is logged with blanks rather than the previous
        /// template's values.
        /// </summary>
        [ThreadStatic]
        public  static string strServerIP = "";
        [ThreadStatic]
        public  static string strDBName = "";
        
        public AdminUser objUser;

        /// <summary>
        /// Runs the exchange-names procedure with no arguments on the web admin database. On
        /// success ResponseStatus is true and ResponseDataset holds the result; on failure
        /// ResponseStatus is false, ResponseDataset is left unset and the exception goes to
        /// ErrorLog.
        /// </summary>
        public static GenericResponse GetExchangeNames()
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objResponse.ResponseDataset = objDatabase.ExecuteDataSet("stp_PHOENIXGetExchangeNames");
                objResponse.ResponseStatus = true;                
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("UploadIndex.cs", "GetExchangeNames", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Same pattern as GetExchangeNames. nMarketSegId is the procedure's single argument, and
        /// Enterprise Library matches argument values to the procedure's parameters by position.
        /// </summary>
        public static GenericResponse GetIndexes(int nMarketSegId)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objResponse.ResponseDataset = objDatabase.ExecuteDataSet("stp_PHOENIXGetIndexNames", nMarketSegId);
                objResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("UploadIndex.cs", "GetIndexes", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Unlike the other two lookups, this reads through a separate configured connection. The
        /// segment id and strScripIdDetails are passed unchanged as the first and second procedure
        /// arguments.
        /// </summary>
        public static GenericResponse GetScripDetails(int nMarketSegId, string strScripIdDetails)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                DataSet dsScrips = new DataSet();                
                Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.ODIN_CONN_STRING, true);
                dsScrips = objDatabase.ExecuteDataSet("stp_PHOENIXGetScripInfo", nMarketSegId, strScripIdDetails);
                objResponse.ResponseDataset = dsScrips;
                objResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLog.WriteLog("UploadIndex.cs", "GetScripDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Stages one segment's index file on strWAConnection, resolves it there and pushes the
        /// resolved constituents to the feeds. dsScripDetails must have at least one table and
        /// dtDetails must have the columns Symbol, ISIN Code, Series and sIndex; otherwise the
        /// access throws and the catch sets ResponseCode 1. ResponseCode ends as 0 only when the
        /// fill returned constituents and SaveConstituentsInFEEDdb reported 0.
        /// </summary>
        public static GenericResponse UploadIndexDetailsForNSE(string strEnteredBy, string strWAConnection, DataTable dtDetails, DataSet dsScripDetails, int nMarketSegId)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                // An empty mapping table skips this copy, but the rest of the upload still runs.
                // The first four source columns go by ordinal into the first four destination
                // columns, so their order in dsScripDetails matters.
                if (dsScripDetails.Tables[0].Rows.Count > 0)
                {
                    DataTable dtScripdetails = dsScripDetails.Tables[0];
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strWAConnection);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkISINMapping";
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3));
                    // A timeout of 0 removes the time limit, and rows are sent 5000 at a time. The
                    // finally closes the bulk copy's connection even when WriteToServer throws;
                    // the exception then reaches the outer catch and every later step is skipped.
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dtScripdetails); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }

                // This staging layout is shared by all four upload methods. The bulk copy below
                // maps by ordinal, so the five columns must stay in this order; any value not set
                // for a row stays DBNull and is still copied.
                DataTable dtObj = new DataTable();
                DataRow drObj = null;
                DataRow dr = null;
                dtObj.Columns.Add(new DataColumn("sSymbol", typeof(string)));
                dtObj.Columns.Add(new DataColumn("sISINCode", typeof(string)));
                dtObj.Columns.Add(new DataColumn("sSeries", typeof(string)));
                dtObj.Columns.Add(new DataColumn("nMarketSegmentId", typeof(int)));
                dtObj.Columns.Add(new DataColumn("sIndex", typeof(string)));

                int rowCount = dtDetails.Rows.Count;  
                
                for (int i = 0; i < rowCount; i++)
                {
                    dr = dtDetails.Rows[i];
                    drObj = dtObj.NewRow();
                    drObj["sSymbol"] = dr["Symbol"];
                    drObj["sISINCode"] = dr["ISIN Code"];
                    drObj["sSeries"] = dr["Series"];
                    // Every row gets the caller's segment id, the same value the token-mapping and
                    // fill procedures receive below.
                    drObj["nMarketSegmentId"] = nMarketSegId;
                    drObj["sIndex"] = dr["sIndex"];
                    dtObj.Rows.Add(drObj);
                }  
                // For BulkCopy
                if (dtObj.Rows.Count > 0)
                {
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strWAConnection);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkIndexDetails";
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    // Traced by source ordinal: sSymbol 0→0, sISINCode 1→2, sSeries 2→3,
                    // nMarketSegmentId 3→5, sIndex 4→6. Destination ordinals 1 and 4 get no
                    // mapping; the other upload methods fill ordinal 1 with nToken and leave 2
                    // empty.
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 2));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 3));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 5));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 6));
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dtObj); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }

                //Update scrip codes corresponding to ISIN code and  get IndexConstituentsDetails 
                Database objDatabase = DatabaseFactory.CreateDatabase(strWAConnection, true);
                // This must run only after both staging tables are loaded and before the fill
                // procedure on the next line.
                objDatabase.ExecuteDataSet("stp_PHOENIXTokenMapping", nMarketSegId);                
                // Table 0 of the result is the constituent list sent to the feeds, and Table 1 is
                // counted as the successful records. A result with fewer than two tables throws
                // below and ends in ResponseCode 1.
                DataSet dsDetails = objDatabase.ExecuteDataSet("stp_PHOENIXFillIndexConstituents", nMarketSegId);

                //Upload Constituents in FeedDataBase 
                if (dsDetails.Tables[0].Rows.Count != 0)
                {                                 
                    // The response object is replaced here, so ResponseCode comes from
                    // SaveConstituentsInFEEDdb. The record count, data set and unmapped table set
                    // below are added to that new object.
                    objResponse = SaveConstituentsInFEEDdb(dsDetails, strEnteredBy);
                }
                else
                {
                  // With no constituents nothing is pushed and the upload counts as failed, yet
                  // the record count and unmapped scrips below are still filled in.
                  objResponse.ResponseCode = 1;
                }      
                //--------Sucessfull records                
                objResponse.SucessRecords = dsDetails.Tables[1].Rows.Count;                
                objResponse.ResponseDataset = dsDetails;
                //--------Unmapped scrips-------------
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsUnmap = objDB.ExecuteDataSet("stp_PHOENIXGetUploadErrorLog");
                // A DataTable can belong to only one DataSet, so the table is copied before being
                // added. ExecuteDataSet names its tables Table, Table1 and so on, so the copy is
                // renamed to avoid a name dsDetails already uses.
                DataTable objUnmap = dsUnmap.Tables[0].Copy();
                objUnmap.TableName = "Table3";
                objResponse.ResponseDataset.Tables.Add(objUnmap);                
            }
            catch (Exception ex)
            {
                // Fields set before the failure stay on the response. For example, when the
                // unmapped-scrip query fails, ResponseDataset and SucessRecords already hold the
                // fill result.
                objResponse.ResponseCode = 1;
                ErrorLog.WriteLog("UploadIndex.cs", "UploadIndexDetailsForNSE", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Same flow as UploadIndexDetailsForNSE, but dtDetails must hold Scrip Code and sIndex
        /// columns, and the mapping table is copied with six columns, ordinals 0 to 5 into 0 to 5.
        /// </summary>
        public static GenericResponse UploadIndexDetailsForBSE(string strEnteredBy, string strWAConnection, DataTable dtDetails, DataSet dsScripDetails, int nMarketSegId)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {                
                if (dsScripDetails.Tables[0].Rows.Count > 0)
                {
                    DataTable dtScripdetails = dsScripDetails.Tables[0];
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strWAConnection);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkISINMapping";
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 4));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 5));
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dtScripdetails); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }

                DataTable dtObj = new DataTable();
                DataRow drObj = null;
                DataRow dr = null;
                dtObj.Columns.Add(new DataColumn("sSymbol", typeof(string)));
                dtObj.Columns.Add(new DataColumn("nToken", typeof(string)));
                dtObj.Columns.Add(new DataColumn("sSeries", typeof(string)));
                dtObj.Columns.Add(new DataColumn("nMarketSegmentId", typeof(int)));
                dtObj.Columns.Add(new DataColumn("sIndex", typeof(string)));

                int rowCount = dtDetails.Rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    dr = dtDetails.Rows[i];
                    drObj = dtObj.NewRow();                    
                    // Only the token, segment and index are set; sSymbol and sSeries are copied as
                    // DBNull.
                    drObj["nToken"] = dr["Scrip Code"];
                    drObj["nMarketSegmentId"] = nMarketSegId;                    
                    drObj["sIndex"] = dr["sIndex"];
                    dtObj.Rows.Add(drObj);
                }  
                // For BulkCopy
                if (dtObj.Rows.Count > 0)
                {
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strWAConnection);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkIndexDetails";
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    // nToken goes to destination ordinal 1, and ordinals 2 and 4 get nothing.
                    // sSymbol, sSeries, the segment and the index land as in
                    // UploadIndexDetailsForNSE.
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 3));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 5));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 6));
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dtObj); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }

                //Update Symbol & ISIN  corresponding to Scrip Codes and get IndexConstituentsDetails 
                Database objDatabase = DatabaseFactory.CreateDatabase(strWAConnection, true);
                objDatabase.ExecuteDataSet("stp_PHOENIXTokenMapping", nMarketSegId);        
                DataSet dsDetails = objDatabase.ExecuteDataSet("stp_PHOENIXFillIndexConstituents", nMarketSegId);

                //Upload Constituents in FeedDataBase 
                if (dsDetails.Tables[0].Rows.Count != 0)
                {                   
                    objResponse = SaveConstituentsInFEEDdb(dsDetails, strEnteredBy);
                }
                else
                {
                    objResponse.ResponseCode = 1;
                }
                //--------Sucessfull records                
                objResponse.SucessRecords = dsDetails.Tables[1].Rows.Count;
                objResponse.ResponseDataset = dsDetails;
                //--------Unmapped scrips-------------
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsUnmap = objDB.ExecuteDataSet("stp_PHOENIXGetUploadErrorLog");
                DataTable objUnmap = dsUnmap.Tables[0].Copy();
                objUnmap.TableName = "Table3";
                objResponse.ResponseDataset.Tables.Add(objUnmap);
            }
            catch (Exception ex)
            {
                objResponse.ResponseCode = 1;
                ErrorLog.WriteLog("UploadIndex.cs", "UploadIndexDetailsForBSE", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Takes no segment id: the rows and both procedures use the numeric value of
        /// UtilityCore.MarketSegments.MCX_FUTURES. dtDetails must hold Symbol and sIndex columns,
        /// and dsScripDetails needs at least seven columns whenever it has rows.
        /// </summary>
        public static GenericResponse UploadIndexDetailsForMCX(string strEnteredBy, string strWAConnection, DataTable dtDetails, DataSet dsScripDetails)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                if (dsScripDetails.Tables[0].Rows.Count > 0)
                {
                    DataTable dtScripdetails = dsScripDetails.Tables[0];
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strWAConnection);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkISINMapping";
                    // The mapping rotates by one: source ordinals 1 to 6 go to destination 0 to 5,
                    // and source 0 goes last, to 6. So a value in the first source column lands in
                    // the seventh destination column.
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 0));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 1));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 2));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 3));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 4));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 5));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 6));
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dtScripdetails); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }

                DataTable dtObj = new DataTable();
                DataRow drObj = null;
                DataRow dr = null;
                dtObj.Columns.Add(new DataColumn("sSymbol", typeof(string)));
                dtObj.Columns.Add(new DataColumn("nToken", typeof(string)));
                dtObj.Columns.Add(new DataColumn("sSeries", typeof(string)));
                dtObj.Columns.Add(new DataColumn("nMarketSegmentId", typeof(int)));
                dtObj.Columns.Add(new DataColumn("sIndex", typeof(string)));
                int rowCount = dtDetails.Rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    dr = dtDetails.Rows[i];
                    drObj = dtObj.NewRow();
                    // Only the symbol, segment and index are set; nToken and sSeries are copied as
                    // DBNull.
                    drObj["sSymbol"] = dr["Symbol"];
                    // Convert.ToInt32 of an enum member yields its underlying integer, so the
                    // row's segment equals the value passed to both procedures below.
                    drObj["nMarketSegmentId"] = Convert.ToInt32(UtilityCore.MarketSegments.MCX_FUTURES);
                    drObj["sIndex"] = dr["sIndex"];
                    dtObj.Rows.Add(drObj);
                }
                // For BulkCopy
                if (dtObj.Rows.Count > 0)
                {
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strWAConnection);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkIndexDetails";
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 3));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 5));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 6));
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dtObj); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }

                //Update Symbol & ISIN  corresponding to Scrip Codes and get IndexConstituentsDetails 
                Database objDatabase = DatabaseFactory.CreateDatabase(strWAConnection, true);
                objDatabase.ExecuteDataSet("stp_PHOENIXTokenMapping", Convert.ToInt32(UtilityCore.MarketSegments.MCX_FUTURES));                
                DataSet dsDetails = objDatabase.ExecuteDataSet("stp_PHOENIXFillIndexConstituents", Convert.ToInt32(UtilityCore.MarketSegments.MCX_FUTURES));

                //Upload Constituents in FeedDataBase 
                if (dsDetails.Tables[0].Rows.Count != 0)
                {                   
                    objResponse = SaveConstituentsInFEEDdb(dsDetails, strEnteredBy);
                }
                else
                {
                    objResponse.ResponseCode = 1;
                }
                //--------Sucessfull records                
                objResponse.SucessRecords = dsDetails.Tables[1].Rows.Count;
                objResponse.ResponseDataset = dsDetails;
                //--------Unmapped scrips-------------
                Database objDB = DatabaseFactory.CreateDatabase(strWAConnection, true);
                DataSet dsUnmap = objDB.ExecuteDataSet("stp_PHOENIXGetUploadErrorLog");
                DataTable objUnmap = dsUnmap.Tables[0].Copy();
                objUnmap.TableName = "Table3";
                objResponse.ResponseDataset.Tables.Add(objUnmap);
            }
            catch (Exception ex)
            {
                objResponse.ResponseCode = 1;
                ErrorLog.WriteLog("UploadIndex.cs", "UploadIndexDetailsForMCX", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Identical in flow and column layout to UploadIndexDetailsForMCX, with NCDEX_FUTURES as
        /// the fixed segment for the rows and both procedures.
        /// </summary>
        public static GenericResponse UploadIndexDetailsForNCDEX(string strEnteredBy, string strWAConnection, DataTable dtDetails, DataSet dsScripDetails)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {                
                if (dsScripDetails.Tables[0].Rows.Count > 0)
                {
                    DataTable dtScripdetails = dsScripDetails.Tables[0];
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strWAConnection);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkISINMapping";
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 0));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 1));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 2));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 3));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 4));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 5));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 6));
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dtScripdetails); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }

                DataTable dtObj = new DataTable();
                DataRow drObj = null;
                DataRow dr = null;
                dtObj.Columns.Add(new DataColumn("sSymbol", typeof(string)));
                dtObj.Columns.Add(new DataColumn("nToken", typeof(string)));
                dtObj.Columns.Add(new DataColumn("sSeries", typeof(string)));
                dtObj.Columns.Add(new DataColumn("nMarketSegmentId", typeof(int)));
                dtObj.Columns.Add(new DataColumn("sIndex", typeof(string)));
                int rowCount = dtDetails.Rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    dr = dtDetails.Rows[i];
                    drObj = dtObj.NewRow();
                    drObj["sSymbol"] = dr["Symbol"];                    
                    drObj["nMarketSegmentId"] = Convert.ToInt32(UtilityCore.MarketSegments.NCDEX_FUTURES);
                    drObj["sIndex"] = dr["sIndex"];
                    dtObj.Rows.Add(drObj);
                }
                // For BulkCopy
                if (dtObj.Rows.Count > 0)
                {
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strWAConnection);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkIndexDetails";
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 3));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 5));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 6));
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dtObj); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }

                //Update Symbol & ISIN  corresponding to Scrip Codes and get IndexConstituentsDetails 
                Database objDatabase = DatabaseFactory.CreateDatabase(strWAConnection, true);
                objDatabase.ExecuteDataSet("stp_PHOENIXTokenMapping", Convert.ToInt32(UtilityCore.MarketSegments.NCDEX_FUTURES));
                DataSet dsDetails = objDatabase.ExecuteDataSet("stp_PHOENIXFillIndexConstituents", Convert.ToInt32(UtilityCore.MarketSegments.NCDEX_FUTURES));

                //Upload Constituents in FeedDataBase 
                if (dsDetails.Tables[0].Rows.Count != 0)
                {
                    objResponse = SaveConstituentsInFEEDdb(dsDetails, strEnteredBy);
                }
                else
                {
                    objResponse.ResponseCode = 1;
                }
                //--------Sucessfull records                
                objResponse.SucessRecords = dsDetails.Tables[1].Rows.Count;
                objResponse.ResponseDataset = dsDetails;
                //--------Unmapped scrips-------------
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsUnmap = objDB.ExecuteDataSet("stp_PHOENIXGetUploadErrorLog");
                DataTable objUnmap = dsUnmap.Tables[0].Copy();
                objUnmap.TableName = "Table3";
                objResponse.ResponseDataset.Tables.Add(objUnmap);
            }
            catch (Exception ex)
            {
                objResponse.ResponseCode = 1;
                ErrorLog.WriteLog("UploadIndex.cs", "UploadIndexDetailsForNCDEX", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Pushes the constituents to every feed database. With the single interface flag ON, each
        /// template returned by SetManagerDetails is handled in turn and gets its own log row; with
        /// it off, only the configured feed connection is used. Returns ResponseCode 0, or 1 when an
        /// exception was caught here, so callers that replace their response with this one report
        /// the failed upload.
        /// </summary>
        public static GenericResponse SaveConstituentsInFEEDdb(DataSet dsObj, string strEnteredBy)
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database objDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                // Runs before any feed is touched and before this run writes any log row. If it
                // throws, no feed is updated and ResponseCode is 1.
                objDatabase.ExecuteDataSet("stp_PHOENIXCleanLastUploadLog");
                //Insert constituents 
                if (GetSingleInterFaceStatus())
                {
                    DataSet dsTempFeed = SetManagerDetails();
                    // If SetManagerDetails failed and returned no table, Tables[0] below throws
                    // and the catch sets ResponseCode 1 without touching any feed.
                    if (dsTempFeed.Tables != null)
                    {
                        for (int row = 0; row < dsTempFeed.Tables[0].Rows.Count; row++)
                        {
                            strServerIP = "";
                            strDBName = "";
                            // Each template row must carry sOCFeedDSNString and sTemplateId
                            // columns. Convert.ToString turns DBNull into an empty string, which
                            // takes the else branch.
                            string strODINFEEDConnectionString = Convert.ToString(dsTempFeed.Tables[0].Rows[row]["sOCFeedDSNString"]);
                            string strTemplateId = Convert.ToString(dsTempFeed.Tables[0].Rows[row]["sTemplateId"]);
                            if (!string.IsNullOrEmpty(strODINFEEDConnectionString))
                            {
                                //Insert record into DB
                                UploadConstituentsInFEEDdB(strODINFEEDConnectionString, dsObj, strEnteredBy, strTemplateId);
                            }
                            else
                            {
                                sStatus = "Fail";
                                strErrMsg = "Could not find ODINFEED Connection string for TemplateId = " + strTemplateId + ".";
                                InsertUploadUtilityLogInDB(GenericConfigManager.WEBADMIN_CONN_STRING, strEnteredBy, strTemplateId, strServerIP, strDBName, sStatus, strErrMsg);
                            }
                        }
                    }
                }                
                else
                {
                    // With the flag off, the single configured feed is loaded and logged with an
                    // empty template id.
                    UploadConstituentsInFEEDdB(GenericConfigManager.ODINFEED_CONN_STRING, dsObj, strEnteredBy, "");
                }                

                objResponse.ResponseCode = 0;
            }
            catch (Exception ex)
            {
                objResponse.ResponseCode = 1;
                ErrorLog.WriteLog("UploadIndex.cs", "SaveConstituentsInFEEDdb", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objResponse;
        }

        /// <summary>
        /// Returns true only when the stored value, upper-cased, equals ON, so on and On count but
        /// a value with spaces does not. A missing row or NULL value gives an empty string and
        /// false, as does any error, which is logged. Each call opens its own connection, and
        /// GetDSNVariables calls it once per feed upload.
        /// </summary>
        public static bool GetSingleInterFaceStatus()
        {
            bool returnValue = false;
            SqlConnection conn = null;
            SqlCommand cmdText = null;
            try
            {
                string strWAConnectionString = GenericConfigManager.WEBADMIN_CONN_STRING;
                string strSqlQuery = "SELECT sParamValue FROM tbl_ApplicationConfig (NOLOCK) WHERE sParamName = 'CONST_SINGLE_USER_INTERFACE_FLAG'";

                conn = new SqlConnection(strWAConnectionString);
                conn.Open();
                cmdText = new SqlCommand(strSqlQuery, conn);

                string strParamValue = Convert.ToString(cmdText.ExecuteScalar()).ToUpper();

                if (strParamValue == "ON")
                    returnValue = true;
                else
                    returnValue = false;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UploadIndex.cs", "GetSingleInterFaceStatus()", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            finally
            {
                if (cmdText != null)
                    cmdText.Dispose();
                if (conn != null && conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns whatever the template procedure yields on the configuration database;
        /// SaveConstituentsInFEEDdb reads sOCFeedDSNString and sTemplateId from its Table 0. On any
        /// error the exception is logged and an empty DataSet with no tables comes back.
        /// </summary>
        public static DataSet SetManagerDetails()
        {
            DataSet dsDetails = new DataSet();
            try
            {
                
                string strOdinConfigConnectionString = GenericConfigManager.ODINCONFIG_CONN_STRING;
                SqlConnection conn = new SqlConnection(strOdinConfigConnectionString);
                SqlDataAdapter sda = new SqlDataAdapter("Exec stp_GetAllTemplatesForDATUtility", conn);
                sda.Fill(dsDetails);
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UploadIndex.cs", "SetManagerDetails()", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return dsDetails;

        }        

        /// <summary>
        /// Turns a connection string into "server;database". The server is the text after the first
        /// '=' of segment 0; the database comes from segment 2 when the single interface flag is
        /// ON, else from segment 1. With the flag off, "A=srv ; B=db" gives "srv;db"; with it on,
        /// "A=srv;B=x;C=db" gives "srv;db".
        /// </summary>
        public static string GetDSNVariables(string strDSNString)
        {
            string strDSNVariables = "";

            try
            {
                string[] arrDSNVariables = strDSNString.Split(';');
                // Only the text between the first and second '=' is kept, and it is trimmed.
                string[] arrDSNServerIP = arrDSNVariables[0].Split('=');
                string strDSNServerIP = arrDSNServerIP[1].Trim();
                string strDSNDBName = string.Empty;

                if (GetSingleInterFaceStatus())
                {
                    string[] arrDSNDBName = arrDSNVariables[2].Split('=');
                    strDSNDBName = arrDSNDBName[1].Trim();
                }
                else
                {
                    string[] arrDSNDBName = arrDSNVariables[1].Split('=');
                    strDSNDBName = arrDSNDBName[1].Trim();
                }

                strDSNVariables = strDSNServerIP + ";" + strDSNDBName;
            }
            catch (Exception ex)
            {
                // A string with too few segments, or a segment without '=', ends here. The empty
                // result makes the caller's split yield a single element.
                ErrorLog.WriteLog("UploadIndex.cs", "GetDSNVariables", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return strDSNVariables;
        }
        /// <summary>
        /// Loads one feed database: clears its staging table, bulk-copies the first table of dsObj,
        /// runs the update procedure and records Success or Fail in the thread-static fields. The
        /// log row is written exactly once per call, after the try, whether the steps succeeded or
        /// threw.
        /// </summary>
        public static void UploadConstituentsInFEEDdB(string strFeedCONString, DataSet dsObj, string strEnteredBy, string strTemplateId)
        {
            try
            {
                // When GetDSNVariables returned an empty string, the split has one element.
                // strServerIP then becomes empty and the next line throws into the catch, leaving
                // strDBName as it was.
                string[] strArrDSN = GetDSNVariables(strFeedCONString).Split(';');
                strServerIP = strArrDSN[0];
                strDBName = strArrDSN[1];
                
                //Delete Data from Schema 
                Database objODINFEEDDB = DatabaseFactory.CreateDatabase(strFeedCONString, true);
                // Runs before the bulk copy; if it throws, nothing is copied and the log row
                // records Fail with the exception message.
                objODINFEEDDB.ExecuteNonQuery("stp_PHOENIXTruncateBulkConstituents");
                //------
                if (dsObj.Tables[0].Rows.Count > 0)
                {
                    // The eight columns go by ordinal, 0 to 7 into 0 to 7, so the first table of
                    // dsObj must have at least eight columns in the feed table's order. With no
                    // rows the copy is skipped, but the update procedure still runs.
                    SqlBulkCopy objSqlBulkCopy = new SqlBulkCopy(strFeedCONString);
                    objSqlBulkCopy.DestinationTableName = "dbo.tbl_PHOENIXBulkIndexConstituents";
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 4));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 5));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 6));
                    objSqlBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(7, 7));
                    objSqlBulkCopy.BulkCopyTimeout = 0;
                    objSqlBulkCopy.BatchSize = 5000;
                    try { objSqlBulkCopy.WriteToServer(dsObj.Tables[0]); }
                    finally { objSqlBulkCopy.Close(); }
                    objSqlBulkCopy = null;
                }
                
                Database objODINFEEDDB1 = DatabaseFactory.CreateDatabase(strFeedCONString, true);
                // ExecuteNonQuery returns the affected-row count the procedure reports. Exactly 1
                // is taken as failure; any other value, such as 0, -1 or 25, gives Success.
                int nsUpdate = objODINFEEDDB1.ExecuteNonQuery("stp_PHOENIXUpdateConstituents");
                if (nsUpdate == 1)
                {
                    sStatus = "Fail";
                    strErrMsg = "Error occured while Inserting records";
                }
                else
                {
                    sStatus = "Success";
                    strErrMsg = "";
                }

            }// End of try
            catch (Exception ex)
            {
                sStatus = "Fail";
                // The exception message becomes the log row's error text; the exception itself is
                // not written to ErrorLog here.
                strErrMsg = ex.Message;
            }

            InsertUploadUtilityLogInDB(GenericConfigManager.WEBADMIN_CONN_STRING, strEnteredBy, strTemplateId, strServerIP, strDBName, sStatus, strErrMsg);
               
        }

        /// <summary>
        /// Writes one log row, passing strEnteredBy, template id, server, database, status and
        /// message to the procedure by position in that order. Here sStatus names the parameter,
        /// which hides the thread-static field, so the caller's argument is what gets logged.
        /// Failures go only to ErrorLog and never reach the upload loop.
        /// </summary>
        public static void InsertUploadUtilityLogInDB(string strWAConnString, string strEnteredBy, string strTemplateId, string sServerIp, string sDbName, string sStatus, string sErrMsg)
        {
            try
            {
                Database objDatabase1 = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                objDatabase1.ExecuteNonQuery("stp_PHOENIXInsertUploadUtilityLog", strEnteredBy, strTemplateId, sServerIp, sDbName, sStatus, sErrMsg);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UploadIndex.cs", "InsertUploadUtilityLogInDB", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }

    }
}
