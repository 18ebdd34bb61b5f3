/*
 * Reads and saves currency records through two stored procedures and wraps each outcome in a
 * GenericResponse. Both static methods create an Enterprise Library Database from the given
 * connection name and pass their arguments to the procedure by position. Failures inside the call
 * become a false ResponseStatus with a message rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public class CurrencyMaster
    {
        public CurrencyMaster()
        {

        }

        public static GenericResponse GetCurrencyList(string strCurrencyCode, string strCurrencyName, string strStatus, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();            
            // CreateDatabase runs before the try, so an unknown connection name throws to the
            // caller instead of giving a false response.
            Database objDataBase = DatabaseFactory.CreateDatabase(strConn);

            try
            {
                // Convert.ToInt32 turns a null status into 0 and throws FormatException on
                // non-numeric text. That throw happens inside the try, so a status of x ends as
                // ResponseStatus false with the general error message.
                objResponse.ResponseDataset = objDataBase.ExecuteDataSet("stp_WAGetCurrencyList", strCurrencyCode, strCurrencyName, Convert.ToInt32(strStatus));
            }
            catch (Exception)
            {
                objResponse.ResponseDataset = null;
            }
            objResponse.Messages = new List<string>();

            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue(Constant.C_S_Error_General));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        /// <summary>
        /// Used for Saving Currency Details
        /// </summary>
        /// <returns></returns>
        public static GenericResponse SaveCurrencyDetails(string strCurrencyCode, string strCurrencyName, string strConversionRate, string strStatus,
            string strAsOnDate, string strMode, string strConn)
        {
            var objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            var objDataBase = DatabaseFactory.CreateDatabase(strConn);
            int nResult = -1;

            try
            {
                // An empty rate is sent as null, so the procedure receives a database null instead
                // of an empty string.
                if (strConversionRate == "")
                {
                    strConversionRate = null;
                }

                var dstCurrencyDetails = objDataBase.ExecuteDataSet("stp_WASaveCurrencyDetails", strCurrencyCode, strCurrencyName, strConversionRate,
                    strStatus, strAsOnDate, strMode);

                // The result code is the first column of the first row: 1 means saved, 2 code
                // exists, 4 name exists, and anything else is a failure. Codes 2 and 4 still set
                // ResponseStatus true, so callers must read ResponseCode to tell a duplicate from
                // a save. For example, a result of 2 gives status true and code 2.
                nResult = Convert.ToInt32(dstCurrencyDetails.Tables[0].Rows[0][0]);

                if (nResult == 1)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Currency Details saved successfully");
                }
                else if (nResult == 2)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Currency Code already exists.");
                }
                else if (nResult == 4)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Currency Name already exists.");
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Failed to save Bank Details.");
                }
                objResponse.ResponseCode = nResult;
            }
            catch
            {
                objResponse.ResponseStatus = false;
                // If the call or the read of the result throws, nResult is still -1, so callers
                // get code -1 with status false.
                objResponse.ResponseCode = nResult;
                objResponse.Messages.Add("Error occured while saving");
            }

            return objResponse;
        }
    }
}
