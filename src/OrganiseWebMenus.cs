using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using System.Data.Common;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// This class helps in swapping menu,sub menu details across client identifiers
    /// </summary>
    public class OrganiseWebMenus
    {
        /// <summary>
        /// Created lazily on first use and then reused by both methods.
        /// </summary>
        Database dbWebAdmin;
        private int iSourceMenu;
        private string strSourceSubMenu;
        private  int iTargetMenu;
        private string strTargetSubMenu;

        string strConnection = string.Empty;

        /// <summary>
        /// This constructor helps to make connection 
        /// </summary>
        /// <param name="strConnString">connection string to be connected</param>
        public OrganiseWebMenus(string strConnString)
        {
            strConnection = strConnString;
        }

        /// <summary>
        /// Gets and sets Source menu
        /// </summary>
        public int SourceMenu
        {
            get { return iSourceMenu; }
            set { iSourceMenu = value; }
        }
        /// <summary>
        /// Gets and sets sub menu
        /// </summary>
        public string SourceSubMenu
        {
            get { return  strSourceSubMenu; }
            set { strSourceSubMenu = value; }
        }
        /// <summary>
        /// Gets and sets target menu
        /// </summary>
        public int TargetMenu
        {
            get { return iTargetMenu; }
            set { iTargetMenu = value; }
        }
        /// <summary>
        /// Gets and sets target sub menu
        /// </summary>
        public string TargetSubMenu
        {
            get { return strTargetSubMenu; }
            set { strTargetSubMenu = value; }
        }

        /// <summary>
        /// This method helps to swap menu, sub menu details
        /// </summary>
        /// <returns></returns>
        public GenericResponse SubmitMenuSubMenuDetails()
        {
            GenericResponse gResponse = new GenericResponse();
            int iResponse= 0;
            gResponse.Messages = new List<string>();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            // The procedure is expected to return -1, as with SET NOCOUNT ON. Any other count,
            // even a positive one, is reported as failure.
            iResponse = dbWebAdmin.ExecuteNonQuery("stp_SetMenusSubmenus", iSourceMenu, strSourceSubMenu, iTargetMenu, strTargetSubMenu);
            
            if (iResponse == -1)
            {
                gResponse.ResponseStatus = true;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            else
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }  

            return gResponse;
        }

        /// <summary>
        /// This method helps to fetch menu details for corres manager
        /// </summary>
        /// <param name="strMode">Manager identifier</param>
        /// <returns>Dataset containing menus and submenus</returns>
        public GenericResponse GetMenuDetails(string strMode)
        {
            GenericResponse gResponse = new GenericResponse();
            gResponse.Messages = new List<string>();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection,true);

            // strMode is passed as the procedure's only parameter, which is the same position
            // GetMenusSubmenus uses for the application identifier.
            gResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_GetMenusSubmenus", strMode);

            if (gResponse.ResponseDataset != null)
                gResponse.ResponseStatus = true;
            else
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return gResponse;
        }
    }


    
}
