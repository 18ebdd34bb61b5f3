/*
 * Checks saving branches from fields and from XML, the branch list filters, and moving client
 * mappings from one branch to another. GetBranchMaster takes its connection as an argument. The
 * other calls rely on the connection set in the test constructor, which xUnit runs for every test.
 */
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class BranchTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        public BranchTests()
        {
            // As the admin page does: the constructor sets the connection the static calls use.
            new Branch(strConn);
        }

        /// <summary>
        /// Fills every field except id, name, group admin, status and mode with fixed values; mode
        /// A adds and E edits.
        /// </summary>
        private static GenericResponse Save(string strId, string strMode, bool bStatus = true, string strName = "Test Branch", string strGroupAdmin = "7")
        {
            return Branch.SubmitBranchDetails(strId, strName, strGroupAdmin, bStatus, strMode, "1 Main Road", "Mumbai", "400001",
                                              "022-1234", "72.8", "19.0", "Retail", "Asha", "none");
        }

        /// <summary>
        /// As the assertions show, iStatus 1 lists active branches, 0 inactive ones and 2 both, and
        /// a partial name in strNameLike still finds the branch.
        /// </summary>
        private static DataTable List(string strId, string strNameLike, int iStatus)
        {
            return Branch.GetBranchMaster(strConn, strId, strNameLike, "", iStatus, "1").ResponseDataset.Tables[0];
        }

        [Fact]
        public void SubmitBranchDetails_ByFields_SaveDuplicateEditAndList()
        {
            GenericResponse saved = Save("BRT01", "A");
            Assert.Equal(1, saved.ResponseCode);
            Assert.Equal("Branch Details saved successfully.", saved.Messages[0]);

            GenericResponse duplicate = Save("BRT01", "A");
            Assert.Equal(2, duplicate.ResponseCode);
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal("Branch Id already exists.", duplicate.Messages[0]);

            Assert.Equal(1, Save("BRT01", "E", false, "Renamed Branch").ResponseCode);
            // A group admin that is not a number fails the save with code -1.
            Assert.Equal(-1, Save("BRT02", "A", strGroupAdmin: "x").ResponseCode);

            Assert.Equal("Renamed Branch", List("BRT01", "", 2).Rows[0]["sBranchName"]);
            Assert.Single(List("", "Renamed Br", 0).Rows);
            Assert.Empty(List("BRT01", "", 1).Rows);
        }

        [Fact]
        public void SubmitBranchDetails_ByXml_SavesEachBranch()
        {
            // Attributes left out of a Branch element, such as NSEExchange and ContactNo on BRT04,
            // do not stop that branch from being saved.
            string strXml = "<Branches><Branch BranchCode=\"BRT03\" BranchName=\"Xml One\" NSEExchange=\"Y\" ContactNo=\"111\" Status=\"1\" LastModifiedBy=\"admin\"/>"
                          + "<Branch BranchCode=\"BRT04\" BranchName=\"Xml Two\" Status=\"0\" LastModifiedBy=\"admin\"/></Branches>";
            GenericResponse saved = Branch.SubmitBranchDetails(strXml);
            Assert.True(saved.ResponseStatus);
            Assert.Equal("Record saved successfully", saved.Messages[0]);
            Assert.Equal("111", List("BRT03", "", 1).Rows[0]["sContactNo"]);
            Assert.Single(List("BRT04", "", 2).Rows);

            // A root with no Branch elements fails with a save error.
            GenericResponse empty = Branch.SubmitBranchDetails("<Branches/>");
            Assert.False(empty.ResponseStatus);
            Assert.Equal("Error while saving the record", empty.Messages[0]);
        }

        [Fact]
        public void BranchMapping_ValidateAndMoveToActiveBranch()
        {
            Save("BRT05", "A");
            Save("BRT06", "A");
            Save("BRT07", "A", false);
            TestDb.Execute(strConn, "INSERT INTO tbl_WAClientBranchMapping (sUserId, sBranchId) VALUES ('BRT-C1', 'BRT05')");

            // A branch with clients mapped to it reports true with the message shown.
            GenericResponse mapped = Branch.ValidateBranchMapping("BRT05");
            Assert.True(mapped.ResponseStatus);
            Assert.Equal("Message WA7", mapped.Messages[0]);

            // The target branch comes first and the source second; moving clients to an inactive
            // branch fails.
            GenericResponse inactive = Branch.MapClientToActiveBranch("BRT07", "BRT05");
            Assert.False(inactive.ResponseStatus);
            Assert.Equal("An error occurred, please try again", inactive.Messages[0]);

            Assert.True(Branch.MapClientToActiveBranch("BRT06", "BRT05").ResponseStatus);
            // After the move, BRT05 has no mapped clients and BRT06 has them.
            Assert.False(Branch.ValidateBranchMapping("BRT05").ResponseStatus);
            Assert.True(Branch.ValidateBranchMapping("BRT06").ResponseStatus);
        }
    }
}
