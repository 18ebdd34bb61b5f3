/*
 * Covers ResetPWD: loading a user's details into its properties and storing a new password for a
 * known user only. Also covers reading the default password, which is kept encrypted in
 * tbl_WADefaultPassword and returned decrypted.
 */
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ResetPWDTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void SubmitResetPWD_ResetsAKnownUserOnly()
        {
            // The first name is stored with spaces around it, and the load that follows returns it
            // trimmed.
            TestDb.Execute(strConn, "INSERT INTO tbl_WAAdminUsers (sUserId, sGroupId, sFName, sLName, sEmail) VALUES (@p0, 'RPG', ' Ravi ', 'Pai', 'rp@example.com')", "RP_USER");
            ResetPWD reset = new ResetPWD(strConn) { UserId = "RP_USER", LastModifiedBy = "RP_ADMIN" };
            Assert.True(reset.GetUserdetailsForResetPWD().ResponseStatus);
            Assert.Equal("RPG", reset.GroupId);
            Assert.Equal("Ravi", reset.FirstName);
            Assert.Equal("rp@example.com", reset.Email);

            // SubmitResetPWD receives a password that is already encrypted.
            GenericResponse done = reset.SubmitResetPWD(GenericMethods.EncryptPassword("N3w!"));
            Assert.True(done.ResponseStatus);
            Assert.Equal("Record saved successfully", done.Messages[0]);

            ResetPWD unknown = new ResetPWD(strConn) { UserId = "RP_NOBODY" };
            Assert.Empty(unknown.GetUserdetailsForResetPWD().ResponseDataset.Tables[0].Rows);
            // An unknown user loads no rows, and a reset for it fails.
            Assert.False(unknown.SubmitResetPWD("x").ResponseStatus);
        }

        [Fact]
        public void GetDefaultPassword_DecryptsTheStoredPasswordOrGivesEmpty()
        {
            ResetPWD reset = new ResetPWD(strConn);
            // Expects the stored default password to be empty when the test starts.
            Assert.Equal("", reset.GetDefaultPassword());
            TestDb.Execute(strConn, "UPDATE tbl_WADefaultPassword SET sPassword = @p0", GenericMethods.EncryptPassword("Def@ult1"));
            try
            {
                Assert.Equal("Def@ult1", reset.GetDefaultPassword());
            }
            finally
            {
                // Restores the empty value so the first assertion still holds on the next run.
                TestDb.Execute(strConn, "UPDATE tbl_WADefaultPassword SET sPassword = @p0", "");
            }
        }
    }
}
