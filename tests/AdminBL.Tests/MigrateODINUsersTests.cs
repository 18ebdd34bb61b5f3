/*
 * Tests MigrateODINUsers, which copies users from a manager's ODIN database into tbl_WAODINUsers.
 * A manager is registered by a row in tbl_WAOdinManagerSettings. Migrate copies that manager's
 * users in one step. MigrateSelected instead stages converted users in tbl_WABulkMigratedODINUsers
 * under an entered-by id and a transaction id, and MigrateSelectedUserList then migrates a
 * pipe-separated list, or "ALL", from that stage. Errors are logged per manager and transaction,
 * and migrated users can be pushed to the cache service. Each test uses its own manager IP,
 * category and ids so the shared tables do not interfere.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminBL.Tests
{
    public class MigrateODINUsersTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        // A manager whose database is the stand-in odin (or the one named), logged in as odinmgr.
        private static void AddManager(string strIP, string strDBName = "odin")
        {
            // The row is active, with status 'Y' and mode ACTIVE, points at a local server, and
            // stores the odinmgr login with its encoded password. The two values bind to @p0 and
            // @p1 in order.
            TestDb.Execute(strConn, "INSERT INTO tbl_WAOdinManagerSettings (sManagerIP, sStatus, sDBIP, sDBName, sDBLoginId, sDBPassword, sMode) " +
                "VALUES (@p0, 'Y', '127.0.0.1', @p1, 'odinmgr', 'fkIoInc2ZsA=', 'ACTIVE')", strIP, strDBName);
        }

        /// <summary>
        /// Fixes every flag of MigrateSelectedUserList except list, manager, category, overwrite-IP
        /// flag, entered-by, transaction and the last flag. With the last flag 'N' the second
        /// result table holds an nCount row; with 'Y' it holds the migrated user rows instead.
        /// </summary>
        private static GenericResponse MigrateList(string strList, string strIP, string strCategory, char chrOverwriteIP, string strBy, string strTxn, char chrSingle = 'N')
        {
            return MigrateODINUsers.MigrateSelectedUserList(strConn, strList, strIP, strCategory, chrOverwriteIP, 'N', 'N', 'Y', 'N', strBy, strTxn, 'Y',
                'Y', 'Y', 'Y', "0", 'N', null, 0, chrSingle);
        }

        [Fact]
        public void Migrate_MigratesTheManagersUsers_ThenNoneSinceTheLastRun()
        {
            AddManager("10.13.0.1");
            // The first run copies the manager's two users for category 901 and reports the count
            // in the second table.
            GenericResponse first = MigrateODINUsers.Migrate(strConn, "10.13.0.1", "901", 'N', 'N', 'Y', 'Y', 'N', "LMIG1", "LTXN1");
            Assert.True(first.ResponseStatus);
            Assert.Equal(2, Convert.ToInt32(first.ResponseDataset.Tables[1].Rows[0]["nCount"]));
            Assert.Equal("Bala Iyer", TestDb.Scalar(strConn, "SELECT sName FROM tbl_WAODINUsers WHERE sUserId = 'L901B' AND sManagerIP = '10.13.0.1'"));

            DataRow manager = ((DataTable)MigrateODINUsers.GetManagerDetails(strConn, "10.13.0.1", "901").ResponseObject).Rows.Cast<DataRow>().Single();
            // The migration's status and user count are recorded against the manager and category.
            Assert.Equal("COMPLETED", manager["sMigrationStatus"]);
            Assert.Equal(2L, Convert.ToInt64(manager["nUserCount"]));

            // A second run under a new transaction id finds no users changed since the last run,
            // so the count is 0.
            GenericResponse second = MigrateODINUsers.Migrate(strConn, "10.13.0.1", "901", 'N', 'N', 'Y', 'Y', 'N', "LMIG1", "LTXN2");
            Assert.True(second.ResponseStatus);
            Assert.Equal(0, Convert.ToInt32(second.ResponseDataset.Tables[1].Rows[0]["nCount"]));
        }

        [Fact]
        public void Migrate_ManagerWithoutSettingsOrDatabase_ReportsFailure()
        {
            // 10.13.0.6 has no settings row; 10.13.0.7's database does not exist.
            AddManager("10.13.0.7", "odin_gone");
            try
            {
                // A manager with no settings row and one whose database is missing must both make
                // Migrate and MigrateSelected return a failed response rather than throw.
                foreach (string strIP in new[] { "10.13.0.6", "10.13.0.7" })
                {
                    Assert.False(MigrateODINUsers.Migrate(strConn, strIP, "906", 'N', 'N', 'Y', 'N', 'N', "LMIG5", "LTXN9").ResponseStatus);
                    Assert.False(MigrateODINUsers.MigrateSelected(strConn, strIP, 'N', "LMIG5", "906", "LTXN9").ResponseStatus);
                }
            }
            finally
            {
                // Other jobs read every active manager's database.
                TestDb.Execute(strConn, "DELETE FROM tbl_WAOdinManagerSettings WHERE sManagerIP = @p0", "10.13.0.7");
            }
        }

        [Fact]
        public void MigrateSelected_StagesConvertedUsers_ThenTheListAndTheRestMigrate()
        {
            AddManager("10.13.0.2");
            // Staging stores the ODIN password through ConvertODINPwdToBytes and compresses email
            // and telephone with GenericMethods.Compress. The assertions below therefore compare
            // against byte arrays produced by the same helpers.
            Assert.True(MigrateODINUsers.MigrateSelected(strConn, "10.13.0.2", 'Y', "LMIG2", "902", "LTXN3", 'Y').ResponseStatus);
            Assert.Equal(GenericMethods.ConvertODINPwdToBytes("Pass@902a"), (byte[])TestDb.Scalar(strConn, "SELECT sODINPassword FROM tbl_WABulkMigratedODINUsers WHERE sUserId = 'L902A' AND sEnteredBy = 'LMIG2'"));
            Assert.Equal(GenericMethods.Compress("chitra.sen@example.com"), (byte[])TestDb.Scalar(strConn, "SELECT sEmail FROM tbl_WABulkMigratedODINUsers WHERE sUserId = 'L902A' AND sEnteredBy = 'LMIG2'"));
            Assert.Equal(GenericMethods.Compress("0331234502"), (byte[])TestDb.Scalar(strConn, "SELECT sTelephoneNo FROM tbl_WABulkMigratedODINUsers WHERE sUserId = 'L902A' AND sEnteredBy = 'LMIG2'"));
            Assert.Equal("LTXN3", TestDb.Scalar(strConn, "SELECT sTransactionId FROM tbl_WABulkMigratedODINUsers WHERE sUserId = 'L902C' AND sEnteredBy = 'LMIG2'"));

            // Staged users come back filtered by manager, category, the "L902" id filter and
            // entered-by, in user id order.
            DataTable staged = (DataTable)MigrateODINUsers.GetMigrateSelectedUserList(strConn, "10.13.0.2", "902", "L902", "", "LMIG2").ResponseObject;
            Assert.Equal(new[] { "L902A", "L902B", "L902C" }, staged.Rows.Cast<DataRow>().Select(r => (string)r["sUserId"]));

            // Only the two listed ids migrate; the list ends with a trailing pipe. ResponseObject
            // echoes the transaction id, and L902B stays staged.
            GenericResponse picked = MigrateList("L902A|L902C|", "10.13.0.2", "902", 'N', "LMIG2", "LTXN3");
            Assert.True(picked.ResponseStatus);
            Assert.Equal("LTXN3", picked.ResponseObject);
            Assert.Equal(2, Convert.ToInt32(picked.ResponseDataset.Tables[1].Rows[0]["nCount"]));
            // A migrated user keeps its dealer code, and its SSO app id is written to
            // tbl_WAUserSSODetails.
            Assert.Equal("D902N", TestDb.Scalar(strConn, "SELECT sDealerCode FROM tbl_WAODINUsers WHERE sUserId = 'L902C'"));
            Assert.Equal("APP1", TestDb.Scalar(strConn, "SELECT sAppId FROM tbl_WAUserSSODetails WHERE sUserId = 'L902A'"));
            Assert.Null(TestDb.Scalar(strConn, "SELECT sUserId FROM tbl_WAODINUsers WHERE sUserId = 'L902B'"));

            // "ALL" under a new transaction, with the last flag 'Y', migrates the one remaining
            // staged user and returns its row, including sLoginUserId, in the second table.
            GenericResponse rest = MigrateList("ALL", "10.13.0.2", "902", 'N', "LMIG2", "LTXN4", 'Y');
            DataTable users = rest.ResponseDataset.Tables[1];
            Assert.Equal("L902B", users.Rows.Cast<DataRow>().Single()["sLoginUserId"]);

            // saveUserDataRedis is asynchronous, and .Result blocks until the rows are pushed. The
            // user is then read back from the cache service's getUserDetails endpoint.
            GenericResponse cached = MigrateODINUsers.saveUserDataRedis(users, "10.13.0.2", "LTXN4").Result;
            Assert.True(cached.ResponseStatus);
            JToken user = (JToken)RestClientHelper.CacheServiceGetAsync(ConfigManager.CACHE_SERVICE_URL + "getUserDetails/L902B").Result.data;
            Assert.Equal("Dev Shah", (string)user["sName"]);
        }

        [Fact]
        public void MigrateSelectedUserList_UserOfAnotherManager_FailsAndIsLogged()
        {
            AddManager("10.13.0.3");
            AddManager("10.13.0.4");
            // L903A migrates first under the first manager. When the second manager stages and
            // lists the same user, the migration fails, and the error log for that transaction
            // holds one row naming the owning manager.
            MigrateODINUsers.MigrateSelected(strConn, "10.13.0.3", 'N', "LMIG3", "903", "LTXN5");
            Assert.True(MigrateList("ALL", "10.13.0.3", "903", 'N', "LMIG3", "LTXN5").ResponseStatus);

            MigrateODINUsers.MigrateSelected(strConn, "10.13.0.4", 'N', "LMIG3", "903", "LTXN6");
            Assert.False(MigrateList("L903A|", "10.13.0.4", "903", 'N', "LMIG3", "LTXN6").ResponseStatus);
            DataRow error = ((DataTable)MigrateODINUsers.GetMigrationErrorLog(strConn, "10.13.0.4", "LTXN6").ResponseObject).Rows.Cast<DataRow>().Single();
            Assert.Equal("User belongs to Manager IP 10.13.0.3", error["Error Message"]);

            // Staging again and migrating "ALL" with the last flag 'Y' returns the same error as a
            // single message that combines manager, user and error text. The user stays with the
            // first manager.
            MigrateODINUsers.MigrateSelected(strConn, "10.13.0.4", 'N', "LMIG3", "903", "LTXN7");
            GenericResponse single = MigrateList("ALL", "10.13.0.4", "903", 'N', "LMIG3", "LTXN7", 'Y');
            Assert.False(single.ResponseStatus);
            Assert.Equal("Manager IP= 10.13.0.4,User= L903A,Error Message= User belongs to Manager IP 10.13.0.3", single.Messages.Single());
            Assert.Equal("10.13.0.3", TestDb.Scalar(strConn, "SELECT sManagerIP FROM tbl_WAODINUsers WHERE sUserId = 'L903A'"));
        }

        [Fact]
        public void MigrateSingleUserData_StagesTheRowForTheSingleUserMigration_ThenTruncate()
        {
            // Recreates the staging row's columns: strings, byte arrays for the password and
            // contact fields, and ints for the flags. Columns left unset stay DBNull.
            DataTable user = new DataTable();
            foreach (string strName in new[] { "cOperation", "sDealerCode", "sGroupCode", "sUserId", "sGroupId", "sPassword", "sODINCategoryId", "sStatus",
                "sName", "sAddress1", "sAddress2", "sAddress3", "sCity", "sPin", "sFaxNo", "sManagerId", "sEnteredBy", "dtEnteredDate", "sPanCard", "sDOB",
                "sTransactionId", "sState" })
                user.Columns.Add(strName, typeof(string));
            foreach (string strName in new[] { "sODINPassword", "sTelephoneNo", "sMobile", "sEmail" })
                user.Columns.Add(strName, typeof(byte[]));
            foreach (string strName in new[] { "nPasswordSendMode", "nProcessed", "nPOA" })
                user.Columns.Add(strName, typeof(int));
            DataRow row = user.NewRow();
            // Contact fields are compressed the way staging does it. Empty telephone and mobile
            // values are still passed through Compress rather than left null.
            var values = new Dictionary<string, object> { ["cOperation"] = "A", ["sUserId"] = "L905A", ["sGroupId"] = "GRP5", ["sODINCategoryId"] = "905",
                ["sName"] = "Hari Nair", ["sManagerId"] = "10.13.0.5", ["sEnteredBy"] = "LMIG4", ["sTransactionId"] = "LTXN8",
                ["sODINPassword"] = GenericMethods.ConvertODINPwdToBytes("Pass@905a"), ["sTelephoneNo"] = GenericMethods.Compress(""),
                ["sMobile"] = GenericMethods.Compress(""), ["sEmail"] = GenericMethods.Compress("hari@example.com"), ["nPasswordSendMode"] = 0, ["nProcessed"] = 0, ["nPOA"] = 1 };
            foreach (var pair in values)
                row[pair.Key] = pair.Value;
            user.Rows.Add(row);
            // MigrateSingleUserData writes the row into staging, so the "ALL" call below, with an
            // empty category and the same entered-by and transaction ids, picks it up.
            Assert.True(MigrateODINUsers.MigrateSingleUserData(user));

            GenericResponse migrated = MigrateList("ALL", "10.13.0.5", "", 'N', "LMIG4", "LTXN8", 'Y');
            Assert.True(migrated.ResponseStatus);
            Assert.Equal("Hari Nair", migrated.ResponseDataset.Tables[1].Rows[0]["sName"]);

            // Truncation empties the whole staging table, not only this test's rows. COUNT(*) may
            // arrive as int or long, hence Convert.ToInt64.
            MigrateODINUsers.TruncateBulkMigratedUserData(strConn);
            Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(strConn, "SELECT COUNT(*) FROM tbl_WABulkMigratedODINUsers")));
        }
    }
}
