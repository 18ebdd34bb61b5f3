/*
 * Saves a pledge broker configuration through PledgeBrokerConfig, reads it back from
 * GetPledgeBrokerConfigDetail by DP id, and checks that a blank DP id makes the save fail.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class PledgeBrokerConfigTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void PledgeBrokerConfig_SaveAndRead()
        {
            PledgeBrokerConfig objConfig = new PledgeBrokerConfig
            {
                BrokerName = "PBC Broker", BrokerId = "B1", Depository = "NSDL", DPId = "PBC01", ClientId = "C1", APIurl = "http://127.0.0.1/api",
                Successurl = "http://127.0.0.1/ok", Failureurl = "http://127.0.0.1/fail", Reconciliationurl = "http://127.0.0.1/rec",
                Cmbpid = "CM1", PrefExch = "NSE", TradingId = "T1", TradingIdBSE = "TB", TradingIdMSE = "TM", Active = "Y"
            };
            GenericResponse saved = objConfig.SavePledgeBrokerConfigDetails(strConn);
            Assert.Equal(0, saved.ResponseCode);
            Assert.Equal("Record saved successfully", saved.Messages[0]);

            // Single by sDPId expects exactly one stored row for this DP id, so a second row with
            // the same id would fail the test.
            DataRow row = objConfig.GetPledgeBrokerConfigDetail().Rows.Cast<DataRow>().Single(r => (string)r["sDPId"] == "PBC01");
            Assert.Equal("NSE", row["sPrefExch"]);
            Assert.Equal("T1", row["sTradingId"]);

            objConfig.DPId = " ";
            GenericResponse noDP = objConfig.SavePledgeBrokerConfigDetails(strConn);
            // A DP id of a single space is refused with code 2 and the generic save error, not
            // code 0.
            Assert.Equal(2, noDP.ResponseCode);
            Assert.Equal("Error while saving the record", noDP.Messages[0]);
        }
    }
}
