/*
 * Integration tests for EQSIPMaster that run against the WEBADMIN and ODIN test databases. The
 * helpers seed orders, installments and scrip-master rows with raw SQL through TestDb, call
 * EQSIPMaster's save, apply and read methods, and check the returned GenericResponse or DataSet.
 * The tests share one database, so they keep each other's assumptions. Every id carries an EQM
 * prefix, seeded orders sit in the far future, and the misc settings are restored to their seeded
 * values, because other tests read them.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class EQSIPMasterTests
    {
        /// <summary>
        /// Message text that every successful save must return, compared exactly.
        /// </summary>
        private const string strSaved = "Record saved successfully";
        private const string strExists = "Record already exists";

        /// <summary>SIP orders come from the client side (not in this library): made with SQL, next
        /// installment far ahead so that the installment run's tests do not pick them up.</summary>
        private static void AddOrder(string strSIPId, string strUserId, int nToken, int nInvestedBy, decimal dInvestedVal, decimal dCapPrice, string strBasket = "EQMB")
        {
            // The fixed columns put every seeded order in group EQMG, market 1, scrip EQMSYM/EQ,
            // frequency 4, with 12 installments and 10 remaining; the arguments fill @p0..@p6 in
            // order.
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_WAEQSIPOrders (sSIPId, sBasketName, sLoginUserId, sLoginGroupId, nMarketId, nToken, sSymbol, sSeries, nFrequencyTypeId, nInvestedBy, nInvestedVal, nCapPrice, nNoOfInstallments, nRemainingInstallments, dtInstallmentDate) VALUES (@p0, @p1, @p2, 'EQMG', 1, @p3, 'EQMSYM', 'EQ', 4, @p4, @p5, @p6, 12, 10, '2099-12-31')",
                strSIPId, strBasket, strUserId, nToken, nInvestedBy, dInvestedVal, dCapPrice);
        }

        /// <summary>
        /// Returns the first row of the first table, so a SIP id with no order throws
        /// IndexOutOfRangeException instead of returning null.
        /// </summary>
        private static DataRow Order(string strSIPId)
        {
            return EQSIPMaster.GetSystematicOrderDetails(strSIPId).ResponseDataset.Tables[0].Rows[0];
        }

        /// <summary>
        /// fnSave runs twice with identical input, so a save passes only if it accepts the first
        /// call and refuses the exact repeat with ResponseCode 2 and the exists message.
        /// </summary>
        private static void AssertSavedThenExists(Func<GenericResponse> fnSave)
        {
            GenericResponse saved = fnSave();
            Assert.True(saved.ResponseStatus);
            Assert.Equal(strSaved, saved.Messages[0]);
            GenericResponse again = fnSave();
            Assert.False(again.ResponseStatus);
            Assert.Equal(2, again.ResponseCode);
            Assert.Equal(strExists, again.Messages[0]);
        }

        [Fact]
        public void EQSIPSettings_SaveEachPartTwiceAndRead()
        {
            // One object carries every settings part; each save method below reads only its own
            // fields from it.
            EQSIPMaster objSettings = new EQSIPMaster
            {
                TransactionTypesAllowed = "1", InvestmentName = "EQM Invest", WithdrawalName = "EQM Withdraw",
                FrequencyAllowed = "2,4", DailyMin = 2, DailyMax = 20, WeeklyMin = 3, WeeklyMax = 30, ForthNightlyMin = 4, ForthNightlyMax = 40,
                MonthlyMin = 6, MonthlyMax = 60, DaysWeekly = "Monday", DatesForthNightly = "1,16", SpecificDateMonthly = "5", IsAnyDate = 1,
                OrderPrice = "2", BufferValue = 3, ProductType = 1, EnteredBy = "eqmadmin",
                FileExportMode = 2, FileType = 1, EQExportTime = new DateTime(2026, 1, 1, 9, 45, 0), HolidayExport = 2, BufferTime = 15,
                MinValueBased = 1, MinBasketValue = 5000, PriorNotificationDays = 2, SIPSWPHistory = 90, MaxScripAllowed = 25
            };
            // Each part is saved and refused on repeat on its own, so one part's duplicate check
            // does not depend on another part's save.
            AssertSavedThenExists(() => EQSIPMaster.SaveTransactionDetails(objSettings));
            AssertSavedThenExists(() => EQSIPMaster.SaveFrequencyDetails(objSettings));
            AssertSavedThenExists(() => EQSIPMaster.SaveOrderPriceDetails(objSettings));
            AssertSavedThenExists(() => EQSIPMaster.SaveSchedulerDetails(objSettings));
            AssertSavedThenExists(() => EQSIPMaster.SaveEQSIPGeneralSetting(objSettings));

            DataSet dsSettings = EQSIPMaster.GetEQSIPSettingsDetails();
            DataRow drSettings = dsSettings.Tables[0].Rows[0];
            Assert.Equal("EQM Invest", drSettings["sInvestmentName"]);
            Assert.Equal("2,4", drSettings["sFrequencyAllowed"]);
            Assert.Equal("2", drSettings["sOrderPrice"]);
            // EQExportTime goes in as a DateTime but comes back as TimeSpan 9:45, so only the time
            // of day is kept.
            Assert.Equal(new TimeSpan(9, 45, 0), drSettings["tEQExportTime"]);
            Assert.Equal(25, Convert.ToInt32(drSettings["nMaxScripAllowed"]));
            Assert.Equal("EQM Withdraw", EQSIPMaster.GetSIPSettingDetails().ResponseDataset.Tables[0].Rows[0]["sWithdrawalName"]);

            // Asking for frequency 4 returns exactly one row: its maximum comes from MonthlyMax
            // (60), and bAllowed is 1 because FrequencyAllowed "2,4" contains 4.
            DataRow drMonthly = EQSIPMaster.GetEQSIPFrequencyDetails(4).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(60, Convert.ToInt32(drMonthly["nMaxInstallments"]));
            Assert.Equal(1, Convert.ToInt32(drMonthly["bAllowed"]));
            // Frequency id 0 returns all four frequency rows.
            Assert.Equal(4, EQSIPMaster.GetEQSIPFrequencyDetails(0).Tables[0].Rows.Count);
        }

        [Fact]
        public void MiscConfigSettings_SaveTwiceAndRead()
        {
            EQSIPMaster objMisc = new EQSIPMaster { AutoFundHoldAllowed = "ON", AutoFundHoldDefaultProduct = "EQM7", LogToEmailId = "eqm@127.0.0.1", EnteredBy = "eqmadmin" };
            AssertSavedThenExists(() => EQSIPMaster.SaveEQSIPMiscConfigSettings(objMisc));
            DataRow drMisc = EQSIPMaster.GetEQSIPMiscConfigSettingsDetails().Tables[0].Rows[0];
            Assert.Equal("ON", drMisc["sAutoFundHoldAllowed"]);
            Assert.Equal("EQM7", drMisc["sDefaultProductId"]);
            Assert.Equal("eqm@127.0.0.1", drMisc["sEmailId"]);
            // Back to the seeded values, which the installment run's tests read.
            Assert.True(EQSIPMaster.SaveEQSIPMiscConfigSettings(new EQSIPMaster { AutoFundHoldAllowed = "OFF", AutoFundHoldDefaultProduct = "", LogToEmailId = "" }).ResponseStatus);
        }

        [Fact]
        public void ManagerPaths_SaveUpdateAndMappedIpTaken()
        {
            // The first save omits the NSE path; the second save, with the same ManagerIP,
            // succeeds, so an existing manager row is updated rather than refused.
            EQSIPMaster objPath = new EQSIPMaster { ManagerIP = "127.0.0.61", MappedManagerIP = "127.0.0.62", EQSIPCOMMONFilePath = "/tmp/eqm/common" };
            Assert.True(EQSIPMaster.SaveManagerSettings(objPath).ResponseStatus);
            objPath.EQSIPNSEFilePath = "/tmp/eqm/nse";
            Assert.True(EQSIPMaster.SaveManagerSettings(objPath).ResponseStatus);
            // The row is picked by ManagerIP; the common path from the first save is still present
            // after the update, and it is read back from the column sEQSIPCOMFilePath.
            DataRow drPath = EQSIPMaster.GetManagerSettings().ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["sManagerIP"] == "127.0.0.61");
            Assert.Equal("/tmp/eqm/nse", drPath["sEQSIPNSEFilePath"]);
            Assert.Equal("/tmp/eqm/common", drPath["sEQSIPCOMFilePath"]);

            // A new ManagerIP whose MappedManagerIP is already used by another row is refused with
            // code 2.
            GenericResponse taken = EQSIPMaster.SaveManagerSettings(new EQSIPMaster { ManagerIP = "127.0.0.63", MappedManagerIP = "127.0.0.62" });
            Assert.False(taken.ResponseStatus);
            Assert.Equal(2, taken.ResponseCode);
            Assert.Equal(strExists, taken.Messages[0]);

            Assert.Contains(EQSIPMaster.GetAsset().ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => (string)r["sAssetName"] == "Equity");
        }

        private static void AddOdinScrip(int nSegment, int nToken, string strSymbol, string strSeries, string strDesc)
        {
            TestDb.Execute(GenericConfigManager.ODIN_CONN_STRING, "INSERT INTO tbl_ScripMaster (nMarketSegmentId, nToken, sSymbol, sSeries, sSecurityDesc) VALUES (@p0, @p1, @p2, @p3, @p4)",
                nSegment, nToken, strSymbol, strSeries, strDesc);
        }

        /// <summary>
        /// Each object[] becomes one row in column order nToken, sSymbol, sSeries, so callers must
        /// pass values in that order. The returned int is what SaveDefaultColumnPreference gives
        /// back, and the tests expect 1.
        /// </summary>
        private static int Assign(int nExchange, string strSymbolFilter, string strFiltered, params object[][] arrScrips)
        {
            DataTable dtScrips = new DataTable();
            dtScrips.Columns.Add("nToken", typeof(int));
            dtScrips.Columns.Add("sSymbol");
            dtScrips.Columns.Add("sSeries");
            foreach (object[] arrScrip in arrScrips)
                dtScrips.Rows.Add(arrScrip);
            EQSIPMaster objFilter = new EQSIPMaster { Exchange = nExchange, Symbol = strSymbolFilter };
            return new EQSIPMaster().SaveDefaultColumnPreference(GenericConfigManager.WEBADMIN_CONN_STRING, dtScrips, objFilter, "eqmadmin", 1, strFiltered);
        }

        [Fact]
        public void AssignScrips_SaveFilteredAndWhole()
        {
            // Symbols passed in lowercase ("eqmaa", "eq") are read back as "EQMAA", and the symbol
            // filter "EQMA" matches both rows, so it works as a prefix match.
            Assert.Equal(1, Assign(512, "", "N", new object[] { 930101, "eqmaa", "eq" }, new object[] { 930102, "EQMAB", "EQ" }));
            DataTable dtAssigned = EQSIPMaster.GetScrips(new EQSIPMaster { Exchange = 512, Symbol = "EQMA", Series = "", Category = 1 });
            Assert.Equal(new[] { "EQMAA", "EQMAB" }, dtAssigned.Rows.Cast<DataRow>().Select(r => (string)r["sSymbol"]));

            // A filtered save ("Y") for EQMAB replaces only EQMAB's rows: token 930102 disappears,
            // 930103 is added, and EQMAA's 930101 stays.
            Assert.Equal(1, Assign(512, "EQMAB", "Y", new object[] { 930103, "EQMAB", "BE" }));
            Assert.Equal(new[] { 930101, 930103 }, EQSIPMaster.GetScrips(new EQSIPMaster { Exchange = 512, Symbol = "EQMA", Category = 1 }).Rows.Cast<DataRow>().Select(r => (int)r["nToken"]));
            // An unfiltered save ("N") with no rows removes every assignment for exchange 512.
            Assert.Equal(1, Assign(512, "", "N"));
            Assert.Empty(EQSIPMaster.GetScrips(new EQSIPMaster { Exchange = 512, Symbol = "EQMA", Category = 1 }).Rows);
        }

        [Fact]
        public void ScripSymbols_AssignedMatchesOnly()
        {
            AddOdinScrip(1, 930001, "EQMSA", "EQ", "EQMS Alpha Ltd");
            AddOdinScrip(8, 930002, "EQMSB", "A", "EQMS Beta Ltd");
            AddOdinScrip(1, 930003, "EQMSC", "EQ", "EQMS Gamma Ltd");
            Assign(1, "EQMSA", "Y", new object[] { 930001, "EQMSA", "EQ" });
            Assign(8, "EQMSB", "Y", new object[] { 930002, "EQMSB", "A" });

            // Matches come back as Symbol:Series:Segment:Token joined by '#'. The lowercase "eqms"
            // matches both assigned scrips across segments 1 and 8, while EQMSC exists in ODIN but
            // is not assigned.
            Assert.Equal("EQMSA:EQ:1:930001#EQMSB:A:8:930002", EQSIPMaster.GetScripSymbolsForEQSIP("", "EQUITIES", "eqms"));
            // The search text also matches a token number.
            Assert.Equal("EQMSB:A:8:930002", EQSIPMaster.GetScripSymbolsForEQSIP("", "EQUITIES", "930002"));
            Assert.Equal("", EQSIPMaster.GetScripSymbolsForEQSIP("", "EQUITIES", "EQMSC"));

            // A lowercase symbol still validates, but token 930001 paired with segment 8 fails
            // because it was inserted under segment 1.
            Assert.True(EQSIPMaster.IsValidScrip("1", "930001", "eqmsa", GenericConfigManager.ODIN_CONN_STRING));
            Assert.False(EQSIPMaster.IsValidScrip("8", "930001", "EQMSA", GenericConfigManager.ODIN_CONN_STRING));
        }

        [Fact]
        public void IsValidScrip_EmptyArgumentAndSegmentIds()
        {
            // An empty token is rejected even though the segment and symbol are present.
            Assert.False(EQSIPMaster.IsValidScrip("1", "", "EQMSYM", GenericConfigManager.ODIN_CONN_STRING));
            Assert.Equal(1, EQSIPMaster.GetMarketSegmentId("NSEEQ"));
            Assert.Equal(8, EQSIPMaster.GetMarketSegmentId("BSEEQ"));
            Assert.Equal(512, EQSIPMaster.GetMarketSegmentId("MSEEQ"));
            // The segment lookup is case-sensitive: "nseeq" maps to 0, while "NSEEQ" maps to 1.
            Assert.Equal(0, EQSIPMaster.GetMarketSegmentId("nseeq"));
        }

        [Fact]
        public void CorporateAction_ApplyReapplyAndLog()
        {
            // Both orders are on token 920001. EQMCA1 has nInvestedBy 1 with value 10 and cap 500,
            // and EQMCA2 has nInvestedBy 2 with value 1000.
            AddOrder("EQMCA1", "EQMCAU", 920001, 1, 10, 500);
            AddOrder("EQMCA2", "EQMCAU", 920001, 2, 1000, 0);
            EQSIPMaster objCA = new EQSIPMaster { EffectiveDate = "01/12/2026", OldSeries = 1, NewSeries = 2, EnteredBy = "eqmadmin" };
            // The scrip array is split in the order symbol, series, segment, token.
            string[] arrScrip = "EQMSYM:EQ:1:920001".Split(':');

            GenericResponse applied = EQSIPMaster.ApplyCorporateActionAdjustment(objCA, arrScrip);
            Assert.True(applied.ResponseStatus);
            Assert.Equal(0, applied.ResponseCode);
            // With OldSeries 1 and NewSeries 2, the order with nInvestedBy 1 has its value scaled
            // 10*2/1 = 20 and its cap 500*1/2 = 250, while the nInvestedBy 2 order stays at 1000.
            Assert.Equal(20m, Order("EQMCA1")["nInvestedVal"]);
            Assert.Equal(250m, Order("EQMCA1")["nCapPrice"]);
            Assert.Equal(1000m, Order("EQMCA2")["nInvestedVal"]);

            // Repeating the same action is refused with code 1 and leaves the orders unchanged.
            GenericResponse again = EQSIPMaster.ApplyCorporateActionAdjustment(objCA, arrScrip);
            Assert.Equal(1, again.ResponseCode);
            Assert.StartsWith("The Same Set of Corporate Action have already been applied", again.Messages[0]);
            // Setting Flag to 1 lets the same action be applied again, scaling 20 to 40.
            objCA.Flag = 1;
            Assert.Equal(0, EQSIPMaster.ApplyCorporateActionAdjustment(objCA, arrScrip).ResponseCode);
            Assert.Equal(40m, Order("EQMCA1")["nInvestedVal"]);

            // The log gets one row per applied run, so there are 2 rows. nAffectedSIPs counts both
            // orders on the token even though only one value changed.
            DataTable dtLog = EQSIPMaster.GetCorporateActionLog(nToken: 920001).ResponseDataset.Tables[0];
            Assert.Equal(2, dtLog.Rows.Count);
            Assert.Equal("EQ", dtLog.Rows[0]["sSeries"]);
            Assert.Equal(2, Convert.ToInt32(dtLog.Rows[0]["nAffectedSIPs"]));
        }

        [Fact]
        public void CorporateAction_RefusedCases()
        {
            AddOrder("EQMCA3", "EQMCAU", 920003, 1, 10, 0);
            string[] arrScrip = { "EQMSYM", "EQ", "1", "920003" };
            // Code 3 is returned when no order exists on token 920099.
            Assert.Equal(3, EQSIPMaster.ApplyCorporateActionAdjustment(new EQSIPMaster { EffectiveDate = "01/12/2026", OldSeries = 1, NewSeries = 2 }, new[] { "EQMSYM", "EQ", "1", "920099" }).ResponseCode);
            // The impossible date 31/02/2026 gives code 4.
            Assert.Equal(4, EQSIPMaster.ApplyCorporateActionAdjustment(new EQSIPMaster { EffectiveDate = "31/02/2026", OldSeries = 1, NewSeries = 2 }, arrScrip).ResponseCode);
            // Code 5 comes back with OldSeries 0, and the date "2026-12-01" does not trigger code
            // 4.
            Assert.Equal(5, EQSIPMaster.ApplyCorporateActionAdjustment(new EQSIPMaster { EffectiveDate = "2026-12-01", OldSeries = 0, NewSeries = 2 }, arrScrip).ResponseCode);
            // A scrip array with fewer than four parts returns code 0 with no messages and changes
            // nothing, as the unchanged value 10 shows.
            GenericResponse shortDetails = EQSIPMaster.ApplyCorporateActionAdjustment(new EQSIPMaster { EffectiveDate = "2026-12-01", OldSeries = 1, NewSeries = 2 }, new[] { "EQMSYM" });
            Assert.Equal(0, shortDetails.ResponseCode);
            Assert.Empty(shortDetails.Messages);
            Assert.Equal(10m, Order("EQMCA3")["nInvestedVal"]);
        }

        [Fact]
        public void SystematicOrderBook_FiltersStatusChangesAndDetails()
        {
            AddOrder("EQMOB1", "EQMOBU", 920010, 2, 1500, 0);
            AddOrder("EQMOB2", "EQMOBU", 920011, 2, 2500, 0);
            AddOrder("EQMOB3", "EQMOBU", 920012, 2, 500, 0, "EQMOTHER");

            // The book for user EQMOBU returns all three orders, including the one in basket
            // EQMOTHER; frequency 4 is named "Monthly".
            DataTable dtBook = EQSIPMaster.GetSystematicOrderBook("EQMOBU", "EQMG", 1, 0, 1, "", "", 1).ResponseDataset.Tables[0];
            Assert.Equal(3, dtBook.Rows.Count);
            Assert.Equal("Monthly", dtBook.Rows[0]["sFrequencyName"]);

            // The nResult value tells the cases apart: 1 when the status changes, 2 when the SIP
            // is already in that status, 0 when the SIP id is unknown.
            DataSet dsChanged = EQSIPMaster.UpdateOrderStatus("EQMOB1", 2, "eqmadmin").ResponseDataset;
            Assert.Equal(1, Convert.ToInt32(dsChanged.Tables[0].Rows[0]["nResult"]));
            Assert.Equal(2, Convert.ToInt32(EQSIPMaster.UpdateOrderStatus("EQMOB1", 2, "eqmadmin").ResponseDataset.Tables[0].Rows[0]["nResult"]));
            Assert.Equal(0, Convert.ToInt32(EQSIPMaster.UpdateOrderStatus("EQMNONE", 2, "eqmadmin").ResponseDataset.Tables[0].Rows[0]["nResult"]));
            // Filtering on status 2 with today's date in dd/MM/yyyy form leaves only EQMOB1, the
            // order just paused.
            Assert.Single(EQSIPMaster.GetSystematicOrderBook("EQMOBU", "", 0, 2, 0, DateTime.Today.ToString("dd/MM/yyyy"), "", 1).ResponseDataset.Tables[0].Rows);
            Assert.Equal("Paused", Order("EQMOB1")["sStatusName"]);
            // Detail type 2 returns the status-change log, here Active to Paused.
            DataRow drLog = EQSIPMaster.GetSystematicDetailedOrderBook("EQMOB1", 2).ResponseDataset.Tables[0].Rows[0];
            Assert.Equal("Active", drLog["sOldStatusName"]);
            Assert.Equal("Paused", drLog["sNewStatusName"]);

            Assert.Equal(2, EQSIPMaster.GetSIPRequestDetails("EQMOB1", "B").ResponseDataset.Tables[0].Rows.Count);
            Assert.Single(EQSIPMaster.GetSIPRequestDetails("EQMOB1", "S").ResponseDataset.Tables[0].Rows);

            // The MIS counts are per status for user EQMOBU: the two untouched orders under status
            // 1, and the paused one under status 2.
            DataTable dtMIS = EQSIPMaster.GetMISReport(new EQSIPMaster { UserId = "EQMOBU", GroupId = "EQMG", Asset = 1, FromDate = "", ToDate = "", TransactionType = 1 }).ResponseDataset.Tables[0];
            Assert.Equal(2, Convert.ToInt32(dtMIS.Select("nStatusId = 1")[0]["nSIPCount"]));
            Assert.Equal(1, Convert.ToInt32(dtMIS.Select("nStatusId = 2")[0]["nSIPCount"]));

            Assert.Equal(4, EQSIPMaster.CreateMasterCache().Tables.Count);
        }

        [Fact]
        public void InstallmentsAndMessageLog()
        {
            AddOrder("EQMIN1", "EQMINU", 920020, 1, 5, 0);
            // The installment row is inserted directly for EQMIN1.
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_WAEQSIPInstallments (sSIPId, nInstallmentNo, nOrderPrice, nOriginalQuantity, sRemarks) VALUES (@p0, 1, 12345, 5, 'EQM sent')", "EQMIN1");
            // Detail type 1 returns that order's installments, and there is exactly one.
            DataRow drInstallment = EQSIPMaster.GetSystematicDetailedOrderBook("EQMIN1", 1).ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("EQM sent", drInstallment["sRemarks"]);

            // The message takes comma-separated SIP ids, but only the existing EQMIN1 ends up in
            // the log, so the count of EQM-prefixed rows is 1. This holds only while no other test
            // writes EQM-prefixed log rows.
            EQSIPMaster.LogMessage("EQMIN1, EQMNONE");
            Assert.Equal(1L, Convert.ToInt64(TestDb.Scalar(GenericConfigManager.WEBADMIN_CONN_STRING, "SELECT COUNT(*) FROM tbl_WAEQSIPMessageLog WHERE sSIPId LIKE 'EQM%'")));
        }
    }
}
