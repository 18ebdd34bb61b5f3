/*
 * Wraps bank, template, ASBA city mapping and product mapping lookups and saves, each as one
 * stored procedure call whose result goes into a GenericResponse. Each static method opens a
 * Database from the connection string it is given and passes positional arguments, which must
 * follow the procedure's parameter order. Most readers catch any database error, leave
 * ResponseDataset null and report failure with message code WA5; on success they expose the first
 * result table as ResponseObject. The save methods instead read an integer code from the first
 * cell and map it to status, message and ResponseCode. CreateDatabase is called outside every try,
 * so its errors reach the caller, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using LORVETRO.GenericBL;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.AdminBL
{
    public class BankMaster
    {
         public BankMaster()
        {
        }

        /// <summary>
        /// Status is converted to an integer inside the try, so a non-numeric status such as "A"
        /// gives the same WA5 failure as a database error.
        /// </summary>
        public static GenericResponse GetBankList(string strBankId, string strBankName, string strStatus, string strLoginId, string strGroupId, int iPlazaMode, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);

            try
            {
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WAGetBankList", strBankId, strBankName, Convert.ToInt32( strStatus), strLoginId, strGroupId, iPlazaMode);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }

            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                // Tables[0] needs at least one result set; an empty DataSet throws here, outside
                // the try, and the exception reaches the caller.
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        /// <summary>
        /// Returns the procedure's code in ResponseCode, so callers can tell the three conflict
        /// kinds apart and not just success from failure.
        /// </summary>
        public static GenericResponse SaveBankDetails(string strBankId, string strBankName, string strBankMappCode,
                                                      string strStatus, string sNSEASBACode, string sBSEASBACode, string strGroupIds, int iPlazaMode, string strMode ,string strConn)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            // Stays -1 when nothing was read. If the call throws, or the first cell is missing or
            // DBNull, the catch reports -1.
            int iResult = -1;
            try
            {
                DataSet objDS = objDB.ExecuteDataSet("stp_WASaveBankDetails", strBankId, strBankName, strBankMappCode,
                                                      strStatus, sNSEASBACode, sBSEASBACode, strGroupIds, iPlazaMode, strMode);

                // The code comes from the first column of the first row of the first table. For
                // example, 1 means saved, while 0 or 5 fall to the generic failure branch.
                iResult = Convert.ToInt32(objDS.Tables[0].Rows[0][0]);
                if (iResult == 1)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Bank Details saved successfully");
                }
                else if (iResult == 2)
                {
                    // Codes 2, 3 and 4 are duplicate conflicts: nothing was saved.
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Bank Id already exists.");
                }
                else if (iResult == 3)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Mapping code already exist for another bank");
                }
                else if (iResult == 4)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("ASBA code for NSE or BSE already exist for another bank");
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Failed to save Bank Details.");
                }

                objResponse.ResponseCode = iResult;
            }
            catch
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseCode = iResult;
                objResponse.Messages.Add("Error occured while saving");
            }

            return objResponse;
        }

        /// <summary>
        /// The id is trimmed and upper-cased first, so " abc " and "ABC" look up the same bank.
        /// There is no try here, so database errors reach the caller, and so does a null id,
        /// because Trim throws on it. Only ResponseDataset is set, not ResponseObject.
        /// </summary>
        public static GenericResponse GetBankDetails(string strBankId, int iPlazaMode, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);

            objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WAGetBankDetails", strBankId.Trim().ToUpper(), iPlazaMode );
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
            }

            return objResponse;
        }

        /// <summary>
        /// Takes no filter and returns every bank template in the first table, following the same
        /// null-on-error pattern as GetBankList.
        /// </summary>
        public static GenericResponse GetAllBankList(string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_GetBankTemplates");
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        public static GenericResponse GetUserBank(string strTempId, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);

            try
            {
                // Looks up the template by the given template id only.
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_GetBankTemplateId",strTempId);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }


            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        public static GenericResponse DeleteUserBankTemplate(string strTempId, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);

            try
            {
                // Success means only that the procedure ran without throwing. Its first result
                // table is still needed, because Tables[0] is read below.
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_DeleteTemplate", strTempId);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }

            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        /// <summary>
        /// Failure uses message WA34 and success WA3. Unlike the readers, no result table is copied
        /// to ResponseObject, so callers must use ResponseDataset.
        /// </summary>
        public static GenericResponse InsertBankList(string strTemplateId, string strBankId, string strConn,string strMode)
        {
            GenericResponse objResponse = new GenericResponse();
            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);

            try
            {
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_InsertBankTemplate", strTemplateId, strBankId,strMode);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA34"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }

            return objResponse;
        }


        public static GenericResponse GetActiveBankList(string strBankId, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);

            try
            {
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_GetBankDetails", 0);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }

            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;  
        }

        public static GenericResponse GetASBABankList(string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                // Takes no arguments; the bank list for ASBA comes back as the first table.
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_IPOASBAGetBankDetails");
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        public static GenericResponse GetASBACityList(string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                // Takes no arguments; the city list comes back as the first table.
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_IPOASBAGetCityDetails");
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        /// <summary>
        /// All three filters are passed as strings, in bank, city, status order.
        /// </summary>
        public static GenericResponse ASBAWAGetLocationBankMapping(string strBankId,string strCityId,string strStatus,string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_IPOASBAGetLocationBankMapping", strBankId, strCityId, strStatus);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        /// <summary>
        /// Adds or updates a city-to-bank mapping according to strMode. Codes: 1 added, 2 updated,
        /// 3 not found (status false). Any other code means the mapping already exists.
        /// </summary>
        public static GenericResponse ASBAWAGetLocationBankUpdate(string strMode,string strBankId, string strCityId, string strStatus,string struserid, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            // Stays -1 if the call or the read of the first cell throws, so ResponseCode is -1
            // together with the error message in that case.
            int iResult = -1;
            try
            {
                DataSet objDS = objDB.ExecuteDataSet("stp_IPOASBAGetLocationBankUpdate",strMode, strBankId, strCityId, strStatus, struserid);

                // For example, a returned 0 or 7 falls to the last branch, and ResponseCode
                // carries that same number.
                iResult = Convert.ToInt32(objDS.Tables[0].Rows[0][0]);
                if (iResult == 1)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Mapping added successfully");
                }
                else if (iResult == 2)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Mapping updated successfully");
                }
                else if (iResult == 3)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("No such mapping exists");
                }
                else 
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Mapping already exists");
                }

                objResponse.ResponseCode = iResult;
            }
            catch
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseCode = iResult;
                objResponse.Messages.Add("Error occured while saving");
            }

            return objResponse;
        }

        public static GenericResponse ASBAWAGetLocationBank(string strBankId, string strCityCode, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                // Fetches one mapping by bank id and city code, for editing.
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_IPOASBAGetLocationBankEdit",strBankId,strCityCode);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }

            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        public static GenericResponse GetBankProductMappingDetails(string strProductType, string strBankAccNo,string strBankProductMapId, string strConn)
        {
            GenericResponse objResponse = new GenericResponse();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            try
            {
                // Filters by product type, account number and mapping id, in that order.
                objResponse.ResponseDataset = objDB.ExecuteDataSet("stp_WALoadBankProductMapping", strProductType, strBankAccNo, strBankProductMapId);
            }
            catch (Exception ex)
            {
                objResponse.ResponseDataset = null;
            }
            objResponse.Messages = new List<string>();
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.ResponseObject = objResponse.ResponseDataset.Tables[0];
            }

            return objResponse;
        }

        /// <summary>
        /// strMode and nMappingId select the action in the procedure. Codes 1 to 4 each set status,
        /// code and message; 2 is the only listed failure.
        /// </summary>
        public static GenericResponse SaveBankProductMappingDetails(string strProductType, string strAccNo, string strLoginId,
                                                                    string strConn,string strMode ,int nMappingId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            Database objDB = DatabaseFactory.CreateDatabase(strConn, true);
            int iResult = -1;
            try
            {
                DataSet objDS = objDB.ExecuteDataSet("stp_WAAddUpdateBankProductMapping", strProductType, strAccNo, strLoginId, strMode, nMappingId);

                // If the call or this read throws, the catch sets ResponseCode to -1.
                iResult = Convert.ToInt32(objDS.Tables[0].Rows[0][0]);
                
                // A code outside 1 to 4 adds no message and leaves ResponseStatus and ResponseCode
                // as the new GenericResponse holds them, because both are set only inside the
                // branches.
                if (iResult == 1)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.ResponseCode = 1;
                    objResponse.Messages.Add("Mapping added successfully");
                }
                else if (iResult == 2)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseCode = 2;
                    objResponse.Messages.Add("Mapping already exists");
                }
                else if (iResult == 3)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.ResponseCode = 3;
                    objResponse.Messages.Add("Mapping updated successfully");
                }
                else if (iResult == 4)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.ResponseCode = 4;
                    objResponse.Messages.Add("Mapping deleted successfully");
                }
                
            }
            catch(Exception e)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseCode = iResult;
                objResponse.Messages.Add("Error occured while saving");
            }

            return objResponse;
        }

    }
}
