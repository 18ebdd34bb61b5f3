/*
 * Exercises IndexScripMaster against the web-admin database. One test saves, replaces and lists
 * scrip templates, and the other queries index lists and the index master. Template input is built
 * by Scrips. A save under an existing name replaces what that name held, so the assertions in the
 * first test depend on running in the order shown.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class IndexScripMasterTests
    {
        /// <summary>
        /// Every call in the class uses this one database, so template names must not clash with
        /// rows written by other tests.
        /// </summary>
        private static readonly string strWA = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// Builds a table with an int nMarketType column and six string columns. Each code becomes
        /// one active NSE EQ row whose name and mapped code are derived from the code: "ISM1" gives
        /// "Scrip ISM1" and "MISM1". Passing no codes yields the columns with no rows.
        /// </summary>
        private static DataTable Scrips(params string[] arrCodes)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("nMarketType", typeof(int));
            foreach (string strColumn in new[] { "sExchange", "sScripCode", "sSeries", "sScripName", "sMappedCode", "sStatus" })
                dt.Columns.Add(strColumn);
            foreach (string strCode in arrCodes)
                dt.Rows.Add(1, "NSE", strCode, "EQ", "Scrip " + strCode, "M" + strCode, "A");
            return dt;
        }

        [Fact]
        public void ScripTemplates_SaveReplaceAndList()
        {
            Assert.True(IndexScripMaster.SaveTemplateDetails(strWA, "ISM Template", Scrips("ISM1", "ISM2")).ResponseStatus);
            Assert.Equal(2, IndexScripMaster.GetTemplateDetails(strWA, "ISM Template").ResponseDataset.Tables[0].Rows.Count);
            // Saving again under the same name replaces the two earlier rows instead of adding to
            // them, so only ISM3 is read back.
            Assert.True(IndexScripMaster.SaveTemplateDetails(strWA, "ISM Template", Scrips("ISM3")).ResponseStatus);
            Assert.Equal("ISM3", IndexScripMaster.GetTemplateDetails(strWA, "ISM Template").ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single()["sScripCode"]);
            DataTable templates = IndexScripMaster.GetDefaultTemplatesList(strWA).ResponseDataset.Tables[0];
            // nScrips arrives as a long count, hence 1L. The row is picked by template name
            // because other templates may also be listed.
            Assert.Equal(1L, templates.Rows.Cast<DataRow>().Single(r => (string)r["sTemplateName"] == "ISM Template")["nScrips"]);
            // A table with no rows is refused rather than saved as an empty template.
            Assert.False(IndexScripMaster.SaveTemplateDetails(strWA, "ISM Empty", Scrips()).ResponseStatus);

            // A blank name saves nothing and leaves no staged rows for the next template.
            Assert.False(IndexScripMaster.SaveTemplateDetails(strWA, "", Scrips("ISM4")).ResponseStatus);
            Assert.True(IndexScripMaster.SaveTemplateDetails(strWA, "ISM T2", Scrips("ISM5")).ResponseStatus);
            Assert.Equal("ISM5", IndexScripMaster.GetTemplateDetails(strWA, "ISM T2").ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single()["sScripCode"]);
        }

        [Fact]
        public void IndexLists_FilterAndReportABadStatus()
        {
            // The third argument filters the list. With "1" and group "G1" the list contains NIFTY
            // 50, and with "2" it returns no rows. The unparseable "x" yields a failed response
            // carrying the generic error message, not an exception.
            GenericResponse list = IndexScripMaster.GetIndexList("NSE", "NIFTY", "1", "admin", "G1", strWA);
            Assert.True(list.ResponseStatus);
            Assert.Contains(((DataTable)list.ResponseObject).Rows.Cast<DataRow>(), r => (string)r["sIndexName"] == "NIFTY 50");
            Assert.Empty(((DataTable)IndexScripMaster.GetIndexList("NSE", "NIFTY", "2", "admin", "", strWA).ResponseObject).Rows);
            GenericResponse bad = IndexScripMaster.GetIndexList("", "", "x", "admin", "", strWA);
            Assert.False(bad.ResponseStatus);
            Assert.Equal("An error occurred, please try again", bad.Messages[0]);
            // GetIndexes takes no connection string and still lists SENSEX.
            Assert.Contains(IndexScripMaster.GetIndexes().ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => (string)r["sIndexName"] == "SENSEX");
        }
    }
}
