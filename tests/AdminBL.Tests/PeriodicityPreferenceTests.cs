/*
 * Exercises PeriodicityPreference against the admin database. GetManagerVerions fills the static
 * table dtConnStrings with each manager's IP and version. GetDefaultPeriodicityPreference then
 * splits the eight periodicities for SelectedManagerVersion into an assigned list, kept in saved
 * order, and an unassigned list holding the rest.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class PeriodicityPreferenceTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// Reads the shared static table, so GetManagerVerions must have run first; Single also
        /// fails if an IP is listed twice.
        /// </summary>
        private static string VersionOf(string strManagerIP)
        {
            return PeriodicityPreference.dtConnStrings.Rows.Cast<DataRow>().Single(r => (string)r["sManagerIP"] == strManagerIP)["sManagerVersion"].ToString();
        }

        [Fact]
        public void PeriodicityOrder_VersionsDefaultsAndSave()
        {
            // The seeded manager 127.0.0.1 points at the odin database (its password DES-encrypted).
            PeriodicityPreference pref = new PeriodicityPreference { WebAdminConString = strConn };
            pref.GetManagerVerions();
            Assert.Equal("10.0.0.7", VersionOf("127.0.0.1"));

            pref.SelectedManagerVersion = "10.0.0.7";
            pref.GetDefaultPeriodicityPreference();
            // Expects no preference to be saved yet for this version, so all eight ids start
            // unassigned.
            Assert.Empty(pref.AssignedPeriodicityList);
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6, 7, 8 }, pref.UnAssignedPeriodicityList.Keys.OrderBy(k => k));

            // The ids are pipe-separated and in display order. After saving, the assigned keys
            // keep that order (6, 1, 5). The unassigned keys are compared after sorting: eight
            // minus these three leaves 2, 3, 4, 7, 8.
            pref.AssignedPeriodicities = "6|1|5";
            Assert.Equal(1, pref.SaveDefaultPeroidicityPreference());
            pref.GetDefaultPeriodicityPreference();
            Assert.Equal(new long[] { 6, 1, 5 }, pref.AssignedPeriodicityList.Keys);
            Assert.Equal("Daily", pref.AssignedPeriodicityList[6]);
            Assert.Equal(new long[] { 2, 3, 4, 7, 8 }, pref.UnAssignedPeriodicityList.Keys.OrderBy(k => k));

            // A version no manager runs gets none of the periodicities cached for 10.0.0.7.
            PeriodicityPreference other = new PeriodicityPreference { WebAdminConString = strConn, SelectedManagerVersion = "9.0.0.1" };
            other.GetDefaultPeriodicityPreference();
            // The list is empty rather than all eight, so periodicities are looked up per version.
            Assert.Empty(other.UnAssignedPeriodicityList);
        }

        [Fact]
        public void GetManagerVerions_QueriesOnlyActiveManagers_AndAnUnreachableOneThrows()
        {
            // Port 1 on this machine: nothing listens there.
            ManagerSettings unreachable = new ManagerSettings("127.0.9.11") { MappedManagerIP = "127.0.9.111", Status = "Y", Mode = "PASSIVE",
                DBIP = "127.0.0.1,1", DBName = "odin", DBLoginId = "odinmgr", DBPassword = "fkIoInc2ZsA=" };
            // A PASSIVE manager whose database endpoint is port 1; saving it returns code 0.
            Assert.Equal(0, unreachable.SaveManagerDetails(strConn).ResponseCode);
            try
            {
                PeriodicityPreference pref = new PeriodicityPreference { WebAdminConString = strConn };
                pref.GetManagerVerions();
                // Passive managers are not queried, so this one's version is blank while the
                // seeded manager still resolves.
                Assert.Equal("", VersionOf("127.0.9.11"));
                Assert.Equal("10.0.0.7", VersionOf("127.0.0.1"));

                unreachable.Mode = "ACTIVE";
                unreachable.SaveManagerDetails(strConn);
                // Once the manager is ACTIVE it is queried, and the failed connection surfaces as
                // an exception from GetManagerVerions.
                Assert.ThrowsAny<Exception>(() => pref.GetManagerVerions());
            }
            finally
            {
                // Removes the manager even when an assertion fails, so later GetManagerVerions
                // calls do not try to reach it.
                unreachable.DeleteOdinManagerDetails(strConn);
            }
        }
    }
}
