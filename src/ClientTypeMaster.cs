/*
 * Reads and saves client-type records through stored procedures, and writes client-to-type rows to
 * a CSV file. Each static method builds a Database from the connection string it receives and
 * returns a GenericResponse. The list lookup and the four-argument detail lookup also put the
 * first table into ResponseObject. The save maps the procedure's status number to a message, and
 * the export writes one line per row of a caller-supplied DataTable.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Net;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL	
{
	/// <summary>
	/// Summary description for ClientTypeMaster.
	/// </summary>
	public class ClientTypeMaster
	{
		public ClientTypeMaster()
		{
		}

		/// <summary>
		/// This method is used to Get ClientType List.
		/// </summary>
		public static GenericResponse GetClientTypeList(string strClientType, string strStatus, string strLoginId, string strGroupId, string strConn)
		{
			#region --Declaration
			GenericResponse objResponse = new GenericResponse();
			Database DBWebnetAdmin = DatabaseFactory.CreateDatabase(strConn, true);
			#endregion

			#region --Business Logic
			try
			{
				// Convert.ToInt32 turns a null status into 0 and throws on non-numeric text. That
				// exception, like any from the procedure, is caught and reported as a null dataset
				// with WA5.
				objResponse.ResponseDataset = DBWebnetAdmin.ExecuteDataSet("stp_WAGetClientTypeList", strClientType, Convert.ToInt32(strStatus));
			}
			catch (Exception)
			{
				objResponse.ResponseDataset = null;
			}
			objResponse.Messages = new System.Collections.Generic.List<string>();
			if (objResponse.ResponseDataset == null)
			{
				objResponse.ResponseStatus = false;	
				objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				objResponse.ResponseStatus = true;
				// This access is outside the try, so a returned dataset with no tables throws to
				// the caller.
				objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
			}

			#endregion

			return objResponse;
		}

		/// <summary>
		/// This method is used to Get ClientType Details.
		/// </summary>
		public static GenericResponse GetClientTypeDetails(string strClientCode, string strClientType, string strStatus, string strMode, string strConn)
		{
			#region --Declaration
			GenericResponse objResponse = new GenericResponse();
			Database DBWebnetAdmin = DatabaseFactory.CreateDatabase(strConn, true);
			#endregion

			#region --Business Logic
			try
			{
				// Same handling as GetClientTypeList, with strMode passed as the fourth argument.
				objResponse.ResponseDataset = DBWebnetAdmin.ExecuteDataSet("stp_WAGetClientDetails", strClientCode, strClientType, Convert.ToInt32(strStatus), strMode);
			}
			catch (Exception)
			{
				objResponse.ResponseDataset = null;
			}
			objResponse.Messages = new System.Collections.Generic.List<string>();
			if (objResponse.ResponseDataset == null)
			{
				objResponse.ResponseStatus = false;	
				objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				objResponse.ResponseStatus = true;
				objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
			}

			#endregion

			return objResponse;
		}
        /// <summary>
        /// Unlike the other lookups, this overload has no try and does not set ResponseObject. The
        /// code is trimmed and upper-cased first, so a null code throws NullReferenceException to
        /// the caller.
        /// </summary>
        public static GenericResponse GetClientTypeDetails(string strClientTypeCode, string strConn)
        {
            #region --Declaration
            GenericResponse objResponse = new GenericResponse();
            Database DBWebnetAdmin = DatabaseFactory.CreateDatabase(strConn, true);
            #endregion

            #region --Business Logic
            objResponse.ResponseDataset = DBWebnetAdmin.ExecuteDataSet("stp_WAGetClientTypeDetails", strClientTypeCode.Trim().ToUpper());
            objResponse.Messages = new System.Collections.Generic.List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
            }

            #endregion

            return objResponse;
        }

		/// <summary>
		/// This method is used to Save or Update ClientType Details.
		/// </summary>
		public static GenericResponse SaveClientTypeDetails(string strClientCode, string strClientType, string strStatus, string strMode, string strConn)
		{
			#region --Declaration
			GenericResponse objResponse = new GenericResponse();
			Database DBWebnetAdmin = DatabaseFactory.CreateDatabase(strConn, true);
			objResponse.Messages = new System.Collections.Generic.List<string>();
			int iStatus = -1;
			#endregion

			#region --Business Logic
			try
			{
                // The first cell of the first table holds the outcome code. A missing table or row
                // throws, and the catch handles it.
                DataSet dsSaveResult = DBWebnetAdmin.ExecuteDataSet("stp_WASaveClientTypeDetails", strClientCode.ToUpper(), strClientType, strStatus, strMode);
                iStatus = Convert.ToInt32(dsSaveResult.Tables[0].Rows[0][0]);
				// Codes 1 through 4 all set ResponseStatus true, including both 'already exists'
				// cases and the mapped-clients case. Callers read ResponseCode, which holds the
				// code, to tell them apart; any other code is a failure.
				if (iStatus == 1)
				{
					objResponse.ResponseStatus = true;
					objResponse.Messages.Add("ClientType Details saved successfully");
				}
				else if (iStatus == 2)
				{
					objResponse.ResponseStatus = true;
					objResponse.Messages.Add("ClientType already exists.");
				}
				else if (iStatus == 3)
				{
					objResponse.ResponseStatus = true;
					objResponse.Messages.Add("Client Code already exists.");
				}
				else if (iStatus == 4)
				{
					// Each value is escaped with Uri.EscapeDataString before it enters the query
					// string, so a code of A&B becomes A%26B. The whole link is then HTML-encoded
					// for the href attribute.
					string strLink = "../NetNetAdmin/Admin/frmClientTypeMasterDetails.aspx?ClientCode=" + Uri.EscapeDataString(strClientCode ?? string.Empty) + "&ClientType=" + Uri.EscapeDataString(strClientType ?? string.Empty) + "&Status=" + Uri.EscapeDataString(strStatus ?? string.Empty) + "&Mode=" + Uri.EscapeDataString(strMode ?? string.Empty);
					objResponse.ResponseStatus = true;
					objResponse.Messages.Add("There are clients mapped to this client type so same cannot be made inactive." + "<br/>" + "<center>" + "<a href=\"" + WebUtility.HtmlEncode(strLink) + "\">Details</a></center>");
				}
				else
				{
					objResponse.ResponseStatus = false;
					objResponse.Messages.Add("Failed to save Client Type Details.");
				}
				objResponse.ResponseCode = iStatus;

			}
			catch (Exception)
			{
				// iStatus is still -1 here if the procedure call or the read of its first cell
				// failed.
				objResponse.ResponseStatus = false;
				objResponse.ResponseCode = iStatus;
				objResponse.Messages.Add("Error occured while saving");
			}
			#endregion

			return objResponse;
		}

		/// <summary>
		/// The table needs the columns sLoginGroupId, sLoginUserId and sClientTypeCode. Each value
		/// is written as its ToString text, joined by commas with no quoting.
		/// </summary>
		public GenericResponse ExportCSVFile(DataTable dtDirectExport, string strFilePath)
		{
			GenericResponse objResponse=new GenericResponse();

			try
			{
				string strFieldSeparater = ",";
				string strGroupId = string.Empty;
				string strClientId = string.Empty;
				string strClientTypeCode = string.Empty;

				// File.CreateText overwrites any existing file at this path.
				// The writer is disposed when this block is left, also on an exception.
				using StreamWriter myFile = File.CreateText(strFilePath);
				myFile.WriteLine ("GroupId" + strFieldSeparater+"ClientId" + strFieldSeparater +"ClientType");
				for(int i=0; i<dtDirectExport.Rows.Count;i++)
				{
					strGroupId =dtDirectExport.Rows[i]["sLoginGroupId"].ToString();
					strClientId =dtDirectExport.Rows[i]["sLoginUserId"].ToString();
					strClientTypeCode = dtDirectExport.Rows[i]["sClientTypeCode"].ToString();
					myFile.WriteLine(strGroupId + strFieldSeparater + strClientId + strFieldSeparater + strClientTypeCode);
				}

				// ResponseStatus is not set in this method, so IPO13 is added whenever a new
				// response's status is false.
				if(!objResponse.ResponseStatus)
					objResponse.Messages.Add(MsgManager.GetMsgCodeValue("IPO13"));
				myFile.Close();

			}
			catch(Exception ex)
			{
				// The error is logged and rethrown, so callers get the exception rather than a
				// response.
				ErrorLog.WriteLog("ClientTypeMaster.cs","ExportCSVFile",GenericConfigManager.EXCEPTION_STACKTRACE_STATUS,ex);				
				throw;
			}
            return objResponse;
        }
    }
}
