/*
 * Checks the admin menu business layer against the web admin database. Loading the menu widens the
 * configured product list with fixed extra products, and role lookup filters by the current client
 * and group ids. The TWS lookup returns a product with its menus. GetRole reads AdminMenu.ClientId
 * and AdminMenu.GroupId, so both must be set before it is called.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class AdminMenuTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void GetAdminMenuFromDB_AddsTheTipProductsToTheAllowedList()
        {
            // App.config allows product 1.
            GenericResponse response = AdminMenu.GetAdminMenuFromDB(strConn);
            Assert.True(response.ResponseStatus);
            // The second load must leave the allowed string unchanged, so the extra products are
            // appended only once however often the menu is loaded.
            AdminMenu.GetAdminMenuFromDB(strConn);
            Assert.Equal("1,20,21", GenericConfigManager.PRODUCTS_ALLOWED_STRING);
            int[] products = response.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["nProductId"])).Distinct().ToArray();
            Assert.Equal(new[] { 1, 20, 21 }, products);

            // GetAllowedProducts marks each product with nDisplayStatus: for id 1 all three rows
            // show 1, and for an unknown id 99 every row shows 0.
            DataTable allowed = AdminMenu.GetAllowedProducts(strConn, 1).Tables[0];
            Assert.Equal(3, allowed.Rows.Count);
            Assert.All(allowed.Rows.Cast<DataRow>(), r => Assert.Equal(1, System.Convert.ToInt32(r["nDisplayStatus"])));
            Assert.All(AdminMenu.GetAllowedProducts(strConn, 99).Tables[0].Rows.Cast<DataRow>(), r => Assert.Equal(0, System.Convert.ToInt32(r["nDisplayStatus"])));
        }

        [Fact]
        public void GetRole_EmptyGroupMatchesAnyGroup()
        {
            TestDb.Execute(strConn, "INSERT INTO tbl_WAAdminUsers (sUserId, sGroupId, nRoleId) VALUES (@p0, 'AMG', 4)", "AM_USER");
            AdminMenu.ClientId = "AM_USER";
            AdminMenu.GroupId = "";
            // Another request, on its own thread, sets its ids meanwhile.
            System.Threading.Thread other = new System.Threading.Thread(() => AdminMenu.ClientId = "AM_OTHER");
            other.Start();
            other.Join();
            // The lookup still finds AM_USER's role 4 after another thread set ClientId, so
            // GetRole must read the value this thread set; the empty GroupId matches the row's AMG
            // group.
            Assert.Equal(4, System.Convert.ToInt32(AdminMenu.GetRole(strConn).ResponseDataset.Tables[0].Rows[0]["nRoleId"]));
            Assert.Equal("", AdminMenu.GroupId);
            AdminMenu.GroupId = "OTHER";
            Assert.Empty(AdminMenu.GetRole(strConn).ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void ProductAndMenuDetailsForTWS_GivesTheProductAndItsMenus()
        {
            DataSet ds = AdminMenu.ProductAndMenuDetailsForTWS(strConn, 2);
            Assert.Equal("Web Trading", ds.Tables[0].Rows[0]["sProductName"]);
            Assert.Equal(new[] { "Web Settings", "Web Menus" }, ds.Tables[1].Rows.Cast<DataRow>().Select(r => (string)r["sMenuName"]).ToArray());
        }
    }
}
