/*
 * Administers two-factor authentication through stored procedures: user token details, vendors and
 * their server state, token import, the PTN type, and security question settings. A caller first
 * sets the properties and then calls a method. Each method opens the database from the connection
 * string given to the constructor and passes the matching backing fields to one procedure.
 * UpdateUserTokenDetails also pushes the token state to SSO and Redis when those are switched on,
 * and it appends a note to its message when either update fails. Error handling differs by method:
 * some let exceptions reach the caller, some log them and return null, and some rethrow.
 */
using System;
using System.Collections.Generic;
using LORVETRO.GenericBL;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using LORVETRO.UserBL.Redis;

namespace LORVETRO.AdminBL
{
    public class SecondLevelAuthentication
    {
        /// <summary>
        /// Every method creates its Database from this string, so one instance always works against
        /// one database.
        /// </summary>
        string strConn;
        public SecondLevelAuthentication(string sConn)
        { strConn = sConn; }

        /// <summary>
        /// The backing fields are sent to the procedures by position, so the order of arguments in
        /// each call must match the procedure's parameter order.
        /// </summary>
        private string _sUserId;
        private string _sGroupId;
        private string _sViewAllFlag;
        private string _sConfigDetails;
        private string _sVendorId;
        private string _sTokenId;
        private string _sNewState;
        private string _sAuthStatus;
        private int _nLoginAttempts;
        private int _nTokenState;
        private string _sUpdateAll;
        private int _nLoginLevelStatus;
        private int _nTransactionLevelStatus;

        public string sTokenId
        {
            get { return _sTokenId; }
            set { _sTokenId = value; }
        }
        public string sUserId
        {
            get { return _sUserId; }
            set { _sUserId = value; }
        }
        public string sGroupId
        {
            get { return _sGroupId; }
            set { _sGroupId = value; }
        }
        public string sViewAllFlag
        {
            get { return _sViewAllFlag; }
            set { _sViewAllFlag = value; }
        }
        public string sConfigDetails
        {
            get { return _sConfigDetails; }
            set { _sConfigDetails = value; }
        }
        public string sVendorId
        {
            get { return _sVendorId; }
            set { _sVendorId = value; }
        }
        public string sNewState
        {
            get { return _sNewState; }
            set { _sNewState = value; }
        }
        public string sAuthStatus
        {
            get { return _sAuthStatus; }
            set { _sAuthStatus = value; }
        }
        public int nLoginAttempts
        {
            get { return _nLoginAttempts; }
            set { _nLoginAttempts = value; }
        }
        public int nTokenState
        {
            get { return _nTokenState; }
            set { _nTokenState = value; }
        }
        public int nLoginLevelStatus
        {
            get { return _nLoginLevelStatus; }
            set { _nLoginLevelStatus = value; }
        }
        public int nTransactionLevelStatus
        {
            get { return _nTransactionLevelStatus; }
            set { _nTransactionLevelStatus = value; }
        }
        public string sUpdateAll
        {
            get { return _sUpdateAll; }
            set { _sUpdateAll = value; }
        }

        /// <summary>
        /// For getting User 2FA details
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetUserTokenDetails()
        {
            GenericResponse objResponse = new GenericResponse();
            Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
            // Only the user id, group id and view-all flag are sent. There is no try, so a
            // database error reaches the caller, while a null DataSet gives a false status and the
            // WA5 message.
            objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_GetUserTokenDetails", _sUserId, _sGroupId, _sViewAllFlag);
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;

                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
            }
            return objResponse;
        }

        /// <summary>
        /// For getting vendor list
        /// </summary>
        /// <returns></returns>
        public GenericResponse GetVendorList()
        {
            GenericResponse objResponse = new GenericResponse();
            Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
            // Same pattern as GetUserTokenDetails, with no parameters.
            objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_GetVendorList");
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
            }

