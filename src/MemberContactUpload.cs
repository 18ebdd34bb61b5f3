/*
 * Takes an uploaded table of member contact rows, checks each row, and hands the whole batch to a
 * stored procedure as one XML string. SaveUploadedData drives the flow. For upload identifier "27"
 * it calls UploadMemberContactDetail, which calls ValidateDetails, which runs
 * ValidateContactDetails on each input row and copies the row into a new table with a Y/N error
 * flag and the collected error text. InsertMemberContactDetailsInDB then turns that table into
 * XML, and the DataSet returned by stp_WAInsertMemberContactDetails goes back in the response. The
 * DB* constants name the columns of the validated table, and the CSV* constants name the columns
 * expected in the uploaded table.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;

using LORVETRO.UserBL;
using LORVETRO.GenericBL;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text.RegularExpressions;

namespace LORVETRO.AdminBL
{
   public class MemberContactUpload
    {
        /// <summary>
        /// Column names of the table ValidateDetails builds. InsertMemberContactDetailsInDB reads
        /// the same names back, so a rename must change both sides through these constants.
        /// </summary>
        private const string DBColTransactionId = "sTransactionId";
        private const string DBColEnteredBy = "sEnteredBy"; 
        private const string DBColUserId = "sUserId"; 
        private const string DBColGroupId = "sGroupId";
        private const string DBColRMNumber = "sRMNumber";
        private const string DBColBranchNumber = "sBranchNumber";
        private const string DBColCCNumber = "sCCNumber";
        private const string DBColTechSupportNumber = "sTechSupportNumber";
        private const string DBColErrorFlag = "sErrorFlag";
        private const string DBColErrorMessage = "sErrorMessage"; 

        /// <summary>
        /// Column names the uploaded table must carry. Reading a row by a name that is not a column
        /// throws, so every input row needs all six.
        /// </summary>
        private const string CSVColUserId = "UserId";
        private const string CSVColGroupId = "GroupId";
        private const string CSVColRMNumber = "RMNumber";
        private const string CSVColBranchNumber = "BranchNumber";
        private const string CSVColCCNumber = "CCNumber";
        private const string CSVColTechSupportNumber = "TechSupportNo";


        /// <summary>
        /// Returns an empty GenericResponse, with no database call, when the identifier is not "27"
        /// or the upload has no rows. Rows that fail validation are not dropped: they go to the
        /// stored procedure together with valid ones, marked by ERRORFLAG and ERRORMESSAGE.
        /// </summary>
        public static GenericResponse SaveUploadedData(String strUploadIdentifier, DataTable dtDetails, AdminUser objUser, Boolean bAddACL)
         {
            DataTable dtUploadResult = new DataTable();
            GenericResponse objResp = new GenericResponse();
            string sUserId = objUser.UserId;
            // Built from the user id and the current local time as day, month, four-digit year,
            // hours, minutes and seconds, so two uploads by one user within the same second share
            // the value.
            string strTransactionId = sUserId + "_" + System.DateTime.Now.ToString("ddMMyyyyHHmmss");

            // Equals is called on the identifier itself, so a null identifier throws
            // NullReferenceException rather than skipping the upload.
            if (strUploadIdentifier.Equals("27"))
            {
                dtUploadResult = UploadMemberContactDetail(objUser, dtDetails, strUploadIdentifier, strTransactionId, sUserId);
            }
            // For any other identifier dtUploadResult is still the empty table made above, so this
            // check also covers unknown identifiers.
            if (dtUploadResult.Rows.Count > 0)
            {
                string strXMLRoot = InsertMemberContactDetailsInDB(dtUploadResult);
                Database wa_Database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                // The XML string is passed as the procedure's only parameter value, and the
                // returned DataSet goes to the caller unchanged.
                objResp.ResponseDataset = wa_Database.ExecuteDataSet("stp_WAInsertMemberContactDetails", strXMLRoot);
            }

            return objResp;
        }

        /// <summary>
        /// Produces one MemberContactDetail root with a ContactDetail element per row, each
        /// carrying eight upper-case attributes read from the DB* columns by name. For zero rows it
        /// returns an empty string, not an empty root element, because the string is only taken
        /// inside the loop.
        /// </summary>
        public static string InsertMemberContactDetailsInDB(DataTable dsUploadResult)
        {
            string sXmlString = string.Empty;
            int iCount = dsUploadResult.Rows.Count;
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode Root = xmlDoc.CreateElement("MemberContactDetail");
            xmlDoc.AppendChild(Root);
            if (dsUploadResult.Rows.Count > 0)
            {
                for (int dsUploadresultCount = 0; dsUploadresultCount < iCount; dsUploadresultCount++)
                {
                    XmlNode account = xmlDoc.CreateElement("ContactDetail");

                    // Values go through ToString, so a DBNull cell becomes an empty attribute.
                    // XmlDocument escapes characters such as & and < when the attribute is written
                    // out.
                    XmlAttribute xmlAttributeUserId = xmlDoc.CreateAttribute("USERID");
                    xmlAttributeUserId.Value = dsUploadResult.Rows[dsUploadresultCount][DBColUserId].ToString();
                    account.Attributes.Append(xmlAttributeUserId);

                    XmlAttribute xmlAttributeGroupId = xmlDoc.CreateAttribute("GROUPID");
                    xmlAttributeGroupId.Value = dsUploadResult.Rows[dsUploadresultCount][DBColGroupId].ToString();
                    account.Attributes.Append(xmlAttributeGroupId);

                    XmlAttribute xmlAttributeRMNumber = xmlDoc.CreateAttribute("RMNUMBER");
                    xmlAttributeRMNumber.Value = dsUploadResult.Rows[dsUploadresultCount][DBColRMNumber].ToString();
                    account.Attributes.Append(xmlAttributeRMNumber);

                    XmlAttribute xmlAttributeBranchNumber = xmlDoc.CreateAttribute("BRANCHNUMBER");
                    xmlAttributeBranchNumber.Value = dsUploadResult.Rows[dsUploadresultCount][DBColBranchNumber].ToString();
                    account.Attributes.Append(xmlAttributeBranchNumber);

                    XmlAttribute xmlAttributeCCNumber = xmlDoc.CreateAttribute("CCNUMBER");
                    xmlAttributeCCNumber.Value = dsUploadResult.Rows[dsUploadresultCount][DBColCCNumber].ToString();
                    account.Attributes.Append(xmlAttributeCCNumber);

                    XmlAttribute xmlAttributeTechSupportNumber = xmlDoc.CreateAttribute("TECHSUPPORTNUMBER");
                    xmlAttributeTechSupportNumber.Value = dsUploadResult.Rows[dsUploadresultCount][DBColTechSupportNumber].ToString();
                    account.Attributes.Append(xmlAttributeTechSupportNumber);
                  
                    XmlAttribute xmlAttributeErrorFlag = xmlDoc.CreateAttribute("ERRORFLAG");
                    xmlAttributeErrorFlag.Value = dsUploadResult.Rows[dsUploadresultCount][DBColErrorFlag].ToString();
                    account.Attributes.Append(xmlAttributeErrorFlag);

                    XmlAttribute xmlAttributeErrorMessage = xmlDoc.CreateAttribute("ERRORMESSAGE");
                    xmlAttributeErrorMessage.Value = dsUploadResult.Rows[dsUploadresultCount][DBColErrorMessage].ToString();
                    account.Attributes.Append(xmlAttributeErrorMessage);

                    Root.AppendChild(account);
                    // Overwritten on each pass, so after the last row it holds the whole document
                    // with every element.
                    sXmlString = xmlDoc.InnerXml;
                }
            }
            return sXmlString;
        }

        /// <summary>
        /// Returns ValidateDetails' result for the whole input table, with one output row per input
        /// row in the same order.
        /// </summary>
        private static DataTable UploadMemberContactDetail(AdminUser  objUser, DataTable dtDetails, string strUploadIdentifier, string strTransactionId, string strEnteredBy)
        {
            DataTable dtUploadResult = new DataTable();
            dtUploadResult = ValidateDetails(objUser, dtDetails, strTransactionId, strEnteredBy);
            return dtUploadResult;
        }

        /// <summary>
        /// Builds a ten-column string table and adds one row per input row, in input order,
        /// whatever the validation outcome. The output row count therefore equals the input row
        /// count.
        /// </summary>
        private static DataTable ValidateDetails(AdminUser objUser, DataTable dtDetails, string strTransactionId, string strEnteredBy)
        {
            DataTable dtValidatedData = new DataTable();
            StringBuilder sErrorReport = new StringBuilder(string.Empty);
            DataRow dataRow = null;
            DataRow drDetails = null;

            dtValidatedData.Columns.Add(new DataColumn(DBColTransactionId, typeof(string)));
            dtValidatedData.Columns.Add(new DataColumn(DBColUserId, typeof(string)));
            dtValidatedData.Columns.Add(new DataColumn(DBColGroupId, typeof(string)));            
            dtValidatedData.Columns.Add(new DataColumn(DBColRMNumber, typeof(string)));
            dtValidatedData.Columns.Add(new DataColumn(DBColBranchNumber, typeof(string)));
            dtValidatedData.Columns.Add(new DataColumn(DBColCCNumber, typeof(string)));
            dtValidatedData.Columns.Add(new DataColumn(DBColTechSupportNumber, typeof(string)));
            dtValidatedData.Columns.Add(new DataColumn(DBColEnteredBy, typeof(string)));
            dtValidatedData.Columns.Add(new DataColumn(DBColErrorFlag, typeof(string)));
            dtValidatedData.Columns.Add(new DataColumn(DBColErrorMessage, typeof(string)));
            int rowCount = dtDetails.Rows.Count;

            for (int i = 0; i < rowCount; i++)
            {
                drDetails = dtDetails.Rows[i];
                // Only the out parameter is used here. The GenericResponse that
                // ValidateContactDetails returns is discarded.
                ValidateContactDetails(objUser, drDetails, out sErrorReport);

                dataRow = dtValidatedData.NewRow();
                dataRow[DBColTransactionId] = strTransactionId;
                // User and group ids are copied as raw cell values, so a DBNull stays null in the
                // output. The four numbers go through ToString, so a DBNull there becomes an empty
                // string. The XML step turns both into empty attributes.
                dataRow[DBColUserId] = drDetails[CSVColUserId];
                dataRow[DBColGroupId] = drDetails[CSVColGroupId];
                dataRow[DBColRMNumber] = drDetails[CSVColRMNumber].ToString();
                dataRow[DBColBranchNumber] = drDetails[CSVColBranchNumber].ToString();
                dataRow[DBColCCNumber] = drDetails[CSVColCCNumber].ToString();
                dataRow[DBColTechSupportNumber] = drDetails[CSVColTechSupportNumber].ToString();                
                dataRow[DBColEnteredBy] = strEnteredBy;
                // Any appended message marks the row. A non-empty report gives flag Y and an empty
                // one gives N; the char is stored as a one-letter string.
                if (sErrorReport.ToString().Length > 0)
                {
                    dataRow[DBColErrorFlag] = 'Y';
                }
                else
                {
                    dataRow[DBColErrorFlag] = 'N';
                }
                dataRow[DBColErrorMessage] = sErrorReport.ToString();
                dtValidatedData.Rows.Add(dataRow);
            }
            return dtValidatedData;
        }

        /// <summary>
        /// Collects every rule a row breaks into sbErrorReport, each message ending with " | ", and
        /// does not stop at the first failure. Example: a blank user id, group id and all four
        /// numbers give "User Id &amp; Group Id is not provided please provide atleast Group Id |
        /// Atleast one contact no should be provide | Group id is not provided | ". The returned
        /// GenericResponse is a new instance that no check touches.
        /// </summary>
        private static GenericResponse ValidateContactDetails(AdminUser objUser, DataRow drUploadDetails, out StringBuilder sbErrorReport)
        {
            GenericResponse objResponse = new GenericResponse();
            sbErrorReport = new StringBuilder(string.Empty);

            // Lengths are tested on the raw text with no trimming, so a value made of spaces
            // counts as provided and goes on to the number checks.
            string sUserId = drUploadDetails[CSVColUserId].ToString();
            string sGroupId = drUploadDetails[CSVColGroupId].ToString();
            string sRMNumber = drUploadDetails[CSVColRMNumber].ToString();
            string sBranchNumber = drUploadDetails[CSVColBranchNumber].ToString();
            string sCCNumber = drUploadDetails[CSVColCCNumber].ToString();
            string sTechSupportNumber = drUploadDetails[CSVColTechSupportNumber].ToString();
          
            if (sUserId.Length == 0 && sGroupId.Length == 0)
            {
                sbErrorReport.Append("User Id & Group Id is not provided please provide atleast Group Id | ");
            }

            if (sRMNumber.Length == 0 && sBranchNumber.Length == 0 && sCCNumber.Length == 0 && sTechSupportNumber.Length == 0)
            {
                sbErrorReport.Append("Atleast one contact no should be provide | ");
            }

            // A missing group id is reported here even when the combined check above has already
            // reported it, so a row with neither id carries both messages.
            if (sGroupId.Length == 0)
            {
                sbErrorReport.Append("Group id is not provided | ");
            }           
            
            // Each number is checked only when present. A value longer than 20 characters gives
            // the shared length message, which does not say which field failed, and
            // GenericMethods.IsValidMobile is called only for values of 20 characters or fewer.
            // Example: a 21-character RMNumber yields only the length message.
            if (sRMNumber.Length > 0)
            {                
                    if (sRMNumber.Length > 20)
                    {
                        sbErrorReport.Append("Phone no. should not be more than " + 20 + " characters | ");
                    }
                    else if (!GenericMethods.IsValidMobile(sRMNumber))
                    {
                        sbErrorReport.Append("Invalid RMNumber | ");
                    }                
            }

            if (sBranchNumber.Length > 0)
            {
                if (sBranchNumber.Length > 20)
                {
                    sbErrorReport.Append("Phone no. should not be more than " + 20 + " characters | ");
                }
                else if (!GenericMethods.IsValidMobile(sBranchNumber))
                {
                    sbErrorReport.Append("Invalid BranchNumber | ");
                }
            }

            if (sCCNumber.Length > 0)
            {
                if (sCCNumber.Length > 20)
                {
                    sbErrorReport.Append("Phone no. should not be more than " + 20 + " characters | ");
                }
                else if (!GenericMethods.IsValidMobile(sCCNumber))
                {
                    sbErrorReport.Append("Invalid CCNumber | ");
                }
            }

            if (sTechSupportNumber.Length > 0)
            {
                if (sTechSupportNumber.Length > 20)
                {
                    sbErrorReport.Append("Phone no. should not be more than " + 20 + " characters | ");
                }
                else if (!GenericMethods.IsValidMobile(sTechSupportNumber))
                {
                    sbErrorReport.Append("Invalid TechSupportNumber | ");
                }
            }
          
            return objResponse;
        }
    }
}
