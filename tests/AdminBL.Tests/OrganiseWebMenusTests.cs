/*
 * Reorders web menu 1's submenus to 102, 101, 103 and moves 104 to menu 2 with
 * SubmitMenuSubMenuDetails. GetMenuDetails("WEB") is then read back, and its second table lists
 * menu 1's remaining submenus by name in the new order.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class OrganiseWebMenusTests
    {
        [Fact]
        public void SubmitMenuSubMenuDetails_ReordersAndMovesSubmenus()
        {
            OrganiseWebMenus menus = new OrganiseWebMenus(GenericConfigManager.WEBADMIN_CONN_STRING)
            {
                SourceMenu = 1, SourceSubMenu = "102,101,103", TargetMenu = 2, TargetSubMenu = "104"
            };
            GenericResponse saved = menus.SubmitMenuSubMenuDetails();
            Assert.True(saved.ResponseStatus);
            Assert.Equal("Record saved successfully", saved.Messages[0]);

            DataTable submenus = menus.GetMenuDetails("WEB").ResponseDataset.Tables[1];
            Assert.Equal(new[] { "Trade Book", "Order Book", "Ledger" },
                submenus.Rows.Cast<DataRow>().Where(r => System.Convert.ToInt32(r["nMenuId"]) == 1).Select(r => (string)r["sSubMenuName"]).ToArray());
        }
    }
}
