/*
 * Reads and writes trading menu data through stored procedures, using a connection string given at
 * construction. GetTradingMenuDetails uses only the device identifier property, and
 * SetTradingMenuDetails uses only the node path and XML content, so those properties must be set
 * before the matching call. Outcomes come back as a GenericResponse whose Messages list holds any
 * MsgManager text.
 */
using System.Collections.Generic;

namespace LORVETRO.AdminBL
{
    using System.Data.SqlClient;
    using System.Web.UI.WebControls;
    using Microsoft.Practices.EnterpriseLibrary.Data;
   
    using LORVETRO.GenericBL;

    public class WebMenuDetails
    {
        private string strConn;
        /// <summary>
        /// Declared as a string and sent as-is as the only argument of stp_GetTradingMenuDetails.
        /// </summary>
        private string _iDeviceIdentifier;
        private string _strNodePath;
        private string _strXMLContent;

        public WebMenuDetails(string sConn)
        {
            strConn = sConn;
        }
        public string iDeviceIdentifier
        {
            get { return _iDeviceIdentifier; }
            set { _iDeviceIdentifier = value; }
        }
        public string strNodePath
        {
            get { return _strNodePath; }
            set { _strNodePath = value; }
        }
        public string strXMLContent
        {
            get { return _strXMLContent; }
            set { _strXMLContent = value; }
        }

        public GenericResponse GetTradingMenuDetails()
        {
            GenericResponse response = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn, true);

            response.ResponseDataset = db.ExecuteDataSet("stp_GetTradingMenuDetails", _iDeviceIdentifier);

            response.Messages = new System.Collections.Generic.List<string>();
            // A null DataSet means failure with WA5, while an empty one still counts as success.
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

        public GenericResponse SetTradingMenuDetails()
        {
            GenericResponse response = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn, true);
           
            string strResult = string.Empty;

            // The scalar is cast straight to string, so the procedure must return a character
            // value or null; a numeric result makes this cast throw InvalidCastException.
            strResult = (string)db.ExecuteScalar("stp_SetWebMenuDetails",_strNodePath,_strXMLContent);

            response.Messages = new System.Collections.Generic.List<string>();
            // Result "0" is success with WA3, "1" gives code 1 with WA4, and "2" gives code 2 with
            // WA200. This if stands apart from the chain below, but the values exclude each other,
            // so at most one branch runs. Null or any other string leaves status and code unset
            // and Messages empty.
            if (strResult == "0")
            {
                response.ResponseStatus = true;
                response.ResponseCode = 0;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
                
            }

            if (strResult == "1")
            {
                response.ResponseStatus = false;
                response.ResponseCode = 1;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA4"));
            }
            else if (strResult == "2")
            {
                response.ResponseStatus = false;
                response.ResponseCode = 2;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA200"));
            }

            return response;
        }

       

    }
}
