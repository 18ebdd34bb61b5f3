/*
 * Checks that ScripMasterDetails loads default profile scrips into the OC profile database and
 * writes one log row per target in the web admin database. Profile builds the one-row staging
 * table that both facts pass in. Log reads back the rows logged under one sEnteredBy, sorted by
 * template id. The second fact turns the single interface flag on and seeds the template table, so
 * the save goes to every template except DEFAULTCHARTTEMPLATE. The flag and the table are shared
 * with other tests, so a finally block restores both.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ScripMasterDetailsTests
    {
        private static readonly string strOC = GenericConfigManager.OCPROFILEDB_CONN_STRING;

        /// <summary>Default profile scrips in the 19 columns of the OC staging table.</summary>
        internal static DataTable Profile(int nProfileId, int nMappedSeg, int nToken, int nExpiry = 0, double dStrike = -1, string strOpt = "", string strInst = "EQUITIES", int nAsset = 0)
        {
            // Columns are added without a type, so each holds strings. Their order must match the
            // positional values in Rows.Add below.
            DataTable dt = new DataTable();
            foreach (string strColumn in "nProfileId,sProfileName,sUserCode,nMarketSegmentId,nToken,sSymbol,sSeries,nExpiryDate,nStrikePrice,sOptionType,sInstrumentName,nInstrumentType,nSequenceNum,nRegularLot,nPriceTick,nPriceBdAttribute,nOldToken,sISINCode,nAssetToken".Split(','))
                dt.Columns.Add(strColumn);
            // The symbol is "SYM" followed by the token, so 930001 becomes SYM930001. Instrument
            // defaults to EQUITIES with strike -1 and expiry 0.
            dt.Rows.Add(nProfileId, "Profile " + nProfileId, "", nMappedSeg, nToken, "SYM" + nToken, "", nExpiry, dStrike, strOpt, strInst, 0, 1, 1, 5, 100, 0, "", nAsset);
            return dt;
        }

        private static DataTable Log(string strEnteredBy)
        {
            return TestDb.Table(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT sTemplateId, sServerIp, sDbName, sStatus, sErrMsg FROM tbl_DefaultProfileScripsLog WHERE sEnteredBy = @p0 ORDER BY sTemplateId", strEnteredBy);
        }

        [Fact]
        public void SaveProfileDetails_LoadsTheProfileDatabaseAndLogs()
        {
            GenericResponse response = ScripMasterDetails.SaveProfileDetails(strOC, Profile(9301, 8, 930001), "SMDADMIN");
            // For this one-row load, the first cell of the returned table must be 1.
            Assert.Equal(1, System.Convert.ToInt32(response.ResponseDataset.Tables[0].Rows[0][0]));
            DataRow row = ScripMasterDetails.GetDefaultProfileScripsList(strOC).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single(r => (int)r["nProfileId"] == 9301);
            // The row was staged with mapped segment 8 and is listed under nSegmentId 3.
            Assert.Equal(3, row["nSegmentId"]);
            Assert.Equal(930001, row["nToken"]);
            DataRow log = Log("SMDADMIN").Rows[0];
            // With single interface off there is exactly one log row, for the local server and the
            // ocprofile database.
            Assert.Equal(new object[] { "127.0.0.1", "ocprofile", "Success" }, new[] { log["sServerIp"], log["sDbName"], log["sStatus"] });

            // Clone copies the columns but no rows, so saving this empty table must report 0.
            Assert.Equal(0, System.Convert.ToInt32(ScripMasterDetails.SaveProfileDetailsInOCdB(strOC, Profile(9301, 8, 930001).Clone(), "SMDADMIN", "").Tables[0].Rows[0][0]));
        }

        [Fact]
        public void SingleInterface_LoadsEveryTemplateButTheChartTemplate()
        {
            // Four templates are seeded. SMDT2 has an empty connection string and SMDT3 names a
            // database the test expects to fail. DEFAULTCHARTTEMPLATE points at the working
            // database but should be skipped.
            TestDb.Execute(GenericConfigManager.ODINCONFIG_CONN_STRING, "DELETE FROM tbl_DATUtilityTemplates; INSERT INTO tbl_DATUtilityTemplates VALUES ('SMDT1', 'Server=127.0.0.1;Uid=adminbl;Database=ocprofile;Pwd=adminbl', NULL), ('SMDT2', '', NULL), ('SMDT3', 'Server=127.0.0.1;Uid=adminbl;Database=smdnone;Pwd=adminbl', NULL), ('DEFAULTCHARTTEMPLATE', 'Server=127.0.0.1;Uid=adminbl;Database=ocprofile;Pwd=adminbl', NULL)");
            GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS = "ON";
            try
            {
                GenericResponse response = ScripMasterDetails.SaveProfileDetails(strOC, Profile(9302, 1, 930002), "SMDADMIN2");
                Assert.Equal(0, response.ResponseCode);
                Assert.Single(TestDb.Table(strOC, "SELECT 1 FROM tbl_SystemProfile WHERE nProfileId = 9302").Rows);
                DataTable log = Log("SMDADMIN2");
                // The log is sorted by template id and holds no row for DEFAULTCHARTTEMPLATE.
                // SMDT2 fails for lack of a connection string.
                Assert.Equal(new[] { "SMDT1:Success", "SMDT2:Fail", "SMDT3:Fail" }, log.Rows.Cast<DataRow>().Select(r => r["sTemplateId"] + ":" + r["sStatus"]));
                Assert.Equal("Could not find OC Connection string for DefaultProfile", log.Rows[1]["sErrMsg"]);
            }
            finally
            {
                // Restored in finally so that the other facts see single interface off and an
                // empty template table.
                GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS = "OFF";
                TestDb.Execute(GenericConfigManager.ODINCONFIG_CONN_STRING, "DELETE FROM tbl_DATUtilityTemplates");
            }
        }
    }
}
