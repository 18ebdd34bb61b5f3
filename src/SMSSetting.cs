/*
 * Holds one set of messaging settings covering an SMS API, SMTP, a serial port, a proxy and a
 * printer, and reads and writes them through stored procedures. The static readers take a
 * connection string on each call. InsertSMSDetails and ChangeSMSAPI instead use the static
 * connection string last stored by the string constructor. Every method shares one static Database
 * that is created on first use; after that it is reused whatever connection string is passed.
 * Methods returning a GenericResponse set ResponseStatus false and add a coded message when a
 * DataSet is null or no row is reported affected.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace LORVETRO.AdminBL
{
    public class SMSSetting
    {
        /// <summary>
        /// Shared by all instances and static methods; whichever method runs first creates it, and
        /// its connection string then holds for the life of the process.
        /// </summary>
        private static Database dbWebAdmin;

        /// <summary>
        /// Being static, each call to the string constructor replaces the value every instance
        /// reads. It starts empty.
        /// </summary>
        private static string strConnection=string.Empty;

        /// <summary>
        /// The instance fields below are sent to the save procedure only; nothing in this class
        /// fills them from the database.
        /// </summary>
        private string strSMSAPI;
        private int intProductId;

        private string strQueuePath;
        private string strAPIUrl;
        private string strContentType;
        private string strLogin;
        private string strGroupId;
        private string strPassword;
        private string strSender;
        private string strMethod;
        private string strClientId;
        private string strOperator;
        private int iCreditBalance;
        private string strCDMAHeader;
        private int iDefault;
        private string strCOMPort;
        private string strParity;
        private string strBitsPSec;
        private string strDataBits;
        private string strDelay;
        /// <summary>
        /// Passed as a char straight to the save procedure; no value is checked here.
        /// </summary>
        private char cProxyEnabled;
        private string strproxyIP;
        private string strproxyPort;
        private string strproxyUserId;
        private string strproxyPassword;

        private string strSmtpHost;
        private string strSmtpPort;
        private string strSmtpUid;
        private string strSmtpPwd;
        private string strSmtpSSL;
        private string strSmtpIIS;
        private string strPrinter;

        /// <summary>
        /// Sets only the static connection string. The settings fields stay null or zero until
        /// their properties are assigned.
        /// </summary>
        public SMSSetting(string strConnString)
        {
            strConnection = strConnString;
        }

        public string SMSAPI
        {
            get { return strSMSAPI; }
            set { strSMSAPI = value; }
        }
        public int ProductId
        {
            get { return intProductId; }
            set { intProductId = value; }
        }
        public int IDefault
        {
            get { return iDefault; }
            set { iDefault = value; }
        }
        public string QueuePath
        {
            get { return strQueuePath; }
            set { strQueuePath = value; }
        }
        public string APIUrl
        {
            get { return strAPIUrl; }
            set { strAPIUrl = value; }
        }
        public string ContentType
        {
            get { return strContentType; }
            set { strContentType = value; }
        }
        public string Login
        {
            get { return strLogin; }
            set { strLogin = value; }
        }
        public string Password
        {
            get { return strPassword; }
            set { strPassword = value; }
        }
        public string Sender
        {
            get { return strSender; }
            set { strSender = value; }
        }
        public string Method
        {
            get { return strMethod; }
            set { strMethod = value; }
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
        public string Operator
        {
            get { return strOperator; }
            set { strOperator = value; }
        }
        public int CreditBalance
        {
            get { return iCreditBalance; }
            set { iCreditBalance = value; }
        }
        public string StrCDMAHeader
        {
            get { return strCDMAHeader; }
            set { strCDMAHeader = value; }
        }
        public string COMPort
        {
            get { return strCOMPort; }
            set { strCOMPort = value; }
        }
        public string Parity
        {
            get { return strParity; }
            set { strParity = value; }
        }
        public string BitsPSec
        {
            get { return strBitsPSec; }
            set { strBitsPSec = value; }
        }
        public string DataBits
        {
            get { return strDataBits; }
            set { strDataBits = value; }
        }
        public string Delay
        {
            get { return strDelay; }
            set { strDelay = value; }
        }
        public string SmtpHost
        {
            get { return strSmtpHost; }
            set { strSmtpHost = value; }
        }
        public string SmtpPort
        {
            get { return strSmtpPort; }
            set { strSmtpPort = value; }
        }
        public string SmtpUid
        {
            get { return strSmtpUid; }
            set { strSmtpUid = value; }
        }
        public string SmtpPwd
        {
            get { return strSmtpPwd; }
            set { strSmtpPwd = value; }
        }
        public string SmtpSSL
        {
            get { return strSmtpSSL; }
            set { strSmtpSSL = value; }
        }
        public string SmtpIIS
        {
            get { return strSmtpIIS; }
            set { strSmtpIIS = value; }
        }
        public string Printer
        {
            get { return strPrinter; }
            set { strPrinter = value; }
        }
        public char ProxyEnabled
        {
            get { return cProxyEnabled; }
            set { cProxyEnabled = value; }
        }
        public string ProxyIP
        {
            get { return strproxyIP; }
            set { strproxyIP = value; }
        }
        public string ProxyPort
        {
            get { return strproxyPort; }
            set { strproxyPort = value; }
        }
        public string ProxyUserId
        {
            get { return strproxyUserId; }
            set { strproxyUserId = value; }
        }
        public string ProxyPassword
        {
            get { return strproxyPassword; }
            set { strproxyPassword = value; }
        }
        /// <summary>
        /// Leaves strConnection as it is, so InsertSMSDetails on such an instance uses whatever
        /// string an earlier constructor call stored, or the initial empty string if none did.
        /// </summary>
        public SMSSetting()
        {
        }
        /// <summary>
        /// Reads the stored settings for one API name and product through stp_WAGetCommDetails. The
        /// DataSet goes back to the caller to unpack; no fields are set from it.
        /// </summary>
        public static GenericResponse GetSMSSettingData(string strWAConnString, string strSMSAPI, int iProductId)
        {
            GenericResponse objResponse = new GenericResponse();
            
            // The connection-string argument matters only when no Database exists yet; later calls
            // ignore it.
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString, true);
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetCommDetails", strSMSAPI, iProductId);
            // Only a null DataSet counts as failure. A DataSet with no rows comes back without a
            // failure message.
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }
        /// <summary>
        /// Saves every field of this instance in one stored-procedure call. Set the properties
        /// first, since unset strings are null and unset ints 0.
        /// </summary>
        public GenericResponse InsertSMSDetails()
        {
            
            int iRow=0;
            GenericResponse objResponse = new GenericResponse();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Enterprise Library matches these values to the procedure's parameters by position.
            // This order must therefore stay in step with stp_WASaveCommSettings; adding or moving
            // one argument shifts every later one. Password is the one value passed through
            // EncryptPassword before it is sent.
            iRow = dbWebAdmin.ExecuteNonQuery("stp_WASaveCommSettings", strAPIUrl,strContentType,strLogin,
                strGroupId,GenericMethods.EncryptPassword(strPassword),strSender,strMethod,strClientId,strOperator,iCreditBalance,
                strQueuePath,strCOMPort, strBitsPSec, strParity, strDelay, strDataBits, strSmtpHost, strSmtpPort,
                strSmtpUid, strSmtpPwd, strSmtpSSL, strSmtpIIS, strPrinter, SMSAPI,StrCDMAHeader,IDefault,intProductId, cProxyEnabled,
                strproxyIP,strproxyPort,strproxyUserId,strproxyPassword);
            // ExecuteNonQuery returns the affected row count. For example, 1 adds the WA3 message
            // and leaves the status unchanged. A result of 0, or -1 when the procedure suppresses
            // row counts, is treated as failure.
            if (iRow > 0)
            {
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }
        /// <summary>
        /// Lists API names through stp_WAGetSMSAPIName, with the same null-DataSet check as the
        /// other readers.
        /// </summary>
        public static GenericResponse GetSMSAPIName(string strWAConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString, true);
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetSMSAPIName");
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }
        /// <summary>
        /// Sends the given API name to stp_WASMSAPIChange. It relies on the static connection
        /// string, so if no Database exists yet, a string constructor call must have come first. It
        /// returns nothing to the caller.
        /// </summary>
        public static void ChangeSMSAPI(string strSMSAPI) 
        {
            int iRow = 0;
            GenericResponse objResponse = new GenericResponse();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);
            // Same row-count test as InsertSMSDetails: a count above 0 adds WA3, anything else
            // sets the status false.
            iRow = dbWebAdmin.ExecuteNonQuery("stp_WASMSAPIChange",strSMSAPI);
            if (iRow > 0)
            {
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }

        }
        /// <summary>
        /// Fetches the default API for a product id through stp_WAGetDefaultSMSAPI. The first
        /// caller's connection string is used if the shared Database already exists.
        /// </summary>
        public static  GenericResponse GetDefaultSMSAPIName(string strWAConnString,int productID)
        {
            GenericResponse objResponse = new GenericResponse();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString, true);
            // The product id is the only parameter, passed by position like the other calls.
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetDefaultSMSAPI", productID);
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }
    }
}
