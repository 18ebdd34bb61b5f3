/*
 * Tests the save, read, list and delete calls of ManagerSettings against the web-admin database.
 * Each manager is keyed by its IP and also carries a mapped IP. Manager builds a fully populated
 * instance. The assertions pin the codes the class returns: 0 for a save or update, 2 when the
 * mapped IP already belongs to another manager, and 1 for a delete, each with its own message.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ManagerSettingsTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// Only IP, mapped IP and port vary. Every other setting is fixed so a read-back can be
        /// compared field by field, and the DB password is passed in its stored encoded form.
        /// </summary>
        private static ManagerSettings Manager(string strIP, string strMappedIP, string strPort = "9001")
        {
            return new ManagerSettings(strIP)
            {
                MappedManagerIP = strMappedIP, Port = strPort, Version = "10.0.0.7", Status = "N", DBIP = "127.0.0.1", DBName = "odin",
                DBLoginId = "odinmgr", DBPassword = "fkIoInc2ZsA=", DealerId = "MSDEALER", GroupId = "MSG", Mode = "PASSIVE",
                AppId = "MSAPP", InstanceId = "MSINST", SSOEnabledFlag = true
            };
        }

        [Fact]
        public void ManagerSettings_SaveGetAndDelete()
        {
            GenericResponse saved = Manager("127.0.9.1", "127.0.9.101").SaveManagerDetails(strConn);
            Assert.True(saved.ResponseStatus);
            Assert.Equal(0, saved.ResponseCode);
            Assert.Equal("Record saved successfully", saved.Messages[0]);
            // A second save with the same IP and mapped IP updates the existing row, again with
            // code 0. That is why the read below finds a single row with port 9002.
            Assert.Equal(0, Manager("127.0.9.1", "127.0.9.101", "9002").SaveManagerDetails(strConn).ResponseCode);

            DataRow row = new ManagerSettings("127.0.9.1").GetManagerDetails(strConn).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("9002", row["sPort"]);
            Assert.Equal("MSINST", row["sInstanceId"]);
            // bSSOEnabled may come back as a bit or an integer type, so it is converted before
            // comparing. sActiveStatus holds the value given as Mode.
            Assert.Equal(1, System.Convert.ToInt32(row["bSSOEnabled"]));
            Assert.Equal("PASSIVE", row["sActiveStatus"]);
            DataTable all = ManagerSettings.GetManagerSettings(strConn).ResponseDataset.Tables[0];
            Assert.Contains(all.Rows.Cast<DataRow>(), r => (string)r["sManagerIP"] == "127.0.9.1");
            // The full list also contains a manager seeded outside this test.
            Assert.Contains(all.Rows.Cast<DataRow>(), r => (string)r["sManagerIP"] == "127.0.0.1");

            // A delete reports success with ResponseCode 1, unlike the 0 of a save.
            GenericResponse deleted = new ManagerSettings("127.0.9.1").DeleteOdinManagerDetails(strConn);
            Assert.Equal(1, deleted.ResponseCode);
            Assert.Equal("Record deleted successfully", deleted.Messages[0]);
            Assert.Empty(new ManagerSettings("127.0.9.1").GetManagerDetails(strConn).ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void SaveManagerDetails_MappedIPOfAnotherManager_Exists_AndDeleteOfMissing_Fails()
        {
            Manager("127.0.9.2", "127.0.9.102").SaveManagerDetails(strConn);
            // Reusing another manager's mapped IP is rejected with code 2, and nothing is written
            // for the new IP.
            GenericResponse duplicate = Manager("127.0.9.3", "127.0.9.102").SaveManagerDetails(strConn);
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal(2, duplicate.ResponseCode);
            Assert.Equal("Record already exists", duplicate.Messages[0]);
            Assert.Empty(new ManagerSettings("127.0.9.3").GetManagerDetails(strConn).ResponseDataset.Tables[0].Rows);

            // Deleting a manager that has no row fails with an error message instead of succeeding
            // quietly.
            GenericResponse missing = new ManagerSettings("127.0.9.3").DeleteOdinManagerDetails(strConn);
            Assert.False(missing.ResponseStatus);
            Assert.Equal("Error while deleting the record", missing.Messages[0]);
        }
    }
}
