/*
 * Takes a user migration schedule through add, refusal, edit, read, count and delete against the
 * shared database, after saving two templates through UserMigrationTemplateTests. Expected texts
 * come from MsgManager by message code, not from literals. Inserts do not return an id, so IdOf
 * finds each schedule by its name. Calls 87 and 91 differ only in the last argument of
 * InsertUpdateSchedule: with true the overlapping 10:30 schedule is refused, and with false the
 * same call succeeds.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ScheduleUserMigrationTests
    {
        /// <summary>
        /// Here GetSchedule(0) is read as the full list. Single throws if the name is missing or
        /// appears twice, so schedule names must be unique in the test database.
        /// </summary>
        private static int IdOf(string strName)
        {
            return ScheduleUserMigration.GetSchedule(0).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Where(r => (string)r["sScheduleName"] == strName).Select(r => Convert.ToInt32(r["nScheduleId"])).Single();
        }

        [Fact]
        public void Schedules_AddEditCountAndDelete_RefusingOverlapsAndASecondForATemplate()
        {
            UserMigrationTemplateTests.Save("A", 0, "LSUM_T1");
            UserMigrationTemplateTests.Save("A", 0, "LSUM_T2");
            int nT1 = UserMigrationTemplateTests.IdOf("LSUM_T1"), nT2 = UserMigrationTemplateTests.IdOf("LSUM_T2");
            // Three schedule modes are expected. A later read shows mode 2 as "Daily".
            Assert.Equal(3, ScheduleUserMigration.GetScheduleMode().ResponseDataset.Tables[0].Rows.Count);

            GenericResponse added = ScheduleUserMigration.InsertUpdateSchedule("A", 0, "LSUM_S1", nT1, 3, "15", "10:00", "11:00", "LADMIN", true);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA3"), added.ResponseString);
            int nS1 = IdOf("LSUM_S1");
            GenericResponse count = ScheduleUserMigration.GetSchedulesCount();
            Assert.True(count.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA372"), count.ResponseString);

            // A second schedule for the same template nT1 is refused with code 2. The expected
            // text is WA356 with its '*' replaced by 'P'.
            GenericResponse sameTemplate = ScheduleUserMigration.InsertUpdateSchedule("A", 0, "LSUM_S2", nT1, 1, "", "12:00", "", "LADMIN", true);
            Assert.Equal(2, sameTemplate.ResponseCode);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA356").Replace('*', 'P'), sameTemplate.ResponseString);
            // 10:30 falls inside S1's 10:00 to 11:00 window, so this add is refused with code 3
            // even though it uses the other template.
            GenericResponse overlap = ScheduleUserMigration.InsertUpdateSchedule("A", 0, "LSUM_S2", nT2, 1, "", "10:30", "", "LADMIN", true);
            Assert.Equal(3, overlap.ResponseCode);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA353"), overlap.ResponseString);

            Assert.Equal(0, ScheduleUserMigration.InsertUpdateSchedule("A", 0, "LSUM_S2", nT2, 1, "", "10:30", "", "LADMIN", false).ResponseCode);
            int nS2 = IdOf("LSUM_S2");
            Assert.Equal(0, ScheduleUserMigration.InsertUpdateSchedule("E", nS2, "LSUM_S2", nT2, 2, "", "12:00", "", "LADMIN", true).ResponseCode);
            // After S2 is edited to mode 2 at 12:00, the count call reports false, unlike after
            // the first add.
            Assert.False(ScheduleUserMigration.GetSchedulesCount().ResponseStatus);

            DataRow s2 = ScheduleUserMigration.GetSchedule(nS2, true).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("Daily", s2["sScheduleModeName"]);
            // An id that does not exist gives code 2, not an empty success.
            Assert.Equal(2, ScheduleUserMigration.GetSchedule(999999).ResponseCode);

            Assert.Equal(MsgManager.GetMsgCodeValue("WA2"), ScheduleUserMigration.DeleteMigrationSchedule(nS1).ResponseString);
            ScheduleUserMigration.DeleteMigrationSchedule(nS2);
            // Deleting S2 a second time gives code 1 instead of the success text.
            Assert.Equal(1, ScheduleUserMigration.DeleteMigrationSchedule(nS2).ResponseCode);
        }
    }
}
