/*
 * Wraps stored procedures that list, save, delete and read configuration templates and
 * user-to-template mappings, and that store chart data settings. A caller sets the public
 * properties and then calls an instance method, which passes them by position to a procedure and
 * returns the result as a GenericResponse or DataTable. Instance methods open the database named
 * by the constructor argument, except the news category and SIT lookups, which use
 * GenericConfigManager.WEBADMIN_CONN_STRING. The static upload uses the string it is given.
 * SaveTemplateMaster calls GetNewsCatMappedByGroupId first, so strNewsMappedCategory always comes
 * from strNewsMappedGrpId, not from the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
   /// <summary>
   /// Carries one template's settings as settable string properties and runs the template
   /// procedures against them. Each instance method reads whichever properties its procedure needs,
   /// so the same object can be filled once and then saved, read back or deleted.
   /// </summary>
   public class TemplateMaster
   {
       /// <summary>
       /// Name handed to DatabaseFactory.CreateDatabase by the instance methods that use the
       /// constructor's database. It is set only in the constructor.
       /// </summary>
       private string strConn;
       /// <summary>
       /// Stores the database name. No connection is opened here; each method creates its own
       /// Database object when it runs.
       /// </summary>
       public TemplateMaster(string sConn)
       {
           strConn = sConn;
       }

       #region Public Properties

       /// <summary>
       /// Chooses which procedure SaveTemplateMaster runs. Null or empty saves the template master,
       /// and any other value saves a per-user mapping. GetUserTemplateDetails also passes it as
       /// its only argument.
       /// </summary>
       public string sUserId { get; set; }
       public string sUserName { get; set; }
       /// <summary>
       /// Key passed to the save, delete, details and chart procedures. CreateChartDataConfig also
       /// writes it into every TI element.
       /// </summary>
       public string strTemplateId { get; set; }
       public string strOCIP { get; set; }
       public string strOCIntPort { get; set; }
       public string strOCIntWSSPort { get; set; }
       public string strOCBcastIP { get; set; }
       public string strOCBcastPort { get; set; }
       public string strOCBcastWSSPort { get; set; }
       public string strIntAddrFormat { get; set; }
       public string strBcastAddrFormat { get; set; }
       public string strOdinDSN { get; set; }
       public string strOdinFeedDSN { get; set; }
       public string strOdinFeedChartIntraDSN { get; set; }
       public string strOdinFeedChartHistDSN { get; set; }
       public string strOCDSN { get; set; }
       public string strOCProfDSN { get; set; }
       public string strOCTranDSN { get; set; }
       public string strSendReqPath { get; set; }
       public string strProfileReqPath { get; set; }
       public string strFVReqPath { get; set; }
       public string strOrderRespPath { get; set; }
       public string strPolicyIP { get; set; }
       public string strPolicyPort { get; set; }
       public string strDevBcastIP { get; set; }
       public string strDevBcastPort { get; set; }
       public string strDevBcastPolicyPort { get; set; }
       
       public string strInteractIP { get; set; } 
       public string strInteractPort { get; set; } 
       public string strBcastTCPIP { get; set; } 
       public string strBcastTCPIPPort { get; set; }
       public string strBcastGrpAdd { get; set; } 
       public string strBcastUDPIP { get; set; } 
       public string strBcastUDPIPPort { get; set; } 
       public string strDisableTCPBcast { get; set; }
       public string strRemoteHost { get; set; }
       public string strInteractRemoteHost { get; set; }
       public string strAutoReconnect { get; set; }
       public string strReconnectTries { get; set; }
       public string strReconnectTimeout { get; set; }
       public string strEnableUnicast { get; set; }
       public string strRecvBuffSize { get; set; }
       public string strSendBuffSize { get; set; }
       public string strTypeOfPacking { get; set; }
       public string strChartsURL { get; set; }
       public string strAuthDietURL { get; set; }
       public string strPathdotTxt { get; set; }
       public string strForgotPwdURL { get; set; }
       public string strBrokerInfodotTxt { get; set; }
       public string strClientInfodotTxt { get; set; }
       /// <summary>
       /// Passed to stp_SaveTemplateMaster only. The user-template branch of SaveTemplateMaster
       /// does not send it.
       /// </summary>
       public string Mode { get; set; }
       /// <summary>
       /// Sent twice, in two different positions, in both save calls. Each occurrence fills its own
       /// procedure parameter.
       /// </summary>
       public string strEnteredBy { get; set; }

       public string SecondaryInteractIP { get; set; }
       public string SecondaryInteractPort { get; set; }
       public string SecondaryInteractRemoteHost { get; set; }
       public string SecondaryBcastTCPIP { get; set; }
       public string SecondaryBcastTCPIPPort { get; set; }
       public string SecondaryBcastUDPIP { get; set; }
       public string SecondaryBcastUDPIPPort { get; set; }
       public string SecondaryBcastRemoteHost { get; set; }

       public string strBcastTCPIPNews { get; set; }
       public string strBcastTCPIPPortNews { get; set; }
       public string strRemoteHostNews { get; set; }
       public string strAutoReconnectNews { get; set; }
       public string strReconnectTriesNews { get; set; }
       public string strReconnectTimeoutNews { get; set; }
       public string strBcastGrpAddNews { get; set; }
       public string strDisableTCPBcastNews { get; set; }
       public string strBcastUDPIPNews { get; set; }
       public string strBcastUDPIPPortNews { get; set; }
       public string strEnableUnicastNews { get; set; }
       public string strTypeOfPackingNews { get; set; }
       public string strRecvBuffSizeNews { get; set; }
       public string strSendBuffSizeNews { get; set; }

       public string strTPHistoryURLNews { get; set; }
       public string strTPStoryURLNews { get; set; }
       public string strDJHistoryURLNews { get; set; }
       public string strDJStoryURLNews { get; set; }
       public string strIHHistoryURLNews { get; set; }
       public string strIHStoryURLNews { get; set; }

       /// <summary>
       /// Passed by both save branches in the same position, right after strDevBcastPolicyPort.
       /// </summary>
       public string strParentTemplateId { get; set; }
       public string strOCUserId { get; set; }

       public string strSBSBINARYIP { get; set; }
       public string strSBSBINARYPort { get; set; }
       public string strBroadcastPolicyPort { get; set; }

       public string strMultiOC { get; set; }

       /// <summary>
       /// Integer flag converted with Convert.ToBoolean before saving. 0 becomes false and any
       /// other value, such as 1 or -1, becomes true.
       /// </summary>
       public int FTPStatus { get; set; }
       public string FTPServerName { get; set; }
       public string FTPUserName { get; set; }
       public string FTPPassword { get; set; }
       public string FIURL { get; set; }
       /// <summary>
       /// Converted the same way as FTPStatus, so 0 saves false and any nonzero value saves true.
       /// </summary>
       public int FIUStatus { get; set; }

       /// <summary>
       /// Integer, unlike most keys here, and sent unconverted by both save branches.
       /// </summary>
       public int  LinkTemplateId { get; set; }

       /// <summary>
       /// Overwritten by SaveTemplateMaster from strNewsMappedGrpId before each save, so a value
       /// set by the caller does not reach the procedure.
       /// </summary>
       public string strNewsMappedCategory { get; set; }
       public string strNewsMappedGrpId { get; set; }

       public string strDataDnlMode { get; set; }
       public string strAllManDataDwnld { get; set; }
       public string strChngDataDwnldMode { get; set; }
       public string strChartURL { get; set; }
       public string strIntraContns { get; set; }
       public string strHistoricContns { get; set; }
       public string strChartFTPServerName { get; set; }
       public string strChartFTPBasePath { get; set; }
       public string strChartFTPUserName { get; set; }
       public string strChartFTPPort { get; set; }
       public string strChartFTPPwd { get; set; }
       public string strExchSeg { get; set; }
       public string strMapSegId { get; set; }
       public string strDataType { get; set; }
       /// <summary>
       /// Text holding a number. SaveChartDataConfig converts it with Convert.ToInt32, so null
       /// becomes 0 and non-numeric text throws FormatException.
       /// </summary>
       public string strTradingDays { get; set; }
       public string strCompresssMode { get; set; }
       /// <summary>
       /// Converted like strTradingDays. For example, "30" is sent as the integer 30.
       /// </summary>
       public string strTickDataDays { get; set; }

       public string strChartConfigTemp { get; set; }

       /// <summary>
       /// The attribute is metadata only and does not assign a value. Like the other properties,
       /// this one stays null until set.
       /// </summary>
       [DefaultValue("")]
       public string strMDAaS { get; set; }

       public bool bStatus { get; set; }
       public bool bDPHoldStatus { get; set; }
       public string sDPAutoHold { get; set; }

       public string strOCSessionRedisURL { get; set; }
       public string strOCTransOCURL { get; set; }
       public string JSONData { get; set; }

       #endregion

       #region Template Master

       /// <summary>
       /// To fill all Template Masters
       /// </summary>
       /// <returns></returns>
       public GenericResponse FillTemplateMaster()
       {
           // Uses the constructor's database name. A failure to create the database or run the
           // procedure is not caught here and reaches the caller.
           Database dBase = DatabaseFactory.CreateDatabase(strConn);
           GenericResponse objResp = new GenericResponse();

           objResp.ResponseDataset = dBase.ExecuteDataSet("stp_GetAllTemplates");
           // Only a null dataset counts as no records. A dataset with empty tables still sets
           // ResponseStatus to true.
           if (objResp.ResponseDataset == null)
           {
               objResp.ResponseStatus = false;
               objResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5")); // No Records found
           }
           else
           {
               objResp.ResponseStatus = true;
           }

           return objResp;
       }

      
       /// <summary>
       /// To save Template Masters and Add a new Tempalate or update the existing
       /// </summary>
       /// <returns></returns>
       public GenericResponse SaveTemplateMaster()
       {
           GenericResponse objResp = new GenericResponse();
           Database dBase = DatabaseFactory.CreateDatabase(strConn);
           string result = string.Empty;
           // Runs before the save and uses a different database. If that lookup fails, it logs the
           // error and returns what it built so far, possibly an empty string, and the save still
           // goes ahead.
           strNewsMappedCategory = GetNewsCatMappedByGroupId(strNewsMappedGrpId);

           try
           {
               // A null or empty sUserId selects the template master save. Any non-empty value
               // saves a per-user mapping instead.
               if (string.IsNullOrEmpty(sUserId)) // Template Master Entry
               {
                   // The Enterprise Library overload matches these values to the procedure's
                   // parameters by position, so the order must follow the procedure's parameter
                   // list exactly. Adding or moving a property means changing both sides. The
                   // scalar is cast to string, so a non-string result throws InvalidCastException,
                   // which the catch below handles.
                   result = (string)dBase.ExecuteScalar("stp_SaveTemplateMaster", strTemplateId, strOCIP,
                            strOCIntPort, strOCBcastIP, strOCBcastPort, strOCDSN, strOdinDSN, strOdinFeedDSN, strSendReqPath, strProfileReqPath,
                            strFVReqPath, strInteractIP, strInteractPort, strBcastTCPIP, strBcastTCPIPPort, strBcastGrpAdd,
                            strBcastUDPIP, strBcastUDPIPPort, strDisableTCPBcast, strRemoteHost, strAutoReconnect,
                            strReconnectTries, strReconnectTimeout, strEnableUnicast, strRecvBuffSize, strSendBuffSize,
                            strTypeOfPacking, strChartsURL, strAuthDietURL, strPathdotTxt, strBrokerInfodotTxt,
                            strClientInfodotTxt, strEnteredBy, Mode, strIntAddrFormat, strBcastAddrFormat, strOCProfDSN, strOCTranDSN, strOrderRespPath,
                           strPolicyIP, strPolicyPort, strInteractRemoteHost, strBcastTCPIPNews, strBcastTCPIPPortNews,
                           strBcastGrpAddNews, strBcastUDPIPNews, strBcastUDPIPPortNews, strDisableTCPBcastNews, strRemoteHostNews,
                           strAutoReconnectNews, strReconnectTriesNews, strReconnectTimeoutNews, strEnableUnicastNews, strRecvBuffSizeNews,
                           strSendBuffSizeNews, strTypeOfPackingNews, strTPHistoryURLNews, strTPStoryURLNews, strDJHistoryURLNews,
                           strDJStoryURLNews, strIHHistoryURLNews, strIHStoryURLNews, strEnteredBy, strDevBcastIP, strDevBcastPort,
                           strDevBcastPolicyPort, strParentTemplateId, strOCUserId, strSBSBINARYIP, strSBSBINARYPort, strBroadcastPolicyPort,
                           strMultiOC, Convert.ToBoolean(FTPStatus), FTPServerName, FTPUserName,
                           FTPPassword, strForgotPwdURL, SecondaryInteractIP, SecondaryInteractPort, SecondaryInteractRemoteHost,
                           SecondaryBcastTCPIP, SecondaryBcastTCPIPPort, SecondaryBcastUDPIP, SecondaryBcastUDPIPPort,
                           SecondaryBcastRemoteHost, LinkTemplateId, strNewsMappedCategory, strNewsMappedGrpId, strDataDnlMode, strAllManDataDwnld,
                           strChngDataDwnldMode, strChartURL, strIntraContns, strHistoricContns, strChartFTPServerName, strChartFTPBasePath,
                           strChartFTPUserName, strChartFTPPort, strChartFTPPwd, strChartConfigTemp, strOCBcastWSSPort, strOCIntWSSPort,
                           strOdinFeedChartIntraDSN, strOdinFeedChartHistDSN, Convert.ToBoolean(FIUStatus), FIURL, strMDAaS, bStatus,
                           bDPHoldStatus, sDPAutoHold, strOCSessionRedisURL, strOCTransOCURL, JSONData);
               }
               else // SAVE USER TEMPLATE MAP TABLE 
               {

                   // Sends sUserId first, leaves out Mode, and omits the news mapping, chart,
                   // WSS-port, Redis-URL, JSON and DP auto-hold values that the master branch
                   // sends. It also ends with bDPHoldStatus. Because matching is by position, this
                   // list must follow stp_SaveUserTemplate's own order, not the master
                   // procedure's.
                   result = (string)dBase.ExecuteScalar("stp_SaveUserTemplate", sUserId, strTemplateId, strOCIP,
                          strOCIntPort, strOCBcastIP, strOCBcastPort, strOCDSN, strOdinDSN, strOdinFeedDSN, strSendReqPath, strProfileReqPath,
                          strFVReqPath, strInteractIP, strInteractPort, strBcastTCPIP, strBcastTCPIPPort, strBcastGrpAdd,
                          strBcastUDPIP, strBcastUDPIPPort, strDisableTCPBcast, strRemoteHost, strAutoReconnect,
                          strReconnectTries, strReconnectTimeout, strEnableUnicast, strRecvBuffSize, strSendBuffSize,
                          strTypeOfPacking, strChartsURL, strAuthDietURL, strPathdotTxt, strBrokerInfodotTxt,
                          strClientInfodotTxt, strEnteredBy, strIntAddrFormat, strBcastAddrFormat, strOCProfDSN, strOCTranDSN, strOrderRespPath,
                         strPolicyIP, strPolicyPort, strInteractRemoteHost, strBcastTCPIPNews, strBcastTCPIPPortNews,
                         strBcastGrpAddNews, strBcastUDPIPNews, strBcastUDPIPPortNews, strDisableTCPBcastNews, strRemoteHostNews,
                         strAutoReconnectNews, strReconnectTriesNews, strReconnectTimeoutNews, strEnableUnicastNews, strRecvBuffSizeNews,
                         strSendBuffSizeNews, strTypeOfPackingNews, strTPHistoryURLNews, strTPStoryURLNews, strDJHistoryURLNews,
                         strDJStoryURLNews, strIHHistoryURLNews, strIHStoryURLNews, strEnteredBy, strDevBcastIP, strDevBcastPort,
                         strDevBcastPolicyPort, strParentTemplateId, strOCUserId, strSBSBINARYIP, strSBSBINARYPort, strBroadcastPolicyPort,
                         strMultiOC, Convert.ToBoolean(FTPStatus), FTPServerName, FTPUserName,
                          FTPPassword, strForgotPwdURL, SecondaryInteractIP, SecondaryInteractPort, SecondaryInteractRemoteHost,
                           SecondaryBcastTCPIP, SecondaryBcastTCPIPPort, SecondaryBcastUDPIP, SecondaryBcastUDPIPPort,
                           SecondaryBcastRemoteHost, LinkTemplateId, Convert.ToBoolean(FIUStatus), FIURL, strMDAaS, bStatus,
                           bDPHoldStatus);
               }
           }
           catch (Exception ex)
           {
               // Logs the failure and marks the response as failed. Execution then continues to
               // the result checks, where result is still empty, so neither of them fires.
               ErrorLog.WriteLog("TemplateMaster.cs", "SaveTemplateMaster", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
               objResp.ResponseStatus = false;
               objResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
           }
           // The procedure's scalar result is read as a status code: "0" means updated and "2"
           // means the DSN name already exists. Any other value, or an empty result when the call
           // throws, matches neither branch, so the response keeps the status, code and messages
           // it has by then.
           if (result == "0") // Updating Existing Template
           {
               objResp.ResponseStatus = true;
               objResp.Messages.Add(MsgManager.GetMsgCodeValue("WA3")); // Updated
               objResp.ResponseCode = 0;
           }
           // Checked separately from "0". Since result holds one value, at most one of the two
           // branches runs.
           if (result == "2") // DSN Name Already Exist
           {
               objResp.ResponseStatus = false;
               objResp.Messages.Add(MsgManager.GetMsgCodeValue("WA34"));
               objResp.ResponseCode = 2;
           }

           return objResp;

       }

       /// <summary>
       /// To delete a specific Template Master
       /// </summary>
       /// <returns></returns>
       public GenericResponse DeleteTemplateMaster()
       {
           GenericResponse objResp = new GenericResponse();
           Database dBase = DatabaseFactory.CreateDatabase(strConn);
           // Stores the affected-row count from ExecuteNonQuery as ResponseCode. For example, 1
           // deleted row gives 1 and success, while 0 gives failure with the not-deleted message.
           objResp.ResponseCode = dBase.ExecuteNonQuery("stp_DeleteTemplateMaster", strTemplateId);
           // Replaces any Messages list that the new response already had, so the list holds only
           // the message added below.
           objResp.Messages = new List<string>();
           if (objResp.ResponseCode > 0)
           {
               objResp.ResponseStatus = true;
               objResp.Messages.Add(MsgManager.GetMsgCodeValue("WA2"));//Deleted Successfully
           }
           else
           {
               objResp.ResponseStatus = false;
               objResp.Messages.Add(MsgManager.GetMsgCodeValue("WA1")); //Not Deleted

           }

           return objResp;
       }

       /// <summary>
       /// To retrieve details of Template Master
       /// </summary>
       /// <returns></returns>
       public GenericResponse GetTemplateDetails()
       {
           GenericResponse objResp = new GenericResponse();
           Database dBase = DatabaseFactory.CreateDatabase(strConn);
           // Returns the procedure's result as a dataset for strTemplateId. The tables are not
           // inspected, so an existing dataset with no rows still counts as success.
           objResp.ResponseDataset = dBase.ExecuteDataSet("stp_GetTemplateDetails", strTemplateId);

           objResp.Messages = new List<string>();

           if (objResp.ResponseDataset == null)
           {
               objResp.ResponseStatus = false;
               objResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5")); // No Records found
           }
           else
           {
               objResp.ResponseStatus = true;
           }
           return objResp;
       }

       /// <summary>
       /// To retrieve mapped user templates
       /// </summary>
       /// <returns></returns>
       public GenericResponse GetUserTemplateDetails()
       {
           GenericResponse objResp = new GenericResponse();
           Database dBase = DatabaseFactory.CreateDatabase(strConn);
           // Looks up mappings by sUserId alone; strTemplateId is not used here.
           objResp.ResponseDataset = dBase.ExecuteDataSet("stp_GetUserTemplateMapping", sUserId);

           objResp.Messages = new List<string>();

           if (objResp.ResponseDataset == null)
           {
               objResp.ResponseStatus = false;
               objResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5")); // No Records found
           }
           else
           {
               objResp.ResponseStatus = true;
           }
           return objResp;
       }
        #endregion

       #region UserMapping

       /// <summary>
       /// To upload User Templates
       /// </summary>
       /// <param name="strODINConfigConString"></param>
       /// <param name="dtDetails"></param>
       /// <param name="strEnteredBy"></param>
       /// <returns></returns>
       public static GenericResponse UploadUserTemplate(string strODINConfigConString, DataTable dtDetails, string strEnteredBy,string sTransactionId="")
       {
           GenericResponse objResp = new GenericResponse();
           DataTable dt = new DataTable();
           DataRow dr = null;
           DataRow drRead = null;
           // Staging table with exactly two string columns. Input values are copied into it as
           // they stand.
           dt.Columns.Add(new DataColumn("sDealerId", typeof(string)));
           dt.Columns.Add(new DataColumn("sTemplateId", typeof(string)));

           int nRecordCount = dtDetails.Rows.Count;
           for (int i = 0; i < nRecordCount; i++)
           {
               // Reads columns by index, so dtDetails must have at least two columns. The first is
               // taken as the dealer id and the second as the template id.
               drRead = dtDetails.Rows[i];
               dr = dt.NewRow();
               dr[0] = drRead[0];
               dr[1] = drRead[1];
               dt.Rows.Add(dr);
           }
           if (dt.Rows.Count > 0)
           {
               SqlBulkCopy objBukCopy = new SqlBulkCopy(strODINConfigConString);
               objBukCopy.DestinationTableName = "dbo.tbl_TempODINConfig";
               // Maps by ordinal: source column 0 goes to destination column 0, and source column
               // 1 goes to destination column 2. Destination column 1 gets no value from this
               // copy.
               objBukCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));//sDealerID
               objBukCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 2));//sTemplateId
               // A timeout of 0 means the bulk copy has no time limit.
               objBukCopy.BulkCopyTimeout = 0;
               // Rows are sent in batches of 5000. For example, 12000 rows go as 5000, 5000 and
               // 2000.
               objBukCopy.BatchSize = 5000;
               // The finally block closes the bulk copy even if the write throws. The exception
               // then propagates, and the apply procedure below does not run.
               try { objBukCopy.WriteToServer(dt); }
               finally { objBukCopy.Close(); }
               objBukCopy = null;

               Database dBase = DatabaseFactory.CreateDatabase(strODINConfigConString);
               // Runs after staging is finished, passing the transaction id (empty by default) and
               // the Redis flag by position.
               DbCommand objCmd = dBase.GetStoredProcCommand("stp_InsertUpdateBulkODINConfig", sTransactionId, ConfigManager.USER_DATA_IN_REDIS_FLAG);               
               // Allows the apply step 180 seconds, instead of the command's default timeout.
               objCmd.CommandTimeout = 180;
               objResp.ResponseDataset = dBase.ExecuteDataSet(objCmd);
           }
           return objResp;
       }

       /// <summary>
       /// To get mapped user templates
       /// </summary>
       /// <returns></returns>
       public DataTable GetUserTemplates()
       {

           Database dBase = DatabaseFactory.CreateDatabase(strConn);
           // Takes no parameters and returns the first table. A dataset without tables throws when
           // it is indexed.
           DataSet ds = dBase.ExecuteDataSet("stp_GetUserTemplates");
           DataTable dt = ds.Tables[0];
           return dt;
       }
       #endregion

       #region Chart Data Config

       /// <summary>
       /// To save Chart Data/Over Night Candle Config 
       /// </summary>
       /// <returns></returns>
       public DataTable SaveChartDataConfig()
       {
           Database dBase = DatabaseFactory.CreateDatabase(strConn);

           // Values are passed by position in this order: map segment id, template id, exchange
           // segment, data type, trading days, compress mode, tick days. The two day counts are
           // converted to integers first, so bad text throws before the procedure is called.
           DataSet dtChartConfig = dBase.ExecuteDataSet("stp_ChartDataConfigMaster", strMapSegId, strTemplateId, strExchSeg, strDataType, Convert.ToInt32(strTradingDays), strCompresssMode, Convert.ToInt32(strTickDataDays));

           // Returns only the first table, so the procedure must produce at least one result set.
           return dtChartConfig.Tables[0];
       }

       /// <summary>
       /// To Create Chart Config Xml
       /// </summary>
       /// <param name="dtChartConfig"></param>
       /// <returns></returns>
       public string CreateChartDataConfig(DataTable dtChartConfig)
       {
           Database dBase = DatabaseFactory.CreateDatabase(strConn);
           StringBuilder strXmlNB = new StringBuilder();

           strXmlNB.Append("<ChartConfigTemplate>");
           for (int i = 0; i < dtChartConfig.Rows.Count; i++)
           {
               strXmlNB.Append("<ChartData>");
               // Takes the template id from the property, not from the row, so every ChartData
               // element carries the same TI.
               strXmlNB.Append("<TI>"+ strTemplateId + "</TI>");
               // Cell values are converted to text by string concatenation, so a DBNull cell
               // becomes an empty element such as <ES></ES>.
               strXmlNB.Append("<ES>" + dtChartConfig.Rows[i]["sExchSeg"] + "</ES>");
               strXmlNB.Append("<MSI>" + dtChartConfig.Rows[i]["nMapSegID"] + "</MSI>");
               strXmlNB.Append("<DT>" + dtChartConfig.Rows[i]["sDataType"] + "</DT>");
               // A row with sTradingDays "30" and sTickDataDays "5" produces <TD>30</TD> here and
               // <TDD>5</TDD> below.
               strXmlNB.Append("<TD>" + dtChartConfig.Rows[i]["sTradingDays"] + "</TD>");
               strXmlNB.Append("<CM>" + dtChartConfig.Rows[i]["sCompressMode"] + "</CM>");
               strXmlNB.Append("<TDD>" + dtChartConfig.Rows[i]["sTickDataDays"] + "</TDD>");
               strXmlNB.Append("</ChartData>");

           }

           strXmlNB.Append("</ChartConfigTemplate>");

           // Gives the builder's contents as a single string.
           return Convert.ToString(strXmlNB);
       }
        #endregion

        #region To get newscategory based on group id
        /// <summary>
        /// To get newscategory based on group id
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <returns></returns>
        public string GetNewsCatMappedByGroupId(string strGroupId)
        {
            DataTable dtGroupIdCatId = null;
            StringBuilder strNewsCatId = new StringBuilder();
            try
            {
                Database dBase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

                // Only the first column of the first table is read. The procedure's other columns
                // are ignored.
                dtGroupIdCatId = dBase.ExecuteDataSet("stp_MUGetNewsCatBasedOnGroupId", strGroupId).Tables[0];


                for (int i = 0; i < dtGroupIdCatId.Rows.Count; i++)
                {
                    strNewsCatId.Append(dtGroupIdCatId.Rows[i][0]);
                    // Adds a comma after every value except the last. Rows "3", "7" and "9" give
                    // "3,7,9", one row gives "3", and no rows give an empty string.
                    if ((i) != (dtGroupIdCatId.Rows.Count - 1))
                        strNewsCatId.Append(",");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("TemplateMaster.cs", "GetNewsCatMappedByGroupId", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);

            }
            // Returned even after a failure, so SaveTemplateMaster cannot tell a failed lookup
            // from a group with no categories.
            return strNewsCatId.ToString();
        }
        #endregion

        #region To get SIT Additional config data
        /// <summary>
        /// To get SIT Additional config data
        /// </summary>
        /// <returns></returns>
        public DataTable GetSITAddnConfigMaster()
        {
            // Starts as an empty DataTable, so a failure returns a table with no columns or rows,
            // never null.
            DataTable dtSITAddnConfig = new DataTable();
            try
            {
                Database dBase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

                dtSITAddnConfig = dBase.ExecuteDataSet("stp_WAGetSITAddnConfigMaster").Tables[0];
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("TemplateMaster.cs", "GetSITAddnConfigMaster", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);

            }
            return dtSITAddnConfig;
        }
        #endregion
    }
}
