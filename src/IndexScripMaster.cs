/*
 * Static wrappers around stored procedures for index lists and scrip templates, each returning a
 * GenericResponse. Most take the connection to use as an argument; GetIndexes reads the configured
 * web admin connection instead. Saving a template runs in two steps: the rows are bulk-copied into
 * a staging table, then a procedure called with the template name reports a status. Exceptions
 * inside each try are logged and turned into a false status. In every method except GetIndexes,
 * the Database is created before the try, so a failure there reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
    public class IndexScripMaster
    {
        //get index list
        public static GenericResponse GetIndexList(string strExchange, string strIndexName, string strStatus, string strLoginId, string strGroupId, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn);
            try
            {
                // The status string is parsed inside the try, so a non-numeric value throws
                // FormatException and ends as a logged failure with message WA5.
                objResponse.ResponseDataset = db.ExecuteDataSet("stp_PHOENIXGetIndexList", strExchange, strIndexName, Convert.ToInt32(strStatus), strGroupId);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
                GenericBL.ErrorLog.WriteLog("IndexScripMaster.cs", "GetIndexList", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else {
                objResponse.ResponseStatus = true;
                // ResponseObject exposes the first table on its own and expects the procedure to
                // return at least one.
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }
            
            return objResponse;
        }

        //Get default templates from database
        public static GenericResponse GetDefaultTemplatesList(string strWAConn)
        {
            GenericResponse objResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strWAConn);
            try
            {
                objResponse.ResponseDataset = db.ExecuteDataSet("stp_WAGetDefaultTemplatesForApp");
                if (objResponse.ResponseDataset != null)
                {
                    objResponse.ResponseStatus = true;
                }
                else {
                    objResponse.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseDataset = null;
                GenericBL.ErrorLog.WriteLog("IndexScripMaster.cs", "GetDefaultTemplatesList", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objResponse;
        }

        //Get Template Details from database
        public static GenericResponse GetTemplateDetails(string strWAConn, string strTemplateName)
        {
            GenericResponse objResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strWAConn);
            try
            {
                objResponse.ResponseDataset = db.ExecuteDataSet("stp_WAGetScripTemplateDetails", strTemplateName);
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
                GenericBL.ErrorLog.WriteLog("IndexScripMaster.cs", "GetTemplateDetails", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objResponse;
        }
        
        //save template details
        public static GenericResponse SaveTemplateDetails(string strWAConn, string strTemplateName, DataTable dtTemplateDetails)
        {
            GenericResponse objResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strWAConn);
            SqlBulkCopy objBulkCopy = null;
            try
            {
                // An empty table skips the copy, but the save procedure is still called with the
                // template name. A null table throws here and is logged as a failure.
                if (dtTemplateDetails.Rows.Count > 0)
                {
                    objBulkCopy = new SqlBulkCopy(strWAConn);
                    objBulkCopy.DestinationTableName = "dbo.tbl_WABulkScripTemplatesDetails";
                    // Columns are mapped by ordinal, 0 to 6 onto 0 to 6, so the DataTable's column
                    // order must match the destination table's.
                    objBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));  //Im MarketType
                    objBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));  //sExchange
                    objBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2));  //sScripCode
                    objBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3));  //sSeries
                    objBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 4));  //sScripName
                    objBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 5));  //sMappedCode
                    objBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 6));  //sStatus
                    // A timeout of 0 lets the copy run without a time limit. BatchSize 5000 sends
                    // rows in batches; for example, 12,000 rows go as 5000, 5000 and 2000.
                    objBulkCopy.BulkCopyTimeout = 0;
                    objBulkCopy.BatchSize = 5000;
                    // Close runs even when the write throws, so the copy's connection is released
                    // before the catch logs the error.
                    try { objBulkCopy.WriteToServer(dtTemplateDetails); }
                    finally { objBulkCopy.Close(); }
                    objBulkCopy = null;
                }
                // Must run after the bulk copy, since it is called only with the template name
                // while the rows were written to the staging table just before.
                objResponse.ResponseDataset = db.ExecuteDataSet("stp_WASaveScripTemplateDetails", strTemplateName);
                // The status is the first cell of the first row of the first table, and only 1
                // counts as saved. A result without rows throws here and is logged as a failure.
                int iSaveStatus = Convert.ToInt32(objResponse.ResponseDataset.Tables[0].Rows[0][0]);
                if (iSaveStatus == 1)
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
                GenericBL.ErrorLog.WriteLog("IndexScripMaster.cs", "SaveTemplateDetails", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return objResponse;
        }

        //Get Indexes
        public static GenericResponse GetIndexes()
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                // Status is true whenever the call completes, without checking the returned
                // DataSet.
                objResponse.ResponseDataset=db.ExecuteDataSet("stp_ARIANTHGetIndexList");
                objResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                GenericBL.ErrorLog.WriteLog("IndexScripMaster.cs", "GetIndexes", GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            
            return objResponse;
        }
    }
}
