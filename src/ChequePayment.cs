/*
 * Records cheque payments and the fund moves tied to them, and reads the lookups and reports
 * around them, against a PG database and, for some calls, an ODIN database. Callers first set the
 * public properties, which only store values, and then call a method. Each method reads the
 * backing fields it needs and returns a GenericResponse holding a status, a code or dataset, and
 * messages. Most methods make one stored-procedure call through an Enterprise Library Database
 * built from a connection string given to the constructor. InsertCheckPaymentDetails instead runs
 * the withdrawal, allocation and cheque inserts under one transaction per database, and
 * SetCommandParameters lets both connections share the statement text and values.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
	public class ChequePayment
	{

		/// <summary>
		/// The InsertODIN methods use strODINConn. Every other method uses this PG connection
		/// string, and InsertCheckPaymentDetails uses both.
		/// </summary>
		private string strPGConn;
        private string strODINConn;


		public ChequePayment(string sPGConn , string sODINConn)
		{
			strPGConn = sPGConn;
            strODINConn = sODINConn;
		}

		#region --Class Properties for - Cheque Payment
		/// <summary>
		/// These fields are the inputs of the methods below. Each property only stores its value,
		/// and a method reads the fields when it is called, so every field a method passes on has
		/// to be set before the call. For example, GetUniqueID reads only _nValue.
		/// </summary>
		private int _nProductCode;
		public string sClientId
		{
			get{return _sClientId;}
			set{_sClientId = value;}
		}			

		public int nProductCode
		{
			get{return _nProductCode;}
			set{_nProductCode = value;}
		}				

		private string _sClientId;			
		public string sTxnRefNo
		{
			get{return _sTxnRefNo;}
			set{_sTxnRefNo = value;}
		}		

		private string _sTxnRefNo;			
		public string sAccountNo
		{
			get{return _sAccountNo;}
			set{_sAccountNo = value;}
		}		

		private string _sAccountNo;			
		public string sChequeNo
		{
			get{return _sChequeNo;}
			set{_sChequeNo = value;}
		}		

		private string _sChequeNo;			
		public double dChequeAmt
		{
			get{return _dChequeAmt;}
			set{_dChequeAmt = value;}
		}		

		private double _dChequeAmt;			
		/// <summary>
		/// Despite its prefix this is a string, and it is passed on unchanged as a procedure
		/// argument.
		/// </summary>
		public string dtChequeDate
		{
			get{return _dtChequeDate;}
			set{_dtChequeDate = value;}
		}		

		private string _dtChequeDate;			
		public string sBankId
		{
			get{return _sBankId;}
			set{_sBankId = value;}
		}		

		private string _sBankId;			
		public string sDrawnBank
		{
			get{return _sDrawnBank;}
			set{_sDrawnBank = value;}
		}		

		private string _sDrawnBank;			
		public string sPayTo
		{
			get{return _sPayTo;}
			set{_sPayTo = value;}
		}		

		private string _sPayTo;			
		public string sMICRCode
		{
			get{return _sMICRCode;}
			set{_sMICRCode = value;}
		}		

		private string _sMICRCode;			
		public string sEnteredBy
		{
			get{return _sEnteredBy;}
			set{_sEnteredBy = value;}
		}		

		private string _sEnteredBy;			
		public string sGroupId
		{
			get{return _sGroupId;}
			set{_sGroupId = value;}
		}		

		private string _sGroupId;
		public string sTransactionFlag
		{
			get{return _sTransactionFlag;}
			set{_sTransactionFlag = value;}
		}		

		private string _sTransactionFlag;
		public int nFromProductCode
		{
			get{return _nFromProductCode;}
			set{_nFromProductCode = value;}
		}		

		private int _nFromProductCode;
		public int nToProductCode
		{
			get{return _nToProductCode;}
			set{_nToProductCode = value;}
		}		

		private int _nToProductCode;
		public string sUserId
		{
			get{return _sUserId;}
			set{_sUserId = value;}
		}		

		private string _sUserId;	
		public string sAdminId
		{
			get{return _sAdminId;}
			set{_sAdminId = value;}
		}
	
		private string _sAdminId;
		private string _sRetailOnly;
		public string sRetailOnly
		{
			get{return _sRetailOnly;}
			set{_sRetailOnly = value;}
		}	

		private string _sActiveOnly;
		public string sActiveOnly
		{
			get{return _sActiveOnly;}
			set{_sActiveOnly = value;}
		}		
		private int _nValue;
		public int nValue
		{
			get{return _nValue;}
			set{_nValue = value;}
		}		

		private string _sOption;
		public string sOption
		{
			get{return _sOption;}
			set{_sOption = value;}
		}		

		private string _dtFromDate;
		public string dtFromDate
		{
			get{return _dtFromDate;}
			set{_dtFromDate = value;}
		}		

		private string _dtToDate;
		public string dtToDate
		{
			get{return _dtToDate;}
			set{_dtToDate = value;}
		}	
		#endregion
		/// <summary>
		/// This method is used to Insert Check Payment Details
		/// </summary>
		public GenericResponse InsertCheckPaymentDetails1()
		{
			// Inserts only the cheque row on PG. It uses no transaction and makes no fund
			// requests, and it passes _nProductCode and the untrimmed fields by position.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbPG = DatabaseFactory.CreateDatabase(strPGConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						
			
				string res = string.Empty;
				// The procedure's returned value decides the outcome: "0" gives success with WA3,
				// and "1" gives failure code 1 with WA46. The cast requires that value to be a
				// string or null. Null, or any other string, matches neither branch, so the
				// response keeps its default status and gets no message.
				res = (string)dbPG.ExecuteScalar("stp_InsertCheckPaymentDetails",
					_nProductCode,
					_sUserId,
					_sTxnRefNo,
					_sAccountNo,
					_sChequeNo,
					_dChequeAmt,
					_dtChequeDate,
					_sBankId,
					_sDrawnBank,
					_sPayTo,
					_sMICRCode,
					_sEnteredBy,
					_sGroupId);

				if(res =="0")
				{
					ResponseObj.ResponseStatus = true;	
					ResponseObj.ResponseCode = 0;
					ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
				}
				else if(res =="1")
				{
					ResponseObj.ResponseStatus = false;	
					ResponseObj.ResponseCode = 1;
					ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA46"));
				}
			return ResponseObj;

		}

		/// <summary>
		/// This method is used to Insert Check Payment Details
		/// </summary>
		public GenericResponse InsertCheckPaymentDetails(bool bOdinUser)
		{
            #region --Variables
            string strSQLQuery="";
            #endregion 

			#region --Working Objects
			GenericResponse ResponseObj = new GenericResponse();
			
			// The ODIN connection object is created on every call but opened only when bOdinUser
			// is true; otherwise the finally block just disposes it unopened.
			SqlConnection SqlConn = new SqlConnection();

			SqlCommand SqlCmd = new SqlCommand();
			SqlTransaction SqlTransAct = default(SqlTransaction);

			// Opening ODIN and beginning its transaction happen before the try. A failure here
			// therefore leaves the method as an exception rather than as a failure response, and
			// nothing has been written yet.
			if(bOdinUser)
			{
                SqlConn.ConnectionString = strODINConn;
                SqlConn.Open();
                SqlTransAct = SqlConn.BeginTransaction();
				SqlCmd.Connection = SqlConn;		
				// A timeout of zero lets the command run with no time limit; the PG command below
				// is set the same way.
				SqlCmd.CommandTimeout = 0;
				SqlCmd.Transaction = SqlTransAct;
			}

			SqlConnection SqlConnPG = new SqlConnection();

			SqlCommand SqlCmdPG = new SqlCommand();
			SqlTransaction SqlTransPG = default(SqlTransaction);

			#endregion

			try
			{
				// The PG connection opens inside the try, so a failure there still rolls back
				// and closes the ODIN transaction.
				SqlConnPG.ConnectionString = strPGConn;	
				SqlConnPG.Open();
				SqlTransPG = SqlConnPG.BeginTransaction();
				SqlCmdPG.Connection = SqlConnPG;		
				SqlCmdPG.CommandTimeout = 0;
				SqlCmdPG.Transaction = SqlTransPG;

				object[] arrValues;

				// Step one is the withdrawal request, run on PG and then, with the same text and
				// values, on ODIN. Neither side is committed until all steps finish, so a later
				// failure rolls both back.
				strSQLQuery =   " Exec stp_PGInsertFundWithdrawalRequest @p0, @p1, @p2, @p3, @p4, @p5, @p6";
				// _sUserId is trimmed here, so a null user id throws NullReferenceException, which
				// the catch turns into a rollback and the error response. The same holds for every
				// field trimmed in step three.
				arrValues = new object[]{ _nFromProductCode, _nToProductCode, _sUserId.Trim(), _dChequeAmt, _sTxnRefNo, _sEnteredBy, _sGroupId };

				SetCommandParameters(SqlCmdPG, strSQLQuery, arrValues);
				SqlCmdPG.ExecuteNonQuery();
				if(bOdinUser)
				{
					SetCommandParameters(SqlCmd, strSQLQuery, arrValues);
					SqlCmd.ExecuteNonQuery();
				}


				// Step two is the allocation request, again on both databases. The fifth procedure
				// argument is the literal 'PG' and the product is _nFromProductCode, where
				// InsertFundAllocationRequest passes _sTransactionFlag and _nProductCode. The six
				// values therefore bind @p0 to @p5, with 'PG' sitting between @p3 and @p4.
				strSQLQuery = " Exec stp_PGInsertFundAllocationRequest @p0, @p1, @p2, @p3, 'PG', @p4, @p5";
				arrValues = new object[]{ _nFromProductCode, _sUserId.Trim(), _dChequeAmt, _sTxnRefNo, _sEnteredBy, _sGroupId };

				SetCommandParameters(SqlCmdPG, strSQLQuery, arrValues);
				SqlCmdPG.ExecuteNonQuery();
				if(bOdinUser)
				{
					SetCommandParameters(SqlCmd, strSQLQuery, arrValues);
					SqlCmd.ExecuteNonQuery();
				}

				// Step three is the cheque row itself, sent only to PG. Thirteen values map in
				// order to @p0 through @p12. _dtChequeDate and _sGroupId are not trimmed, and
				// SetCommandParameters sends either one as an empty string if it is null.
				strSQLQuery = "Exec stp_InsertCheckPaymentDetails @p0, @p1, ";
				strSQLQuery += "@p2, @p3, @p4, ";
				strSQLQuery += "@p5, @p6, @p7, ";
				strSQLQuery += "@p8, @p9, @p10, @p11, @p12";
				arrValues = new object[]{ _nFromProductCode, _sUserId.Trim(),
					_sTxnRefNo.Trim(), _sAccountNo.Trim(), _sChequeNo.Trim(),
					_dChequeAmt, _dtChequeDate, _sBankId.Trim(),
					_sDrawnBank.Trim(), _sPayTo.Trim(), _sMICRCode.Trim(), _sEnteredBy.Trim(), _sGroupId };
				SetCommandParameters(SqlCmdPG, strSQLQuery, arrValues);
				SqlCmdPG.ExecuteNonQuery();

				// ODIN commits before PG, and neither commit happens until all three steps have
				// succeeded.
				if(bOdinUser)
					SqlTransAct.Commit();
				
				SqlTransPG.Commit();

				ResponseObj.ResponseStatus = true;
				ResponseObj.Messages.Add("Cheque Payment details inserted successfully for User - " + _sUserId);
			}
			catch (Exception)
			{
				// Exceptions from opening PG or from any step land here. SqlTransPG is still null
				// if PG failed before its transaction began, hence the check. The exception itself
				// is dropped and only the generic message is returned.
				if(bOdinUser)
				{
					SqlTransAct.Rollback();
				}
				if(SqlTransPG != null)
					SqlTransPG.Rollback();
                ResponseObj.ResponseStatus = false;
				ResponseObj.Messages.Add("Error occured, while inserting Cheque Payment details");
			}
			finally
			{
				// Runs on both paths and closes each connection only if it is still open.
				SqlCmd.Dispose();
				if(SqlConn.State != System.Data.ConnectionState.Closed)
					SqlConn.Close();
				SqlConn.Dispose();
				SqlCmdPG.Dispose();
				if(SqlConnPG.State != System.Data.ConnectionState.Closed)
					SqlConnPG.Close();
				SqlConnPG.Dispose();
			}
			return ResponseObj;
		}

		private static void SetCommandParameters(SqlCommand SqlCommandObj, string strQuery, object[] arrValues)
		{
			// Replaces the text and the whole parameter list so one command object can run several
			// statements in turn. Without Clear, the previous statement's parameters would stay
			// attached.
			SqlCommandObj.CommandText = strQuery;
			SqlCommandObj.Parameters.Clear();
			// Names come from array positions, so arrValues[i] binds to @pi in the query text; for
			// example, the withdrawal's seven values become @p0 to @p6. A null value is sent as an
			// empty string.
			for(int i = 0; i < arrValues.Length; i++)
				SqlCommandObj.Parameters.AddWithValue("@p" + i, arrValues[i] ?? string.Empty);
		}

		/// <summary>
		/// This method is used to Get Unique ID
		/// </summary>
		public GenericResponse GetUniqueID()
		{
			// Passes _nValue as the only argument. A null dataset gives failure with WA5, and any
			// other dataset, even an empty one, gives success.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbPG = DatabaseFactory.CreateDatabase(strPGConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();
						
			ResponseObj.ResponseDataset = dbPG.ExecuteDataSet("stp_GetUniqueID",_nValue);
			
			if(ResponseObj.ResponseDataset == null)
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				ResponseObj.ResponseStatus = true;
			}

			return ResponseObj;
		}

		/// <summary>
		/// This method is used to Get Client and Group Id details using the logged in UserId
		/// </summary>
		public GenericResponse GetClientUserDetails()
		{
			// Looks the user up by _sUserId, untrimmed; results are handled as in GetUniqueID.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbPG  = DatabaseFactory.CreateDatabase(strPGConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						
			
			ResponseObj.ResponseDataset = dbPG.ExecuteDataSet("stp_GetUserDetails", _sUserId);
			
			if(ResponseObj.ResponseDataset == null)
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				ResponseObj.ResponseStatus = true;
			}

			return ResponseObj;
		}

		/// <summary>
		/// This method is used to Insert FundWithdrawlRequest
		/// </summary>
		public GenericResponse InsertFundWithdrawlRequest()
		{
			// A single PG withdrawal request outside any transaction. ExecuteNonQuery's
			// affected-row count becomes ResponseCode: above zero is success with WA3, and zero or
			// a negative count is failure with WA47.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbPG  = DatabaseFactory.CreateDatabase(strPGConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						
			
			ResponseObj.ResponseCode = dbPG.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest",               
				_nFromProductCode,
					_nToProductCode,
					_sUserId,
					_dChequeAmt,
					_sTxnRefNo,
					_sEnteredBy,
					_sGroupId);
			
			if(ResponseObj.ResponseCode > 0)
			{
				ResponseObj.ResponseStatus = true;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
			}
			else
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA47"));

			}

			return ResponseObj;
		}

		/// <summary>
		/// This method is used to Insert Fund Allocation Request
		/// </summary>
		public GenericResponse InsertFundAllocationRequest()
		{
			// Same pattern as InsertFundWithdrawlRequest, but the product comes from _nProductCode
			// and the fifth argument comes from _sTransactionFlag.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbPG  = DatabaseFactory.CreateDatabase(strPGConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						
			
			ResponseObj.ResponseCode = dbPG.ExecuteNonQuery("stp_PGInsertFundAllocationRequest",               
				_nProductCode,
				_sUserId,
				_dChequeAmt,
				_sTxnRefNo,
				_sTransactionFlag,
				_sEnteredBy,
				_sGroupId);
			
			if(ResponseObj.ResponseCode > 0)
			{
				ResponseObj.ResponseStatus = true;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
			}
			else
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA47"));

			}

			return ResponseObj;
		}

		/// <summary>
		/// This method is used to Get Active Bank Details
		/// </summary>
		public GenericResponse GetActiveBankDetails()
		{
			// Filters by _sBankId; a null dataset gives failure with WA5.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbPG  = DatabaseFactory.CreateDatabase(strPGConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						
			
			ResponseObj.ResponseDataset = dbPG.ExecuteDataSet("stp_GetActiveBankDetails", _sBankId);
			
			if(ResponseObj.ResponseDataset == null)
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				ResponseObj.ResponseStatus = true;
			}

			return ResponseObj;
		}

		/// <summary>
		/// This method is used to Get PG Product Master
		/// </summary>
		public GenericResponse GetPGProductMaster()
		{
			// _sOption is the only argument; a null dataset gives failure with WA5.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbPG  = DatabaseFactory.CreateDatabase(strPGConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						
			
			ResponseObj.ResponseDataset = dbPG.ExecuteDataSet("stp_PGGetProductMaster", _sOption);
			
			if(ResponseObj.ResponseDataset == null)
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				ResponseObj.ResponseStatus = true;
			}

			return ResponseObj;
		}

		#region -- ODIN DB
		/// <summary>
		/// This method is used to Insert Fund WithdrawlRequest in ODIN DB
		/// </summary>
		public GenericResponse InsertODINFundWithdrawlRequest()
		{
			// Same call and outcome rule as InsertFundWithdrawlRequest, but on ODIN. It shares no
			// transaction with any PG call.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbODIN  = DatabaseFactory.CreateDatabase(strODINConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						
			
			ResponseObj.ResponseCode = dbODIN.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest",               
				_nFromProductCode,
				_nToProductCode,
				_sUserId,
				_dChequeAmt,
				_sTxnRefNo,
				_sEnteredBy,
				_sGroupId);
			
			if(ResponseObj.ResponseCode > 0)
			{
				ResponseObj.ResponseStatus = true;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
			}
			else
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA47"));

			}

			return ResponseObj;
		}

		/// <summary>
		/// This method is used to Insert Fund Allocation Request in ODIN DB
		/// </summary>
		public GenericResponse InsertODINFundAllocationRequest()
		{
			// Same as InsertFundAllocationRequest, but on ODIN and outside any transaction.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbODIN  = DatabaseFactory.CreateDatabase(strODINConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						

			ResponseObj.ResponseCode = dbODIN.ExecuteNonQuery("stp_PGInsertFundAllocationRequest",               
				_nProductCode,
				_sUserId,
				_dChequeAmt,
				_sTxnRefNo,
				_sTransactionFlag,
				_sEnteredBy,
				_sGroupId);
			
			if(ResponseObj.ResponseCode > 0)
			{
				ResponseObj.ResponseStatus = true;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
			}
			else
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA47"));

			}

			return ResponseObj;
		}
		#endregion

		/// <summary>
		/// This method is used to Generate Check Payment Report
		/// </summary>
		public GenericResponse GenerateChequePaymentReport()
		{
			// Passes _sUserId, _sOption, the two date strings and _sGroupId in that order; the
			// date strings go through unchanged.
			GenericResponse ResponseObj = new GenericResponse();
			Database dbPG  = DatabaseFactory.CreateDatabase(strPGConn, true);

			ResponseObj.Messages = new System.Collections.Generic.List<string>();						
			
			ResponseObj.ResponseDataset = dbPG.ExecuteDataSet("stp_PGGetChequePaymentReport",  _sUserId, _sOption, _dtFromDate, _dtToDate, _sGroupId);
			
			if(ResponseObj.ResponseDataset == null)
			{
				ResponseObj.ResponseStatus = false;	
				ResponseObj.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				ResponseObj.ResponseStatus = true;
			}

			return ResponseObj;
		}
	}
}
