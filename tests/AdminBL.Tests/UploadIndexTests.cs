/*
 * Checks that index constituents uploaded from a spreadsheet are resolved to scrip tokens per
 * exchange, written to the feed database and logged per target, and that unresolved rows are
 * returned to the caller. Sheet builds the upload table from comma-separated text. Feed and Log
 * read back what an upload wrote. Flag switches the single-user-interface setting that decides
 * where the upload goes. With the setting on, the upload goes to the feed connection of each row
 * in tbl_DATUtilityTemplates, and a template without a connection string gets a failure log row of
 * its own. Otherwise it goes to the one feed database.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class UploadIndexTests
    {
        private static readonly string strWA = GenericConfigManager.WEBADMIN_CONN_STRING;
        private static readonly string strFeed = GenericConfigManager.ODINFEED_CONN_STRING;

        /// <summary>
        /// Column names come from one comma list and each row's cells from another, so no cell may
        /// contain a comma. A row with more cells than columns makes Rows.Add throw.
        /// </summary>
        private static DataTable Sheet(string strColumns, params string[] arrRows)
        {
            DataTable dt = new DataTable();
            foreach (string strColumn in strColumns.Split(','))
                dt.Columns.Add(strColumn);
            foreach (string strRow in arrRows)
                dt.Rows.Add(strRow.Split(','));
            return dt;
        }

        private static DataTable Feed(string strIndex)
        {
            // Returns one index's constituent tokens in ascending order, so tests can compare them
            // as an ordered list.
            return TestDb.Table(strFeed, "SELECT nToken FROM tbl_IndexConstituents WHERE sIndexName = @p0 ORDER BY nToken", strIndex);
        }

        private static DataTable Log(string strEnteredBy)
        {
            // Log rows are selected by who entered them, so each test uses its own entered-by name
            // and sees only its own rows. They are ordered by template id so the single-interface
            // test can index them.
            return TestDb.Table(strWA, "SELECT sTemplateId, sServerIp, sDbName, sStatus, sErrMsg FROM tbl_PHOENIXUploadUtilityLog WHERE sEnteredBy = @p0 ORDER BY sTemplateId", strEnteredBy);
        }

        private static void Flag(string strValue)
        {
            // This is a global setting shared by all tests; the second test turns it on and must
            // turn it back off in its finally block.
            TestDb.Execute(strWA, "UPDATE tbl_ApplicationConfig SET sParamValue = @p0 WHERE sParamName = 'CONST_SINGLE_USER_INTERFACE_FLAG'", strValue);
        }

        [Fact]
        public void NseUpload_MapsIsinsPushesToTheFeedAndReportsTheRest()
        {
            ScripTests.AddScrip(1, 920001, "UIXAAA", "EQUITIES", strSeries: "EQ", strISIN: "INE0UIX00001");
            ScripTests.AddScrip(1, 920002, "UIXBBB", "EQUITIES", strSeries: "EQ", strISIN: "INE0UIX00002");
            Assert.Contains(UploadIndex.GetExchangeNames().ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => (string)r["sExchangeName"] == "NSE");
            // Three ISINs are asked for but only two exist, so the lookup returns two rows. The
            // upload below receives this data set as the scrips it may map.
            GenericResponse scrips = UploadIndex.GetScripDetails(1, "INE0UIX00001,INE0UIX00002,INE0UIX00009");
            Assert.Equal(2, scrips.ResponseDataset.Tables[0].Rows.Count);

            DataTable sheet = Sheet("Symbol,ISIN Code,Series,sIndex", "UIXAAA,INE0UIX00001,EQ,UIX NSE", "UIXBBB,INE0UIX00002,EQ,UIX NSE", "UIXZZZ,INE0UIX00009,EQ,UIX NSE");
            // Two sheet rows match a returned scrip and count as successes. The third is unmatched
            // and comes back in Table3 by its ISIN, yet the response code is still 0.
            GenericResponse response = UploadIndex.UploadIndexDetailsForNSE("UIXNSE", strWA, sheet, scrips.ResponseDataset, 1);
            Assert.Equal(0, response.ResponseCode);
            Assert.Equal(2, response.SucessRecords);
            Assert.Equal("INE0UIX00009", response.ResponseDataset.Tables["Table3"].Rows[0]["sScrip"]);
            Assert.Equal(new[] { 920001, 920002 }, Feed("UIX NSE").Rows.Cast<DataRow>().Select(r => (int)r["nToken"]));
            DataRow log = Log("UIXNSE").Rows[0];
            // With the flag off, one log row names the feed server and database directly.
            Assert.Equal(new object[] { "127.0.0.1", "odinfeed", "Success" }, new[] { log["sServerIp"], log["sDbName"], log["sStatus"] });
            Assert.Contains(UploadIndex.GetIndexes(1).ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => (string)r["sIndexName"] == "UIX NSE");
        }

        [Fact]
        public void SingleInterface_PushesToEachTemplatesFeed_ForBseMcxAndNcdex()
        {
            ScripTests.AddScrip(8, 920011, "UIXCCC", "EQUITIES", strSeries: "A", strISIN: "INE0UIX00011");
            // Two contracts of one symbol with different expiries; the MCX upload below maps the
            // symbol to the Expiry(5) one, token 920021.
            ScripTests.AddScrip(32, 920021, "UIXGOLD", "FUTCOM", ScripTests.Expiry(5));
            ScripTests.AddScrip(32, 920022, "UIXGOLD", "FUTCOM", ScripTests.Expiry(35));
            Flag("on");
            // UIXT1 points at the feed database and UIXT2 has an empty connection string, which
            // gives one success row and one failure row in the log.
            TestDb.Execute(GenericConfigManager.ODINCONFIG_CONN_STRING, "DELETE FROM tbl_DATUtilityTemplates; INSERT INTO tbl_DATUtilityTemplates VALUES ('UIXT1', NULL, 'Server=127.0.0.1;Uid=adminbl;Database=odinfeed;Pwd=adminbl'), ('UIXT2', NULL, '')");
            try
            {
                // BSE rows are matched by scrip code rather than ISIN; 920019 has no scrip, so it
                // is returned in Table3.
                DataSet bse = UploadIndex.GetScripDetails(8, "920011,920019").ResponseDataset;
                GenericResponse response = UploadIndex.UploadIndexDetailsForBSE("UIXBSE", strWA, Sheet("Scrip Code,sIndex", "920011,UIX BSE", "920019,UIX BSE"), bse, 8);
                Assert.Equal(1, response.SucessRecords);
                Assert.Equal("920019", response.ResponseDataset.Tables["Table3"].Rows[0]["sScrip"]);
                Assert.Equal(920011, Feed("UIX BSE").Rows[0]["nToken"]);
                DataTable log = Log("UIXBSE");
                Assert.Equal(new object[] { "UIXT1", "odinfeed", "Success" }, new[] { log.Rows[0]["sTemplateId"], log.Rows[0]["sDbName"], log.Rows[0]["sStatus"] });
                Assert.Equal("Could not find ODINFEED Connection string for TemplateId = UIXT2.", log.Rows[1]["sErrMsg"]);

                DataSet mcx = UploadIndex.GetScripDetails(32, "UIXGOLD").ResponseDataset;
                Assert.Equal(2, mcx.Tables[0].Rows.Count);
                Assert.Equal(0, UploadIndex.UploadIndexDetailsForMCX("UIXMCX", strWA, Sheet("Symbol,sIndex", "UIXGOLD,UIX MCX"), mcx).ResponseCode);
                Assert.Equal(920021, Feed("UIX MCX").Rows[0]["nToken"]);

                // Nothing exists for UIXNONE, so the data set is empty. The upload then reports
                // code 1, zero successes and the symbol in Table3.
                DataSet ncdex = UploadIndex.GetScripDetails(64, "UIXNONE").ResponseDataset;
                GenericResponse none = UploadIndex.UploadIndexDetailsForNCDEX("UIXNCDEX", strWA, Sheet("Symbol,sIndex", "UIXNONE,UIX NCDEX"), ncdex);
                Assert.Equal(1, none.ResponseCode);
                Assert.Equal(0, none.SucessRecords);
                Assert.Equal("UIXNONE", none.ResponseDataset.Tables["Table3"].Rows[0]["sScrip"]);
            }
            finally
            {
                // Restores the flag and empties the template table even when an assertion fails,
                // so other tests get the single feed path.
                Flag("OFF");
                TestDb.Execute(GenericConfigManager.ODINCONFIG_CONN_STRING, "DELETE FROM tbl_DATUtilityTemplates");
            }
        }
    }
}
