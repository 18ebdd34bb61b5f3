/*
 * Reads feedback data through three stored procedures on the WEBADMIN_CONN_STRING database. Each
 * method returns the result inside a GenericResponse whose Messages list starts empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace LORVETRO.AdminBL
{
    public class FeedBack
    {
        /// <summary>
        /// Passes its twelve arguments positionally to stp_WAGetFeedbackData, so their order must
        /// match the procedure's parameter order.
        /// </summary>
        public static GenericBL.GenericResponse GetFeebackData(String strLoginUserId, String strLoginGroupId, String strReferenceId, String strFirstName, String strLastName, String category, String GroupId, String UserId, String EmailStatus, String FromDate, String ToDate, int Type)
        {
            GenericBL.GenericResponse objGenericResponse = new GenericBL.GenericResponse();
            objGenericResponse.Messages = new List<String>();

            Database db = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
            objGenericResponse.ResponseDataset = db.ExecuteDataSet("stp_WAGetFeedbackData", strLoginUserId, strLoginGroupId, strReferenceId, strFirstName, strLastName, category, GroupId, UserId, EmailStatus, FromDate, ToDate, Type);
            // Status and ResponseObject depend only on the first table. A dataset with no tables
            // makes Tables[0] throw.
            if (objGenericResponse.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                objGenericResponse.ResponseObject = objGenericResponse.ResponseDataset;
                objGenericResponse.ResponseStatus = true;
            }
            else
            {
                objGenericResponse.ResponseObject = null;
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add("No Records found!");
            }

            return objGenericResponse;
        }

        public static GenericBL.GenericResponse GetFeedBackCategories()
        {
            GenericBL.GenericResponse objGenericResponse = new GenericBL.GenericResponse();
            objGenericResponse.Messages = new List<string>();

            Database db = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
            // Only ResponseDataset is filled here. ResponseStatus and ResponseObject are not set.
            objGenericResponse.ResponseDataset = db.ExecuteDataSet("stp_WAGetFeedBackCategories");
            return objGenericResponse;
        }

        public static GenericBL.GenericResponse GetFeedBackImage(String refId)
        {
            GenericBL.GenericResponse objGenericResponse = new GenericBL.GenericResponse();
            objGenericResponse.Messages = new List<string>();

            Database db = DatabaseFactory.CreateDatabase(GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING);
            // Same pattern as the categories lookup, with refId as the single procedure argument.
            objGenericResponse.ResponseDataset = db.ExecuteDataSet("stp_WAGetFeedBackImage", refId);
            return objGenericResponse;
        }

    }
}
