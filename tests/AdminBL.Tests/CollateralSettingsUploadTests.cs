/*
 * Covers collateral limits per symbol: bulk upload from a sheet with per-row validation, single
 * add, update and delete, and the choice of default product for collateral benefit. Uploads check
 * symbols against an equity scrip list that the test seeds first. Accepted rows are stored, and
 * every rejected row comes back in an error table. A concurrent case shows that two uploads
 * running at once keep their errors apart.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;
using Xunit;

namespace AdminBL.Tests
{
    public class CollateralSettingsUploadTests
    {
        /// <summary>
        /// Finds a symbol's saved limit row in the full collateral list. It returns null when the
        /// symbol has none, which the delete and rejection checks rely on.
        /// </summary>
        private static DataRow Limit(string strSymbol)
        {
            return ((DataTable)CollateralSettingsUpload.GetCollateralDetails().ResponseObject).Rows.Cast<DataRow>().FirstOrDefault(r => (string)r["sSymbol"] == strSymbol);
        }

        [Fact]
        public void SaveUploadedData_SavesValidRowsAndReturnsEveryError()
        {
            // Seeds the scrip list that uploads validate against. Only CSUAAA and CSUBBB exist,
            // each with the ISIN that a saved limit later copies.
            DataTable eq = new DataTable();
            eq.Columns.Add("sSymbol");
            eq.Columns.Add("sISINCode");
            eq.Rows.Add("CSUAAA", "INE0CSU00001");
            eq.Rows.Add("CSUBBB", "INE0CSU00002");
            Assert.True(CollateralSettingsUpload.SaveEQScripsDtls(eq).ResponseStatus);

            DataTable sheet = new DataTable();
            foreach (string strColumn in new[] { "Symbol", "Client Collateral Qty Limit", "Member Collateral Qty Limit" })
                sheet.Columns.Add(strColumn);
            // Seven rows, one per rule: a valid row, its duplicate, a blank symbol, a
            // non-alphanumeric symbol, a client quantity above the member quantity, a non-numeric
            // client quantity with a member quantity of 0, and a symbol missing from the scrip
            // list.
            foreach (string strRow in new[] { "CSUAAA,100,200", "CSUAAA,100,200", ",10,20", "CSU-X,10,20", "CSUBBB,300,200", "CSUCCC,abc,0", "CSUZZZ,10,20" })
                sheet.Rows.Add(strRow.Split(','));
            GenericResponse response = CollateralSettingsUpload.SaveUploadedData(sheet, new AdminUser { UserId = "CSUADMIN" });

            // Messages[0] holds the count of rejected rows. Here it is 6 of the 7, since only the
            // first CSUAAA row passes.
            Assert.Equal("6", response.Messages[0]);
            string[] arrErrors = response.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Select(r => r["Symbol"] + ":" + r["ErrorMessage"]).ToArray();
            // There is one error row per rejected sheet row, in sheet order. A row that breaks two
            // rules gets both messages joined with no separator, as CSUCCC shows.
            Assert.Equal(new[] {
                "CSUAAA:Duplicate symbol |",
                ":Symbol is blank",
                "CSU-X:Symbol must be alphanumeric",
                "CSUBBB:Client quantity cannot be greater than member quantity",
                "CSUCCC:Client quantity must be numericMember quantity must be between 1 and 999999999",
                "CSUZZZ:Symbol not found in the equity scrip list" }, arrErrors);
            // The accepted row is stored with the ISIN taken from the scrip list and with the
            // quantities as 64-bit integers. The unknown symbol is not stored at all.
            DataRow saved = Limit("CSUAAA");
            Assert.Equal(new object[] { "INE0CSU00001", 100L, 200L }, new[] { saved["sISINCode"], saved["nClientCollateral"], saved["nMemberCollateral"] });
            Assert.Null(Limit("CSUZZZ"));
        }

        [Fact]
        public void SaveUploadedData_TwoUploadsAtOnceKeepTheirOwnErrors()
        {
            GenericResponse[] arrResponses = new GenericResponse[2];
            System.Threading.Thread[] arrThreads = new System.Threading.Thread[2];
            for (int i = 0; i < 2; i++)
            {
                // Each lambda captures its own copy of the index, so the two threads fill separate
                // slots and use separate symbols.
                int n = i;
                DataTable sheet = new DataTable();
                foreach (string strColumn in new[] { "Symbol", "Client Collateral Qty Limit", "Member Collateral Qty Limit" })
                    sheet.Columns.Add(strColumn);
                // Each sheet has 2000 rows of one symbol that is not in the scrip list, so every
                // row is rejected. The sheet is large so that both uploads are running at the same
                // time.
                for (int nRow = 0; nRow < 2000; nRow++)
                    sheet.Rows.Add("CSUTWO" + n, "10", "20");
                arrThreads[n] = new System.Threading.Thread(() => arrResponses[n] = CollateralSettingsUpload.SaveUploadedData(sheet, new AdminUser { UserId = "CSUTWO" + n }));
            }
            foreach (System.Threading.Thread thread in arrThreads) thread.Start();
            foreach (System.Threading.Thread thread in arrThreads) thread.Join();

            for (int i = 0; i < 2; i++)
            {
                // Each response counts all 2000 of its own rows, and its error table holds only
                // its own symbol. So one upload's errors never appear in the other's result.
                Assert.Equal("2000", arrResponses[i].Messages[0]);
                Assert.All(arrResponses[i].ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => Assert.Equal("CSUTWO" + i, r["Symbol"]));
            }
        }

        [Fact]
        public void SaveCollateralDetails_AddEditDelete()
        {
            // The last argument picks the action: 1 adds, 2 updates and 3 deletes. Adding an
            // existing symbol and deleting a missing one each return their own message rather than
            // failing the call.
            Assert.Equal("Collateral limit added successfully", CollateralSettingsUpload.SaveCollateralDetails("CSUDDD", "10", "50", "INE0CSU00004", "admin", 1).Messages[0]);
            Assert.Equal("Collateral limit for the symbol already exists", CollateralSettingsUpload.SaveCollateralDetails("CSUDDD", "10", "50", "", "admin", 1).Messages[0]);
            Assert.Equal("Collateral limit updated successfully", CollateralSettingsUpload.SaveCollateralDetails("CSUDDD", "20", "60", "INE0CSU00004", "admin", 2).Messages[0]);
            Assert.Equal(20L, Limit("CSUDDD")["nClientCollateral"]);
            Assert.Equal("Collateral limit deleted successfully", CollateralSettingsUpload.SaveCollateralDetails("CSUDDD", "0", "0", "", "admin", 3).Messages[0]);
            Assert.Null(Limit("CSUDDD"));
            Assert.Equal("Collateral limit for the symbol not found", CollateralSettingsUpload.SaveCollateralDetails("CSUDDD", "0", "0", "", "admin", 3).Messages[0]);
        }

        [Fact]
        public void DefaultCollateralProduct_UpdateAndUnknownProduct()
        {
            // The finally block sets product 1 back as the default, whatever happens in between.
            try
            {
                GenericResponse updated = CollateralSettingsUpload.UpdateDefaultProductSettings("2");
                Assert.True(updated.ResponseStatus);
                Assert.Equal("Default product for Collateral Benefit updated successfully", updated.Messages[0]);
                DataTable products = (DataTable)CollateralSettingsUpload.GetDefaultCollateralProduct().ResponseObject;
                // Exactly one product carries the default flag after the update. An unknown
                // product id is refused with the generic error message.
                Assert.Equal(2, products.Rows.Cast<DataRow>().Single(r => System.Convert.ToInt32(r["nIsDefault"]) == 1)["nProductId"]);
                GenericResponse unknown = CollateralSettingsUpload.UpdateDefaultProductSettings("99");
                Assert.False(unknown.ResponseStatus);
                Assert.Equal("An error occurred, please try again", unknown.Messages[0]);
            }
            finally
            {
                CollateralSettingsUpload.UpdateDefaultProductSettings("1");
            }
        }
    }
}
