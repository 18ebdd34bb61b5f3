/*
 * Exercises TemplateMaster against the configuration database: it adds, edits, reads and deletes
 * connection templates, maps users and dealers to them, and turns chart-data settings into XML.
 * Each test builds fresh objects through the Template helper, so every call starts from the same
 * field values except those a test overrides. Call order within a test matters. A template must be
 * saved before it can be edited, read, assigned to a user or refused as a duplicate. The group
 * mapping rows must exist before the details read that reports them.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class TemplateMasterTests
    {
        /// <summary>
        /// Template rows and user mappings both go through this connection; only the news-category
        /// rows at the start of the first test use the web-admin connection.
        /// </summary>
        private static readonly string strConn = GenericConfigManager.ODINCONFIG_CONN_STRING;

        /// <summary>
        /// Mode "A" adds and "E" edits. With a user id and an empty mode, the save maps that user
        /// to the template, as the third test reads back. An empty id gives an object used only for
        /// the list and lookup calls.
        /// </summary>
        private static TemplateMaster Template(string strId, string strMode = "A", string strUserId = null)
        {
            return new TemplateMaster(strConn) { strTemplateId = strId, sUserId = strUserId, Mode = strMode, strOCIP = "127.0.0.1", strOCIntPort = "9001",
                strEnteredBy = "tester", strNewsMappedGrpId = "TMTG", strOCSessionRedisURL = "127.0.0.1:6379", JSONData = "{}", FTPStatus = 1, LinkTemplateId = 4 };
        }

        [Fact]
        public void SaveTemplateMaster_AddDuplicateEditAndRead()
        {
            // Categories inserted as 7 and then 3 are read back below as "3,7", so the details
            // call returns them comma-joined in ascending order here.
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_MUNewsCategoryGroupMapping VALUES (7, 'TMTG'), (3, 'TMTG')");
            GenericResponse added = Template("TMT1").SaveTemplateMaster();
            Assert.True(added.ResponseStatus);
            Assert.Equal("Record saved successfully", added.Messages[0]);
            // A second add with the same id is refused with code 2 rather than overwriting the
            // first row.
            GenericResponse duplicate = Template("TMT1").SaveTemplateMaster();
            Assert.Equal(2, duplicate.ResponseCode);
            Assert.Equal("Name already exists", duplicate.Messages[0]);

            // Only the IP changes in this edit; the read below then sees the new value on the
            // stored template.
            TemplateMaster edit = Template("TMT1", "E");
            edit.strOCIP = "127.0.0.2";
            Assert.Equal(0, edit.SaveTemplateMaster().ResponseCode);

            DataRow row = Template("TMT1").GetTemplateDetails().ResponseDataset.Tables[0].Rows[0];
            Assert.Equal("127.0.0.2", row["sOCIP"]);
            Assert.Equal("3,7", row["sNewsMappedCategory"]);
            // FTPStatus 1 set by the helper comes back as the boolean true.
            Assert.Equal(true, row["bFTPStatus"]);
            Assert.Contains(Template("").FillTemplateMaster().ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => (string)r["sTemplateId"] == "TMT1");
            // A group with no mapping rows yields an empty string, not null.
            Assert.Equal("", Template("").GetNewsCatMappedByGroupId("TMT-NONE"));
            Assert.Equal(13, Template("").GetSITAddnConfigMaster().Rows.Count);
        }

        [Fact]
        public void SaveTemplateMaster_FailedCallIsReportedAsFailed()
        {
            // A 51-character id makes the save's database call fail. The test checks that the
            // failure surfaces as ResponseStatus false with the generic message, instead of as an
            // exception.
            GenericResponse tooLong = Template(new string('T', 51)).SaveTemplateMaster();
            Assert.False(tooLong.ResponseStatus);
            Assert.Equal("An error occurred, please try again", tooLong.Messages[0]);
        }

        [Fact]
        public void UserTemplates_SaveUploadAndDeleteInUse()
        {
            Template("TMT2").SaveTemplateMaster();
            Template("TMT3").SaveTemplateMaster();
            // An empty mode plus a user id maps user TMTU1 to TMT2 instead of adding a template.
            GenericResponse user = Template("TMT2", "", "TMTU1").SaveTemplateMaster();
            Assert.True(user.ResponseStatus);
            Assert.Equal("TMT2", Template("", "", "TMTU1").GetUserTemplateDetails().ResponseDataset.Tables[0].Rows[0]["sTemplateId"]);

            DataTable upload = new DataTable();
            upload.Columns.Add("Dealer");
            upload.Columns.Add("Template");
            upload.Rows.Add("TMTD1", "TMT2");
            // This row names a template that does not exist. It is reported per row as "Template
            // not found", and no mapping is written for that dealer, as checked below.
            upload.Rows.Add("TMTD2", "TMT-NONE");
            DataTable result = TemplateMaster.UploadUserTemplate(strConn, upload, "tester", "TMTX1").ResponseDataset.Tables[0];
            // Status rows come back in the same order as the uploaded rows.
            Assert.Equal(new[] { "Mapped", "Template not found" }, result.Rows.Cast<DataRow>().Select(r => (string)r["sStatus"]));
            DataTable users = Template("").GetUserTemplates();
            Assert.Equal("TMT2", users.Rows.Cast<DataRow>().Single(r => (string)r["sUserId"] == "TMTD1")["sTemplateId"]);
            Assert.DoesNotContain(users.Rows.Cast<DataRow>(), r => (string)r["sUserId"] == "TMTD2");
            // Dealer TMTD1's details carry TMT2's IP from the helper, so the upload linked the
            // dealer to the saved template row.
            Assert.Equal("127.0.0.1", Template("", "", "TMTD1").GetUserTemplateDetails().ResponseDataset.Tables[0].Rows[0]["sOCIP"]);

            // TMT2 is still assigned to users, so its delete fails; TMT3 was never assigned, so it
            // deletes.
            GenericResponse inUse = Template("TMT2").DeleteTemplateMaster();
            Assert.False(inUse.ResponseStatus);
            Assert.Equal("Error while deleting the record", inUse.Messages[0]);
            GenericResponse deleted = Template("TMT3").DeleteTemplateMaster();
            Assert.True(deleted.ResponseStatus);
            Assert.Equal("Record deleted successfully", deleted.Messages[0]);
        }

        [Fact]
        public void ChartDataConfig_SaveAndBuildXml()
        {
            TemplateMaster chart = new TemplateMaster(strConn) { strTemplateId = "TMT4", strMapSegId = "1", strExchSeg = "NSE_CM", strDataType = "INTRA",
                strTradingDays = "5", strCompresssMode = "1MIN", strTickDataDays = "2" };
            // The first save stores segment 1. Changing only the segment id and exchange and
            // saving again adds a second row, and that second call returns both rows.
            chart.SaveChartDataConfig();
            chart.strMapSegId = "2";
            chart.strExchSeg = "NSE_FO";
            DataTable saved = chart.SaveChartDataConfig();
            Assert.Equal(2, saved.Rows.Count);
            // There is one ChartData element per saved row, in row order. The tags TI, ES, MSI,
            // DT, TD, CM and TDD hold the template id, exchange segment, segment id, data type,
            // trading days, compress mode and tick-data days, copied verbatim.
            Assert.Equal("<ChartConfigTemplate><ChartData><TI>TMT4</TI><ES>NSE_CM</ES><MSI>1</MSI><DT>INTRA</DT><TD>5</TD><CM>1MIN</CM><TDD>2</TDD></ChartData>" +
                "<ChartData><TI>TMT4</TI><ES>NSE_FO</ES><MSI>2</MSI><DT>INTRA</DT><TD>5</TD><CM>1MIN</CM><TDD>2</TDD></ChartData></ChartConfigTemplate>",
                chart.CreateChartDataConfig(saved));
        }
    }
}
