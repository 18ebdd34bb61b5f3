/*
 * Checks the reads and the parameter update of MessageSelection. The product list holds exactly
 * the two categories asserted, in that order, and product 1 has two categories. A changed
 * parameter value is then read back through GetMessageConfig for product 1 and category 12.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class MessageSelectionTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void MessageConfig_ListsCategoriesAndUpdatesAParameter()
        {
            MessageSelection selection = new MessageSelection();
            Assert.Equal(new[] { "Web Trading", "Mobile Trading" }, selection.GetProducts(strConn).Rows.Cast<DataRow>().Select(r => (string)r["sCategoryName"]).ToArray());
            Assert.Equal(2, selection.GetCategory(strConn, 1).Rows.Count);

            GenericResponse updated = selection.UpdateMsgConfig(strConn, "WEB_LOGIN_ALERT_MAIL", "Y");
            Assert.True(updated.ResponseStatus);
            DataTable config = selection.GetMessageConfig(strConn, 1, 12);
            Assert.Equal("Y", config.Rows[0]["sParamValue"]);
            // An unknown parameter name does not fail the call; it returns an empty first table.
            Assert.Empty(selection.UpdateMsgConfig(strConn, "NO_SUCH_PARAM", "Y").ResponseDataset.Tables[0].Rows);
        }
    }
}
