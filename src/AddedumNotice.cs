/*
 * Reads and saves notice records and per-user notice status through stored procedures on the web
 * admin connection. A caller fills the instance properties, such as Mode, NoticeID, Status, the
 * user and group ids and the notice text, and then calls one method. Each method opens a Database
 * from the configured connection string and passes those fields as positional procedure arguments.
 * It wraps the result in a GenericResponse with a status flag and a looked-up message. Reads
 * return the DataSet, while saves read a scalar code where no value means success.
 */
using System;

using Microsoft.Practices.EnterpriseLibrary.Data;

using System.Net.Mail;
using LORVETRO.UserBL;
using System.Collections.Generic;

using LORVETRO.GenericBL;
namespace LORVETRO.AdminBL
{
	public class AddedumNotice
	{
		/// <summary>
		/// Sent first to both stp_NoticeMaster and stp_NoticeStatus, and the read and save methods
		/// call these same procedures with it.
		/// </summary>
		private string _strMode = string.Empty;
		private string _strNoticeTitle = string.Empty;
		private string _strNoticeDescription = string.Empty;
		private string _strStatus = string.Empty;
		private string _sGroupID = string.Empty;
		private string _strEnteredBy = string.Empty;
		/// <summary>
		/// Dates are kept and sent as strings with no parsing here, so their format is whatever the
		/// caller supplies.
		/// </summary>
		private string _strFromDate= string.Empty;
		private string _strToDate= string.Empty;
		private string _strUserId= string.Empty;
		/// <summary>
		/// Stays 0 until set. GetNoticeStatus sends 0 in this slot whatever the field holds.
		/// </summary>
		private int _intNoticeID=0;
		private int _intWAUserID=0;
		/// <summary>
		/// These five display options are sent only by SaveNoticeMaster. GetNoticeMaster sends 0 or
		/// empty strings in their slots.
		/// </summary>
		public int ActionOnReject { get; set; }

		public int ShowCheckBox { get; set; }
		public string CheckBoxLabel { get; set; }
		public string LogOffMessage { get; set; }
		public int ShowToAllClients { get; set; }

		#region Properties
		public string Mode
		{
			get { return _strMode; }
			set { _strMode = value; }
		}
		public int NoticeID
		{
			get { return _intNoticeID; }
			set { _intNoticeID = value; }
		}
		public string NoticeTitle
		{
			get { return _strNoticeTitle; }
			set { _strNoticeTitle = value; }
		}
		public string NoticeDescription
		{
			get { return _strNoticeDescription; }
			set { _strNoticeDescription = value; }
		}
		
		public string FromDate
		{
			get { return _strFromDate; }
			set { _strFromDate = value; }
		}
		public string ToDate
		{
			get { return _strToDate; }
			set { _strToDate = value; }
		}
		public string Status
		{
			get { return _strStatus; }
			set { _strStatus = value; }
		}
		public string EnteredBy
		{
			get { return _strEnteredBy; }
			set { _strEnteredBy = value; }
		}
		public int intWAUserID
		{
			get { return _intWAUserID; }
			set { _intWAUserID = value; }
		}

		public string GroupID
		{
			get { return _sGroupID; }
			set { _sGroupID = value; }
		}
		public string UserId
		{
			get { return _strUserId; }
			set { _strUserId = value; }
        }
        #endregion
        /// <summary>
        /// Uses the same procedure as the save, with all thirteen values, but passes empty values for
        /// the description, title, dates, author and display options, so only the mode, id and
        /// status take effect.
        /// </summary>
        public LORVETRO.GenericBL.GenericResponse GetNoticeMaster()
		{
			GenericResponse objresponse= new GenericResponse();



			Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);

			// Values are matched to the procedure's parameters by position, so this list must keep
			// the save's order: mode, description, title, from date, to date, author, id, status,
			// then the five display options.
			objresponse.ResponseDataset=objDB.ExecuteDataSet("stp_NoticeMaster",_strMode,"","","","","",_intNoticeID,_strStatus,0,0,"","",0);
			objresponse.Messages = new List<string>();

			// A null DataSet is the only failure checked and yields status false with the WA5
			// text. Success adds no message.
			if (objresponse.ResponseDataset == null)
			{
				objresponse.ResponseStatus = false;
				objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				objresponse.ResponseStatus = true;
			}
			return objresponse;
		}

