using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Data.Common;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// This class helps in getting menus and submenus!!
    /// </summary>
    public class MobileMenuSettings
    {
        string strConn;
        /// <summary>
        /// Stores the connection string. A new Database is created from it on each call.
        /// </summary>
        public MobileMenuSettings(string sConn)
        {
            strConn = sConn;
        }

        private string _ApplicationIdentifier;
        /// <summary>
        /// Gets and Sets ApplicationIdentifier property values
        /// </summary>
        public string ApplicationIdentifier
        {
            get { return _ApplicationIdentifier; }
            set { _ApplicationIdentifier = value; }
        }

        private string _nSourceMenu;
        /// <summary>
        /// Gets and Sets nSourceMenu property values
        /// </summary>
        public string nSourceMenu
        {
            get { return _nSourceMenu; }
            set { _nSourceMenu = value; }
        }

        private string _sSourceSubMenus;
        /// <summary>
        /// Gets and Sets sSourceSubMenus property values
        /// </summary>
        public string sSourceSubMenus
        {
            get { return _sSourceSubMenus; }
            set { _sSourceSubMenus = value; }
        }

        private string _nTargetMenu;
        /// <summary>
        /// Gets and Sets nTargetMenu property values
        /// </summary>
        public string nTargetMenu
        {
            get { return _nTargetMenu; }
            set { _nTargetMenu = value; }
        }

        private string _sTargetSubMenus;
        /// <summary>
        /// Gets and Sets sTargetSubMenus property values
        /// </summary>
        public string sTargetSubMenus
        {
            get { return _sTargetSubMenus; }
            set { _sTargetSubMenus = value; }
        }

        /// <summary>
        /// This method helps to fetch Menus and SubMenus from web
        /// </summary>
        /// <returns>GenericResponse with ResponseDataset containing Menus and submenus</returns>
        public GenericResponse GetMenusSubmenus()
        {
            // Fetches menus and submenus for the current ApplicationIdentifier, which must be set
            // before calling.
            GenericResponse gResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn, true);
            gResponse.ResponseDataset = db.ExecuteDataSet("stp_GetMenusSubmenus", _ApplicationIdentifier);
            gResponse.Messages = new List<string>();
            // Only a null dataset counts as failure. An empty dataset is still reported as
            // success.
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

        /// <summary>
        /// This helps to organise menus and submenus!!
        /// </summary>
        /// <returns>GenericResponse with ResponseCode</returns>
        public GenericResponse SetMenusSubmenus()
        {
            GenericResponse gResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(strConn, true);
            // Only ResponseCode is filled. ResponseStatus and Messages are left at their defaults,
            // so callers must read the row count themselves.
            gResponse.ResponseCode = db.ExecuteNonQuery("stp_SetMenusSubmenus", _nSourceMenu, _sSourceSubMenus,
                                                                    _nTargetMenu, _sTargetSubMenus);
            return gResponse;
        }

        
    }
}
