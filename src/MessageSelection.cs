/*
 * Reads and updates message configuration through stored procedures, each method creating a
 * Database from the strConn the caller passes. GetProducts, GetCategory and GetMessageConfig
 * return only the first table of the result, so a result with no tables throws on Tables[0].
 * UpdateMsgConfig wraps its result in a GenericResponse.
 */
using System.Collections.Generic;
using System.Data;

using Microsoft.Practices.EnterpriseLibrary.Data;

using LORVETRO.GenericBL;


namespace LORVETRO.AdminBL
{
    public class MessageSelection
    {
        public DataTable GetProducts(string strConn)
        {
            Database wa_database = DatabaseFactory.CreateDatabase(strConn, true);
            DataSet ds = wa_database.ExecuteDataSet("stp_WAGetParentMessageCategory");
            return ds.Tables[0];
        }
        public DataTable GetCategory(string strConn, int nParentId)
        {
            Database wa_database = DatabaseFactory.CreateDatabase(strConn, true);
            DataSet ds = wa_database.ExecuteDataSet("stp_WAGetMessageCategory", nParentId);
            return ds.Tables[0];
        }

        public DataTable GetMessageConfig(string strConn, int nProductId, int nCategoryId)
        {
            Database wa_database = DatabaseFactory.CreateDatabase(strConn, true);
            DataSet ds = wa_database.ExecuteDataSet("stp_WAGetMessageConfig", nProductId, nCategoryId);
            return ds.Tables[0];
        }

        /// <summary>
        /// Sends one parameter name and value to stp_WAUpdateMsgConfig. A null dataset gives status
        /// false with the message text for code WA5 from MsgManager, and any non-null dataset
        /// counts as success whatever it contains.
        /// </summary>
        public GenericResponse UpdateMsgConfig(string strConn, string strParamName, string strParamVal)
        {
            GenericResponse m_Response = new GenericResponse();
            Database wa_database = DatabaseFactory.CreateDatabase(strConn, true);
            m_Response.ResponseDataset = wa_database.ExecuteDataSet("stp_WAUpdateMsgConfig", strParamName, strParamVal);
            m_Response.Messages = new List<string>();

            if (m_Response.ResponseDataset == null)
            {
                m_Response.ResponseStatus = false;
                m_Response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));                
            }
            else
            {                
                m_Response.ResponseStatus = true;
            }
            return m_Response;
        }
    }
}
