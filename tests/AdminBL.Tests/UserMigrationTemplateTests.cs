/*
 * Checks adding, editing and deleting user migration templates, and the result codes for a taken
 * name, a missing template and a template still used by a schedule. Save fills every other setting
 * with one fixed set of values, so only mode, id, name, manager IPs and categories vary. IdOf
 * finds a template's id by name, since the add response does not carry it.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class UserMigrationTemplateTests
    {
        /// <summary>
        /// Mode "A" with id 0 adds; mode "E" edits the template with the given id.
        /// </summary>
        internal static GenericResponse Save(string strMode, int nId, string strName, string strIPs = "", string strCategories = "")
        {
            return UserMigrationTemplate.InsertUpdateMigrationTemplate(strMode, nId, strName, "ops@adminbl.test", 4, true, false, true, false,
                false, true, false, true, strIPs, strCategories, "LADMIN", false, true);
        }

        internal static int IdOf(string strName)
        {
            // Id 0 lists all templates. Single throws if the name is missing or appears twice,
            // which exposes a failed or doubled add.
            return UserMigrationTemplate.GetMigrationTemplate(0).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Where(r => (string)r["sTemplateName"] == strName).Select(r => Convert.ToInt32(r["nTemplateId"])).Single();
        }

        [Fact]
        public void InsertUpdateMigrationTemplate_AddsEdits_AndRefusesATakenName()
        {
            GenericResponse added = Save("A", 0, "LUMT_A", "10.13.2.1", "3,1");
            Assert.True(added.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA3"), added.ResponseString);
            int nId = IdOf("LUMT_A");

            DataSet template = UserMigrationTemplate.GetMigrationTemplate(nId).ResponseDataset;
            Assert.Equal("ops@adminbl.test", template.Tables[0].Rows.Cast<DataRow>().Single()["sEmailLogTo"]);
            // Categories passed as "3,1" come back in Tables[2] as 1 then 3.
            Assert.Equal(new[] { 1, 3 }, template.Tables[2].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["nCategoryId"])));

            // Adding a name already in use is refused with code 3.
            GenericResponse taken = Save("A", 0, "LUMT_A");
            Assert.Equal(3, taken.ResponseCode);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA349"), taken.ResponseString);

            // The edit keeps the id and only renames, so IdOf finds the same id under the new
            // name.
            Assert.Equal(0, Save("E", nId, "LUMT_A2").ResponseCode);
            Assert.Equal(nId, IdOf("LUMT_A2"));
            // Editing an id that does not exist fails instead of adding a row.
            GenericResponse missing = Save("E", 999999, "LUMT_X");
            Assert.False(missing.ResponseStatus);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA4"), missing.ResponseString);
        }

        [Fact]
        public void DeleteMigrationTemplate_RefusesOneInUse()
        {
            Save("A", 0, "LUMT_B");
            int nId = IdOf("LUMT_B");
            ScheduleUserMigration.InsertUpdateSchedule("A", 0, "LUMT_B schedule", nId, 1, "", "23:50", "", "LADMIN", false);

            // The schedule just added refers to this template, so the delete returns code 2.
            GenericResponse inUse = UserMigrationTemplate.DeleteMigrationTemplate(nId);
            Assert.Equal(2, inUse.ResponseCode);
            Assert.Equal(MsgManager.GetMsgCodeValue("WA350"), inUse.ResponseString);

            int nScheduleId = ScheduleUserMigration.GetSchedule(0).ResponseDataset.Tables[0].Rows.Cast<DataRow>()
                .Where(r => Convert.ToInt32(r["nMigTemplateId"]) == nId).Select(r => Convert.ToInt32(r["nScheduleId"])).Single();
            ScheduleUserMigration.DeleteMigrationSchedule(nScheduleId);
            Assert.True(UserMigrationTemplate.DeleteMigrationTemplate(nId).ResponseStatus);
            // A second delete of the same id returns code 1, which tells "not found" apart from
            // "in use".
            Assert.Equal(1, UserMigrationTemplate.DeleteMigrationTemplate(nId).ResponseCode);
        }
    }
}
