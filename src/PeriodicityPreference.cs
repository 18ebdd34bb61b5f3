/*
 * Loads the periodicity types defined in every active manager database of one manager version and
 * splits them into a stored default order and the rest. GetManagerVerions must run first: it fills
 * the static connection table and tags each active row with its manager version.
 * GetDefaultPeriodicityPreference then caches connection strings for the selected version, gathers
 * periodicities from each database, and moves those named in the web-admin default sequence into
 * the assigned list. SaveDefaultPeroidicityPreference writes the assigned sequence string back for
 * the selected version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text;
using System.Security.Cryptography;

namespace LORVETRO.AdminBL
{
    [Serializable()]
    public class PeriodicityPreference
    {
        #region Variables & Objects
            /// <summary>
            /// Read once when the type is first used, and passed to every error log call in this
            /// class.
            /// </summary>
            private static Boolean bIncludeStackTrace = GenericConfigManager.EXCEPTION_STACKTRACE_STATUS;
            private string strConcatDefaultPeriodicities = string.Empty;
            private string strConcatAssignedPeriodicities = string.Empty;
            private string selectedMgrVer = string.Empty;
            private string webAdminConString = string.Empty;
            /// <summary>
            /// Separator inside dicConnStrings keys. It is public and per instance while the cache
            /// is static, so changing it changes which keys this instance builds and finds.
            /// </summary>
            public string valueSeperator = "@|@";
            private Dictionary<long, string> dicAssignedPeriodicityList = new Dictionary<long, string>();
            private Dictionary<long, string> dicUnAssignedPeriodicityList = new Dictionary<long, string>();
            /// <summary>
            /// Both are static, so every instance in the process shares the manager table and the
            /// connection cache; a later GetManagerVerions on any instance replaces the table for
            /// all.
            /// </summary>
            public static DataTable dtConnStrings= new DataTable();
            public static Dictionary<string, string> dicConnStrings = new Dictionary<string, string>();
        #endregion Variables & Objects        
            
        public PeriodicityPreference()
        {
        }

        public String WebAdminConString { get { return webAdminConString; } set { webAdminConString = value;} }
        public String SelectedManagerVersion { get { return selectedMgrVer; } set { selectedMgrVer = value; } }

        public Dictionary<long, string> AssignedPeriodicityList { get { return dicAssignedPeriodicityList; } }
        public Dictionary<long, string> UnAssignedPeriodicityList { get { return dicUnAssignedPeriodicityList; } }


        public string DefaultPeriodicities { get { return strConcatDefaultPeriodicities; } set { strConcatDefaultPeriodicities = value; } }
        public string AssignedPeriodicities { get { return strConcatAssignedPeriodicities; } set { strConcatAssignedPeriodicities = value; } }


        /// <summary>
        /// Gets the mangers connections
        /// </summary>
        public void GetManagerVerions()
        {           
            // Expects a non-null ResponseDataset whose rows carry the database server, name,
            // login, encrypted password and the two status columns read below.
            GenericResponse gResponse = ManagerSettings.GetManagerSettings(webAdminConString);

            // Clearing first means that, when the new result has no rows, the old table is left
            // empty and the version loop below is skipped.
            dtConnStrings.Clear();
            if ((gResponse.ResponseDataset.Tables.Count > 0) && (gResponse.ResponseDataset.Tables[0].Rows.Count > 0))
                dtConnStrings = gResponse.ResponseDataset.Tables[0];

            if ((dtConnStrings != null) && (dtConnStrings.Rows.Count > 0))
            {
                // Adds the column MakeConnectionStrings reads to match rows against the selected
                // version.
                dtConnStrings.Columns.Add("sManagerVersion");
                foreach (DataRow drService in dtConnStrings.Rows)
                {
                    // Only rows flagged Y and ACTIVE, compared through ToUpper, are queried. Other
                    // rows keep a null version, which MakeConnectionStrings reads as an empty
                    // string.
                    if ((drService["sActive"].ToString().ToUpper() == "Y")
                        && (drService["sActiveStatus"].ToString().ToUpper() == "ACTIVE"))
                    {
                        {
                            StringBuilder strTempConString = new StringBuilder("");
                            strTempConString.Append("server=" + drService["sDBIP"].ToString());
                            strTempConString.Append(";database=" + drService["sDBName"].ToString());
                            strTempConString.Append(";uid=" + drService["sDBLoginId"].ToString());
                            string strDeccryptedPassword = Decrypting(drService["sDBPassword"].ToString());
                            strTempConString.Append(";pwd=" + strDeccryptedPassword);
                            Database dbManager = DatabaseFactory.CreateDatabase(strTempConString.ToString(), true);
                            // Each active manager database is contacted in turn; a failing
                            // connection or query throws out of this method, leaving later rows
                            // without a version.
                            drService["sManagerVersion"] = Convert.ToString(dbManager.ExecuteScalar("stp_GetUserManagerVersion"));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Makes the connnection strings
        /// </summary>
        /// <param name="selectedMgrVersion"></param>
        private void MakeConnectionStrings(string selectedMgrVersion)
        {
            try
            {
                if ((dtConnStrings != null) && (dtConnStrings.Rows.Count > 0))
                {
                    string strDeccryptedPassword = string.Empty;                   
                    foreach (DataRow drService in dtConnStrings.Rows)
                    {
                        String strMgrVer = Convert.ToString(drService["sManagerVersion"]);
                        // Keys join version, database server and database name with the separator,
                        // as in V@|@host@|@db, so the same database is cached once per version.
                        String strKey = (strMgrVer + valueSeperator + drService["sDBIP"].ToString() + valueSeperator + drService["sDBName"].ToString());
                        {
                            // An existing key is never replaced, so a connection string built
                            // earlier stays in use even if the row's login or password changes
                            // later.
                            if (strMgrVer == selectedMgrVersion
                                 && !dicConnStrings.ContainsKey(strKey))
                            {
                                StringBuilder strTempConString = new StringBuilder("");
                                strTempConString.Append("server=" + drService["sDBIP"].ToString());
                                strTempConString.Append(";database=" + drService["sDBName"].ToString());
                                strTempConString.Append(";uid=" + drService["sDBLoginId"].ToString());
                                strDeccryptedPassword = Decrypting(drService["sDBPassword"].ToString());
                                strTempConString.Append(";pwd=" + strDeccryptedPassword);
                                dicConnStrings.Add(strKey,
                                           strTempConString.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed; entries added before it stay in the cache.
                ErrorLog.WriteLog("PeriodicityPreference.cs", "MakeConnectionStrings", bIncludeStackTrace, ex);
            }
        }

        /// <summary>
        /// Decrypts the connection string password
        /// </summary>
        /// <param name="sDatatoDecrypt"></param>
        /// <returns></returns>
        private string Decrypting(string sDatatoDecrypt)
        {
            try
            {
                byte[] bytKey = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
                byte[] bytIV = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

                ICryptoTransform objDecryptor;
                MemoryStream objMemoryStream;
                CryptoStream objCryptoStream;
                // Expects Base64 text. Invalid Base64 or a failed decryption falls to the catch,
                // which returns an empty string, and the connection string then carries an empty
                // password.
                byte[] bytIn = Convert.FromBase64String(sDatatoDecrypt);

                // DESCryptoServiceProvider defaults to CBC mode with PKCS7 padding, which
                // FlushFinalBlock checks and removes; the plain bytes are read as UTF-8.
                SymmetricAlgorithm objSymmetricAlgo = new DESCryptoServiceProvider ();

                objDecryptor = objSymmetricAlgo.CreateDecryptor(bytKey, bytIV);

                objMemoryStream = new MemoryStream();
                objCryptoStream = new CryptoStream(objMemoryStream, objDecryptor, CryptoStreamMode.Write);
                objCryptoStream.Write(bytIn, 0, bytIn.Length);
                objCryptoStream.FlushFinalBlock();
                objCryptoStream.Close();
                return Encoding.UTF8.GetString(objMemoryStream.ToArray());
                              
            }
            catch   
            {
                return "";

            }
        }
       
        /// <summary>
        /// Gets the periodicities
        /// </summary>
        public void GetDefaultPeriodicityPreference()
        {
          
            // Gathers periodicities from every cached manager database of the selected version,
            // then moves those in the stored default order into the assigned list.
            try
            {
               
                MakeConnectionStrings(selectedMgrVer);           
                dicUnAssignedPeriodicityList.Clear();
                // The cache is never pruned, so only the connections whose key starts with the
                // selected version are walked.
                foreach (String ConnectionString in dicConnStrings.Where(kvConn => kvConn.Key.StartsWith(selectedMgrVer + valueSeperator)).Select(kvConn => kvConn.Value))
                {
                    Database dbManager = DatabaseFactory.CreateDatabase(ConnectionString, true);
                    // Tables[0] is read without a check, so a procedure returning no result set
                    // throws and the catch below ends the whole gathering.
                    DataTable dt = dbManager.ExecuteDataSet("stp_GetDynamicPeriodicities").Tables[0];
                    if ((dt != null) && (dt.Rows != null) && (dt.Rows.Count > 0))
                    {
                     
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Column 3 is the periodicity id used as the key and column 0 its
                            // name; when several databases return the same id, the first one
                            // walked keeps its name.
                            if (!dicUnAssignedPeriodicityList.ContainsKey(System.Convert.ToInt64(dr.ItemArray[3])))
                                dicUnAssignedPeriodicityList.Add(System.Convert.ToInt64(dr.ItemArray[3]), System.Convert.ToString(dr.ItemArray[0]));
                        }
                   
                    }

                }
                //get the default sequence.. get it from database
                if ((dicUnAssignedPeriodicityList != null) && (dicUnAssignedPeriodicityList.Count > 0))
                {
                    // The default sequence is read only when at least one periodicity was found;
                    // otherwise the assigned list keeps what an earlier call left in it.
                    Database dbWebAdmin = DatabaseFactory.CreateDatabase(webAdminConString, true);
                    DataTable dtDefaultPeriodicities = dbWebAdmin.ExecuteDataSet("stp_GetDefaultPeriodicitySequence", selectedMgrVer).Tables[0];
                    dicAssignedPeriodicityList.Clear();
                     if ((dtDefaultPeriodicities != null) && (dtDefaultPeriodicities.Rows != null) && (dtDefaultPeriodicities.Rows.Count > 0))
                     {

                         // The first column of the first row is a '|'-separated list of ids. With
                         // found ids 1, 4 and 7 and the sequence "4|1|9", ids 4 and 1 move to the
                         // assigned list, 7 stays unassigned and 9 is ignored. A repeated id is
                         // skipped because it was already removed.
                         List<string> periodicities = dtDefaultPeriodicities.Rows[0].ItemArray[0].ToString().Split(new char[] { '|' }).ToList();
                         foreach (var item in periodicities)
                         {
                             // A non-numeric item throws FormatException, which is logged below
                             // and leaves the lists as filled so far.
                             long Periodictype = Convert.ToInt64(item);
                             if (dicUnAssignedPeriodicityList.ContainsKey(Periodictype))
                             {
                                 dicAssignedPeriodicityList.Add(Periodictype, dicUnAssignedPeriodicityList[Periodictype]);
                                 dicUnAssignedPeriodicityList.Remove(Periodictype);
                             }
                         }
                     }
                }
             }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("PeriodicityPreference.cs", "GetDefaultPeriodicityPreference", bIncludeStackTrace, ex);
            }
        }

        /// <summary>
        /// Saves AssignedPeriodicities for SelectedManagerVersion and returns the row count from
        /// ExecuteNonQuery. A failure is logged and returns 0, which a caller cannot tell apart
        /// from a call that changed no rows.
        /// </summary>
        public int SaveDefaultPeroidicityPreference()
        {
            int iStatus = 0;
         
            try
            {
                Database dbWebAdmin = DatabaseFactory.CreateDatabase(webAdminConString, true);
                iStatus = dbWebAdmin.ExecuteNonQuery("stp_SaveDefaultPeriodicitySequence", selectedMgrVer, this.strConcatAssignedPeriodicities);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("PeriodicityPreference.cs", "SaveDefaultPeroidicityPreference", bIncludeStackTrace, ex);
            }
            return iStatus;
        
        
        }

    }
        
   
}
