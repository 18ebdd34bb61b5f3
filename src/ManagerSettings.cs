/*
 * Reads, saves and deletes manager connection settings through stored procedures. Each instance
 * carries one manager's values, keyed by the ManagerIP given to the constructor. Every method
 * shares the static dbWebAdmin, which is created by whichever call runs first using that call's
 * connection string; later calls reuse it even if they pass a different string. No method catches
 * exceptions. Only a successful save sets ResponseStatus to true; the other success paths leave it
 * as GenericResponse sets it.
 */
using System;
using System.Data.SqlClient;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
    public class ManagerSettings
    {
        /// <summary>
        /// Static, so all instances and the static GetManagerSettings share one Database object.
        /// </summary>
        private static Database dbWebAdmin = null;
        public string ManagerIP { get; set; }
        public string MappedManagerIP { get; set; }
        public string Port { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
        public string DBIP { get; set; }
        public string DBName { get; set; }
        public string DBLoginId { get; set; }
        public string DBPassword { get; set; }
        public string DealerId { get; set; }
        public string GroupId { get; set; }
        public string Password { get; set; }
        public string Newpassword { get; set; }
        public string PasswordChangeFlag { get; set; }
        public string ReconnectAttempt { get; set; }
        public string ReconnectDelay { get; set; }
        public string KeepAliveDelay { get; set; }
        public string ReadQueuePath { get; set; }
        public string WriteQueuePath { get; set; }
        public string ErrorLogPath { get; set; }
        public string UserType { get; set; }
        public string LoginCode { get; set; }
        public string KeepAlive { get; set; }
        public string PGMessageCode { get; set; }
        public string EncryptionKey1 { get; set; }
        public string EncryptionKey3 { get; set; }
        public string OrdRespQueuePath { get; set; }
        public bool UpdatePwd { get; set; }
        public string Mode { get; set; }
        public string AppId { get; set; }
        public string InstanceId { get; set; }
        public bool SSOEnabledFlag { get; set; }
        /// <summary>
        /// ManagerIP is the key that GetManagerDetails, SaveManagerDetails and
        /// DeleteOdinManagerDetails send to their procedures.
        /// </summary>
        public ManagerSettings(string strMgrIP)
        {
            ManagerIP = strMgrIP;
        }
        public static GenericResponse GetManagerSettings(string strWAConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString);

            // An empty string is passed as the manager IP argument, where GetManagerDetails passes
            // ManagerIP.
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetOdinManagerSettings", string.Empty);
            if (objResponse.ResponseDataset == null)
                objResponse.ResponseStatus = false;

            return objResponse;
        }
        public GenericResponse GetManagerDetails(string strWAConnString)
        {
            GenericResponse objResponse = new GenericResponse();

            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString);

            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetOdinManagerSettings", ManagerIP);
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }

        //Save Manager details
        public GenericResponse SaveManagerDetails(string strWAConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            string strRetVal = string.Empty;
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString);
            // All 31 values are passed by position, so their order, with GroupId and
            // WriteQueuePath near the end, must match the procedure's parameter list. The scalar
            // is cast to string, so a result of another type throws.
            strRetVal = (string)dbWebAdmin.ExecuteScalar("stp_SaveOdinManagerSettings", ManagerIP, MappedManagerIP, Port, Version, Status, DBIP, DBName, DBLoginId, DBPassword,
                                                                                DealerId, Password, Newpassword, PasswordChangeFlag, ReconnectAttempt, ReconnectDelay, KeepAliveDelay,
                                                                                ReadQueuePath, ErrorLogPath, UserType, LoginCode, KeepAlive, this.PGMessageCode, this.EncryptionKey1,
                                                                                this.EncryptionKey3, this.OrdRespQueuePath, GroupId, WriteQueuePath, Mode, AppId, InstanceId,SSOEnabledFlag);

            // "0" means saved (WA3, code 0) and "2" means rejected (WA98, code 2). Any other
            // value, including null, returns the response untouched.
            if (strRetVal == "0")
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
                objResponse.ResponseCode = 0;
            }
            if (strRetVal == "2")
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA98"));
                objResponse.ResponseCode = 2;
            }
            return objResponse;

        }

        //Delete Manager Details
        public GenericResponse DeleteOdinManagerDetails(string strWAConnString)
        {
            GenericResponse objResponse = new GenericResponse();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString);

            // ResponseCode holds the affected row count, so deleting one manager row gives 1 and
            // the WA2 message, while 0 or less sets status false with WA1. A procedure that turns
            // row counting off makes ExecuteNonQuery return -1, which lands in the failure branch.
            objResponse.ResponseCode = dbWebAdmin.ExecuteNonQuery("stp_DeleteOdinManagerSettings", ManagerIP);

            if (objResponse.ResponseCode > 0)
            {
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA2"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA1"));
            }

            return objResponse;
        }
    }
}
