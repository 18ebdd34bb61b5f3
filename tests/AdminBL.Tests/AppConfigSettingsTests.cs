/*
 * Checks AppConfigSettings, which saves application and SMS parameters from the XML string in
 * strXmlData and reads them back per product. It also checks the group and product masters and the
 * reserve-block audit log. Every save reads strXmlData, so that field must be set before the call.
 * Failures come back as a false ResponseStatus with a message rather than as an exception.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

namespace AdminBL.Tests
{
    public class AppConfigSettingsTests
    {
        /// <summary>
        /// Single throws when the parameter is missing or listed twice, so each lookup also asserts
        /// exactly one row per name.
        /// </summary>
        private static string Value(DataTable table, string strName)
        {
            return (string)table.Rows.Cast<DataRow>().Single(r => (string)r["sParamName"] == strName)["sParamValue"];
        }

        [Fact]
        public void SaveApplicationConfig_IsReadBack()
        {
            AppConfigSettings settings = new AppConfigSettings();
            settings.strXmlData = "<Params><Param sParamName=\"SITE_TITLE\" sParamValue=\"Admin & Co\"/><Param sParamName=\"SESSION_TIMEOUT\" sParamValue=\"30\"/></Params>";
            GenericResponse saved = settings.SaveApplicationConfig(1);
            Assert.True(saved.ResponseStatus);
            Assert.Equal("Record saved successfully", saved.Messages[0]);

            DataTable product = settings.GetConfigDetailsNew("1");
            Assert.Equal("Admin & Co", Value(product, "SITE_TITLE"));
            Assert.Equal("30", Value(product, "SESSION_TIMEOUT"));
            // Saving for product 1 leaves product 2's SITE_TITLE as it was, so a save touches only
            // the product it is given.
            Assert.Equal("Web Trading", Value(settings.GetConfigDetailsNew("2"), "SITE_TITLE"));
            Assert.Equal(4, settings.GetConfigDetails().ResponseDataset.Tables[0].Rows.Count);
            Assert.Contains(settings.GetGroupMaster().Rows.Cast<DataRow>(), r => (string)r["sGroupName"] == "Security");
            Assert.Contains(settings.GetProductMaster().Rows.Cast<DataRow>(), r => (string)r["sProductName"] == "Admin");
        }

        [Fact]
        public void SaveApplicationConfig_UnknownParameterOrBadXml_Fails()
        {
            AppConfigSettings settings = new AppConfigSettings();
            settings.strXmlData = "<Params><Param sParamName=\"NO_SUCH\" sParamValue=\"1\"/></Params>";
            // A parameter name the store does not know makes the whole save fail. XML cut off in
            // the middle of an element fails with the generic error message.
            Assert.False(settings.SaveApplicationConfig(1).ResponseStatus);
            settings.strXmlData = "<Params><Param";
            GenericResponse bad = settings.SaveApplicationConfig(1);
            Assert.False(bad.ResponseStatus);
            Assert.Equal("An error occurred, please try again", bad.Messages[0]);
        }

        [Fact]
        public void SaveSmsServiceConfig_IsReadBackWithTheUser()
        {
            AppConfigSettings settings = new AppConfigSettings { strXmlData = "<SMS><Param sParamName=\"SMS_RETRY_COUNT\" sParamValue=\"5\"/></SMS>" };
            Assert.True(settings.SaveSmsServiceConfig(new AdminUser { UserId = "ACS_ADMIN" }).ResponseStatus);
            DataRow row = settings.GetSMSConfigDetails().Rows.Cast<DataRow>().Single(r => (string)r["sParamName"] == "SMS_RETRY_COUNT");
            Assert.Equal("5", row["sParamValue"]);
            // The SMS save stamps the row with the UserId of the AdminUser passed in, as
            // sModifiedBy.
            Assert.Equal("ACS_ADMIN", row["sModifiedBy"]);
        }

        [Fact]
        public void InsertReserveBlockLogAudit_LogsOrFailsOnAnAmountThatIsNoNumber()
        {
            AppConfigSettings settings = new AppConfigSettings();
            GenericResponse logged = settings.InsertReserveBlockLogAudit("1500.50", "12.5", "ACS_ADMIN");
            Assert.True(logged.ResponseStatus);
            // ResponseCode 0 marks a logged entry and 1 a failure; an amount that does not parse
            // as a number gives the failure rather than an exception.
            Assert.Equal(0, logged.ResponseCode);
            GenericResponse failed = settings.InsertReserveBlockLogAudit("abc", "12.5", "ACS_ADMIN");
            Assert.False(failed.ResponseStatus);
            Assert.Equal(1, failed.ResponseCode);
        }
    }
}
