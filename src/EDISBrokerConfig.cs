/*
 * Loads and saves EDIS broker configuration rows. All instances and the static method share one
 * Database held in a static field. It is created on first use from whichever connection string
 * arrives first, and strings passed later are ignored. A caller fills the broker properties on an
 * instance, then calls SaveEDISBrokerConfigDetails. That method sends them to a stored procedure
 * and turns its text result into a status, message and code.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Description				:			This class has the methods related to EDIS Broker Configuration
    /// </summary>
    public class EDISBrokerConfig
    {

        /// <summary>
        /// Sets only DPID; the other properties stay null until assigned.
        /// </summary>
        public EDISBrokerConfig(string strDPID)
        {
            DPID = strDPID;
        }

        #region Get/Save EDIS Broker Master

        /// <summary>
        /// Description				:			This method retrieves the Broker Config List
        /// </summary>
        public static GenericResponse GetEDISBrokerConfigConn(string strWAConnString)
        {
            GenericResponse response = new GenericResponse();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString, true);
            // Plain SQL text that returns every column of every row. Success leaves ResponseStatus
            // unset and adds no message.
            response.ResponseDataset = dbWebAdmin.ExecuteDataSet(CommandType.Text, "select * from tbl_EDISBrokerConfig");

            if (response.ResponseDataset == null)
                response.ResponseStatus = false;
            return response;
        }

        /// <summary>
        /// Description				:			This method retrieves the Broker Config using DPID
        /// </summary>
        public GenericResponse GetEDISBrokerConfigUsingDPID(string strWAConnString, string strDPID)
        {
            GenericResponse response = new GenericResponse();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString, true);
            // The DP id is trimmed and bound as a parameter rather than joined into the SQL text.
            // The argument is used, not the instance's DPID property.
            DbCommand cmdBrokerConfig = dbWebAdmin.GetSqlStringCommand("select * from tbl_EDISBrokerConfig where sDPId = @DPId");
            dbWebAdmin.AddInParameter(cmdBrokerConfig, "@DPId", DbType.String, strDPID.Trim());
            response.ResponseDataset = dbWebAdmin.ExecuteDataSet(cmdBrokerConfig);
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return response;
        }

        /// <summary>
        /// Description				:			This method Add/Update EDIS Broker configuration
        /// </summary>
        public GenericResponse SaveEDISBrokerConfigDetails(string strWAConnString)
        {
            GenericResponse response = new GenericResponse();
            string result = string.Empty;
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConnString, true);
            // The fourteen properties bind by position to the procedure's parameters, so their
            // order must match it. The scalar is cast to string: null leads to the failure branch
            // below, and a non-string value throws InvalidCastException.
            result = (string)dbWebAdmin.ExecuteScalar("stp_AddUpdateEDISBrokerConfig", this.BrokerName, this.BrokerId, this.ManagerId, this.Depository, this.DPID, this.SuccessURL, this.FailureURL, this.CmbpID, this.Active, this.TradingMemberID, this.Encryptionkey, this.TradingMemberIDBSE, this.TradingMemberIDMSE, this.PreferredExchange);
            if (result == "0")
            {
                response.ResponseStatus = true;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
                response.ResponseCode = 0;
            }
            // The two checks are exclusive. "0" gives WA3 and code 0; any other result, for
            // example "1" or null, gives WA4 and code 2.
            if (result != "0")
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA4"));
                response.ResponseCode = 2;
            }
            return response;
        }


        #endregion

        /// <summary>
        /// Static and set lazily, so it outlives instances and keeps its first connection for as
        /// long as the type stays loaded.
        /// </summary>
        private static Database dbWebAdmin = null;
        public string BrokerName { get; set; }
        public string BrokerId { get; set; }
        public string ManagerId { get; set; }
        public string Depository { get; set; }
        public string DPID { get; set; }
        public string SuccessURL { get; set; }
        public string FailureURL { get; set; }
        public string CmbpID { get; set; }
        public string Active { get; set; }
        public string TradingMemberID { get; set; }
        public string Encryptionkey { get; set; }
        public string TradingMemberIDBSE { get; set; }
        public string TradingMemberIDMSE { get; set; }
        public string PreferredExchange { get; set; }

    }
}
