/*
 * Saves trading-menu XML for a node path, reads it back by device identifier, then checks the
 * response code a save returns for an unknown path and for malformed XML.
 */
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class WebMenuDetailsTests
    {
        [Fact]
        public void SetTradingMenuDetails_SavesOrReportsEachCase()
        {
            WebMenuDetails details = new WebMenuDetails(GenericConfigManager.WEBADMIN_CONN_STRING)
            {
                strNodePath = "TradingMenu/Mobile", strXMLContent = "<TradingMenu><Menu Name=\"Trade\"/><Menu Name=\"Funds\"/></TradingMenu>"
            };
            GenericResponse saved = details.SetTradingMenuDetails();
            Assert.Equal(0, saved.ResponseCode);
            Assert.True(saved.ResponseStatus);
            // The read uses iDeviceIdentifier, not strNodePath; "MOBILE" is expected to find the
            // menu saved under "TradingMenu/Mobile".
            details.iDeviceIdentifier = "MOBILE";
            Assert.Equal(details.strXMLContent, details.GetTradingMenuDetails().ResponseDataset.Tables[0].Rows[0]["sMenuXML"]);

            // The XML is still well formed here, so ResponseCode 1 isolates the unmatched path.
            details.strNodePath = "WMD/NoSuchPath";
            GenericResponse missing = details.SetTradingMenuDetails();
            Assert.Equal(1, missing.ResponseCode);
            Assert.Equal("Error while saving the record", missing.Messages[0]);

            // The unclosed elements make the content malformed, which the test expects to give
            // code 2 and a false status.
            details.strXMLContent = "<TradingMenu><Menu>";
            GenericResponse bad = details.SetTradingMenuDetails();
            Assert.False(bad.ResponseStatus);
            Assert.Equal(2, bad.ResponseCode);
            Assert.Equal("Web Menu XML Error", bad.Messages[0]);
        }
    }
}
