/*
 * Tests MemberContactUpload.SaveUploadedData. It validates an uploaded contact sheet row by row,
 * saves the valid rows to tbl_WAMemberContactDetails, and returns each row's status. Each error
 * message is followed by " | ", including the last one. The upload runs only for identifier "27",
 * and any other identifier returns no dataset.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

namespace AdminBL.Tests
{
    public class MemberContactUploadTests
    {
        /// <summary>
        /// Each row array gives the six columns in order: user id, group id, then the RM, branch,
        /// CC and tech support numbers.
        /// </summary>
        private static DataTable Sheet(params string[][] arrRows)
        {
            DataTable dt = new DataTable();
            foreach (string strColumn in new[] { "UserId", "GroupId", "RMNumber", "BranchNumber", "CCNumber", "TechSupportNo" })
                dt.Columns.Add(strColumn);
            foreach (string[] arrRow in arrRows)
                dt.Rows.Add(arrRow);
            return dt;
        }

        [Fact]
        public void SaveUploadedData_SavesGoodRowsAndReportsBadOnes()
        {
            // The five rows are: a full valid row; a row with a group but no user, which is
            // accepted, with a plus-prefixed branch number; an RM number "12345" that is rejected;
            // a row with no group and a 21-character CC number, one over the 20-character limit;
            // and a fully blank row.
            DataTable sheet = Sheet(
                new[] { "MCUU1", "MCUG1", "9876543210", "", "", "" },
                new[] { "", "MCUG1", "02212345678", "+918001234567", "", "" },
                new[] { "MCUU2", "MCUG1", "12345", "", "", "" },
                new[] { "MCUU3", "", "", "", "123456789012345678901", "" },
                new[] { "", "", "", "", "", "" });
            GenericResponse response = MemberContactUpload.SaveUploadedData("27", sheet, new AdminUser { UserId = "MCUADMIN" }, false);
            DataRow[] rows = response.ResponseDataset.Tables[0].Rows.Cast<DataRow>().ToArray();
            Assert.Equal(new[] { "Saved", "Saved", "Rejected", "Rejected", "Rejected" }, rows.Select(r => (string)r["sStatus"]));
            Assert.Equal("Invalid RMNumber | ", rows[2]["sErrorMessage"]);
            Assert.Equal("Group id is not provided | Phone no. should not be more than 20 characters | ", rows[3]["sErrorMessage"]);
            // The blank row reports the missing group twice, once from the combined user-and-group
            // check and once from the group check.
            Assert.Equal("User Id & Group Id is not provided please provide atleast Group Id | Atleast one contact no should be provide | Group id is not provided | ", rows[4]["sErrorMessage"]);

            // Ordering by sUserId puts the empty user id first, so row 0 is the group-only entry
            // that holds the branch number.
            DataTable saved = TestDb.Table(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT sUserId, sRMNumber, sBranchNumber FROM tbl_WAMemberContactDetails WHERE sGroupId = 'MCUG1' ORDER BY sUserId");
            Assert.Equal(2, saved.Rows.Count);
            Assert.Equal("+918001234567", saved.Rows[0]["sBranchNumber"]);
            Assert.Equal("9876543210", saved.Rows[1]["sRMNumber"]);
        }

        [Fact]
        public void SaveUploadedData_OtherIdentifier_SavesNothing()
        {
            GenericResponse response = MemberContactUpload.SaveUploadedData("26", Sheet(new[] { "MCUU9", "MCUG9", "9876543210", "", "", "" }), new AdminUser { UserId = "MCUADMIN" }, false);
            Assert.Null(response.ResponseDataset);
            // An empty table inserts nothing and returns an empty string.
            Assert.Equal("", MemberContactUpload.InsertMemberContactDetailsInDB(new DataTable()));
        }
    }
}
