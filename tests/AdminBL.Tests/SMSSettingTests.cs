/*
 * Saves SMS provider settings for product 77 through SMSSetting and checks how they are stored. It
 * also checks which provider names exist and how the default provider is switched.
 */
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class SMSSettingTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// Only the API name and the default flag vary; every save uses the same credentials, hosts
        /// and ports.
        /// </summary>
        private static GenericResponse Save(string strApi, int nDefault)
        {
            return new SMSSetting(strConn)
            {
                SMSAPI = strApi, ProductId = 77, IDefault = nDefault, APIUrl = "http://127.0.0.1:8089/sms", Login = "smsuser",
                Password = "s3cret", SmtpHost = "127.0.0.1", SmtpPort = "2525", SmtpPwd = "plain", ProxyEnabled = 'N'
            }.InsertSMSDetails();
        }

        [Fact]
        public void InsertSMSDetails_SavesWithTheSmsPasswordEncrypted()
        {
            GenericResponse saved = Save("HTTPAPI", 1);
            Assert.True(saved.ResponseStatus);
            Assert.Equal("Record saved successfully", saved.Messages[0]);
            DataRow row = SMSSetting.GetSMSSettingData(strConn, "HTTPAPI", 77).ResponseDataset.Tables[0].Rows[0];
            Assert.NotEqual("s3cret", row["sPassword"]);
            Assert.Equal("s3cret", GenericMethods.DecryptPassword((string)row["sPassword"]));
            // The SMS password is stored encrypted and decrypts back, while the SMTP password is
            // stored as given.
            Assert.Equal("plain", row["sSmtpPwd"]);
            Assert.Equal("N", row["cProxyEnabled"]);
            // Three provider names are known, and a name outside them is refused with the generic
            // error.
            Assert.Equal(3, SMSSetting.GetSMSAPIName(strConn).ResponseDataset.Tables[0].Rows.Count);

            GenericResponse unknown = Save("SMS_NOSUCHAPI", 0);
            Assert.False(unknown.ResponseStatus);
            Assert.Equal("An error occurred, please try again", unknown.Messages[0]);
        }

        [Fact]
        public void ChangeSMSAPI_SwitchesTheActiveProvider()
        {
            Save("HTTPAPI", 1);
            Save("GSMMODEM", 0);
            // HTTPAPI was saved as the default, so it is the default before the switch.
            Assert.Equal("HTTPAPI", SMSSetting.GetDefaultSMSAPIName(strConn, 77).ResponseDataset.Tables[0].Rows[0]["sSMSAPI"]);
            // ChangeSMSAPI takes no product id; afterwards GSMMODEM is the single default row for
            // product 77.
            SMSSetting.ChangeSMSAPI("GSMMODEM");
            DataTable active = SMSSetting.GetDefaultSMSAPIName(strConn, 77).ResponseDataset.Tables[0];
            Assert.Single(active.Rows);
            Assert.Equal("GSMMODEM", active.Rows[0]["sSMSAPI"]);
        }
    }
}
