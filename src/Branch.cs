/*
 * Holds one branch's fields as a plain property record, and offers static methods that save, list,
 * validate and remap branches through stored procedures. The static methods share one Database,
 * kept in the static dbWebAdmin and created lazily by whichever of them runs first. It is built
 * from the static strConnection set by the Branch(string) constructor, or from GetBranchMaster's
 * own argument. Once created it is reused for every later call, so the first call fixes the
 * connection. Results become GenericResponse status and message codes, and only the second
 * SubmitBranchDetails overload catches exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.AdminBL
{
    public class Branch
    {
        /// <summary>
        /// Created on first use by any static method. After that, no connection string passed in or
        /// set later is consulted.
        /// </summary>
        static Database dbWebAdmin;

        #region Class variables
        private string strBranchCode;
        private string strBranchName;
        private string strNSEExchange;
        private string strBSEExchange;
        private string strHOAllowed;
        private string strBranchAdd;
        private string strContactPerson;
        private string strContactNo;
        private string strStatus;
        private string strLastModifiedBy;
        /// <summary>
        /// Static, so the last Branch(string) constructed sets it for the whole process, and it
        /// matters only until dbWebAdmin exists.
        /// </summary>
        static string strConnection = string.Empty;
        #endregion

        public Branch()
        {
        }

        /// <summary>
        /// Must run before the first static call other than GetBranchMaster; otherwise
        /// CreateDatabase receives an empty string.
        /// </summary>
        public Branch(string strConnString)
        {
            strConnection = strConnString;
        }

        #region Property Definitions
        /// <summary>
        /// These properties are plain wrappers over the private fields, with no trimming or
        /// validation.
        /// </summary>
        public string BranchCode
        {
            set
            {
                strBranchCode = value;
            }
            get
            {
                return strBranchCode;
            }
        }

        public string BranchName
        {
            set
            {
                strBranchName = value;
            }
            get
            {
                return strBranchName;
            }
        }       

        public string NSEExchange
        {
            set
            {
                strNSEExchange = value;
            }
            get
            {
                return strNSEExchange;
            }
        }

        public string BSEExchange
        {
            set
            {
                strBSEExchange = value;
            }
            get
            {
                return strBSEExchange;
            }
        }        

        public string HOAllowed
        {
            set
            {
                strHOAllowed = value;
            }
            get
            {
                return strHOAllowed;
            }
        }

        public string BranchAdd
        {
            set
            {
                strBranchAdd = value;
            }
            get
            {
                return strBranchAdd;
            }
        }

        public string ContactPerson
        {
            set
            {
                strContactPerson = value;
            }
            get
            {
                return strContactPerson;
            }
        }

        public string ContactNo
        {
            set
            {
                strContactNo = value;
            }
            get
            {
                return strContactNo;
            }
        }
        
        public string Status
        {
            set
            {
                strStatus = value;
            }
            get
            {
                return strStatus;
            }
        }
        
        public string LastModifiedBy
        {
            set
            {
                strLastModifiedBy = value;
            }
            get
            {
                return strLastModifiedBy;
            }
        }
        #endregion

        /// <summary>
        /// Saves any number of branches from one XML string in a single call. There is no try, so
        /// database errors reach the caller.
        /// </summary>
        public static GenericResponse SubmitBranchDetails(string strBranchXml)
        {
            GenericResponse objResponse = new GenericResponse();

            int nResponse = 0;
            objResponse.Messages = new List<string>();
            
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            nResponse = dbWebAdmin.ExecuteNonQuery("stp_WAInsertUpdateBranchDetails", strBranchXml);
            // ExecuteNonQuery returns an affected-row count. 0 or any negative count, such as -1
            // when none is reported, is a failure with WA4; anything above 0 is success with WA3.
            if (nResponse <= 0)
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA4"));
            }
            else
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }

            return objResponse;
        }


        /// <summary>
        /// Saves one branch. Code 1 is saved and 2 means the id already exists (status false).
        /// </summary>
        public static GenericResponse SubmitBranchDetails(string strBranchId, string strBranchName,string strGroupAdminId,
                                                          bool bStatus, string strMode, string strBranchAddress, string strBranchCity, 
                                                          string strBranchPinCode, string strBranchContactNumber, string strBranchLongitude,
                                                          string strBranchLatitude, string strCategory, string strContactPerson, 
                                                          string strBranchRemark, int nIsPhoenix = 0)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            int iResult = -1;
            try
            {
                if (dbWebAdmin == null)
                    dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

                // The group admin id is converted inside the try, so a non-numeric id such as "A1"
                // ends in the catch with ResponseCode -1.
                DataSet objDS = dbWebAdmin.ExecuteDataSet("stp_WASaveBranchDetails", strBranchId, strBranchName, Convert.ToInt32(strGroupAdminId), 
                                                          bStatus, strMode, strBranchAddress, strBranchCity, strBranchPinCode, strBranchContactNumber,
                                                          strBranchLongitude, strBranchLatitude, strCategory, strContactPerson, strBranchRemark, nIsPhoenix);

                // Any code other than 1 or 2, such as 0, gives the generic failure message with
                // status false.
                iResult = Convert.ToInt32(objDS.Tables[0].Rows[0][0]);
                if (iResult == 1)
                {
                    objResponse.ResponseStatus = true;
                    objResponse.Messages.Add("Branch Details saved successfully.");
                }
                else if (iResult == 2)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Branch Id already exists.");
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.Messages.Add("Failed to save Branch Details.");
                }

                objResponse.ResponseCode = iResult;
            }
            catch
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseCode = iResult;
                objResponse.Messages.Add("Error occured while saving.");
            }

            return objResponse;
        }


        /// <summary>
        /// The connection string it takes is used only while dbWebAdmin is still null. The user id
        /// must be numeric, and with no try, a FormatException from Convert.ToInt32 reaches the
        /// caller.
        /// </summary>
        public static GenericResponse GetBranchMaster(string strWAConString, string strBranchId, string strBranchNameLike, string strGroupAdmin,
                                                        int iStatus, string strWAUserId, int nIsPhoenix=0)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strWAConString, true);
             
            objResponse.ResponseDataset = dbWebAdmin.ExecuteDataSet("stp_WAGetBranchDetails", strBranchId, strBranchNameLike, 
                                                                    strGroupAdmin, iStatus, Convert.ToInt32(strWAUserId),nIsPhoenix);
            if (objResponse.ResponseDataset != null)
                objResponse.ResponseStatus = true;
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }

            return objResponse;
        }     

        public static GenericResponse ValidateBranchMapping(string strBranchId)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            string strResult = string.Empty;
            // The scalar is cast to string, so only a string equal to "1" counts. Null gives
            // status false and adds no message, while a non-string result such as an int or DBNull
            // throws on the cast to the caller.
            strResult =(string) dbWebAdmin.ExecuteScalar("stp_ValidateBranchMapping",strBranchId);
            if (strResult == "1")
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA7"));
            }
            else
                objResponse.ResponseStatus = false;

            return objResponse;
        }

        public static GenericResponse MapClientToActiveBranch(string strBranchId, string strBranchIdOld)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();
            if (dbWebAdmin == null)
                dbWebAdmin = DatabaseFactory.CreateDatabase(strConnection, true);

            string strResult = string.Empty;
            // The new branch id is passed first and the old one second. A "1" result gives WA3;
            // any other string or null gives WA5, and a non-string result throws on the cast.
            strResult = (string)dbWebAdmin.ExecuteScalar("stp_MapBranchToActive", strBranchId, strBranchIdOld);
            if (strResult == "1")
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }
    }
}
