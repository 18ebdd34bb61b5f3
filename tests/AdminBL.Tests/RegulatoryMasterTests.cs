/*
 * Adds, updates and deletes one regulatory charge row through RegulatoryMaster. The last argument
 * picks the action: 0 adds, 1 updates and 2 deletes.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class RegulatoryMasterTests
    {
        /// <summary>
        /// Every call uses the same key fields with series RGM; only the charge percent and the
        /// action vary.
        /// </summary>
        private static GenericResponse Save(string strPercent, string strAction)
        {
            return RegulatoryMaster.SaveRegulatoryDetails("1", "2", "RGM", "CNC", "1", "STT", "1", strPercent, strAction);
        }

        private static DataRow[] Rows()
        {
            DataTable table = (DataTable)RegulatoryMaster.GetRegulatoryDetails().ResponseObject;
            return table.Rows.Cast<DataRow>().Where(r => (string)r["sSeries"] == "RGM").ToArray();
        }

        [Fact]
        public void RegulatoryCharges_AddUpdateDelete()
        {
            Assert.Equal("Data added successfully", Save("0.1", "0").Messages[0]);
            Assert.Equal("Data updated successfully", Save("0.025", "1").Messages[0]);
            Assert.Equal(0.025, Assert.Single(Rows())["nChargePercent"]);

            GenericResponse deleted = Save("0", "2");
            Assert.True(deleted.ResponseStatus);
            Assert.Equal("Data deleted successfully", deleted.Messages[0]);
            Assert.Empty(Rows());

            // Deleting a row that is already gone returns no message at all.
            Assert.Empty(Save("0", "2").Messages);
            // A non-numeric percent ends in the save error message.
            Assert.Equal("Error occured while saving", Save("abc", "0").Messages[0]);
        }
    }
}
