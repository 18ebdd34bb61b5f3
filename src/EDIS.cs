/*
 * Runs two report queries for the web-admin screens, one for EDIS requests and one for pledges.
 * Each passes its filters by position to a stored procedure, with the user id upper-cased. It
 * returns the first table as ResponseObject when that table has rows. An empty table yields a null
 * object, status false and a "No Records found!" message.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public class EDIS
    {
        public static GenericResponse GetEDISReport(string strUserId, string strGroupId, string strChannel, string strProduct, string strStatus, string strDepository, string FromDate, string ToDate, string strProductType, string strVersionNumber = "")
        {
            GenericResponse response = new GenericResponse();
            response.Messages = new List<string>();
            Database wa = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // The version number goes to the procedure only when it is non-empty; otherwise nine
            // values are sent.
            if (!string.IsNullOrEmpty(strVersionNumber))
            {
                // FromDate and ToDate stay strings, so their format must be one the procedure
                // accepts. A null user id throws at ToUpper.
                response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetEDISReport", strUserId.ToUpper(), strGroupId, strChannel, strProduct, strStatus, strDepository, FromDate, ToDate, strProductType, strVersionNumber);
            }
            else
            {
                response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetEDISReport", strUserId.ToUpper(), strGroupId, strChannel, strProduct, strStatus, strDepository, FromDate, ToDate, strProductType);
            }
            if (response.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                response.ResponseObject = response.ResponseDataset.Tables[0];
                response.ResponseStatus = true;
            }
            else
            {
                response.ResponseObject = null;
                response.ResponseStatus = false;
                response.Messages.Add("No Records found!");
            }
            return response;
        }

        public static GenericResponse GetPledgeReport(string strUserId, string strGroupId, string strChannel, string strProduct, string strStatus, string strDepository, string FromDate, string ToDate, string strRequestType)
        {
            GenericResponse response = new GenericResponse();
            response.Messages = new List<string>();
            Database wa = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetPledgeReport", strUserId.ToUpper(), strGroupId, strChannel, strProduct, strStatus, strDepository, FromDate, ToDate, strRequestType);
            // There is no try here, so a database error reaches the caller rather than becoming a
            // message.
            if (response.ResponseDataset.Tables[0].Rows.Count > 0)
            {
                response.ResponseObject = response.ResponseDataset.Tables[0];
                response.ResponseStatus = true;
            }
            else
            {
                response.ResponseObject = null;
                response.ResponseStatus = false;
                response.Messages.Add("No Records found!");
            }
            return response;
        }
    }
}
