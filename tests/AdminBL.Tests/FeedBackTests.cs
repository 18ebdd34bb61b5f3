/*
 * Seeds two feedback rows, one of them carrying an image, then checks the filters of
 * GetFeebackData, the category list and the image lookup by reference id.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class FeedBackTests
    {
        [Fact]
        public void FeedBack_FiltersCategoriesAndImage()
        {
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_WAFeedBack (sReferenceId, sUserId, sGroupId, sFirstName, sLastName, nCategoryId, nType, sFeedBack, sEmailStatus, sImageName, bImage, dtCreatedOn) VALUES " +
                "('FBT1', 'FBTU1', 'FBTG', 'Fbtanya', 'Rao', 1, 2, 'Slow order window', 'N', 'shot.png', @p0, '2026-02-10 09:00'), " +
                "('FBT2', 'FBTU2', 'FBTG', 'Fbtarun', 'Das', 2, 1, 'Thanks', 'Y', NULL, NULL, '2026-02-12 09:00')", new byte[] { 1, 2, 3 });

            // The name prefix "Fbta" matches both rows. The from date is given as dd/MM/yyyy and
            // the to date as yyyy-MM-dd, and both are accepted.
            GenericResponse all = FeedBack.GetFeebackData("admin", "G1", "", "Fbta", "", "", "FBTG", "", "", "10/02/2026", "2026-02-12", 0);
            Assert.True(all.ResponseStatus);
            Assert.Equal(2, ((DataSet)all.ResponseObject).Tables[0].Rows.Count);
            // With "1", "N" and 2 in place of the name and dates, only the first row remains, and
            // its category joins to Trading.
            DataTable complaints = FeedBack.GetFeebackData("admin", "G1", "", "", "", "1", "FBTG", "", "N", "", "", 2).ResponseDataset.Tables[0];
            Assert.Equal("Trading", complaints.Rows.Cast<DataRow>().Single()["sCategoryName"]);

            // A from date after both rows returns a failed response with no object.
            GenericResponse none = FeedBack.GetFeebackData("admin", "G1", "", "Fbta", "", "", "FBTG", "", "", "13/02/2026", "", 0);
            Assert.False(none.ResponseStatus);
            Assert.Null(none.ResponseObject);
            Assert.Equal("No Records found!", none.Messages[0]);

            Assert.Equal(4, FeedBack.GetFeedBackCategories().ResponseDataset.Tables[0].Rows.Count);
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])FeedBack.GetFeedBackImage("FBT1").ResponseDataset.Tables[0].Rows[0]["bImage"]);
            // A row without an image gives an empty table, not a row with a null blob.
            Assert.Empty(FeedBack.GetFeedBackImage("FBT2").ResponseDataset.Tables[0].Rows);
        }
    }
}
