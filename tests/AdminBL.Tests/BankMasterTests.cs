/*
 * Exercises BankMaster's static calls against the web admin database: banks, bank templates, ASBA
 * city mappings and bank-to-product account mappings. Each save reports its outcome through
 * ResponseCode, with 1 for success and a higher code for each kind of conflict. Most lists come
 * back as a DataTable in ResponseObject rather than in ResponseDataset. Each test uses its own
 * bank and template ids so that tests don't touch each other's rows.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class BankMasterTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        /// <summary>
        /// Fixes every other bank field, so a test varies only the id, mapping code, NSE code, mode
        /// (A adds, E edits) and name.
        /// </summary>
        private static GenericResponse Save(string strId, string strMappCode, string strNSE, string strMode = "A", string strName = "Test Bank")
        {
            return BankMaster.SaveBankDetails(strId, strName, strMappCode, "1", strNSE, "", "G1", 0, strMode, strConn);
        }

        [Fact]
        public void BankMaster_SaveListAndDetails()
        {
            GenericResponse saved = Save("BMT01", "MAP-BMT01", "NSE-BMT01");
            Assert.Equal(1, saved.ResponseCode);
            Assert.Equal("Bank Details saved successfully", saved.Messages[0]);

            // An edit of an existing id reports code 1, the same as an add.
            Assert.Equal(1, Save("BMT01", "MAP-BMT01", "NSE-BMT01", "E", "Renamed Bank").ResponseCode);

            DataTable list = (DataTable)BankMaster.GetBankList("BMT01", "", "1", "admin", "G1", 0, strConn).ResponseObject;
            Assert.Single(list.Rows);
            Assert.Equal("Renamed Bank", list.Rows[0]["sBankName"]);
            // With 2 in place of 1 as the third argument, the list for BMT01 is empty.
            Assert.Empty(((DataTable)BankMaster.GetBankList("BMT01", "", "2", "admin", "", 0, strConn).ResponseObject).Rows);

            // The id is passed padded and in lower case yet still finds BMT01, so the lookup trims
            // and ignores case.
            GenericResponse details = BankMaster.GetBankDetails(" bmt01 ", 0, strConn);
            Assert.Equal("MAP-BMT01", details.ResponseDataset.Tables[0].Rows[0]["sBankMappCode"]);

            DataTable active = (DataTable)BankMaster.GetActiveBankList("", strConn).ResponseObject;
            Assert.Contains(active.Rows.Cast<DataRow>(), r => (string)r["sBankId"] == "BMT01");
        }

        [Fact]
        public void SaveBankDetails_ReportsEachConflict()
        {
            Save("BMT02", "MAP-BMT02", "NSE-BMT02");
            // Conflicts are checked in order: a reused id gives 2, a reused mapping code 3 and a
            // reused NSE code 4, each with ResponseStatus false.
            GenericResponse duplicateId = Save("BMT02", "MAP-OTHER", "");
            Assert.Equal(2, duplicateId.ResponseCode);
            Assert.False(duplicateId.ResponseStatus);
            Assert.Equal("Bank Id already exists.", duplicateId.Messages[0]);
            GenericResponse duplicateMapping = Save("BMT03", "MAP-BMT02", "");
            Assert.Equal(3, duplicateMapping.ResponseCode);
            Assert.False(duplicateMapping.ResponseStatus);
            GenericResponse duplicateAsba = Save("BMT03", "MAP-BMT03", "NSE-BMT02");
            Assert.Equal(4, duplicateAsba.ResponseCode);
            Assert.False(duplicateAsba.ResponseStatus);
        }

        [Fact]
        public void GetBankList_NonNumericStatus_ReportsFailedFetch()
        {
            // A status that is not a number makes the fetch fail with the generic message instead
            // of throwing.
            GenericResponse response = BankMaster.GetBankList("", "", "x", "admin", "", 0, strConn);
            Assert.False(response.ResponseStatus);
            Assert.Equal("An error occurred, please try again", response.Messages[0]);
        }

        [Fact]
        public void BankTemplates_InsertListAndDelete()
        {
            Save("BMT04", "MAP-BMT04", "");
            Save("BMT05", "MAP-BMT05", "");
            // The bank ids go in as one comma-separated string, and mode A adds them under the
            // template id.
            GenericResponse inserted = BankMaster.InsertBankList("TPL-BMT", "BMT04,BMT05", strConn, "A");
            Assert.True(inserted.ResponseStatus);
            Assert.Equal("Record saved successfully", inserted.Messages[0]);

            Assert.Equal(2, ((DataTable)BankMaster.GetUserBank("TPL-BMT", strConn).ResponseObject).Rows.Count);
            DataTable templates = (DataTable)BankMaster.GetAllBankList(strConn).ResponseObject;
            Assert.Contains(templates.Rows.Cast<DataRow>(), r => (string)r["sTemplateId"] == "TPL-BMT");

            // Mode E replaces the template's banks with the list given, so only BMT05 remains.
            BankMaster.InsertBankList("TPL-BMT", "BMT05", strConn, "E");
            Assert.Single(((DataTable)BankMaster.GetUserBank("TPL-BMT", strConn).ResponseObject).Rows);

            Assert.True(BankMaster.DeleteUserBankTemplate("TPL-BMT", strConn).ResponseStatus);
            Assert.Empty(((DataTable)BankMaster.GetUserBank("TPL-BMT", strConn).ResponseObject).Rows);
        }

        [Fact]
        public void AsbaLocationMapping_AddUpdateAndMissing()
        {
            Save("BMT06", "MAP-BMT06", "NSE-BMT06");
            Assert.Contains(((DataTable)BankMaster.GetASBABankList(strConn).ResponseObject).Rows.Cast<DataRow>(), r => (string)r["sBankId"] == "BMT06");
            Assert.NotEmpty(((DataTable)BankMaster.GetASBACityList(strConn).ResponseObject).Rows);

            // Mapping codes are 1 when added, 2 when edited and 3 when an edit finds no mapping
            // for that city. A second add of the same bank and city fails with its own message.
            Assert.Equal(1, BankMaster.ASBAWAGetLocationBankUpdate("A", "BMT06", "MUM", "A", "admin", strConn).ResponseCode);
            GenericResponse again = BankMaster.ASBAWAGetLocationBankUpdate("A", "BMT06", "MUM", "A", "admin", strConn);
            Assert.False(again.ResponseStatus);
            Assert.Equal("Mapping already exists", again.Messages[0]);
            Assert.Equal(2, BankMaster.ASBAWAGetLocationBankUpdate("E", "BMT06", "MUM", "I", "admin", strConn).ResponseCode);
            GenericResponse missing = BankMaster.ASBAWAGetLocationBankUpdate("E", "BMT06", "DEL", "I", "admin", strConn);
            Assert.Equal(3, missing.ResponseCode);
            Assert.False(missing.ResponseStatus);

            DataTable mapping = (DataTable)BankMaster.ASBAWAGetLocationBankMapping("BMT06", "", "I", strConn).ResponseObject;
            Assert.Equal("Mumbai", mapping.Rows[0]["sCityName"]);
            Assert.Equal("I", ((DataTable)BankMaster.ASBAWAGetLocationBank("BMT06", "MUM", strConn).ResponseObject).Rows[0]["sStatus"]);
        }

        [Fact]
        public void BankProductMapping_AddDuplicateUpdateDelete()
        {
            // Product mapping codes are 1 for added, 2 for a duplicate account on the product, 3
            // for edited and 4 for deleted; edit and delete find the row by nMappingId.
            Assert.Equal(1, BankMaster.SaveBankProductMappingDetails("BMTP", "ACC-BMT-1", "admin", strConn, "A", 0).ResponseCode);
            GenericResponse duplicate = BankMaster.SaveBankProductMappingDetails("BMTP", "ACC-BMT-1", "admin", strConn, "A", 0);
            Assert.False(duplicate.ResponseStatus);
            Assert.Equal(2, duplicate.ResponseCode);

            DataTable rows = (DataTable)BankMaster.GetBankProductMappingDetails("BMTP", "", "", strConn).ResponseObject;
            int nMappingId = System.Convert.ToInt32(rows.Rows[0]["nMappingId"]);
            Assert.Equal(3, BankMaster.SaveBankProductMappingDetails("BMTP", "ACC-BMT-2", "admin", strConn, "E", nMappingId).ResponseCode);
            // The details can also be fetched by mapping id alone, passed as a string, with the
            // product left empty.
            Assert.Equal("ACC-BMT-2", ((DataTable)BankMaster.GetBankProductMappingDetails("", "", nMappingId.ToString(), strConn).ResponseObject).Rows[0]["sBankAccNo"]);
            Assert.Equal(4, BankMaster.SaveBankProductMappingDetails("BMTP", "ACC-BMT-2", "admin", strConn, "D", nMappingId).ResponseCode);
            Assert.Empty(((DataTable)BankMaster.GetBankProductMappingDetails("BMTP", "", "", strConn).ResponseObject).Rows);
        }
    }
}