		public LORVETRO.GenericBL.GenericResponse SaveNoticeMaster()
		{
			LORVETRO.GenericBL.GenericResponse objresponse= new GenericResponse();
			Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
			objresponse.Messages = new List<string>();
			string strOutput=string.Empty;
            // ExecuteScalar returns the first column of the first row. The procedure must return a
            // string code or no row, because a numeric or DBNull value fails the string cast.
            strOutput = (string)objDB.ExecuteScalar("stp_NoticeMaster", _strMode, _strNoticeDescription, _strNoticeTitle, _strFromDate, _strToDate, _strEnteredBy, _intNoticeID, _strStatus, this.ActionOnReject, this.ShowCheckBox, this.CheckBoxLabel, this.LogOffMessage, this.ShowToAllClients);
			// No returned value means the save went through, giving status true with the WA3 text.
			if(strOutput==null)
			{
				objresponse.ResponseStatus = true;
				objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA3"));

			}
			else
			{
				objresponse.ResponseStatus = false;
                // WA4 is reported with the WA5 text and WA310 with its own text. Any other code
                // leaves status false with an empty message list.
                if (strOutput == "WA4")
                {
                    objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
                }
                else if(strOutput == "WA310")
                {
                    objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA310"));
                }
			}
			return objresponse;
		}
		public LORVETRO.GenericBL.GenericResponse GetNoticeStatus()
		{
			GenericResponse objresponse= new GenericResponse();
			Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
			// The read passes 0 for the notice id, so NoticeID does not affect it. The save below
			// passes the field.
			objresponse.ResponseDataset=objDB.ExecuteDataSet("stp_NoticeStatus",_strMode,_strUserId,_sGroupID,0);
			objresponse.Messages = new List<string>();

			if (objresponse.ResponseDataset == null)
			{
				objresponse.ResponseStatus = false;
				objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				objresponse.ResponseStatus = true;
			}
			return objresponse;
		}
		public LORVETRO.GenericBL.GenericResponse SaveNoticeStatusDetails()
		{
			LORVETRO.GenericBL.GenericResponse objresponse= new GenericResponse();
			Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
			string strOutput=string.Empty;
			// Unlike the master save, every non-null code here is reported with the same WA5 text.
			strOutput=(string)objDB.ExecuteScalar("stp_NoticeStatus",_strMode,_strUserId,_sGroupID,_intNoticeID);
			objresponse.Messages = new List<string>();
			if(strOutput==null)
			{
				objresponse.ResponseStatus = true;
				objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA3"));
			}
			else
			{
				objresponse.ResponseStatus = false;
				objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
			}
			return objresponse;
		}
		public LORVETRO.GenericBL.GenericResponse GetAccepetdNoticeStatus()
		{
			GenericResponse objresponse= new GenericResponse();
			Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
			// Only the user and group ids are sent, here and in GetNoticeAcceptanceDetails, so
			// Mode, NoticeID and Status have no effect on these reads.
			objresponse.ResponseDataset=objDB.ExecuteDataSet("stp_GetAccepetdNoticeStatus",_strUserId,_sGroupID);
			objresponse.Messages = new List<string>();

			if (objresponse.ResponseDataset == null)
			{
				objresponse.ResponseStatus = false;
				objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				objresponse.ResponseStatus = true;
			}
			return objresponse;
		}
		public LORVETRO.GenericBL.GenericResponse GetNoticeAcceptanceDetails()
		{
			GenericResponse objresponse= new GenericResponse();
			Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
			objresponse.ResponseDataset=objDB.ExecuteDataSet("stp_GetNoticeAcceptanceDetails",_strUserId,_sGroupID);
			objresponse.Messages = new List<string>();

			if (objresponse.ResponseDataset == null)
			{
				objresponse.ResponseStatus = false;
				objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				objresponse.ResponseStatus = true;
			}
			return objresponse;
		}
		//For report
		public LORVETRO.GenericBL.GenericResponse GetIndividualNoticeDetails(int intFrmProduct,string strFromDate,string strToDate,string strClientId,string strGroupId,string strSelGroupId,bool bAdminUser,int intType)
		{
			GenericResponse objresponse= new GenericResponse();
			Database objDB = DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
			// NoticeID and Status lead the list, and the report filters follow in argument order.
			// Status must be integer text: an empty or non-numeric value makes Convert.ToInt32
			// throw FormatException before any database call, while a null Status becomes 0.
			objresponse.ResponseDataset=objDB.ExecuteDataSet("stp_GetIndividualNoticeDetails",_intNoticeID,Convert.ToInt32(_strStatus),intFrmProduct,strFromDate,strToDate,strClientId,strGroupId,strSelGroupId,bAdminUser,intType);
			objresponse.Messages = new List<string>();

			if (objresponse.ResponseDataset == null)
			{
				objresponse.ResponseStatus = false;
				objresponse.Messages.Add(LORVETRO.GenericBL.MsgManager.GetMsgCodeValue("WA5"));
			}
			else
			{
				objresponse.ResponseStatus = true;
			}
			return objresponse;

		}
		/// <summary>
		/// Static, so no instance field is read. The parameter named like the NoticeID field is the
		/// only id sent.
		/// </summary>
		public static LORVETRO.GenericBL.GenericResponse GetNoticeClientMapping(int _intNoticeID)
		{
			LORVETRO.GenericBL.GenericResponse objResponse=new LORVETRO.GenericBL.GenericResponse();
			Database objDB=DatabaseFactory.CreateDatabase(LORVETRO.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING,true);
			objResponse.ResponseDataset=objDB.ExecuteDataSet("stp_WAGetNoticeClientMapping",_intNoticeID);

			// Only the status is set here. Messages is left as the new response object holds it.
			if (objResponse.ResponseDataset == null)
			{
				objResponse.ResponseStatus = false;
			}
			else
			{
				objResponse.ResponseStatus = true;
			}
			return objResponse;
		}
	}
}
