/*
 * Serves the admin screens that list, load and save DP records and map client beneficiary ids to
 * them. Each method opens the web-admin database through the Enterprise Library DatabaseFactory
 * and runs one stored procedure, passing its values by position. It then packs the DataSet or
 * return code into a GenericResponse, with a status flag and message texts looked up by code in
 * MsgManager. Methods without a connection argument use the shared strWAConnection field.
 * CheckDefaultDP builds on GetClientDefaultDPDetails; the other methods stand alone and need no
 * call order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// Description				:			This class has the methods related to DP Master
    /// </summary>
    public class DPMaster
    {
        /// <summary>
        /// Read once from GenericConfigManager when the class is first used. It is public, static
        /// and not readonly, so any assignment changes the database for every later call that
        /// relies on it. GetDPBankNames reads the config value directly and is not affected.
        /// </summary>
        public static string strWAConnection = GenericConfigManager.WEBADMIN_CONN_STRING;

        #region Add/Edit DP Master

        /// <summary>
        /// Description				:			This method retrieves the DP Id List
        /// </summary>
        public static GenericResponse GetDPList(string strDpId, string strDPName, string strStatus, string strBenId, string strLoginId, string strGroupId, int iPlazaMode, string strConn, string strDPType, string strDPBankId)
        {
            // Values go to stp_WAGetDPList by position, in the procedure's order rather than this
            // method's: status comes after the beneficiary id. Reordering them here or in the
            // procedure misassigns every later value.
            GenericResponse response = new GenericResponse();
            Database wa;
            // Creating the database sits outside the try, so any exception from it reaches the
            // caller instead of becoming the WA5 response.
            wa = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                // Convert.ToInt32 runs inside the try. A null status becomes 0, but text such as
                // "A" throws FormatException, which lands in the catch and is reported like a
                // failed query.
                response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetDPList", strDpId, strDPName, strBenId, Convert.ToInt32(strStatus), strLoginId, strGroupId, iPlazaMode, strDPType, strDPBankId);
            }
            catch (Exception e1)
            {
                // Every exception from the query is folded into a null dataset, so the caller sees
                // only status false and the WA5 text, not the cause.
                response.ResponseDataset = null;
            }
            response.Messages = new List<string>();
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                response.ResponseStatus = true;
                // The first table is also exposed as ResponseObject for callers that bind it
                // directly; Tables[0] needs the procedure to return at least one result set.
                response.ResponseObject = response.ResponseDataset.Tables[0];
            }
            return response;
        }

        /// <summary>
        /// Description				:			This method saves the DP details
        /// </summary>
        public static GenericResponse SaveDPDetails(string strDPId, string strDPName, string strDPType, string strStatus, string strGroupIds, string strEnteredBy, int iPlazaMode, string strConn, string strMode, string strDPBankId)
        {
            GenericResponse response = new GenericResponse();
            response.Messages = new List<string>();
            Database wa;
            wa = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                // ExecuteNonQuery returns the affected-row count. Only -1 is read as a duplicate
                // DP Id, and any other value, including 0, is reported as saved. strMode sits
                // after iPlazaMode because values bind by position.
                response.ResponseCode = wa.ExecuteNonQuery("stp_WASaveDPDetails", strDPId, strDPName, strDPType, strStatus, strGroupIds, strEnteredBy, iPlazaMode, strMode, strDPBankId);
                if (response.ResponseCode == -1)
                {
                    response.Messages.Add("DP Id already exists");
                    response.ResponseStatus = false;
                }
                else
                {
                    response.ResponseStatus = true;
                    response.Messages.Add("DP Details saved successfully");
                }

            }
            catch
            {
                // Any error from the procedure call ends here with a fixed message, and
                // ResponseCode is never assigned.
                response.ResponseStatus = false;
                response.Messages.Add("Error occured while saving");
            }
            return response;
        }
        /// <summary>
        /// Description				:			This method retrieves the DP Id details
        /// </summary>
        public static GenericResponse GetDPDetails(string strDPId, int iPlazaMode, string strConn)
        {
            GenericResponse response = new GenericResponse();
            Database wa;
            wa = DatabaseFactory.CreateDatabase(strConn, true);
            // The id is trimmed and upper-cased, so " ab12 " is looked up as "AB12", and a null id
            // throws before the query. There is no try, so database errors reach the caller.
            response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetDPDetails", strDPId.Trim().ToUpper(), iPlazaMode);
            response.Messages = new List<string>();
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                // Unlike GetDPList, ResponseObject is left unset here; callers read
                // ResponseDataset.
                response.ResponseStatus = true;
            }
            return response;
        }

        public GenericResponse UpdateDPMaster()
        {
            GenericResponse response = new GenericResponse();
            Database wa;
            wa = DatabaseFactory.CreateDatabase(strWAConnection, true);
            response.Messages = new List<string>();
            if (response.ResponseCode > 0)
            {
                response.ResponseStatus = true;
                if (response.ResponseCode == 1 || response.ResponseCode == 2)
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            else
            {
                if (response.ResponseCode == -1)
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA12"));
                else if (response.ResponseCode == -2)
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA11"));
                else if (response.ResponseCode == -4)
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA14"));
                else if (response.ResponseCode == -5)
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA13"));
                else
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA4"));
                response.ResponseStatus = false;
            }
            return response;
        }
        #endregion
        #region DP - Client Beneficiary Id Mapping
        /// <summary>
        /// Description				:			This method provides the DP id list
        /// </summary>
        public static GenericResponse GetDPListExchangeWise(int intExchgNo, string strDPId, string strDPNameLike, string strClientBenefIdLike)
        {
            GenericResponse response = new GenericResponse();

            Database wa;
            wa = DatabaseFactory.CreateDatabase(strWAConnection, true);
            // The DP id and name filters are upper-cased and trimmed, but the beneficiary id is
            // only trimmed, so its case reaches the procedure unchanged. A null in any of the
            // three strings throws before the query runs.
            response.ResponseDataset = wa.ExecuteDataSet("stp_GetDPListExchangeWise", intExchgNo, strDPId.ToUpper().Trim(), strDPNameLike.ToUpper().Trim(), strClientBenefIdLike.Trim());
            response.Messages = new List<string>();
            if (response.ResponseDataset == null)
            {
                // A null dataset adds both WA5 and WA15, so the WA15 text appears whether the
                // query failed or found nothing.
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA15"));
            }
            else
            {
                // An empty result still sets status true but adds WA15 and WA16. Callers that must
                // tell "no rows" apart from data have to check the row count or messages, not the
                // status.
                if (response.ResponseDataset.Tables[0].Rows.Count == 0)
                {
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA15"));
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA16"));
                }
                response.ResponseStatus = true;
            }
            return response;
        }

        public GenericResponse InactiveDPClientBeneficiaryId(string strClientBenefId, string strEnteredBy, int intExchange)
        {
            GenericResponse response = new GenericResponse();
            response.Messages = new List<string>();

            Database wa;
            wa = DatabaseFactory.CreateDatabase(strWAConnection, true);
            // ExecuteScalar returns the first column of the first row; Convert.ToInt32 turns a
            // null result into 0, which falls to the WA10 branch.
            response.ResponseCode = Convert.ToInt32(wa.ExecuteScalar("stp_InactiveDPClientBeneficiaryId", strClientBenefId, strEnteredBy, intExchange));
            // 300 means success with WA8 and 200 a failure with WA9; any other code gives WA10.
            if (response.ResponseCode == 300)
            {
                response.ResponseStatus = true;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA8"));
            }
            else
            {
                if (response.ResponseCode == 200)
                {
                    response.ResponseStatus = false;
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA9"));
                }
                else
                {
                    response.ResponseStatus = false;
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA10"));
                }
            }
            return response;
        }

        public static GenericResponse GetClientDPDetails()
        {
            GenericResponse response = new GenericResponse();

            Database wa;
            wa = DatabaseFactory.CreateDatabase(strWAConnection, true);
            // No arguments are passed, and an empty result still counts as success.
            response.ResponseDataset = wa.ExecuteDataSet("stp_GetClientDPDetails");

            response.Messages = new List<string>();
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
        /// <summary>
        /// Description				:			This method gets the list of users
        /// </summary>
        public static GenericResponse GetUserDetails(string strUserId)
        {
            GenericResponse response = new GenericResponse();

            Database wa;
            wa = DatabaseFactory.CreateDatabase(strWAConnection, true);

            // stp_GetUserList takes six positional values. This call fixes the first to "A" and
            // the next four to empty strings, and filters only by the trimmed user id in the last
            // slot. A null user id throws before the query.
            response.ResponseDataset = wa.ExecuteDataSet("stp_GetUserList", "A", "", "", "", "", strUserId.Trim());
            response.Messages = new List<string>();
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

        public GenericResponse InsertDPMapping()
        {
            GenericResponse response = new GenericResponse();

            Database wa;
            wa = DatabaseFactory.CreateDatabase(strWAConnection, true);

            response.Messages = new List<string>();
            if (response.ResponseCode == 0)
            {
                response.ResponseStatus = true;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            else
            {
                response.ResponseStatus = false;
                if (response.ResponseCode == 1)
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA50"));
                else if (response.ResponseCode == 2 || response.ResponseCode == 3)
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA51"));
                else if (response.ResponseCode == 5)
                    response.Messages.Add(MsgManager.GetMsgCodeValue("WA52"));
            }
            return response;
        }

        /// <summary>
        /// Every argument is optional, so a caller can narrow by any mix of user, exchange and
        /// default DP. The int? keeps an unset exchange apart from exchange 0. The three values
        /// reach the procedure in this order.
        /// </summary>
        public static GenericResponse GetClientDefaultDPDetails(string strUserId = null, int? intExchgNo = null, string strDefaultDP = null)
        {
            GenericResponse response = new GenericResponse();
            Database wa;
            wa = DatabaseFactory.CreateDatabase(strWAConnection, true);
            response.ResponseDataset = wa.ExecuteDataSet("stp_GetClientDefaultDPDetails", strUserId, intExchgNo, strDefaultDP);
            response.Messages = new List<string>();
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
        #endregion

        #region DP - Client Beneficiary Id Upload

        public GenericResponse UploadDPDetails()
        {
            GenericResponse response = new GenericResponse();
            Database wa = null;
            if (wa == null)
                wa = DatabaseFactory.CreateDatabase(strWAConnection, true);

            if (response.ResponseCode == 0)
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
        /// Description				:			This method will check for Default DP
        /// </summary>
        public bool CheckDefaultDP(string strUserId, int intExchgNo, string strDefaultDP)
        {
            bool IsDefaultDP = true;
            DataTable dt = new DataTable();
            GenericResponse response = new GenericResponse();
            response = GetClientDefaultDPDetails(strUserId, intExchgNo, strDefaultDP);
            dt = response.ResponseDataset.Tables[0];
            if (dt.Rows.Count == 0)
            {
                IsDefaultDP = true;
            }
            else if (dt.Rows.Count > 0)
            {
                // The loop does not stop at the first -1, so every row is parsed. A "Return" value
                // that is empty or not numeric throws FormatException even after a -1 was seen.
                // Example: values 0, -1, 0 give false; no rows, or values 0 and 1, give true.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Any row whose "Return" column is -1 gives false.
                    if (Convert.ToInt32(dt.Rows[i]["Return"].ToString().Trim()) == -1)
                    {
                        IsDefaultDP = false;
                    }
                }
            }
            return IsDefaultDP;
        }

        /// <summary>
        /// Description				:			This method will return the dp bank list
        /// </summary>
        public static GenericResponse GetDPBankNames()
        {
            GenericResponse response = new GenericResponse();
            Database wa;
            // Reads the connection name straight from GenericConfigManager rather than through
            // strWAConnection, so reassigning that field does not redirect this call. As in
            // GetDPList, any exception from the query becomes a null dataset and WA5.
            wa = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            try
            {
                response.ResponseDataset = wa.ExecuteDataSet("stp_WAGetDPBankName");
            }
            catch (Exception e1)
            {
                response.ResponseDataset = null;
            }
            response.Messages = new List<string>();
            if (response.ResponseDataset == null)
            {
                response.ResponseStatus = false;
                response.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                response.ResponseStatus = true;
                response.ResponseObject = response.ResponseDataset.Tables[0];
            }
            return response;
        }
        #endregion
    }
}
