/*
 * Reads, saves and deletes user migration template records through stored procedures on the web
 * admin connection, and returns each outcome as a GenericResponse. Every method is static and
 * builds its own Database from GenericConfigManager.WEBADMIN_CONN_STRING, so there is no shared
 * state and no required call order. The write methods turn the procedure's scalar result into a
 * status, a numeric code and a message text fetched from MsgManager by key. Only
 * GetUserDataMigrationTemplateDetails catches exceptions; the other methods let database and
 * conversion errors reach the caller.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using LORVETRO.GenericBL;


namespace LORVETRO.AdminBL
{
    public class UserMigrationTemplate
    {
        /// <summary>
        /// Status only reflects whether a DataSet came back, so a DataSet with no rows still yields
        /// true. Messages is left unset here.
        /// </summary>
        public static GenericResponse GetMigrationTemplate(int iTemplateId)
        {
            GenericResponse response = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
            response.ResponseDataset = db.ExecuteDataSet("stp_WAViewUserMigrationTemplateMaster", iTemplateId);
            if (response.ResponseDataset != null)
            {
                response.ResponseStatus = true;
            }
            else
            {
                response.ResponseStatus = false;
            }
           
            return response;
        }
    

        /// <summary>
        /// Add, edit and delete all call the same procedure. strMode is never sent to it and only
        /// decides how the scalar result is read afterwards. The values go in positional order,
        /// which must match the procedure's parameters and differs from this method's own order:
        /// iGeneralTemplateId follows bEmail, and bGroupSync comes before strModifiedBy. Result
        /// texts go to ResponseString, while Messages is created empty.
        /// </summary>
        public static GenericResponse InsertUpdateMigrationTemplate(string strMode, int iTemplateId, string strTemplateName, string strEmail, int iGeneralTemplateId, bool bOverwriteManagerIP, bool bOverwriteMemeberId, bool bSendPassword, bool bGeneratePTN, bool bManagerShiftSendPassword, bool bPAN, bool bMobile, bool bEmail, string strSelectedManagerIP, string strSelectedCategories, string strModifiedBy, bool bGroupSync, bool bMigrateMapping)

        {
            GenericResponse response = new GenericResponse();
            response.Messages = new List<string>();
            Database db = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
            object oResult = db.ExecuteScalar("stp_WAUpdateUserMigrationTemplateMaster", iTemplateId,strTemplateName,strEmail,bOverwriteManagerIP, bOverwriteMemeberId, bSendPassword, bGeneratePTN,bManagerShiftSendPassword,bPAN,bMobile,bEmail, iGeneralTemplateId, bGroupSync, strModifiedBy,strSelectedManagerIP, strSelectedCategories, bMigrateMapping);
            // In add mode 0 means saved (WA3), 3 gives code 3 with WA349, and 1 gives code 1 with
            // WA4. Convert.ToInt32 turns a null scalar into 0, so that case reads as success, and
            // any other number leaves the response at its defaults.
            if (strMode == "A")
            {
                if (Convert.ToInt32(oResult) == 0)
                {
                    response.ResponseStatus = true;
                    response.ResponseCode = 0;
                    response.ResponseString = MsgManager.GetMsgCodeValue("WA3");
                }
                else if (Convert.ToInt32(oResult) == 3)
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = 3;
                    response.ResponseString = MsgManager.GetMsgCodeValue("WA349");
                }
                else if (Convert.ToInt32(oResult) == 1)
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = 1;
                    response.ResponseString = MsgManager.GetMsgCodeValue("WA4");
                }
            }
            else if (strMode == "E")
            {
                if (Convert.ToInt32(oResult) == 0)
                {
                    response.ResponseStatus = true;
                    response.ResponseCode = 0;
                    response.ResponseString = MsgManager.GetMsgCodeValue("WA3");
                }
                else if (Convert.ToInt32(oResult) == 1)
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = 1;
                    response.ResponseString = MsgManager.GetMsgCodeValue("WA4");
                }
            }
            else if(strMode == "D")
            {
                if (Convert.ToInt32(oResult) == 0)
                {
                    response.ResponseStatus = true;
                    response.ResponseString = MsgManager.GetMsgCodeValue("WA2");
                }
                else if (Convert.ToInt32(oResult) == 1)
                {
                    response.ResponseStatus = false;
                    response.ResponseString = MsgManager.GetMsgCodeValue("WA1");
                }
            }
            return response;
        }

        /// <summary>
        /// Uses its own delete procedure rather than the shared one above. Result 0 is success with
        /// WA2, 2 gives code 2 with WA350, 1 gives code 1 with WA1, and any other value leaves the
        /// response unset.
        /// </summary>
        public static GenericResponse DeleteMigrationTemplate(int iTemplateId)
        {
            GenericResponse response = new GenericResponse();
            response.Messages = new List<string>();
            Database db = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
            object oResult = db.ExecuteScalar("stp_WADeleteUserMigrationTemplateMaster", iTemplateId);
            if (Convert.ToInt32(oResult) == 0)
            {
                response.ResponseStatus = true;
                response.ResponseCode = 0;
                response.ResponseString = MsgManager.GetMsgCodeValue("WA2");
            }
            else if (Convert.ToInt32(oResult) == 2)
            {
                response.ResponseStatus = false;
                response.ResponseCode = 2;
                response.ResponseString = MsgManager.GetMsgCodeValue("WA350");
            }
            else if (Convert.ToInt32(oResult) == 1)
            {
                response.ResponseStatus = false;
                response.ResponseCode = 1;
                response.ResponseString = MsgManager.GetMsgCodeValue("WA1");
            }
            return response;
        }

        /// <summary>
        /// Looks details up by general template name, not by id. If creating the database or
        /// running the procedure throws, the error is logged under this file and method name, and
        /// the response comes back without a DataSet and without ResponseStatus having been set
        /// here.
        /// </summary>
        public static GenericResponse  GetUserDataMigrationTemplateDetails(string sGenTemplateName)
        {
            GenericResponse response = new GenericResponse();
            try
            {
                Database db = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
                response.ResponseDataset = db.ExecuteDataSet("stp_WAUserDataMigrationTemplateDetails", sGenTemplateName);
                if (response.ResponseDataset != null)
                {
                    response.ResponseStatus = true;
                }
                else
                {
                    response.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("UserMigrationTemplate.cs", "GetUserDataMigrationTemplateDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return response;
        }

    }
}
