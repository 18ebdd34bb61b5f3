/*
 * Reads and writes mobile page menu assignments through two stored procedures on the connection
 * given to the constructor. SetMobilePageMenuDetails sends the sPage and sConcatMenuNames values,
 * so both should be set before it is called.
 */
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Data.Common;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// This class helps in getting and setting the menus of mobile pages!!
    /// </summary>
    public class MobilePageMenuSettings
    {
        string strConn;
        public MobilePageMenuSettings(string sConn)
        {
            strConn = sConn;
        }

        private string _sPage;
        /// <summary>
        /// Gets and Sets sPage property values
        /// </summary>
        public string sPage
        {
            get { return _sPage; }
            set { _sPage = value; }
        }

        private string _sConcatMenuNames;
        /// <summary>
        /// Gets and Sets sConcatMenuNames property values
        /// </summary>
        public string sConcatMenuNames
        {
            get { return _sConcatMenuNames; }
            set { _sConcatMenuNames = value; }
        }

        public GenericResponse GetMobilePageMenuDetails()
        {
            GenericResponse gResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn, true);
            // The procedure takes no parameters. A null DataSet marks failure and adds the WA5
            // message, while any DataSet, even one with no rows, counts as success.
            gResponse.ResponseDataset = db.ExecuteDataSet("stp_GetMobilePageMenuDetails");
            gResponse.Messages = new List<string>();
            if (gResponse.ResponseDataset == null)
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                gResponse.ResponseStatus = true;
            }
            return gResponse;
        }

        public GenericResponse SetMobilePageMenuDetails()
        {
            GenericResponse gResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn, true);
            // The two values are passed positionally in this order. ResponseCode holds the
            // affected-row count from ExecuteNonQuery, and this method leaves ResponseStatus and
            // Messages unset.
            gResponse.ResponseCode = db.ExecuteNonQuery("stp_SetMobilePageMenuDetails", _sPage,
                                                                    _sConcatMenuNames);
            return gResponse;
        }
    }
}
