/*
 * Holds password-policy and session values and moves them to and from the database through two
 * stored procedures, using a connection string given at construction. Callers fill the properties
 * and then call SetUseSettings, which sends the private field values. GetUseSettings ignores those
 * values and returns the stored settings as a DataSet. Each call builds a new Database, so an
 * instance keeps only the connection string and the values set on it.
 */
using System.Collections.Generic;

namespace LORVETRO.AdminBL
{
    using System.Data.SqlClient;
    using System.Web.UI.WebControls;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    using LORVETRO.GenericBL;

    public class UserSettings
    {

        private string strConn;
        private char _cMode;
        private int _nMaxDaysAllowedForPasswordExpiry;
        private int _nDaysForPwdExpiryWarning;
        private int _nMaxFailedAttemptAllowed;
        private int _nNoOfLastPasswordsNotAllowToSet;
        private int _nUserKeepAliveTime;
        /// <summary>
        /// Recorded with the settings as the last argument of stp_SetUserSettings.
        /// </summary>
        private string _sEnteredBy;

        /// <summary>
        /// Only the connection string is set here. The int settings start at 0 and sEnteredBy at
        /// null, and SetUseSettings sends those values unchanged if the properties were never
        /// assigned.
        /// </summary>
        public UserSettings(string sConn)
        {
            strConn = sConn;
        }
        public char cMOde
        {
            get { return _cMode; }
            set { _cMode = value; }
        }
        public int nMaxDaysAllowedForPasswordExpiry
        {
            get { return _nMaxDaysAllowedForPasswordExpiry; }
            set { _nMaxDaysAllowedForPasswordExpiry = value; }
        }
        public int nDaysForPwdExpiryWarning
        {
            get { return _nDaysForPwdExpiryWarning; }
            set { _nDaysForPwdExpiryWarning = value; }
        }
        public int nMaxFailedAttemptAllowed
        {
            get { return _nMaxFailedAttemptAllowed; }
            set { _nMaxFailedAttemptAllowed = value; }
        }
        public int nNoOfLastPasswordsNotAllowToSet
        {
            get { return _nNoOfLastPasswordsNotAllowToSet; }
            set { _nNoOfLastPasswordsNotAllowToSet = value; }
        }
        public int nUserKeepAliveTime
        {
            get { return _nUserKeepAliveTime; }
            set { _nUserKeepAliveTime = value; }
        }
        public string sEnteredBy
        {
            get { return _sEnteredBy; }
            set { _sEnteredBy = value; }
        }

        /// <summary>
        /// A null DataSet gives false and a WA5 message. Any returned DataSet, even one with no
        /// rows, gives true and an empty Messages list.
        /// </summary>
        public GenericResponse GetUseSettings()
        {
            GenericResponse response = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn, true);

            response.ResponseDataset = db.ExecuteDataSet("stp_GetUserSettings");

            response.Messages = new System.Collections.Generic.List<string>();
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));

            }
            else
            {
                response.ResponseStatus = true;
            }
            return response;
        }

        /// <summary>
        /// The six values are passed positionally and must stay in the order of the procedure's
        /// parameters. ResponseCode receives the rows-affected count from ExecuteNonQuery rather
        /// than a message code, so a caller sees, for example, 1 after a single-row update.
        /// </summary>
        public GenericResponse SetUseSettings()
        {
            GenericResponse response = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn, true);

            response.ResponseCode = db.ExecuteNonQuery("stp_SetUserSettings",
                                                        _nMaxDaysAllowedForPasswordExpiry,
                                                        _nDaysForPwdExpiryWarning,
                                                        _nMaxFailedAttemptAllowed,
                                                        _nNoOfLastPasswordsNotAllowToSet,
                                                        _nUserKeepAliveTime,
                                                        _sEnteredBy);

            response.Messages = new System.Collections.Generic.List<string>();
            // Zero rows affected counts as failure (WA49). Any positive count is success (WA48). A
            // count of -1, which SQL Server returns when the procedure uses SET NOCOUNT ON, also
            // lands on failure.
            if (response.ResponseCode > 0)
            {
                response.ResponseStatus = true;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA48"));
            }
            else
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA49"));
            }
            return response;
        }



    }
}
