/*
 * Saves app menu XML through NetNetMenuSettings, passing the root and element names, then reads
 * the menus back. Both Menu elements update, so nUpdated is 2. Menu 1 takes its new name, and menu
 * 2's display order of 9 places it last in the list. The final assertion checks that GUEST_LOGIN
 * reads as "N" when taken from the license and database together.
 */
using System.Data;
using System.Linq;
using AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class NetNetMenuSettingsTests
    {
        [Fact]
        public void AppMenus_SaveIsReadBackAndLicensedFeaturesAnswerUnlicensed()
        {
            string strXml = "<Menus><Menu nMenuId=\"2\" nDisplayOrder=\"9\"/><Menu nMenuId=\"1\" sMenuName=\"Market Watch\"/></Menus>";
            Assert.Equal(2, System.Convert.ToInt32(NetNetMenuSettings.SaveAppMenusDetails("Menus", "Menu", strXml).ResponseDataset.Tables[0].Rows[0]["nUpdated"]));

            GenericResponse menus = NetNetMenuSettings.GetAppsMenuDetails();
            Assert.True(menus.ResponseStatus);
            DataRow[] rows = menus.ResponseDataset.Tables[0].Rows.Cast<DataRow>().ToArray();
            Assert.Equal("Market Watch", rows.Single(r => System.Convert.ToInt32(r["nMenuId"]) == 1)["sMenuName"]);
            Assert.Equal(2, System.Convert.ToInt32(rows.Last()["nMenuId"]));
            Assert.Equal("N", GenericConfigManager.GetConfigParamValueFromLicenseAndDB("GUEST_LOGIN"));
        }
    }
}
