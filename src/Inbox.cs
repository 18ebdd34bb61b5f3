/*
 * Holds one admin inbox message and its counters, and reads and writes inbox data through stored
 * procedures on the connection string passed to the constructor. GetAdminMailDetails fills the
 * instance fields from the first returned row and counts the unread rows. ReplyMails then sends
 * those fields back as a new mail, together with ClientId, GroupId, AdminUserId and AdminGroupId,
 * which the caller must set because the load does not fill them. The two mail methods share one
 * lazily created Database in dbWebAdmin, while the sub-category and subject methods create a new
 * one on each call. No method catches exceptions, so database errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
    public class Inbox
    {
        private int nID;
        private string strClientId;
        private string strGroupId;
        private string strClientName;
        private string strAdminName;
        private string strAdminUserId;
        private string strAdminGroupId;
        private string strSubCategory;
        private string strSubCategoryName;
        private string strRefNo;
        private DateTime dtSentDate;
        private string strContent;
        private bool bReadStatus;
        private bool bReplyStatus;
        private string strConnection = string.Empty;
        /// <summary>
        /// Created on first use by GetAdminMailDetails or ReplyMails and then reused for the life
        /// of the instance.
        /// </summary>
        private Database dbWebAdmin = null;
        /// <summary>
        /// Both counters are rewritten only when GetAdminMailDetails gets at least one row; an
        /// empty result leaves the earlier values in place.
        /// </summary>
        private int iTotalRowCount = 0;
        private int iUnReadCount = 0;

        public Inbox(string strConnString)
        {
            strConnection = strConnString;
        }
        public int MsgID
        {
            get { return nID; }
            set { nID = value; }
        }

        public string ClientId
        {
            get { return strClientId; }
            set { strClientId = value; }
        }

        public string GroupId
        {
            get { return strGroupId; }
            set { strGroupId = value; }
        }

        public string ClientName
        {
            get { return strClientName; }
            set { strClientName = value; }
        }
        public string AdminName
        {
            get { return strAdminName; }
            set { strAdminName = value; }
        }
        public string AdminUserId
        {
            get { return strAdminUserId; }
            set { strAdminUserId = value; }
        }
        public string AdminGroupId
        {
            get { return strAdminGroupId; }
            set { strAdminGroupId = value; }
        }
        public string SubCategory
        {
            get { return strSubCategory; }
            set { strSubCategory = value; }
        }
        public string SubCategoryName
        {
            get { return strSubCategoryName; }
            set { strSubCategoryName = value; }
        }
        public string RefNo
        {
            get { return strRefNo; }
            set { strRefNo = value; }
        }
        public DateTime SentDate
        {
            get { return dtSentDate; }
            set { dtSentDate = value; }
        }
        public string Content
        {
            get { return strContent; }
            set { strContent = value; }
        }
        public bool ReadStatus
        {
            get { return bReadStatus; }
            set { bReadStatus = value; }
        }
        public bool ReplyStatus
        {
            get { return bReplyStatus; }
            set { bReplyStatus = value; }
        }
        public int TotalRowCount
        {
            get { return iTotalRowCount; }
            set { iTotalRowCount = value; }
        }
        public int UnReadCount
        {
            get { return iUnReadCount; }
            set { iUnReadCount = value; }
        }

        /// <summary>
        /// Status reflects only whether a DataSet came back; Messages stays empty.
        /// </summary>
        public GenericResponse GetSubjectMaster()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            var db = DatabaseFactory.CreateDatabase(strConnection);
            objResponse.ResponseDataset = db.ExecuteDataSet("stp_WAGetSubCatogeryMasterDetails");
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// The name comes from the SubCategoryName property, so set it before calling; the argument
        /// supplies the sub-category value.
        /// </summary>
        public GenericResponse InsertUpdateSubCategory(string sSubCategory)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            var db = DatabaseFactory.CreateDatabase(strConnection);

            object objVal = db.ExecuteScalar("stp_WAInsertSubCatogeryDetails", sSubCategory, strSubCategoryName);

            // The scalar 0 means updated and 1 means inserted, and both count as success. Any
            // other number fails without a message. Convert.ToInt32 turns a null scalar into 0, so
            // getting no result at all reads as an update.
            if (Convert.ToInt32(objVal) == 0)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add("Record updated successfully");
            }
            else if (Convert.ToInt32(objVal) == 1)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add("Record inserted successfully");
            }
            else
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// Same null-only check as GetSubjectMaster; no messages are added on either path.
        /// </summary>
        public GenericResponse GetSubjectDetails()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            var db = DatabaseFactory.CreateDatabase(strConnection);
            objResponse.ResponseDataset = db.ExecuteDataSet("stp_WAGetSubjectDetails");
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
            }
            return objResponse;
        }

        /// <summary>
        /// All nine arguments go to the procedure by position and must follow its parameter order.
        /// </summary>
        public GenericResponse GetAdminMailDetails(int nId, string sClientId, string sGroupId, string sFlag, string sMemberId, string strClientGroupId, string sFromdate, string sToDate, string sSubCategoryId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetAdminMailDetails", nId, sClientId, sGroupId, sFlag, sMemberId, strClientGroupId, sFromdate, sToDate, sSubCategoryId);
            // A result that has a table but no rows still sets status true, and it leaves every
            // field and counter from the previous load unchanged.
            if (objResponse.ResponseDataset.Tables.Count > 0)
            {
                DataTable dt = objResponse.ResponseDataset.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    iTotalRowCount = dt.Rows.Count;
                    // Only the first row fills the message fields; later rows affect only the
                    // counts.
                    nID = Convert.ToInt32(dt.Rows[0]["nID"]);
                    strSubCategoryName = Convert.ToString(dt.Rows[0]["sSubCategoryName"]);
                    strClientName = Convert.ToString(dt.Rows[0]["sClientName"]);
                    // Convert.ToString gives an empty string for DBNull, so a missing date keeps
                    // the previous SentDate instead of throwing.
                    if (Convert.ToString(dt.Rows[0]["dtSentDate"]) != "")
                        dtSentDate = Convert.ToDateTime(dt.Rows[0]["dtSentDate"]);
                    bReadStatus = Convert.ToBoolean(dt.Rows[0]["nReadStatus"]);
                    bReplyStatus = Convert.ToBoolean(dt.Rows[0]["nReplyStatus"]);
                    strContent = Convert.ToString(dt.Rows[0]["sContent"]);
                    strRefNo = Convert.ToString(dt.Rows[0]["sRefNo"]);
                    strSubCategory = Convert.ToString(dt.Rows[0]["nSubCategoryId"]);
                    strAdminName = Convert.ToString(dt.Rows[0]["sAdminName"]);
                    iUnReadCount = 0;
                    // A row counts as unread only when both its read and reply flags are false.
                    // Example: rows with flags (false,false), (true,false) and (false,true) give
                    // TotalRowCount 3 and UnReadCount 1.
                    for (int i = 0; i < iTotalRowCount; i++)
                    {
                        if (!Convert.ToBoolean(dt.Rows[i]["nReadStatus"]) && !Convert.ToBoolean(dt.Rows[i]["nReplyStatus"]))
                        {
                            iUnReadCount = iUnReadCount + 1;
                        }
                    }
                }
                objResponse.ResponseStatus = true;
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add("No Mails");
            }
            return objResponse;

        }

        public GenericResponse ReplyMails()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection);
            // Sends the fields loaded by GetAdminMailDetails, together with the admin ids set by
            // the caller. The two zeros are passed as the read and reply flags. The scalar result
            // is the new mail's id; without one the reply failed.
            object objVal = dbWebAdmin.ExecuteScalar("stp_WAInsertAdminMail", nID, strAdminUserId, strAdminGroupId, strClientId, strGroupId, strClientName, strAdminName, strSubCategory, strRefNo, 0, 0, strContent);
            // Convert.ToInt32 maps a null scalar to 0, which is reported as a failure.
            objResponse.ResponseStatus = Convert.ToInt32(objVal) > 0;

            return objResponse;
        }



    }
}
