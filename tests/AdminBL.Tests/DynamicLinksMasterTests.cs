/*
 * Exercises the dynamic links master: the lookup lists for front ends, link types and three menu
 * levels, and saving link templates with add (A), edit (E) and delete (D) actions. The tests check
 * that special characters survive a save and a read. Templates are found again by name, because
 * the tests never learn the new id from the save itself.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class DynamicLinksMasterTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// Builds a master holding one link whose display name contains an ampersand, so every save
        /// also checks that the character survives.
        /// </summary>
        private static DynamicLinksMaster Template(int nId, string strName, char cAction, string strUrl)
        {
            LinkTemplate link = new LinkTemplate { FrontEndType = 1, LinkType = 1, LinkDisplayName = "Research & Ideas", LinkURL = strUrl,
                MenuLevel1 = 1, MenuLevel2 = 1, MenuLevel3 = 2, MenuIconPath = "", ToolTipHeader = "Ideas", ToolTipText = "" };
            return new DynamicLinksMaster(strConn) { LinkTemplateId = nId, LinkTemplateName = strName, Action = cAction, ModifiedBy = "tester",
                LinkTemplates = new List<LinkTemplate> { link } };
        }

        [Fact]
        public void Masters_FrontEndsLinkTypesAndMenus()
        {
            DynamicLinksMaster links = new DynamicLinksMaster(strConn);
            Assert.NotEmpty(links.GetFrontEndTypes().ResponseDataset.Tables[0].Rows);
            // The counts and names come from the seeded menu data for front end 1, and each lookup
            // returns its rows in Tables[0].
            Assert.Equal(2, links.GetLinkTypes(1).ResponseDataset.Tables[0].Rows.Count);
            Assert.Equal(2, links.GetMenuLevel1(1).ResponseDataset.Tables[0].Rows.Count);
            Assert.Equal("News", links.GetMenuLevel2(1, 1).ResponseDataset.Tables[0].Rows[1]["sMenuName"]);
            Assert.Equal("Movers", links.GetMenuLevel3(1, 1, 1).ResponseDataset.Tables[0].Rows[1]["sMenuName"]);
        }

        [Fact]
        public void SaveDynamicLinksTemplate_AddEditDuplicateDelete()
        {
            // Id 0 with action A adds a template. The test then looks up the new id by name in the
            // template list.
            GenericResponse added = Template(0, "DLT Links", 'A', "https://127.0.0.1/ideas?a=1&b=2").SaveDynamicLinksTemplate();
            Assert.True(added.ResponseStatus);
            Assert.Equal("Record saved successfully", added.Messages[0]);
            DataTable templates = new DynamicLinksMaster(strConn).GetDynamicLinkTemplates().ResponseDataset.Tables[0];
            int nId = System.Convert.ToInt32(templates.Rows.Cast<DataRow>().Single(r => (string)r["sLinkTemplateName"] == "DLT Links")["nLinkTemplateId"]);

            Assert.True(Template(nId, "DLT Links", 'E', "https://127.0.0.1/ideas?c=3&d=4").SaveDynamicLinksTemplate().ResponseStatus);
            // With LinkTemplateId set, Tables[1] holds that template's links. The edit replaced
            // the URL, and & stays unescaped in both the URL and the display name.
            DataTable saved = new DynamicLinksMaster(strConn) { LinkTemplateId = nId }.GetDynamicLinkTemplates().ResponseDataset.Tables[1];
            Assert.Equal("https://127.0.0.1/ideas?c=3&d=4", saved.Rows.Cast<DataRow>().Single()["sLinkURL"]);
            Assert.Equal("Research & Ideas", saved.Rows[0]["sLinkDisplayName"]);

            Template(0, "DLT Other", 'A', "x").SaveDynamicLinksTemplate();
            // Renaming a template to a name another template already has fails with Name already
            // exists.
            GenericResponse duplicate = Template(nId, "DLT Other", 'E', "x").SaveDynamicLinksTemplate();
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal("Name already exists", duplicate.Messages[0]);

            // Action D deletes the template. An edit of the same id fails afterwards, so E does
            // not bring a deleted id back.
            GenericResponse deleted = Template(nId, "DLT Links", 'D', "x").SaveDynamicLinksTemplate();
            Assert.Equal("Record deleted successfully", deleted.Messages[0]);
            Assert.False(Template(nId, "DLT Links", 'E', "x").SaveDynamicLinksTemplate().ResponseStatus);
        }

        [Fact]
        public void SaveDynamicLinksTemplate_KeepsQuotesAndAngleBrackets()
        {
            // Double quotes in the name and < in the display name must be stored and read back
            // unchanged.
            DynamicLinksMaster links = Template(0, "DLT \"Top\" Links", 'A', "https://127.0.0.1/top");
            links.LinkTemplates[0].LinkDisplayName = "Price < 100";
            Assert.True(links.SaveDynamicLinksTemplate().ResponseStatus);
            DataTable templates = new DynamicLinksMaster(strConn).GetDynamicLinkTemplates().ResponseDataset.Tables[0];
            int nId = System.Convert.ToInt32(templates.Rows.Cast<DataRow>().Single(r => (string)r["sLinkTemplateName"] == "DLT \"Top\" Links")["nLinkTemplateId"]);
            DataTable saved = new DynamicLinksMaster(strConn) { LinkTemplateId = nId }.GetDynamicLinkTemplates().ResponseDataset.Tables[1];
            Assert.Equal("Price < 100", saved.Rows[0]["sLinkDisplayName"]);
        }
    }
}
