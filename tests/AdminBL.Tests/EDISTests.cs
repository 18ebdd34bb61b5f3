/*
 * Checks the EDIS and pledge request reports, filtered by user, group, channel, product, status,
 * depository, date range and type. It covers both a found case and an empty-result case. The
 * request rows are inserted directly into the web admin database.
 */
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class EDISTests
    {
        [Fact]
        public void EDISReport_WithAndWithoutVersion()
        {
            // Two requests for one user on consecutive days, with versions 1 and 2, which the
            // filters below tell apart.
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_WAEDISRequest (sUserId, sGroupId, sChannel, sProduct, sProductType, sVersion, sStatus, sDepository, dtRequest) VALUES "
                + "('EDT-U1', 'G1', 'WEB', 'EQ', 'CNC', '1', 'S', 'CDSL', '2026-12-10 10:00'), ('EDT-U1', 'G1', 'WEB', 'EQ', 'CNC', '2', 'S', 'CDSL', '2026-12-11 10:00')");

            // The user id is matched regardless of case, and the from and to dates are given in
            // day/month/year form. Both rows fall inside the range.
            GenericResponse all = EDIS.GetEDISReport("edt-u1", "G1", "WEB", "EQ", "S", "CDSL", "10/12/2026", "11/12/2026", "CNC");
            Assert.True(all.ResponseStatus);
            Assert.Equal(2, ((DataTable)all.ResponseObject).Rows.Count);
            // Blank filters are ignored and a year-month-day from date is accepted. The trailing
            // version argument narrows the result to version 2.
            DataTable v2 = (DataTable)EDIS.GetEDISReport("EDT-U1", "", "", "", "", "", "2026-12-11", "", "", "2").ResponseObject;
            Assert.Equal("2", ((DataRow)Assert.Single(v2.Rows))["sVersion"]);

            // When no row matches, the call returns status false, a null ResponseObject and the No
            // Records found! message rather than an empty table.
            GenericResponse none = EDIS.GetEDISReport("EDT-U1", "", "", "", "", "", "12/12/2026", "", "");
            Assert.False(none.ResponseStatus);
            Assert.Null(none.ResponseObject);
            Assert.Equal("No Records found!", none.Messages[0]);
        }

        [Fact]
        public void PledgeReport_FoundAndNone()
        {
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_WAPledgeRequest (sUserId, sGroupId, sChannel, sProduct, sRequestType, sStatus, sDepository, dtRequest) "
                + "VALUES ('EDT-U2', 'G1', 'MOB', 'EQ', 'PLEDGE', 'S', 'NSDL', '2026-12-09 10:00')");

            // Pledge filters match the same way. Asking for UNPLEDGE, which has no request, gives
            // the empty-result answer.
            GenericResponse found = EDIS.GetPledgeReport("edt-u2", "G1", "MOB", "EQ", "S", "NSDL", "09/12/2026", "09/12/2026", "PLEDGE");
            Assert.True(found.ResponseStatus);
            Assert.Single(((DataTable)found.ResponseObject).Rows);

            GenericResponse none = EDIS.GetPledgeReport("EDT-U2", "", "", "", "", "", "", "", "UNPLEDGE");
            Assert.False(none.ResponseStatus);
            Assert.Equal("No Records found!", none.Messages[0]);
        }
    }
}
