/*
 * Checks the EDIS broker configuration for a DP id: a first save, a second save of the same DP id
 * that changes only Active, and reads of all configurations and of a single DP id.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class EDISBrokerConfigTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void EDISBrokerConfig_SaveAndRead()
        {
            EDISBrokerConfig objConfig = new EDISBrokerConfig("EBC01")
            {
                BrokerName = "EBC Broker", BrokerId = "B1", ManagerId = "M1", Depository = "CDSL", SuccessURL = "http://127.0.0.1/ok",
                FailureURL = "http://127.0.0.1/fail", CmbpID = "C1", Active = "Y", TradingMemberID = "T1", Encryptionkey = "k",
                TradingMemberIDBSE = "TB", TradingMemberIDMSE = "TM", PreferredExchange = "NSE"
            };
            // A successful save answers with code 0.
            GenericResponse saved = objConfig.SaveEDISBrokerConfigDetails(strConn);
            Assert.Equal(0, saved.ResponseCode);
            Assert.Equal("Record saved successfully", saved.Messages[0]);
            // The second save updates the existing record: reading the DP id back gives a single
            // row with sActive set to N.
            objConfig.Active = "N";
            Assert.True(objConfig.SaveEDISBrokerConfigDetails(strConn).ResponseStatus);

            DataTable all = EDISBrokerConfig.GetEDISBrokerConfigConn(strConn).ResponseDataset.Tables[0];
            Assert.Contains(all.Rows.Cast<DataRow>(), r => (string)r["sDPId"] == "EBC01");
            // The DP id is trimmed before the lookup.
            DataTable one = objConfig.GetEDISBrokerConfigUsingDPID(strConn, " EBC01 ").ResponseDataset.Tables[0];
            Assert.Equal("N", ((DataRow)Assert.Single(one.Rows))["sActive"]);

            // A configuration with an empty DP id is not saved and returns code 2.
            GenericResponse noDP = new EDISBrokerConfig("").SaveEDISBrokerConfigDetails(strConn);
            Assert.Equal(2, noDP.ResponseCode);
            Assert.Equal("Error while saving the record", noDP.Messages[0]);
        }
    }
}
