/*
 * Runs a role through RoleMaster: adding with mode A, rejecting the same name again, listing by
 * category, loading by id into the object's properties, and editing with mode E. Then checks that
 * an edit or a load of a missing role id fails.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class RoleMasterTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void RoleMaster_AddDuplicateEditAndRead()
        {
            RoleMaster role = new RoleMaster(strConn) { RoleName = "RMT Dealer Role", Category = 8, Status = true, ACL = "4,5", EnteredBy = "tester" };
            GenericResponse added = role.InsertUpdateRoleMaster("A");
            Assert.True(added.ResponseStatus);
            Assert.Equal("Record saved successfully", added.Messages[0]);
            GenericResponse duplicate = role.InsertUpdateRoleMaster("A");
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal("Record already exists", duplicate.Messages[0]);

            // The list for argument 2 holds no role with a category below 2, yet includes the new
            // category 8 role.
            DataTable list = new RoleMaster(strConn).GetRoleMaster(2).ResponseDataset.Tables[0];
            DataRow row = list.Rows.Cast<DataRow>().Single(r => (string)r["sRoleName"] == "RMT Dealer Role");
            Assert.DoesNotContain(list.Rows.Cast<DataRow>(), r => System.Convert.ToInt32(r["nCategoryId"]) < 2);

            RoleMaster loaded = new RoleMaster(strConn);
            // Loading fills ACL and Category from the stored row.
            Assert.True(loaded.GetRoleMasterDetails(System.Convert.ToInt32(row["nRoleId"]), "", 1).ResponseStatus);
            Assert.Equal("4,5", loaded.ACL);
            Assert.Equal(8, loaded.Category);

            loaded.RoleName = "RMT Dealer Role Two";
            loaded.Status = false;
            // Mode E updates the row with the loaded RoleId, so the new name is found under the
            // same id.
            Assert.True(loaded.InsertUpdateRoleMaster("E").ResponseStatus);
            Assert.True(new RoleMaster(strConn).GetRoleMasterDetails(loaded.RoleId, "RMT Dealer Role Two", 1).ResponseStatus);

            loaded.RoleId = 99999;
            GenericResponse missing = loaded.InsertUpdateRoleMaster("E");
            Assert.False(missing.ResponseStatus);
            // An id with no stored row makes the edit fail with the save error.
            Assert.Equal("Error while saving the record", missing.Messages[0]);
            Assert.False(new RoleMaster(strConn).GetRoleMasterDetails(99999, "", 1).ResponseStatus);
        }
    }
}
