/*
 * Tests ScheduleJobs against the web admin database. One fact takes a job through add, edit,
 * read-back and delete; the other checks each way an add or edit is refused. Both build jobs
 * through Job, which fixes every argument except id, type, time and mode, so the jobs differ only
 * in those four values.
 */
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ScheduleJobsTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// The tests use mode "A" to add, "E" to edit and "D" to delete. GetScheduledJobs reads the
        /// trailing 'N' back as cSendPwdForNewUsers.
        /// </summary>
        private static GenericResponse Job(int nId, string strType, string strTime, string strMode)
        {
            return ScheduleJobs.InsertUpdateScheduleJobs(nId, strType, "DAILY", 1, strTime, strMode, "ops@example.com", "", "A", strConn, 'N');
        }

        [Fact]
        public void ScheduleJobs_AddEditDelete()
        {
            GenericResponse added = Job(71, "SJ_USERS", "09:00", "A");
            Assert.True(added.ResponseStatus);
            Assert.Equal("Record saved successfully", added.Messages[0]);
            Assert.True(Job(71, "SJ_USERS", "10:00", "E").ResponseStatus);

            // Reading by id shows that the edit replaced the time in place instead of adding a
            // second row.
            DataRow row = ScheduleJobs.GetScheduledJobs(71, strConn).ResponseDataset.Tables[0].Rows[0];
            Assert.Equal("10:00", row["sScheduleTime"]);
            Assert.Equal("N", row["cSendPwdForNewUsers"]);

            Assert.True(Job(71, "SJ_USERS", "", "D").ResponseStatus);
            // A second delete of the same id must fail because the row is already gone.
            Assert.False(Job(71, "SJ_USERS", "", "D").ResponseStatus);
            Assert.Empty(ScheduleJobs.GetScheduledJobs(71, strConn).ResponseDataset.Tables[0].Rows);
        }

        [Fact]
        public void InsertUpdateScheduleJobs_MapsEachRejection()
        {
            Job(72, "SJ_SCRIPS", "08:00", "A");
            // Adding the same id and type again is refused even with a new time.
            Assert.Equal("Record already exists", Job(72, "SJ_SCRIPS", "08:30", "A").Messages[0]);
            // A different type at a time the id already uses (08:00) is refused with exactly one
            // message.
            GenericResponse clash = Job(72, "SJ_INDEX", "08:00", "A");
            Assert.False(clash.ResponseStatus);
            Assert.Single(clash.Messages);
            Job(72, "SJ_INDEX", "08:15", "A");
            // Moving SJ_INDEX onto the time SJ_SCRIPS holds is refused on edit as well as on add.
            Assert.False(Job(72, "SJ_INDEX", "08:00", "E").ResponseStatus);
            // Id 73 tries to use the type that id 72 already holds and is refused with code WA321.
            GenericResponse inUse = Job(73, "SJ_SCRIPS", "07:00", "A");
            Assert.False(inUse.ResponseStatus);
            Assert.Equal("WA321", inUse.ResponseString);
        }
    }
}
