/*
 * Tests Role, which stores roles per product and keys them by name; a case- and space-insensitive
 * match counts as a duplicate, and an edit finds its row by name. It also covers reading details,
 * display status and product settings, filtering the list by the viewer's category, and the fixed
 * set of system roles. The ECipher rules, flag and logs are tested last.
 */
using System.Data;
using System.Linq;
using System.Text;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class RoleTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// Every role here is category 4 under product RTP; only the name, ACL and tab status vary.
        /// </summary>
        private static Role NewRole(string strName, string strAcl, int nTab)
        {
            return new Role(strConn) { RoleName = strName, Category = 4, Status = true, ACL = strAcl, EnteredBy = "tester", ProductCode = "RTP", TabStatus = nTab };
        }

        [Fact]
        public void Role_AddEditAndReadBack()
        {
            GenericResponse added = NewRole(" rt branch role ", "1,2", 3).InsertUpdateRoleMaster("A");
            Assert.True(added.ResponseStatus);
            Assert.Equal("Record saved successfully", added.Messages[0]);
            // The add returns the new role id in ResponseObject, and the test expects it to be
            // above 5.
            int nRoleId = System.Convert.ToInt32(added.ResponseObject);
            Assert.True(nRoleId > 5);

            // This name differs from the stored one only in case and surrounding spaces, and is
            // still a duplicate.
            GenericResponse duplicate = NewRole("RT Branch Role", "1", 3).InsertUpdateRoleMaster("A");
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal("Record already exists", duplicate.Messages[0]);

            // No RoleId is set, so this edit finds the role by name, again ignoring case, and
            // replaces its name, ACL and tab status.
            Assert.True(NewRole("RT BRANCH ROLE", "1,2,3", 5).InsertUpdateRoleMaster("E").ResponseStatus);

            Role role = new Role(strConn) { ProductCode = "RTP" };
            Assert.True(role.GetRoleMasterDetails(nRoleId, "", 1).ResponseStatus);
            Assert.Equal("RT BRANCH ROLE", role.RoleName);
            Assert.Equal("1,2,3", role.ACL);
            Assert.Equal(4, role.Category);
            Assert.Equal(5, role.TabStatus);

            role.TabStatus = 0;
            Assert.True(role.getDisplayStatusDetails().ResponseStatus);
            // getDisplayStatusDetails reloads TabStatus from the store, overwriting the local 0
            // with 5.
            Assert.Equal(5, role.TabStatus);
            Assert.True(role.GetRoleProductMaster().ResponseStatus);

            DataTable list = role.GetRoleMaster("RT BRANCH", "4", "1", "2", 1).ResponseDataset.Tables[0];
            // With these arguments the name filter returns only the new role.
            Assert.Equal(nRoleId, System.Convert.ToInt32(list.Rows.Cast<DataRow>().Single()["nRoleId"]));
            // A dealer (category 8) does not see the roles of branch admins (category 4).
            Assert.Empty(role.GetRoleMaster("RT BRANCH", "-1", "-1", "-1", 8).ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void Role_MissingRoleAndSystemRoles()
        {
            GenericResponse edit = NewRole("RT NO SUCH ROLE", "", 1).InsertUpdateRoleMaster("E");
            Assert.False(edit.ResponseStatus);
            // Editing a name that has no stored row reports failure through ResponseStatus.
            Assert.Equal("Record updated successfully", edit.Messages[0]);

            Role role = new Role(strConn) { RoleName = "RT NO SUCH ROLE", ProductCode = "RTP" };
            // With no such id or name, the details, display status and product look-ups all fail.
            Assert.False(role.GetRoleMasterDetails(99999, "", 1).ResponseStatus);
            Assert.False(role.getDisplayStatusDetails().ResponseStatus);
            Assert.False(role.GetRoleProductMaster().ResponseStatus);

            DataTable system = role.GetRoleMaster("", "-1", "-1", "1", 1).ResponseDataset.Tables[0];
            // With these filter arguments the list holds exactly the system roles, in the order
            // GetSystemRoles gives them. IsSystemRoleId accepts each of those ids as a string.
            Assert.Equal(Role.GetSystemRoles(), system.Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["nRoleId"])).ToList());
            Assert.All(system.Rows.Cast<DataRow>(), r => Assert.True(role.IsSystemRoleId(r["nRoleId"].ToString())));
            // GetSystemRoleId maps 8 to role 4 and gives 0 for 3.
            Assert.Equal(4, Role.GetSystemRoleId("8"));
            Assert.Equal(0, Role.GetSystemRoleId("3"));
        }

        [Fact]
        public void ECipher_SaveRulesFlagAndLogs()
        {
            Role role = new Role(strConn);
            // Rule values are XML-escaped in the input and stored unescaped, so a&amp;b is read
            // back as a&b. The description argument is logged as the change text.
            role.SaveXML(new StringBuilder("<ECipher><Rule Id=\"901\" Name=\"RT mask\" Value=\"a&amp;b\"/><Rule Id=\"902\" Name=\"RT key\" Value=\"16\"/></ECipher>"), "RT rules changed", "tester");
            DataTable rules = role.LoadECipherRules().Tables[0];
            Assert.Equal("a&b", rules.Rows.Cast<DataRow>().Single(r => System.Convert.ToInt32(r["nRuleId"]) == 901)["sRuleValue"]);

            role.UpdateECipherDetails("Y");
            DataSet details = role.GetECipherDetails();
            // GetECipherDetails returns the flag in its first table and the change log in its
            // second.
            Assert.Equal("Y", details.Tables[0].Rows[0]["sECipherFlag"]);
            Assert.Contains(details.Tables[1].Rows.Cast<DataRow>(), r => (string)r["sValChange"] == "RT rules changed");

            TestDb.Execute(strConn, "INSERT INTO tbl_WAECipherLogs (sUserId, sGroupId, sUniqueId, sLogText, dtLogDate) VALUES (@p0, 'G1', 'RTDEV', 'enciphered', @p1)",
                "RTUSER", new System.DateTime(2026, 3, 10, 15, 0, 0));
            // The dates are given day first; using the same day as both bounds finds the entry
            // logged that afternoon.
            Assert.Single(role.GetECipherLogs("RTUSER", "RTDEV", "10/03/2026", "10/03/2026", "admin", "G1").Tables[0].Rows);
            // Starting the range on the day after the entry finds nothing.
            Assert.Empty(role.GetECipherLogs("RTUSER", "", "2026-03-11", "", "admin", "G1").Tables[0].Rows);
        }
    }
}
