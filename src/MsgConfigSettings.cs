/*
 * Fetches product and message master data from the web-admin database and saves edited message
 * master data back. The read methods hand back only the first table of each result.
 * UpdateMsgMaster treats a null scalar from the update procedure as success, and for one product
 * it also syncs the change to Redis before choosing the reply message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using LORVETRO.GenericBL;
using System.Data.Common;

namespace LORVETRO.AdminBL
{
    /// <summary>
    /// This class helps in updating the message master!!
    /// </summary>
    public class MsgConfigSettings
    {
        private string _strXmlData;
        private string _strProduct;

        /// <summary>
        /// Gets and sets Message Master configuration data
        /// </summary>
        public string strXmlData
        {
            get { return _strXmlData; }
            set { _strXmlData = value; }
        }

        /// <summary>
        /// Gets and sets Product details
        /// </summary>
        public string strProduct
        {
            get { return _strProduct; }
            set { _strProduct = value; }
        }

        /// <summary>
        /// This method helps to fetch the product master
        /// </summary>
        /// <returns>DataTable with product master details</returns>
        public DataTable GetProductMaster()
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet ds = db.ExecuteDataSet("stp_GetProductMaster");           

            // Only the first table is returned; a DataSet without tables throws
            // IndexOutOfRangeException.
            return ds.Tables[0];
        }

        public DataTable GetProductDetails()
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet ds = db.ExecuteDataSet("stp_GetProductDetails");
            return ds.Tables[0];
        }


        /// <summary>
        /// This method helps to fetch the message master for a product
        /// </summary>
        /// <param name="strProduct">Product identifier</param>
        /// <returns>DataTable with message master details</returns>
        public DataTable GetMsgMaster(string strProduct)
        {
            GenericResponse gResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            gResponse.ResponseDataset = db.ExecuteDataSet("stp_WAGetMsgMaster", strProduct);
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
            // The status and message set above do not reach the caller; only the first table of
            // the result does.
            return gResponse.ResponseDataset.Tables[0];
        }

        /// <summary>
        /// This method helps to update the message master
        /// </summary>
        public GenericResponse UpdateMsgMaster(string strProduct)
        {
            // strXmlData must be set before the call, as it is the payload sent to the procedure;
            // the strProduct parameter, not the property, picks the branch.
            GenericResponse gResponse = new GenericResponse();
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);            
            gResponse.Messages = new List<string>();
            string sResult = String.Empty;
            string sErrorText = "";
            // Product "19" passes an extra "SV" argument. When the save succeeds, it calls
            // RedisDataUpdate.SyncColumnDetails(5, true), and a failed or partial sync keeps the
            // save a success but swaps the reply for the Redis warning text.
            if (strProduct == "19")
            {
                sResult = (string)db.ExecuteScalar("stp_WAUpdateMsgMaster", strXmlData, "SV");
                if (sResult == null)
                {
                    GenericResponse gRedisResponse = RedisDataUpdate.SyncColumnDetails(5, true);
                    sErrorText = (gRedisResponse.ResponseStatus && gRedisResponse.FailedRecords == 0) ? ""
                        : "Record saved successfully but Redis update failed. Kindly try later";
                }
            }
            else
                sResult = (string)db.ExecuteScalar("stp_WAUpdateMsgMaster", strXmlData);

            // A null scalar means the procedure reported no error. For example, product "19" with
            // a null result and a sync reporting two failed records gives status true with the
            // Redis warning. Any non-null result gives status false with WA5.
            if (sResult == null)
            {
                gResponse.ResponseStatus = true;
                gResponse.Messages.Add(String.IsNullOrEmpty(sErrorText) ? MsgManager.GetMsgCodeValue("WA3") : sErrorText);
            }
            else
            {
                gResponse.ResponseStatus = false;
                gResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return gResponse;
        }
    }
}