            return objResponse;
        }

        /// <summary>
        /// For updating server state
        /// </summary>
        /// <returns></returns>
        public GenericResponse UpdateServerState()
        {
            GenericResponse objResponse = new GenericResponse();
            Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
            // ResponseCode is the affected-row count from ExecuteNonQuery. This is -1 when the
            // procedure turns off row counts.
            objResponse.ResponseCode = oDB.ExecuteNonQuery("stp_UpdateServerState", _sVendorId, _sNewState);
            return objResponse;
        }

        /// <summary>
        /// For updating user 2FA details
        /// </summary>
        /// <returns></returns>
        public GenericResponse UpdateUserTokenDetails()
        {
            GenericResponse objResponse = new GenericResponse();
            Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
            // Ten values are sent in the order the procedure expects, including sUpdateAll.
            objResponse.ResponseCode = oDB.ExecuteNonQuery("stp_UpdateUserTokenDetails", _sUserId, _sGroupId, _sTokenId, _sVendorId, _sAuthStatus, _nLoginAttempts, _nTokenState, _nLoginLevelStatus, _nTransactionLevelStatus, _sUpdateAll);
            // The success message is added whatever the row count is. The SSO and Redis steps
            // below only append to this first message.
            objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA279"));

            if (GenericConfigManager.IS_SSO_ENABLED && GenericConfigManager.IS_SSO_UPDATE_FROM_WEBADMIN)
            {
                SSOUser objSSoUser = new SSOUser(_sUserId, _sGroupId, (DataSet)null);
                // The 2FA flag sent to SSO is "N" when nTokenState is 0 and "Y" for any other
                // value, for example "Y" for 2. A failed SSO call is reported only when the SSO
                // user reports SSOEnabled.
                var res=SSO.Change2FAStatus(_sUserId, objSSoUser.APPId, objSSoUser.InstanceId, nTokenState== 0 ?
                                                    "N" : "Y", GenericConfigManager.SSO_HOST_IP_ADDRESS);
                if (objSSoUser.SSOEnabled && !res.ResponseStatus)
                {
                    objResponse.Messages[0] += " but update failed at SSO server due to "+res.ResponseMessage;
                }

            }

            if (ConfigManager.USER_DATA_IN_REDIS_FLAG == "ON")
            {
                // Redis is updated only when at least one row changed. A count of 0 or -1 is
                // logged as not found in the database instead, and the message is left unchanged.
                if (objResponse.ResponseCode > 0)
                {
                    Newtonsoft.Json.Linq.JObject obj2FADetails = new Newtonsoft.Json.Linq.JObject();
                    // Only the user id, token state and login attempts go to the cache. The other
                    // token fields are not sent.
                    obj2FADetails.Add("UserId", _sUserId);
                    obj2FADetails.Add("TokenState", _nTokenState);
                    obj2FADetails.Add("LoginAttempts", _nLoginAttempts);

                    GenericResponse redis2FAResult = CommonMethod.RedisUpdateUserData("tokenstate", obj2FADetails, _sUserId,
                        "updateUserSecLevAuthData", true);

                    if (!redis2FAResult.ResponseStatus)
                        objResponse.Messages[0] += " but update failed in Redis";
                }
                else
                     ErrorLog.WriteLog("SecondLevelAuthentication.cs", "UpdateUserTokenDetails", string.Format(
                        "Cache Service User: {0} 2FA Update Failed as details not found in Database", _sUserId));
            }

            return objResponse;
        }

        /// <summary>
        /// For updating token status
        /// </summary>
        /// <returns></returns>
        public GenericResponse UpdateTokenState()
        {
            GenericResponse objResponse = new GenericResponse();
            Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
            // Only the DataSet is set here. ResponseStatus and Messages are left at their
            // defaults, as in ImportTokenDetails and UpdatePTNType.
            objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_UpdateTokenState", _sTokenId, _sNewState);
            return objResponse;
        }

        /// <summary>
        /// For import token details
        /// </summary>
        /// <returns></returns>
        public GenericResponse ImportTokenDetails()
        {
            GenericResponse objResponse = new GenericResponse();
            Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
            // The whole import is sent as the single sConfigDetails value.
            objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_ImportTokenDetails", _sConfigDetails);
            return objResponse;
        }

        public GenericResponse GetUserPTNType()
        {
            GenericResponse objResponse = new GenericResponse();
            Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
            // Same null check and WA5 message as GetVendorList.
            objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_GetUserPTNType");
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
            }
            return objResponse;
        }

        public GenericResponse UpdatePTNType(string strPTNTypeId)
        {
            GenericResponse objResponse = new GenericResponse();
            Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
            objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_UpdatePTNType", strPTNTypeId);
            return objResponse;
        }

        public GenericResponse saveQASettings(DataTable questionTable, string userId, string NumberOfQuestionsAllowedToSet, string NumberOfQuestionsAllowedForChallenge, string Disclaimer)
        {
            GenericResponse objResponse = new GenericResponse();

            try
            {
                // Column 0 of questionTable is the question id, column 1 the text and column 2 the
                // status. An empty table still sends "<TwoFAQuestions></TwoFAQuestions>".
                string strXML = "<TwoFAQuestions>";

                for (int i = 0; i < questionTable.Rows.Count; i++)
                {
                    // Double quotes are turned into &quot; before XText escapes the text. XText
                    // then also escapes the '&', so the stored value holds "&amp;quot;" and the
                    // procedure has to account for that.
                    string cdata = questionTable.Rows[i][1].ToString().Replace("\"", "&quot;");

                    // Handles question text that contains double quotes.
                    strXML = strXML + "<question qId =\"" + questionTable.Rows[i][0] + "\" qText =\"" + new System.Xml.Linq.XText(cdata) + "\" qStatus =\"" + questionTable.Rows[i][2] + "\" createdUser =\"" + userId + "\"></question>";

                }
                strXML = strXML + "</TwoFAQuestions>";

                Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
                // The count limits and the disclaimer are sent together with the XML. Any positive
                // affected-row count counts as success.
                int response = oDB.ExecuteNonQuery("stp_WASaveQADetails", NumberOfQuestionsAllowedToSet, NumberOfQuestionsAllowedForChallenge, Disclaimer, strXML);
                if (response > 0)
                {
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                }
            }
            catch (Exception)
            {
                // Errors are rethrown to the caller, as in checkQuestionStatus. The other question
                // methods return null instead.
                throw;
            }
            return objResponse;
        }

        public GenericResponse getUserQuestion()
        {
            try
            {
                GenericResponse objResponse = new GenericResponse();
                Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
                // On error this logs and returns null instead of a response, so callers must check
                // for null.
                objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_WAMasterGetTwoFAQuestions");
                return objResponse;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("SecondLevelAuthentication.cs", "getUserQuestion", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return null;
            }
        }

        public Boolean checkQuestionStatus(int  id)
        {
            try
            {
                Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
                // A null scalar, meaning no row, converts to 0 and gives false. A DBNull makes
                // Convert throw, and that exception is logged and rethrown.
                Object response = oDB.ExecuteScalar("stp_WAMasterCheckUsedTwoFAQuestion", id);
                if (Convert.ToInt32(response) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                // A database error is rethrown, not given as false ("not used").
                ErrorLog.WriteLog("SecondLevelAuthentication.cs", "checkQuestionStatus", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                throw;
            }
        }

        /// <summary>
        /// Saves only the counts and the disclaimer, without questions. On error it returns null
        /// without logging.
        /// </summary>
        public GenericResponse SaveQASettings(string NumberOfQuestionsAllowedToSet, string NumberOfQuestionsAllowedForChallenge, string Disclaimer)
        {
            GenericResponse objResponse = new GenericResponse();

            try
            {
                Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
                int response = oDB.ExecuteNonQuery("stp_WASaveQASettings", NumberOfQuestionsAllowedToSet, NumberOfQuestionsAllowedForChallenge, Disclaimer);
                if (response > 0)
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
                return null;
            }
            return objResponse;
        }

        public GenericResponse getQASettings()
        {
            GenericResponse objResponse = new GenericResponse();
            try
            {
                Database oDB = DatabaseFactory.CreateDatabase(strConn, true);
                // Like getUserQuestion, this logs and returns null on error. On success,
                // ResponseStatus is not set.
                objResponse.ResponseDataset = oDB.ExecuteDataSet("stp_WAGetQASettings");
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("SecondLevelAuthentication.cs", "getQASettings", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return null;
            }
            return objResponse;
        }
    }

}
