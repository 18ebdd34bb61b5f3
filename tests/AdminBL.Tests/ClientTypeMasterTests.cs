/*
 * Exercises the client type master: saving in add (A) and edit (E) modes, the result codes for
 * duplicates and for types already mapped to logins, listing, reading details and exporting the
 * mappings to CSV. Mapping rows are inserted straight into tbl_WAClientTypeMapping, because the
 * edit and detail results depend on them. Later asserts rely on rows written by earlier calls in
 * the same test.
 */
using System.Data;
using System.IO;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ClientTypeMasterTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void ClientTypeMaster_SaveCodesListAndDetails()
        {
            GenericResponse saved = ClientTypeMaster.SaveClientTypeDetails("ctma", "CTM Retail", "1", "A", strConn);
            Assert.Equal(1, saved.ResponseCode);
            Assert.Equal("ClientType Details saved successfully", saved.Messages[0]);
            ClientTypeMaster.SaveClientTypeDetails("CTMB", "CTM Dealer", "1", "A", strConn);

            // The result codes seen here are 1 for saved, 3 when the code already exists and 2
            // when another code already has the type name. The 3 shows that "ctma", saved first,
            // matches "CTMA".
            Assert.Equal(3, ClientTypeMaster.SaveClientTypeDetails("CTMA", "CTM Other", "1", "A", strConn).ResponseCode);
            Assert.Equal(2, ClientTypeMaster.SaveClientTypeDetails("CTMC", "CTM Dealer", "1", "A", strConn).ResponseCode);

            TestDb.Execute(strConn, "INSERT INTO tbl_WAClientTypeMapping (sLoginUserId, sLoginGroupId, sClientTypeCode) VALUES ('CTM-U1', 'G1', 'CTMA')");
            // Once CTMA is mapped to a login, editing it to status 0 returns 4. The message then
            // carries the details page query, with the values URL-encoded and the ampersands
            // HTML-escaped. The unmapped CTMB takes the same kind of edit and gets code 1.
            GenericResponse mapped = ClientTypeMaster.SaveClientTypeDetails("CTMA", "CTM Retail", "0", "E", strConn);
            Assert.Equal(4, mapped.ResponseCode);
            Assert.Contains("frmClientTypeMasterDetails.aspx?ClientCode=CTMA&amp;ClientType=CTM%20Retail&amp;Status=0&amp;Mode=E", mapped.Messages[0]);
            Assert.Equal(1, ClientTypeMaster.SaveClientTypeDetails("CTMB", "CTM Dealers", "0", "E", strConn).ResponseCode);

            // Filter "CTM " with status "0" returns both saved types, and status "2" puts CTMB
            // first. A non-numeric status makes the call fail instead of returning an empty table.
            Assert.Equal(2, ((DataTable)ClientTypeMaster.GetClientTypeList("CTM ", "0", "admin", "G1", strConn).ResponseObject).Rows.Count);
            Assert.Equal("CTMB", ((DataTable)ClientTypeMaster.GetClientTypeList("CTM ", "2", "admin", "G1", strConn).ResponseObject).Rows[0]["sClientTypeCode"]);
            Assert.False(ClientTypeMaster.GetClientTypeList("", "x", "admin", "G1", strConn).ResponseStatus);
            // The code is matched after trimming and case folding. The five-argument overload
            // instead returns the mapped logins as a DataTable in ResponseObject.
            Assert.Equal("CTM Retail", ClientTypeMaster.GetClientTypeDetails(" ctma ", strConn).ResponseDataset.Tables[0].Rows[0]["sClientType"]);
            Assert.Equal("CTM-U1", ((DataTable)ClientTypeMaster.GetClientTypeDetails("CTMA", "", "1", "E", strConn).ResponseObject).Rows[0]["sLoginUserId"]);
        }

        [Fact]
        public void ExportCSVFile_WritesTheMappedClients()
        {
            ClientTypeMaster.SaveClientTypeDetails("CTMX", "Export CTMX", "1", "A", strConn);
            TestDb.Execute(strConn, "INSERT INTO tbl_WAClientTypeMapping (sLoginUserId, sLoginGroupId, sClientTypeCode) VALUES ('CTM-U2', 'G2', 'CTMX')");
            DataTable clients = (DataTable)ClientTypeMaster.GetClientTypeDetails("CTMX", "", "0", "E", strConn).ResponseObject;

            // The file name is fixed, so each run overwrites the last export. A successful export
            // leaves no messages and writes a header plus one GroupId,ClientId,ClientType line per
            // mapping.
            string strPath = Path.Combine(Path.GetTempPath(), "ctm-export.csv");
            GenericResponse exported = new ClientTypeMaster().ExportCSVFile(clients, strPath);
            Assert.True(exported.ResponseStatus);
            Assert.Empty(exported.Messages);
            Assert.Equal(new[] { "GroupId,ClientId,ClientType", "G2,CTM-U2,CTMX" }, File.ReadAllLines(strPath));
        }
    }
}
