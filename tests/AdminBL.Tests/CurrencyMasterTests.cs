/*
 * Exercises currency master saves in add and edit modes, the answers for a duplicate code and a
 * duplicate name, and listing by code, name prefix and status, all in the web admin database.
 */
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class CurrencyMasterTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void CurrencyMaster_SaveDuplicatesAndList()
        {
            // A blank conversion rate is accepted on add. The as-on date is given here in
            // day/month/year form.
            GenericResponse saved = CurrencyMaster.SaveCurrencyDetails("CMA", "CM Alpha", "", "1", "14/12/2026", "A", strConn);
            Assert.Equal(1, saved.ResponseCode);
            Assert.Equal("Currency Details saved successfully", saved.Messages[0]);
            CurrencyMaster.SaveCurrencyDetails("CMB", "CM Beta", "1.5", "1", "14/12/2026", "A", strConn);

            Assert.Equal("Currency Code already exists.", CurrencyMaster.SaveCurrencyDetails("CMA", "CM Gamma", "", "1", "", "A", strConn).Messages[0]);
            // Editing CMA to a name that CMB already has returns code 4 yet still reports
            // ResponseStatus true. Callers therefore have to check the code, not only the status.
            GenericResponse name = CurrencyMaster.SaveCurrencyDetails("CMA", "CM Beta", "2", "1", "", "E", strConn);
            Assert.Equal(4, name.ResponseCode);
            Assert.True(name.ResponseStatus);
            // This edit passes the date in year-month-day form, and the list hands it back in
            // day/month/year form, with the rate as a decimal.
            Assert.Equal(1, CurrencyMaster.SaveCurrencyDetails("CMA", "CM Alpha", "83.25", "0", "2026-12-15", "E", strConn).ResponseCode);

            DataTable list = (DataTable)CurrencyMaster.GetCurrencyList("CMA", "", "2", strConn).ResponseObject;
            Assert.Equal(83.25m, ((DataRow)Assert.Single(list.Rows))["nConversionRate"]);
            Assert.Equal("15/12/2026", list.Rows[0]["sAsOnDate"]);
            Assert.Equal(2, ((DataTable)CurrencyMaster.GetCurrencyList("", "CM ", "0", strConn).ResponseObject).Rows.Count);

            // A non-numeric status makes the list call fail with the generic error instead of
            // returning an empty table.
            GenericResponse bad = CurrencyMaster.GetCurrencyList("", "", "x", strConn);
            Assert.False(bad.ResponseStatus);
            Assert.Equal("An error occurred, please try again", bad.Messages[0]);
        }
    }
}
