/*
 * Moves submenu 302 into menu 4 with SetMenusSubmenus and reads the menus back. The save is
 * expected to return ResponseCode -1. GetMenusSubmenus is called only after ApplicationIdentifier
 * is set, and its second table lists menu 4's submenus with Sell before Profile, following the
 * target order "302,401".
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class MobileMenuSettingsTests
    {
        [Fact]
        public void SetMenusSubmenus_MovesASubmenuToTheTargetMenu()
        {
            MobileMenuSettings settings = new MobileMenuSettings(GenericConfigManager.WEBADMIN_CONN_STRING)
            {
                nSourceMenu = "3", sSourceSubMenus = "301", nTargetMenu = "4", sTargetSubMenus = "302,401"
            };
            Assert.Equal(-1, settings.SetMenusSubmenus().ResponseCode);

            settings.ApplicationIdentifier = "MOBILE";
            GenericResponse menus = settings.GetMenusSubmenus();
            Assert.True(menus.ResponseStatus);
            // nMenuId is converted because its column type may be any integer type.
            DataRow[] account = menus.ResponseDataset.Tables[1].Rows.Cast<DataRow>().Where(r => System.Convert.ToInt32(r["nMenuId"]) == 4).ToArray();
            Assert.Equal(new[] { "Sell", "Profile" }, account.Select(r => (string)r["sSubMenuName"]).ToArray());
        }
    }
}
