/*
 * Exercises the DP master and the mapping of client beneficiary ids to DPs. It covers saving,
 * duplicates and edits, lists filtered by status, group and depository, exchange-wise lookups,
 * default DP checks and inactivation of beneficiary ids. Mappings and EDIS requests are inserted
 * directly into the web admin database, because the inactivation and default rules read them.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class DPMasterTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// Adds a beneficiary-to-DP mapping on exchange 1. nDefault marks which of a user's
        /// mappings is the default one.
        /// </summary>
        private static void Map(string strBenId, string strUserId, string strDPId, int nDefault)
        {
            TestDb.Execute(strConn, "INSERT INTO tbl_WADPClientMapping (sClientBenefId, nExchange, sUserId, sDPId, bDefault) VALUES (@p0, 1, @p1, @p2, @p3)",
                strBenId, strUserId, strDPId, nDefault);
        }

        [Fact]
        public void DPMaster_SaveListDetailsAndBanks()
        {
            GenericResponse saved = DPMaster.SaveDPDetails("DPT01", "Test Depository", "CDSL", "1", "G1,G2", "admin", 0, strConn, "A", "CDSL");
            Assert.True(saved.ResponseStatus);
            Assert.Equal("DP Details saved successfully", saved.Messages[0]);

            // Adding an existing DP id returns -1 with status false instead of overwriting the
            // record.
            GenericResponse duplicate = DPMaster.SaveDPDetails("DPT01", "Other", "CDSL", "1", "G1", "admin", 0, strConn, "A", "CDSL");
            Assert.Equal(-1, duplicate.ResponseCode);
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal("DP Id already exists", duplicate.Messages[0]);

            // Mode E replaces the name, the type and the group list, so the details read later
            // show only G2.
            Assert.True(DPMaster.SaveDPDetails("DPT01", "Renamed Depository", "NSDL", "1", "G2", "admin", 0, strConn, "E", "NSDL").ResponseStatus);

            // Status "1" with group G2 finds the renamed DP, while status "2" finds nothing. A
            // non-numeric status fails with the generic error.
            DataTable list = (DataTable)DPMaster.GetDPList("DPT01", "", "1", "", "admin", "G2", 0, strConn, "NSDL", "NSDL").ResponseObject;
            Assert.Equal("Renamed Depository", ((DataRow)Assert.Single(list.Rows))["sDPName"]);
            Assert.Empty(((DataTable)DPMaster.GetDPList("DPT01", "", "2", "", "admin", "", 0, strConn, "", "").ResponseObject).Rows);

            GenericResponse bad = DPMaster.GetDPList("", "", "x", "", "admin", "", 0, strConn, "", "");
            Assert.False(bad.ResponseStatus);
            Assert.Equal("An error occurred, please try again", bad.Messages[0]);

            // The DP id is matched after trimming and case folding.
            Assert.Equal("G2", DPMaster.GetDPDetails(" dpt01 ", 0, strConn).ResponseDataset.Tables[0].Rows[0]["sGroupIds"]);
            DataTable banks = (DataTable)DPMaster.GetDPBankNames().ResponseObject;
            Assert.Contains(banks.Rows.Cast<DataRow>(), r => (string)r["sDPBankId"] == "NSDL");
        }

        [Fact]
        public void DPMapping_ListInactivateAndDefaults()
        {
            DPMaster.SaveDPDetails("DPT02", "Mapping Depository", "CDSL", "1", "G1", "admin", 0, strConn, "A", "CDSL");
            Map("DPTB1", "DPT-U1", "DPT02", 1);
            Map("DPTB2", "DPT-U1", "DPT02", 0);
            Map("DPTB3", "DPT-U2", "DPT02", 0);

            // The name filter " mapping " is trimmed and matched case-insensitively inside the DP
            // name, and "DPTB" matches all three beneficiary ids. The result is 3 rows and no
            // messages.
            GenericResponse found = DPMaster.GetDPListExchangeWise(1, "DPT02", " mapping ", "DPTB");
            Assert.Equal(3, found.ResponseDataset.Tables[0].Rows.Count);
            Assert.Empty(found.Messages);
            // With no mapping on exchange 2 the call still returns status true, and reports the
            // absence through two messages rather than a failure.
            GenericResponse none = DPMaster.GetDPListExchangeWise(2, "DPT02", "", "");
            Assert.True(none.ResponseStatus);
            Assert.Equal(new[] { "DP Id Information Not Available", "DP Id Information Not Available For Exchange" }, none.Messages);

            Assert.Equal(3, DPMaster.GetClientDPDetails().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Count(r => (string)r["sDPId"] == "DPT02"));

            // DPT-U2 has no default DP; DPT-U1's one default on exchange 1 is at DPT02.
            DPMaster objDP = new DPMaster();
            DataTable defaults = DPMaster.GetClientDefaultDPDetails().ResponseDataset.Tables[0];
            // A user with no default DP gets a row whose Return is -1, rather than no row at all.
            Assert.Equal(-1, System.Convert.ToInt32(defaults.Rows.Cast<DataRow>().Single(r => (string)r["sUserId"] == "DPT-U2")["Return"]));
            Assert.True(objDP.CheckDefaultDP("DPT-U1", 1, "DPT02"));
            Assert.False(objDP.CheckDefaultDP("DPT-U1", 1, "DPT01"));
            Assert.False(objDP.CheckDefaultDP("DPT-U2", 1, "DPT02"));

            // A beneficiary id that an EDIS request refers to cannot be inactivated: the call
            // returns code 200 and the failure message.
            TestDb.Execute(strConn, "INSERT INTO tbl_WAEDISRequest (sUserId, sClientBenefId) VALUES ('DPT-U1', 'DPTB2')");
            GenericResponse used = objDP.InactiveDPClientBeneficiaryId("DPTB2", "admin", 1);
            Assert.Equal(200, used.ResponseCode);
            Assert.Equal("Client Beneficiary ID Inactivation Fail Used In Transaction", used.Messages[0]);

            // An unused id is inactivated with code 300. A second try on the same id gives Error
            // Inactivation. DPT-U1's default stays at DPT02, because DPTB1 is untouched.
            GenericResponse inactivated = objDP.InactiveDPClientBeneficiaryId("DPTB3", "admin", 1);
            Assert.True(inactivated.ResponseStatus);
            Assert.Equal(300, inactivated.ResponseCode);
            Assert.Equal("Error Inactivation", objDP.InactiveDPClientBeneficiaryId("DPTB3", "admin", 1).Messages[0]);
            Assert.True(objDP.CheckDefaultDP("DPT-U1", 1, "DPT02"));
        }
    }
}
