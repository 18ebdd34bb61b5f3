/*
 * Refreshes scrip expiry details in one or more profile databases from the latest contract details
 * in the ODIN database. ChangeExpiry picks the targets. With the single-interface switch ON, it
 * walks each profile connection row and calls SaveDetailsInTeamplate for it; otherwise it runs
 * ChangeExpiryForExpiredScrips once against the OC profile connection. For each target,
 * GetExpiryDate reads the scrips, GetExpiredScripDetailsfromOdindB turns them into XML, and the
 * ODIN procedure returns their latest details. Those rows are bulk-copied into a staging table,
 * which a final procedure in the target database then consumes.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Linq;
using LORVETRO.GenericBL;
namespace LORVETRO.AdminBL
{
    public class DefaultProfileScripsExpiry
    {
        #region Generate Default Chart Templates
        /// <summary>
        /// In the single-interface path, each processed profile overwrites ResponseDataset, so only
        /// the last profile's dataset is returned. A run where no profile qualifies returns a
        /// response with no dataset assigned.
        /// </summary>
        public static GenericResponse ChangeExpiry()
        {
            GenericResponse objResponse = new GenericResponse();
            string strEPOCConnString = GenericConfigManager.OCPROFILEDB_CONN_STRING;
            Database objDataBaseEPOrderRouting = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);

            #region "To Validate Single Interface Active - dbo.tbl_WASingleInterface"
            // The comparison is exact and case-sensitive, so any other value, including on, takes
            // the single-target branch.
            if (GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS == "ON")
            {
                DataSet dsOCConnection = ScripMasterDetails.SetManagerDetails();
                if (dsOCConnection.Tables != null)
                {
                    for (int i = 0; i < dsOCConnection.Tables[0].Rows.Count; i++)
                    {
                        string strStatus = "";
                        string strErrorMsg = "";

                        string strOCConnString = Convert.ToString(dsOCConnection.Tables[0].Rows[i]["sOCDSNString"]);
                        string strTemplateId = Convert.ToString(dsOCConnection.Tables[0].Rows[i]["sTemplateId"]);
                        // Rows for this template are skipped before any connection work, so it
                        // never gets a refresh here.
                        if (strTemplateId == "DEFAULTCHARTTEMPLATE") continue;

                        if (!string.IsNullOrEmpty(strOCConnString))
                        {
                            // GetDSNVariables must return at least two ';'-separated parts, server
                            // first and database second. With fewer parts, indexing [1] throws.
                            // This loop has no try, so that throw ends the run for all remaining
                            // profiles.
                            string[] strOCDSNVar = (ScripMasterDetails.GetDSNVariables(strOCConnString)).Split(';');
                            string strOCServerIP = strOCDSNVar[0];
                            string strOCDBName = strOCDSNVar[1];

                            // A profile is processed only when both the server and the database name are
                            // present; otherwise it is skipped without any record of the skip.
                            if (!string.IsNullOrEmpty(strOCServerIP) && !string.IsNullOrEmpty(strOCDBName))
                            {
                                objResponse.ResponseDataset = SaveDetailsInTeamplate(strOCConnString, strTemplateId);
                            }
                        }
                        else
                        {
                            strStatus = "Fail";
                            strErrorMsg = "Could not find OC Connection string for DefaultProfile";
                        }
                    }
                }
            }
            else
            {
                // In this branch, exceptions from the ODIN procedure call are not caught inside
                // ChangeExpiryForExpiredScrips, so they reach the caller of ChangeExpiry.
                objResponse = ChangeExpiryForExpiredScrips(strEPOCConnString);
            }
            #endregion

            return objResponse;
        }


        #region METHODS FOR BELOW THE CODE VALIDATED FOR SINGLE INTERFACE 
        /// <summary>
        /// Runs ChangeExpiryForExpiredScrips for one profile and returns only its dataset. Any
        /// exception, including one from the ODIN call, is logged here, so one failing profile does
        /// not stop the loop in ChangeExpiry.
        /// </summary>
        public static DataSet SaveDetailsInTeamplate(string strOCConnString, string strTemplateId)
        {
            GenericResponse objResponse = new GenericResponse();

            try
            {
                string[] strOCDSNVar = (ScripMasterDetails.GetDSNVariables(strOCConnString)).Split(';');
                string strOCServerIP = strOCDSNVar[0];
                string strOCDBName = strOCDSNVar[1];
                Database objDataBaseScripDetails = DatabaseFactory.CreateDatabase(strOCConnString);

                objResponse = ChangeExpiryForExpiredScrips(strOCConnString);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("DefaultProfileScripsExpiry.cs", "SaveDetailsInTeamplate", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return objResponse.ResponseDataset;
        }

        public static GenericResponse ChangeExpiryForExpiredScrips(string strOCConnString)
        {
            GenericResponse objResponse = new GenericResponse();

            // To get the Scrips expirydate list
            DataTable dsScripExpiryDate = GetExpiryDate(strOCConnString);

            // GetExpiryDate logs its own errors and returns a table, so both a failed read and an
            // empty read skip all later steps.
            if (dsScripExpiryDate.Rows.Count > 0)
            {
                // The XML is the procedure's only argument, so it decides which rows come back;
                // only the first result table is used.
                string strScripDetails = GetExpiredScripDetailsfromOdindB(dsScripExpiryDate);
                Database objDataBase = DatabaseFactory.CreateDatabase(GenericConfigManager.ODIN_CONN_STRING);
                objResponse.ResponseDataset = objDataBase.ExecuteDataSet("stp_ODINGetLatestExpiryScripDetails_latest", strScripDetails);

                DataTable table = objResponse.ResponseDataset.Tables[0];

                // * Columns to be added which are missed out in stp_ODINGetLatestExpiryScripDetails_latest procedure
                table.Columns.Add(new DataColumn("nProfileId", typeof(int)));
                // These added columns, like nProfileId above, get no value here, so every row
                // carries them as nulls into the staging table.
                table.Columns.Add(new DataColumn("sProfileName", typeof(string)));
                table.Columns.Add(new DataColumn("sUserCode", typeof(string)));
                table.Columns.Add(new DataColumn("nSequenceNum", typeof(string)));

                // * To Arrange the column position as per the table [dbo].[tbl_BulkSystemProfile] to perform SQL BULK COPY
                table.Columns["nProfileId"].SetOrdinal(0);            // Profile        //0
                // Columns["name"] returns null for a column the procedure did not return. A
                // renamed or absent column therefore makes this chain throw a
                // NullReferenceException, which this method does not catch.
                table.Columns["sProfileName"].SetOrdinal(1);          // ProfileName    //1
                table.Columns["sUserCode"].SetOrdinal(2);             // EP_USERCODE    //2
                table.Columns["nMarketSegmentId"].SetOrdinal(3);      // MSID	         //3
                table.Columns["nToken"].SetOrdinal(4);                // Token	         //4
                table.Columns["sSymbol"].SetOrdinal(5);               // NAME	         //5
                table.Columns["sSeries"].SetOrdinal(6);               // SERIES	         //6
                table.Columns["nExpiryDate"].SetOrdinal(7);           // EXPIRYDT	     //7
                table.Columns["nStrikePrice"].SetOrdinal(8);          // STRIKEPRC	     //8
                table.Columns["sOptionType"].SetOrdinal(9);           // OPTIONTYPE	     //9
                table.Columns["sInstrumentName"].SetOrdinal(10);       // INSTNAME	     //10
                table.Columns["nInstrumentType"].SetOrdinal(11);        // INSTTYPE	     //11
                table.Columns["nSequenceNum"].SetOrdinal(12);         // SEQNUM	         //12
                table.Columns["nRegularLot"].SetOrdinal(13);          // REGULARLOT	     //13
                table.Columns["nPriceTick"].SetOrdinal(14);           // PRICETICK	     //14
                table.Columns["nPriceBdAttribute"].SetOrdinal(15);    // PRICEBDATTR	 //15
                table.Columns["nOldToken"].SetOrdinal(16);            // OLDTOKEN	         //16
                table.Columns["sISINCode"].SetOrdinal(17);            // ISINCODE	     //17
                // Any further columns from the procedure keep ordinals 19 and above and are not
                // copied, because only mappings 0 to 18 are added below.
                table.Columns["nAssetToken"].SetOrdinal(18);        // ASSETTOKEN	     //18

                try
                {
                    Database objDataBaseScripDetails = DatabaseFactory.CreateDatabase(strOCConnString);
                    // The staging table is emptied first, so each run replaces its contents. If
                    // the bulk copy then fails, the catch skips the insert procedure and leaves
                    // the table empty or partly filled.
                    objDataBaseScripDetails.ExecuteNonQuery("stp_TruncateBulkSystemProfile");
                    // With no rows, the copy is skipped but the insert procedure still runs
                    // against the emptied table.
                    if (table.Rows.Count > 0)
                    {
                        SqlBulkCopy bulkSchScripsInsert = new SqlBulkCopy(strOCConnString);
                        bulkSchScripsInsert.DestinationTableName = "dbo.tbl_BulkSystemProfile";
                        // Mappings are by position, so the ordinals set above must match the
                        // column order of dbo.tbl_BulkSystemProfile. With explicit mappings,
                        // SqlBulkCopy copies only the mapped columns.
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(0, 0));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(1, 1));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(2, 2));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(3, 3));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(4, 4));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(5, 5));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(6, 6));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(7, 7));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(8, 8));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(9, 9));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(10, 10));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(11, 11));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(12, 12));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(13, 13));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(14, 14));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(15, 15));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(16, 16));
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(17, 17));                   
                        bulkSchScripsInsert.ColumnMappings.Add(new SqlBulkCopyColumnMapping(18, 18));
                        // A timeout of 0 removes the time limit. BatchSize 5000 splits the rows,
                        // so 12,000 rows go as 5,000, 5,000 and 2,000. Without an external
                        // transaction, each batch commits on its own.
                        bulkSchScripsInsert.BulkCopyTimeout = 0;
                        bulkSchScripsInsert.BatchSize = 5000;
                        try { bulkSchScripsInsert.WriteToServer(table); }
                        finally { bulkSchScripsInsert.Close(); }
                        bulkSchScripsInsert = null;
                    }
                    objResponse.ResponseDataset = objDataBaseScripDetails.ExecuteDataSet("stp_OCInsertLatestExpiryScripDetails");

                }
                catch (Exception ex)
                {
                    ErrorLog.WriteLog("DefaultProfileScripsExpiry.cs", "ChangeExpiry()", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Fills a table from stp_OCGetScripsExpiryDateFromSP in the given database. On any error
        /// it logs and returns the table as it stands, possibly empty, so callers never receive
        /// null.
        /// </summary>
        public static DataTable GetExpiryDate(string strOCConnString)
        {
            DataTable dsExpDate = new DataTable();

            try
            {
                SqlConnection objSqlConnection;
                SqlDataAdapter objSqlAdap;

                string strCon = strOCConnString;

                objSqlConnection = new SqlConnection(strCon);
                objSqlAdap = new SqlDataAdapter("Exec stp_OCGetScripsExpiryDateFromSP", objSqlConnection);
                // Fill opens the connection itself when it finds it closed, and closes it again
                // when done.
                objSqlAdap.Fill(dsExpDate);

                if (objSqlConnection.State != ConnectionState.Closed)
                {
                    objSqlConnection.Close();
                    objSqlConnection.Dispose();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("DefaultProfileScripsExpiry.cs", "GetExpiryDate()", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }

            return dsExpDate;
        }

        /// <summary>
        /// Builds one ScripDetails root with a Scrip element per row, each carrying MSID, AToken,
        /// INSTNAME, STKPRICE and OPTTYPE attributes; two rows give a root with two Scrip children.
        /// With no rows it returns an empty string, not an empty root element.
        /// </summary>
        public static string GetExpiredScripDetailsfromOdindB(DataTable dsExpDate)
        {
            string strScripDetails = string.Empty;
            int iRowCnt = dsExpDate.Rows.Count;

            XmlDocument oXMLDoc = new XmlDocument();
            XmlNode oMainNode = oXMLDoc.CreateElement("ScripDetails");
            oXMLDoc.AppendChild(oMainNode);

            if (dsExpDate.Rows.Count > 0)
            {
                for (int i = 0; i < iRowCnt; i++)
                {
                    XmlNode oChildNode = oXMLDoc.CreateElement("Scrip");
                    XmlAttribute oXMlAttribute;
                    oXMlAttribute = oXMLDoc.CreateAttribute("MSID");
                    // MSID is mapped from nSegmentId through
                    // CommonMethods.ConvertToMappedSegmentId; a database null reaches the mapping
                    // as an empty string.
                    oXMlAttribute.Value = CommonMethods.ConvertToMappedSegmentId(dsExpDate.Rows[i]["nSegmentId"].ToString());
                    oChildNode.Attributes.Append(oXMlAttribute);

                    oXMlAttribute = oXMLDoc.CreateAttribute("AToken");
                    oXMlAttribute.Value = dsExpDate.Rows[i]["nAssetToken"].ToString();
                    oChildNode.Attributes.Append(oXMlAttribute);

                    oXMlAttribute = oXMLDoc.CreateAttribute("INSTNAME");
                    oXMlAttribute.Value = dsExpDate.Rows[i]["sInstrumentName"].ToString();
                    oChildNode.Attributes.Append(oXMlAttribute);

                    oXMlAttribute = oXMLDoc.CreateAttribute("STKPRICE");
                    oXMlAttribute.Value = dsExpDate.Rows[i]["nStrikePrice"].ToString();
                    oChildNode.Attributes.Append(oXMlAttribute);

                    oXMlAttribute = oXMLDoc.CreateAttribute("OPTTYPE");
                    oXMlAttribute.Value = dsExpDate.Rows[i]["sOptionType"].ToString();
                    oChildNode.Attributes.Append(oXMlAttribute);

                    oMainNode.AppendChild(oChildNode);

                    // InnerXml is read after each row, so the value left after the loop holds
                    // every appended row. Attribute values are escaped when serialised.
                    strScripDetails = oXMLDoc.InnerXml;
                }
            }
            return strScripDetails;
        }
        #endregion
        #endregion


    }
}
