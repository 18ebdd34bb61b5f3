/*
 * Resets a web-admin user's password through steps a caller can combine. The caller sets UserId,
 * then GetUserdetailsForResetPWD loads the user's group, names and e-mail into the instance.
 * SubmitResetPWD stores an already encrypted new password for the same UserId, records
 * LastModifiedBy, and reuses the database object that the lookup created. GetDefaultPassword
 * stands apart and returns the decrypted default password.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public class ResetPWD
    {
        /// <summary>
        /// Created by the lookup and reused by SubmitResetPWD; it is null until either of them
        /// runs.
        /// </summary>
        private Database dbWebAdmin;

        private string strUserId;
        private string strGroupId;
        private string strFirstName;
        private string strLastName;
        private string strEmail;
        private string strLastModifiedBy;
        private string strConnection = string.Empty;

        public ResetPWD(string strConnString)
        {
            strConnection = strConnString;
        }

        public string UserId
        {
            set { strUserId = value; }
            get { return strUserId; }
        }

        public string GroupId
        {
            set { strGroupId = value; }
            get { return strGroupId; }
        }

        public string FirstName
        {
            set { strFirstName = value; }
            get { return strFirstName; }
        }

        public string LastName
        {
            set { strLastName = value; }
            get { return strLastName; }
        }

        public string Email
        {
            set { strEmail = value; }
            get { return strEmail; }
        }

        public string LastModifiedBy
        {
            set { strLastModifiedBy = value; }
            get { return strLastModifiedBy; }
        }

        public GenericResponse GetUserdetailsForResetPWD()
        {
            GenericResponse objGenResp = new GenericResponse();
            objGenResp.Messages = new List<string>();

            dbWebAdmin = DatabaseFactory.CreateDatabase(this.strConnection, true);
            // Only strUserId is passed, so UserId must be set before this call.
            objGenResp.ResponseDataset = dbWebAdmin.ExecuteDataSet
                                        (
                                              "stp_GetUserDetailsforResetPwd",
                                              new object[] { this.strUserId }
                                        );

            if (objGenResp.ResponseDataset != null)
                objGenResp.ResponseStatus = true;

            else
            {
                objGenResp.ResponseStatus = false;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }

            DataTable dtbl = objGenResp.ResponseDataset.Tables[0];

            // With no matching row, the group, name and e-mail fields keep whatever they held
            // before.
            if (dtbl.Rows.Count > 0)
            {
                // Values are trimmed, so padded columns come back without trailing spaces.
                strGroupId = dtbl.Rows[0]["sGroupId"].ToString().Trim();
                strFirstName = dtbl.Rows[0]["sFName"].ToString().Trim();
                strLastName = dtbl.Rows[0]["sLName"].ToString().Trim();
                strEmail = dtbl.Rows[0]["sEmail"].ToString().Trim();
            }

            return objGenResp;
        }

        public GenericResponse SubmitResetPWD(string strNewEncryptedPWD)
        {
            GenericResponse objGenResp = new GenericResponse();
            String spOutput = string.Empty;
            objGenResp.Messages = new List<string>();

            // Lets SubmitResetPWD run without a prior lookup.
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(this.strConnection, true);

            // The cast to string throws InvalidCastException if the procedure returns a non-string
            // scalar; a null result is allowed and counts as failure.
            spOutput = (string)dbWebAdmin.ExecuteScalar("stp_ResetPassword",
                     new object[] { this.strUserId, strNewEncryptedPWD, this.strLastModifiedBy, "" });
            // Only "1" is success; any other result returns WA5.
            if (spOutput == "1")
            {
                objGenResp.ResponseStatus = true;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }

            else
            {
                objGenResp.ResponseStatus = false;
                objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }

            return objGenResp;
        }

        /// <summary>
        /// Returns the decrypted default password. An empty or null result (no default password) is
        /// returned as it is.
        /// </summary>
        public string GetDefaultPassword()
        {
            GenericResponse objGenResp = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(this.strConnection, true);
            objGenResp.Messages = new List<string>();

            string sPassword = (string)db.ExecuteScalar("stp_GetDefaultPassword");

            if (!string.IsNullOrEmpty(sPassword))
                objGenResp.ResponseStatus = true;
            else
            {
                objGenResp.ResponseStatus = false;
            }

            // A password made only of spaces skips decryption and is returned unchanged.
            if (objGenResp.ResponseStatus)
                if (sPassword.Trim() != "")
                    sPassword = GenericMethods.DecryptPassword(sPassword);

            return sPassword;
        }

    }
}
