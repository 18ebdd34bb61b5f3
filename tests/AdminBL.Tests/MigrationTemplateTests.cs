/*
 * Builds a MigrationTemplate from a saved user migration template and checks that it applies only
 * to the managers the template lists. UserMigrationTemplateTests.Save creates the template with
 * two managers and categories "7,5". For a listed manager the instance exposes the template's id,
 * its general settings template id, its flags, and the categories sorted to "5,7". For an unlisted
 * manager TemplateId stays 0 and CategoryIdList stays null.
 */
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class MigrationTemplateTests
    {
        [Fact]
        public void MigrationTemplate_IsBuiltForItsManagersOnly()
        {
            UserMigrationTemplateTests.Save("A", 0, "LMT_SYNC", "10.13.3.1,10.13.3.2", "7,5");
            GenericResponse details = UserMigrationTemplate.GetUserDataMigrationTemplateDetails("LMT_SYNC");
            Assert.True(details.ResponseStatus);

            MigrationTemplate template = new MigrationTemplate(details.ResponseDataset, "10.13.3.2");
            Assert.Equal(UserMigrationTemplateTests.IdOf("LMT_SYNC"), template.TemplateId);
            Assert.Equal(4, template.GeneralSettingsTemplateId);
            Assert.True(template.OverwriteManagerIP && template.SendPassword && template.PAN && template.Mail && template.MigrateMapping);
            Assert.False(template.OverwriteMemberId || template.Mobile || template.GroupSnyc);
            Assert.Equal("5,7", template.CategoryIdToString());
            Assert.Equal(new[] { "10.13.3.1", "10.13.3.2" }, template.ManagerIPList);

            MigrationTemplate other = new MigrationTemplate(details.ResponseDataset, "10.13.3.9");
            Assert.Equal(0, other.TemplateId);
            Assert.Null(other.CategoryIdList);
        }
    }
}
