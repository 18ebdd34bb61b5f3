/*
 * Checks that the default profile expiry job replaces an expired contract held in a system profile
 * with the nearest later contract set up for the same symbol. It also checks that the old token is
 * kept alongside the new one. The job runs once with the single interface setting off and once
 * with it on. Both scrips and profile rows are inserted directly, and the job rewrites the profile
 * row in place.
 */
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class DefaultProfileScripsExpiryTests
    {
        private static readonly string strOC = GenericConfigManager.OCPROFILEDB_CONN_STRING;

        /// <summary>
        /// Adds a profile row holding token 940001 with the same past expiry as the first scrip
        /// below, so the job treats it as expired.
        /// </summary>
        private static void AddExpiredProfileScrip(int nProfileId)
        {
            TestDb.Execute(strOC, "INSERT INTO tbl_SystemProfile (nProfileId, sProfileName, nSegmentId, nToken, sSymbol, nExpiryDate, nStrikePrice, sOptionType, sInstrumentName, nAssetToken) VALUES (@p0, 'DPE', 2, 940001, 'DPESYM', @p1, 500, 'CE', 'OPTSTK', 940000)",
                nProfileId, ScripTests.Expiry(-2));
        }

        private static DataRow ProfileScrip(int nProfileId)
        {
            return TestDb.Table(strOC, "SELECT nToken, nOldToken, nExpiryDate FROM tbl_SystemProfile WHERE nProfileId = @p0", nProfileId).Rows[0];
        }

        [Fact]
        public void ChangeExpiry_RollsExpiredContractsToTheNearestRunningOne()
        {
            // Of the two later contracts, the one at Expiry(20) is nearer than the one at
            // Expiry(50), so it is the one that must be picked.
            ScripTests.AddScrip(2, 940001, "DPESYM", "OPTSTK", ScripTests.Expiry(-2), 500, "CE", nAsset: 940000);
            ScripTests.AddScrip(2, 940002, "DPESYM", "OPTSTK", ScripTests.Expiry(20), 500, "CE", nAsset: 940000);
            ScripTests.AddScrip(2, 940003, "DPESYM", "OPTSTK", ScripTests.Expiry(50), 500, "CE", nAsset: 940000);
            AddExpiredProfileScrip(9401);

            DefaultProfileScripsExpiry.ChangeExpiry();
            DataRow rolled = ProfileScrip(9401);
            // The row now holds the new token and its expiry, and nOldToken keeps the expired
            // token 940001.
            Assert.Equal(new object[] { 940002, 940001, ScripTests.Expiry(20) }, new[] { rolled["nToken"], rolled["nOldToken"], rolled["nExpiryDate"] });

            AddExpiredProfileScrip(9402);
            // With the single interface setting ON, the job also finds one DAT utility template
            // row. The finally block resets the setting and empties the template table.
            TestDb.Execute(GenericConfigManager.ODINCONFIG_CONN_STRING, "DELETE FROM tbl_DATUtilityTemplates; INSERT INTO tbl_DATUtilityTemplates VALUES ('DPET1', 'Server=127.0.0.1;Uid=adminbl;Database=ocprofile;Pwd=adminbl', NULL)");
            GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS = "ON";
            try
            {
                DefaultProfileScripsExpiry.ChangeExpiry();
                Assert.Equal(940002, ProfileScrip(9402)["nToken"]);
            }
            finally
            {
                GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS = "OFF";
                TestDb.Execute(GenericConfigManager.ODINCONFIG_CONN_STRING, "DELETE FROM tbl_DATUtilityTemplates");
            }
        }
    }
}
