/*
 * Exercises SSOLinks, which takes each link as one pipe-separated string: id, name, URL, encode
 * type, menu type and a final flag. Id 0 adds a link and an existing id updates it. A repeated
 * name or an unknown encode type fails.
 */
using System.Data;
using System.Linq;
using AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class SSOLinksTests
    {
        /// <summary>
        /// Returns null when no link has the name; SingleOrDefault throws if two links do.
        /// </summary>
        private static DataRow Link(string strName)
        {
            return SSOLinks.GetSSODetails().Rows.Cast<DataRow>().SingleOrDefault(r => (string)r["sSSOName"] == strName);
        }

        [Fact]
        public void InsertUpdateSSODetails_AddsAndUpdates()
        {
            DataSet types = SSOLinks.GetSSOEncodesAndMenuTypes();
            // The encode types and the menu types come back as the first and second tables.
            Assert.Contains(types.Tables[0].Rows.Cast<DataRow>(), r => (string)r["sEncodeType"] == "BASE64");
            Assert.Contains(types.Tables[1].Rows.Cast<DataRow>(), r => (string)r["sMenuType"] == "MOBILE");

            GenericResponse added = SSOLinks.InsertUpdateSSODetails("0|SSO_Research|http://127.0.0.1/research|BASE64|WEB|A");
            Assert.True(added.ResponseStatus);
            Assert.Equal("Record saved successfully", added.Messages[0]);
            string strId = Link("SSO_Research")["nSSOId"].ToString();
            // Passing the stored nSSOId updates that row in place, changing its encode type from
            // BASE64 to AES.
            Assert.True(SSOLinks.InsertUpdateSSODetails(strId + "|SSO_Research|http://127.0.0.1/r2|AES|MOBILE|I").ResponseStatus);
            Assert.Equal("AES", Link("SSO_Research")["sEncodeType"]);
        }

        [Fact]
        public void InsertUpdateSSODetails_DuplicateNameOrUnknownTypeFails()
        {
            SSOLinks.InsertUpdateSSODetails("0|SSO_Charts|http://127.0.0.1/charts|NONE|WEB|A");
            GenericResponse duplicate = SSOLinks.InsertUpdateSSODetails("0|SSO_Charts|http://127.0.0.1/other|NONE|WEB|A");
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal("An error occurred, please try again", duplicate.Messages[0]);
            // ROT13 is not among the encode types, so the save fails.
            Assert.False(SSOLinks.InsertUpdateSSODetails("0|SSO_Other|http://127.0.0.1/o|ROT13|WEB|A").ResponseStatus);
        }
    }
}
