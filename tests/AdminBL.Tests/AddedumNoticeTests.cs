/*
 * Runs the notice classes against a live database. Each test adds notices through SaveNoticeMaster
 * and finds their ids by listing in mode "V". It then drives edits, client mapping, acceptance and
 * reports, checking both stored values and the exact messages returned. Titles and client ids
 * start with ANT and must not already exist, since adds are asserted to succeed and look-ups use
 * Single.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class AddedumNoticeTests
    {
        /// <summary>
        /// Dates are sent as dd/MM/yyyy text spanning yesterday to five days ahead, so the notice
        /// is current whatever day the tests run.
        /// </summary>
        private static AddedumNotice Notice(string strMode, string strTitle, int nId = 0, int nShowToAll = 1)
        {
            return new AddedumNotice
            {
                Mode = strMode, NoticeID = nId, NoticeTitle = strTitle, NoticeDescription = "Terms for " + strTitle, Status = "A", EnteredBy = "tester",
                FromDate = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy"), ToDate = DateTime.Today.AddDays(5).ToString("dd/MM/yyyy"),
                ShowCheckBox = 1, CheckBoxLabel = "I agree", ShowToAllClients = nShowToAll
            };
        }

        private static int Save(string strTitle, int nShowToAll)
        {
            Assert.True(Notice("A", strTitle, 0, nShowToAll).SaveNoticeMaster().ResponseStatus);
            DataTable list = Notice("V", "").GetNoticeMaster().ResponseDataset.Tables[0];
            // Single fails if the title is absent or appears more than once.
            return Convert.ToInt32(list.Rows.Cast<DataRow>().Single(r => (string)r["sNoticeTitle"] == strTitle)["nNoticeId"]);
        }

        [Fact]
        public void NoticeMaster_AddEditDuplicateAndMissing()
        {
            GenericResponse added = Notice("A", "ANT Risk notice").SaveNoticeMaster();
            Assert.Equal("Record saved successfully", added.Messages[0]);
            int nId = Save("ANT Fee notice", 1);

            AddedumNotice edit = Notice("E", "ANT Fee notice v2", nId);
            edit.Status = "I";
            Assert.True(edit.SaveNoticeMaster().ResponseStatus);
            DataRow row = new AddedumNotice { Mode = "V", NoticeID = nId }.GetNoticeMaster().ResponseDataset.Tables[0].Rows[0];
            Assert.Equal("ANT Fee notice v2", row["sNoticeTitle"]);
            Assert.Equal("I", row["sStatus"]);

            // This is the same title as the notice added at the start of this test, so the add is
            // refused.
            GenericResponse duplicate = Notice("A", "ANT Risk notice").SaveNoticeMaster();
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal("Notice already exists", duplicate.Messages[0]);
            // No notice has id 999999, and editing it answers the generic error rather than a
            // not-found message.
            GenericResponse missing = Notice("E", "ANT Missing", 999999).SaveNoticeMaster();
            Assert.False(missing.ResponseStatus);
            Assert.Equal("An error occurred, please try again", missing.Messages[0]);
        }

        [Fact]
        public void NoticeStatus_ClientAcceptsAndReports()
        {
            // ShowToAllClients is 0 here, so only the two clients mapped next should see the
            // notice; ANTC9, in the same group but unmapped, must not.
            int nId = Save("ANT Mapped notice", 0);
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_NoticeClientMapping VALUES (@p0, 'ANTC1', 'ANTG'), (@p0, 'ANTC2', 'ANTG')", nId);
            Assert.Equal(2, AddedumNotice.GetNoticeClientMapping(nId).ResponseDataset.Tables[0].Rows.Count);

            AddedumNotice client = new AddedumNotice { Mode = "G", UserId = "ANTC1", GroupID = "ANTG", NoticeID = nId };
            Assert.Contains(client.GetNoticeStatus().ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["nNoticeId"]) == nId);
            Assert.DoesNotContain(new AddedumNotice { Mode = "G", UserId = "ANTC9", GroupID = "ANTG" }.GetNoticeStatus().ResponseDataset.Tables[0].Rows.Cast<DataRow>(),
                r => Convert.ToInt32(r["nNoticeId"]) == nId);

            client.Mode = "A";
            GenericResponse accepted = client.SaveNoticeStatusDetails();
            Assert.True(accepted.ResponseStatus);
            Assert.Equal("Record saved successfully", accepted.Messages[0]);
            client.Mode = "G";
            Assert.DoesNotContain(client.GetNoticeStatus().ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["nNoticeId"]) == nId);
            // Single assumes ANTC1 has accepted no other notice in this database.
            Assert.Single(client.GetAccepetdNoticeStatus().ResponseDataset.Tables[0].Rows);
            Assert.Equal("Accepted", client.GetNoticeAcceptanceDetails().ResponseDataset.Tables[0].Rows[0]["sActionText"]);

            AddedumNotice report = new AddedumNotice { NoticeID = nId, Status = "1" };
            // With true the report lists ANTC1, who accepted; with false and group ANTG it lists
            // ANTC2, who has not.
            DataTable answered = report.GetIndividualNoticeDetails(1, "", "", "", "", "", true, 1).ResponseDataset.Tables[0];
            Assert.Equal("ANTC1", answered.Rows.Cast<DataRow>().Single()["sUserId"]);
            DataTable pending = report.GetIndividualNoticeDetails(1, "", "", "", "ANTG", "", false, 2).ResponseDataset.Tables[0];
            Assert.Equal("ANTC2", pending.Rows.Cast<DataRow>().Single()["sUserId"]);

            // Accepting a notice id that doesn't exist fails with the generic error message.
            GenericResponse unknown = new AddedumNotice { Mode = "A", UserId = "ANTC1", GroupID = "ANTG", NoticeID = 999999 }.SaveNoticeStatusDetails();
            Assert.False(unknown.ResponseStatus);
            Assert.Equal("An error occurred, please try again", unknown.Messages[0]);
        }
    }
}
