/*
 * Tests SecondLevelAuthentication against the web admin database and two HTTP services: vendor
 * server state, token import and state, user token details, PTN types and security questions.
 * AddUser seeds a user's token row and, when asked, an SSO row and a cache entry under the key
 * "SLA:" plus the id. Update builds the instance whose UpdateUserTokenDetails writes the database
 * and then passes the token state to SSO and the cache. SSOStatus reads that state back from the
 * SSO service. The branch fact changes static SSO settings and restores them in finally, because
 * every fact reads the same GenericConfigManager values.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminBL.Tests
{
    public class SecondLevelAuthenticationTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        // A user with a 2FA row, optionally known to SSO (enabled) and to the cache service.
        private static void AddUser(string strUserId, bool bSSO, bool bCached)
        {
            // Every user starts in group SLAG with 3 login attempts. Update later sets the
            // attempts to 0.
            TestDb.Execute(strConn, "INSERT INTO tbl_WAUserTokenDetails (sUserId, sGroupId, nLoginAttempts) VALUES (@p0, 'SLAG', 3)", strUserId);
            if (bSSO)
                TestDb.Execute(strConn, "INSERT INTO tbl_WAUserSSODetails VALUES (@p0, 'SLAG', 'SLAAPP', 'SLAINST', 'Y')", strUserId);
            // The cached value is a JSON string with TokenState 0, so a later read of 1 proves
            // that the update reached the cache.
            if (bCached)
                RestClientHelper.Post<NodeResponse>(ConfigManager.CACHE_SERVICE_URL + "saveUserData",
                    new JObject { ["key"] = "SLA:" + strUserId, ["value"] = new JObject { ["UserId"] = strUserId, ["TokenState"] = 0 }.ToString() }, false);
        }

        private static SecondLevelAuthentication Update(string strUserId, int nTokenState)
        {
            // Only the user and the token state vary, so every call writes token SLA-T9 from
            // vendor SWT.
            return new SecondLevelAuthentication(strConn) { sUserId = strUserId, sGroupId = "SLAG", sTokenId = "SLA-T9", sVendorId = "SWT",
                sAuthStatus = "A", nLoginAttempts = 0, nTokenState = nTokenState, nLoginLevelStatus = 1, nTransactionLevelStatus = 1, sUpdateAll = "N" };
        }

        private static string SSOStatus(string strUserId)
        {
            // DownloadString throws WebException when the service returns an error status or
            // cannot be reached. The branch fact relies on this.
            using (WebClient client = new WebClient())
                return (string)JObject.Parse(client.DownloadString("http://127.0.0.1:8089/sso/2FAStatus/SLAAPP/SLAINST/" + strUserId))["TwoFAStatus"];
        }

        [Fact]
        public void Tokens_VendorsServerStateImportAndTokenState()
        {
            SecondLevelAuthentication sla = new SecondLevelAuthentication(strConn) { sVendorId = "HWT", sNewState = "DOWN" };
            // Setting HWT to DOWN returns code 1, and the vendor list then shows DOWN. An unknown
            // vendor gives 0 or less.
            Assert.Equal(1, sla.UpdateServerState().ResponseCode);
            DataTable vendors = sla.GetVendorList().ResponseDataset.Tables[0];
            Assert.Equal("DOWN", vendors.Rows.Cast<DataRow>().Single(r => (string)r["sVendorId"] == "HWT")["sServerState"]);
            sla.sVendorId = "SLA-NONE";
            Assert.True(sla.UpdateServerState().ResponseCode <= 0);

            // The XML has three tokens: SLA-T1 for HWT, SLA-T2 for a vendor that does not exist,
            // and SLA-T1 again. One is imported and two are skipped.
            sla.sConfigDetails = "<Tokens><Token TokenId=\"SLA-T1\" VendorId=\"HWT\" Seed=\"s1\"/><Token TokenId=\"SLA-T2\" VendorId=\"SLA-NONE\"/>"
                + "<Token TokenId=\"SLA-T1\" VendorId=\"HWT\"/></Tokens>";
            DataRow imported = sla.ImportTokenDetails().ResponseDataset.Tables[0].Rows[0];
            Assert.Equal(1, Convert.ToInt32(imported["nImported"]));
            Assert.Equal(2, Convert.ToInt32(imported["nSkipped"]));

            sla.sTokenId = "SLA-T1";
            sla.sNewState = "LOST";
            // UpdateTokenState returns the updated token row, so its state can be checked without
            // a second read.
            Assert.Equal("LOST", sla.UpdateTokenState().ResponseDataset.Tables[0].Rows[0]["sTokenState"]);
        }

        [Fact]
        public void UpdateUserTokenDetails_UpdatesDatabaseSSOAndCache()
        {
            AddUser("SLAU1", true, true);
            AddUser("SLAU2", false, false);
            // One call produces code 1 and a single message. It also sets the SSO status to Y and
            // the cached TokenState to 1.
            GenericResponse updated = Update("SLAU1", 1).UpdateUserTokenDetails();
            Assert.Equal(1, updated.ResponseCode);
            Assert.Equal("Token details updated", updated.Messages.Single());
            Assert.Equal("Y", SSOStatus("SLAU1"));
            JObject cached = (JObject)RestClientHelper.CacheServiceGetAsync(ConfigManager.CACHE_SERVICE_URL + "getUserDetails/SLAU1").Result.data;
            Assert.Equal(1, (int)cached["TokenState"]);

            // With sViewAllFlag "N" only this user is listed, and vendor SWT appears by name. With
            // "Y", both SLAG users seeded here are listed.
            SecondLevelAuthentication view = new SecondLevelAuthentication(strConn) { sUserId = "SLAU1", sGroupId = "SLAG", sViewAllFlag = "N" };
            DataRow row = view.GetUserTokenDetails().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("SLA-T9", row["sTokenId"]);
            Assert.Equal("Soft token server", row["sVendorName"]);
            view.sViewAllFlag = "Y";
            Assert.Equal(2, view.GetUserTokenDetails().ResponseDataset.Tables[0].Rows.Count);

            // Token state 0 turns the SSO status back to N.
            Update("SLAU1", 0).UpdateUserTokenDetails();
            Assert.Equal("N", SSOStatus("SLAU1"));
        }

        [Fact]
        public void UpdateUserTokenDetails_SSOOffUnreachableAndCacheBranches()
        {
            AddUser("SLAU3", true, true);
            AddUser("SLAU4", false, false);
            string strHost = GenericConfigManager.SSO_HOST_IP_ADDRESS;
            try
            {
                // With SSO off the update reports plain success and sends nothing to SSO. SLAU3
                // therefore has no SSO record, and the status read throws.
                GenericConfigManager.IS_SSO_ENABLED = false;
                Assert.Equal("Token details updated", Update("SLAU3", 1).UpdateUserTokenDetails().Messages.Single());
                Assert.Throws<WebException>(() => SSOStatus("SLAU3"));

                GenericConfigManager.IS_SSO_ENABLED = true;
                // The host now points at port 1 on this machine, which the fact expects to refuse
                // connections. The message therefore ends with the failure reason.
                GenericConfigManager.SSO_HOST_IP_ADDRESS = "127.0.0.1:1";
                Assert.StartsWith("Token details updated but update failed at SSO server due to ", Update("SLAU3", 1).UpdateUserTokenDetails().Messages.Single());
                // SLAU4 does not sign in through SSO, so the failure is not reported; the cache does not know SLAU4.
                Assert.Equal("Token details updated but update failed in Redis", Update("SLAU4", 1).UpdateUserTokenDetails().Messages.Single());
            }
            finally
            {
                // Both settings are restored whatever happens, because the other facts expect SSO
                // on and the original host.
                GenericConfigManager.IS_SSO_ENABLED = true;
                GenericConfigManager.SSO_HOST_IP_ADDRESS = strHost;
            }
            // A user with no token row still receives the success message, while the code is 0 or
            // less.
            GenericResponse missing = Update("SLA-NOBODY", 1).UpdateUserTokenDetails();
            Assert.True(missing.ResponseCode <= 0);
            Assert.Equal("Token details updated", missing.Messages.Single());
        }

        [Fact]
        public void PTNType_ListAndChange()
        {
            SecondLevelAuthentication sla = new SecondLevelAuthentication(strConn);
            // Three PTN types exist. UpdatePTNType returns the refreshed list with exactly one row
            // marked cSelected "Y".
            Assert.Equal(3, sla.GetUserPTNType().ResponseDataset.Tables[0].Rows.Count);
            DataTable types = sla.UpdatePTNType("2").ResponseDataset.Tables[0];
            Assert.Equal("2", types.Rows.Cast<DataRow>().Single(r => (string)r["cSelected"] == "Y")["nPTNTypeId"].ToString());
            // After switching back to type 1, row 0 is expected to be the selected one.
            Assert.Equal("Y", sla.UpdatePTNType("1").ResponseDataset.Tables[0].Rows[0]["cSelected"]);
        }

        [Fact]
        public void SecurityQuestions_SaveListSettingsAndInUse()
        {
            SecondLevelAuthentication sla = new SecondLevelAuthentication(strConn);
            DataTable questions = new DataTable();
            questions.Columns.Add("nQuestionId");
            questions.Columns.Add("sQuestionText");
            questions.Columns.Add("cStatus");
            // An empty id and "0" are both saved as new questions, so two SLA questions exist
            // afterwards. Quotes, an ampersand and angle brackets in the first text must be saved
            // unchanged.
            questions.Rows.Add("", "SLA: your first \"pet\" & <name>?", "A");
            questions.Rows.Add("0", "SLA: city of birth?", "A");
            Assert.True(sla.saveQASettings(questions, "SLAADMIN", "4", "2", "SLA disclaimer").ResponseStatus);

            DataTable saved = sla.getUserQuestion().ResponseDataset.Tables[0];
            DataRow pet = saved.Rows.Cast<DataRow>().Single(r => ((string)r["sQuestionText"]).StartsWith("SLA: your"));
            Assert.Equal("SLA: your first \"pet\" & <name>?", pet["sQuestionText"]);
            int nPetId = Convert.ToInt32(pet["nQuestionId"]);
            questions.Rows.Clear();
            // Saving again with the existing id updates that question in place. Its status becomes
            // "I" and the SLA count stays at 2.
            questions.Rows.Add(nPetId, "SLA: your first pet?", "I");
            Assert.True(sla.saveQASettings(questions, "SLAADMIN", "4", "2", "SLA disclaimer").ResponseStatus);
            Assert.Equal("I", sla.getUserQuestion().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["nQuestionId"]) == nPetId)["cStatus"]);
            Assert.Equal(2, sla.getUserQuestion().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Count(r => ((string)r["sQuestionText"]).StartsWith("SLA:")));

            // SaveQASettings, with a capital S, saves only the counts and the disclaimer. The
            // settings read back show 5 and the new disclaimer text.
            Assert.True(sla.SaveQASettings("5", "3", "SLA terms").ResponseStatus);
            DataRow settings = sla.getQASettings().ResponseDataset.Tables[0].Rows[0];
            Assert.Equal(5, Convert.ToInt32(settings["nQuestionsToSet"]));
            Assert.Equal("SLA terms", settings["sDisclaimer"]);

            // A question counts as in use once any user has an answer to it.
            Assert.False(sla.checkQuestionStatus(nPetId));
            TestDb.Execute(strConn, "INSERT INTO tbl_WAUserTwoFAAnswers VALUES ('SLAU9', @p0, 'Rex')", nPetId);
            Assert.True(sla.checkQuestionStatus(nPetId));
        }
    }
}
