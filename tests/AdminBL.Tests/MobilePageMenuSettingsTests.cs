/*
 * Saving menu names for the existing page "Funds" returns ResponseCode 1, and the list is read
 * back unchanged as that page's sMenuNames. The same call for a page that does not exist returns 0
 * instead of failing.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class MobilePageMenuSettingsTests
    {
        [Fact]
        public void SetMobilePageMenuDetails_SavesAKnownPageOnly()
        {
            MobilePageMenuSettings settings = new MobilePageMenuSettings(GenericConfigManager.WEBADMIN_CONN_STRING) { sPage = "Funds", sConcatMenuNames = "Withdraw,Add Funds" };
            Assert.Equal(1, settings.SetMobilePageMenuDetails().ResponseCode);
            DataTable pages = settings.GetMobilePageMenuDetails().ResponseDataset.Tables[0];
            Assert.Equal("Withdraw,Add Funds", pages.Rows.Cast<DataRow>().Single(r => (string)r["sPage"] == "Funds")["sMenuNames"]);

            settings.sPage = "MPM_NoSuchPage";
            Assert.Equal(0, settings.SetMobilePageMenuDetails().ResponseCode);
        }
    }
}
