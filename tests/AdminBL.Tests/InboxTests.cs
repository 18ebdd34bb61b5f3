/*
 * Tests Inbox's sub-category insert and update and its admin mail listing, counts and reply
 * against the web admin database. Each Inbox instance takes the connection string, and
 * GetAdminMailDetails loads its results into the instance's properties. SubjectId looks up an id
 * by name through GetSubjectMaster, so sub-category names must be unique for Single to work.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class InboxTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        private static int SubjectId(string strName)
        {
            DataTable subjects = new Inbox(strConn).GetSubjectMaster().ResponseDataset.Tables[0];
            return System.Convert.ToInt32(subjects.Rows.Cast<DataRow>().Single(r => (string)r["sSubCategoryName"] == strName)["nSubCategoryId"]);
        }

        [Fact]
        public void SubCategory_InsertUpdateAndDuplicate()
        {
            Inbox inbox = new Inbox(strConn) { SubCategoryName = "IBT Funds" };
            // An empty id inserts a row, and a numeric id string updates that row while keeping
            // its id.
            Assert.Equal("Record inserted successfully", inbox.InsertUpdateSubCategory("").Messages[0]);
            int nId = SubjectId("IBT Funds");
            inbox.SubCategoryName = "IBT Funds query";
            GenericResponse updated = inbox.InsertUpdateSubCategory(nId.ToString());
            Assert.True(updated.ResponseStatus);
            Assert.Equal("Record updated successfully", updated.Messages[0]);
            Assert.Equal(nId, SubjectId("IBT Funds query"));
            // Inserting the renamed value a second time is refused because the name already
            // exists.
            Assert.False(inbox.InsertUpdateSubCategory("").ResponseStatus);
        }

        [Fact]
        public void AdminMail_ListCountsAndReply()
        {
            new Inbox(strConn) { SubCategoryName = "IBT Orders" }.InsertUpdateSubCategory("");
            int nSubject = SubjectId("IBT Orders");
            TestDb.Execute(strConn, "INSERT INTO tbl_WAAdminMail (sClientId, sGroupId, sClientName, nSubCategoryId, sRefNo, sContent, dtSentDate) VALUES " +
                "('IBTC1', 'IBTG', 'Ibt Client', @p0, 'IBT-R1', 'Order not placed', '2026-04-01 10:00'), " +
                "('IBTC1', 'IBTG', 'Ibt Client', @p0, 'IBT-R2', 'Order rejected', '2026-04-02 10:00')", nSubject);

            Inbox inbox = new Inbox(strConn);
            // Fills the instance with counts over every matching mail, and takes RefNo,
            // SubCategoryName and SentDate from the newest mail.
            Assert.True(inbox.GetAdminMailDetails(0, "IBTC1", "G1", "", "M1", "IBTG", "01/04/2026", "2026-04-02", "").ResponseStatus);
            Assert.Equal(2, inbox.TotalRowCount);
            Assert.Equal(2, inbox.UnReadCount);
            Assert.Equal("IBT-R2", inbox.RefNo);
            Assert.Equal("IBT Orders", inbox.SubCategoryName);
            Assert.Equal(new System.DateTime(2026, 4, 2, 10, 0, 0), inbox.SentDate);

            inbox.ClientId = "IBTC1";
            inbox.GroupId = "IBTG";
            inbox.AdminUserId = "admin";
            inbox.AdminGroupId = "G1";
            inbox.Content = "Please retry now";
            inbox.ReplyMails();

            // After the reply, the "U" filter lists only IBT-R1, and the subject shows 2 mails
            // with 1 unread. So the reply changed the state of IBT-R2.
            Inbox after = new Inbox(strConn);
            after.GetAdminMailDetails(0, "IBTC1", "G1", "U", "M1", "", "", "", nSubject.ToString());
            Assert.Equal(1, after.TotalRowCount);
            Assert.Equal("IBT-R1", after.RefNo);
            DataRow subject = new Inbox(strConn).GetSubjectDetails().ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Single(r => System.Convert.ToInt32(r["nSubCategoryId"]) == nSubject);
            Assert.Equal(2L, System.Convert.ToInt64(subject["nTotalMails"]));
            Assert.Equal(1L, System.Convert.ToInt64(subject["nUnreadMails"]));
        }
    }
}
