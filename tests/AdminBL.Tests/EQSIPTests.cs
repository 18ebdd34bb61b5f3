/*
 * Runs EQSIP's SIP order scheduler end to end against the test databases. Each test seeds rows
 * into the order, market-watch and scrip master tables, calls GetEqSIPOrders for a date window,
 * and then checks the written order files, the queued messages and the updated order and
 * installment rows. Helpers build each manager's output folder with copied templates, and Remarks
 * reads the outcome of the latest installment. Further tests cover touchline pricing, the holiday
 * calendar, next-installment dates, the auto fund-hold switch and the checksum and path helpers.
 * The tests share tables and the base folder, so each one uses its own manager ids, tokens and SIP
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class EQSIPTests
    {
        private static readonly string strWebAdmin = GenericConfigManager.WEBADMIN_CONN_STRING;
        /// <summary>
        /// Every test folder sits under this base path.
        /// </summary>
        private static readonly string strBase = "/tmp/adminbl-tests/eqsip";

        /// <summary>
        /// Inserts one order for client EQTC1 and group EQTG1 with symbol SYM plus the token and 12
        /// installments, 5 of them remaining. The tests treat transaction type 1 as buy and 2 as
        /// sell, invested-by 1 as a quantity and 2 as an amount, market 1 as NSE and 8 as BSE. The
        /// default frequency 4 is the monthly kind.
        /// </summary>
        private static void Order(string strSIPId, int nTransactionType, int nMarketId, int nToken, int nInvestedBy, int nInvestedVal,
            string strDate, string strManager, int nFrequency = 4, int nCapPrice = 0)
        {
            TestDb.Execute(strWebAdmin, "INSERT INTO tbl_WAEQSIPOrders (sSIPId, sLoginUserId, sLoginGroupId, nTransactionType, nMarketId, nToken, sSymbol, sSeries, "
                + "sManagerIP, nCapPrice, nInvestedBy, nInvestedVal, nFrequencyTypeId, nSpecificDate, nMonthlyOpt, nNoOfInstallments, "
                + "nRemainingInstallments, dtInstallmentDate, sCreatedByProduct) VALUES (@p0, 'EQTC1', 'EQTG1', @p1, @p2, @p3, @p4, 'EQ', @p5, @p6, @p7, @p8, @p9, 5, 1, 12, 5, @p10, 'WEB')",
                strSIPId, nTransactionType, nMarketId, nToken, "SYM" + nToken, strManager, nCapPrice, nInvestedBy, nInvestedVal, nFrequency, strDate);
        }

        /// <summary>
        /// Prices are integers in hundredths, so 10000 is 100.00, while the DPR band is decimal
        /// text. A negative LTP skips the market-watch row entirely, so the scrip has no price at
        /// all. REPLACE lets a later call change a token's price.
        /// </summary>
        private static void Feed(int nMarketId, int nToken, int nBuy, int nSell, int nLTP, int nClose, string strDPR, int nTick, int nLot)
        {
            if (nLTP >= 0)
                TestDb.Execute(GenericConfigManager.ODINFEED_CONN_STRING, "REPLACE INTO tbl_MarketWatch VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 100)", nMarketId, nToken, nBuy, nSell, nLTP, nClose, strDPR);
            // Parameters bind by name, so @p4 can carry the symbol ahead of @p2 (tick) and @p3
            // (lot).
            TestDb.Execute(GenericConfigManager.ODIN_CONN_STRING, "REPLACE INTO tbl_ScripMaster (nMarketSegmentId, nToken, sSymbol, sSeries, nPriceTick, nRegularLot) VALUES (@p0, @p1, @p4, 'EQ', @p2, @p3)",
                nMarketId, nToken, nTick, nLot, "SYM" + nToken);
        }

        /// <summary>
        /// Maps the manager to itself. A null path sends its orders to BulkOrderFiles under the
        /// template folder instead of a common file.
        /// </summary>
        private static void Manager(string strManagerIP, string strCommonPath)
        {
            Assert.True(EQSIPMaster.SaveManagerSettings(new EQSIPMaster { ManagerIP = strManagerIP, MappedManagerIP = strManagerIP, EQSIPCOMMONFilePath = strCommonPath }).ResponseStatus);
        }

        /// <summary>
        /// A manager whose orders go to one common file in a fresh folder, the file templates in its tpl/; returns the folder.
        /// </summary>
        private static string CommonFileManager(string strManagerIP, string strName)
        {
            string strOut = Folder(strName);
            Templates(Path.Combine(strOut, "tpl"));
            Manager(strManagerIP, strOut);
            return strOut;
        }

        /// <summary>
        /// Deletes the folder first so files from an earlier run cannot satisfy the Single and
        /// file-count asserts.
        /// </summary>
        private static string Folder(string strName)
        {
            string strDir = Path.Combine(strBase, strName);
            if (Directory.Exists(strDir))
                Directory.Delete(strDir, true);
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        /// <summary>
        /// Copies every template from the EQSIP folder beside the test binaries, overwriting
        /// existing copies.
        /// </summary>
        private static string Templates(string strDir)
        {
            Directory.CreateDirectory(strDir);
            foreach (string strFile in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EQSIP")))
                File.Copy(strFile, Path.Combine(strDir, Path.GetFileName(strFile)), true);
            return strDir;
        }

        /// <summary>
        /// Per-frequency licence flags for the run. Turning Weekly off makes weekly orders fail
        /// with the remark EQSIPLIC.
        /// </summary>
        private static Dictionary<string, bool> Allowed(bool bWeekly = true)
        {
            return new Dictionary<string, bool> { { "Daily", true }, { "Weekly", bWeekly }, { "Fortnightly", true }, { "Monthly", true } };
        }

        /// <summary>
        /// Returns request and remarks for the installment with the highest id, or null when the
        /// SIP has no installment row. "1:" with no remark marks a placed order and "0:CODE" marks
        /// a rejected one.
        /// </summary>
        private static string Remarks(string strSIPId)
        {
            DataRow dr = TestDb.Table(strWebAdmin, "SELECT sRemarks, nRequest FROM tbl_WAEQSIPInstallments WHERE sSIPId = @p0 ORDER BY nInstallmentId DESC", strSIPId).Rows.Cast<DataRow>().FirstOrDefault();
            return dr == null ? null : dr["nRequest"] + ":" + dr["sRemarks"];
        }

        /// <summary>
        /// Appends the sum of the character codes modulo 256 as three digits, then a comma. For
        /// example, "AB" gives 65 + 66 = 131 and becomes "AB131,".
        /// </summary>
        private static string WithCheckSum(string strRow)
        {
            return strRow + (strRow.Sum(c => (int)c) % 256).ToString("000") + ",";
        }

        [Fact]
        public void GetEqSIPOrders_AutoCommonFile_PricesExportsAndUpdates()
        {
            string strOut = CommonFileManager("EQT-M1", "auto");
            string strTpl = Path.Combine(strOut, "tpl");
            // Token 5006 has an empty DPR band, which is why its order is rejected with EQSIPDPR.
            Feed(1, 5001, 9900, 10100, 10000, 9800, "95.00-101.20", 25, 1);
            Feed(8, 5002, 2440, 2460, 2450, 2400, "23.00-26.00", 5, 10);
            Feed(1, 5003, 10000, 10000, 10000, 10000, "90.00-110.00", 5, 5);
            Feed(1, 5006, 10000, 10000, 10000, 10000, "", 5, 1);
            Order("EQTA00000001", 1, 1, 5001, 1, 10, "2026-01-05", "EQT-M1", nCapPrice: 10150);
            Order("EQTA00000002", 2, 8, 5002, 2, 100000, "2026-01-05", "EQT-M1");
            Order("EQTA00000003", 1, 1, 5003, 2, 1000000, "2026-01-05", "EQT-M1");
            // Frequency 2 is weekly, which the licence flags below refuse, so this order is
            // rejected with EQSIPLIC and keeps 5 remaining installments.
            Order("EQTA00000004", 1, 1, 5003, 1, 10, "2026-01-05", "EQT-M1", nFrequency: 2);
            // An id shorter than the others is rejected with EQSIPSIP.
            Order("EQTA5", 1, 1, 5003, 1, 10, "2026-01-05", "EQT-M1");
            Order("EQTA00000006", 1, 1, 5006, 1, 10, "2026-01-05", "EQT-M1");
            // An order with no installment date is rejected with EQSIPID.
            Order("EQTA00000007", 1, 1, 5003, 1, 10, null, "EQT-M1");
            // A manager with no file path, after one with a path: its file goes to BulkOrderFiles.
            Manager("EQT-M1B", null);
            Order("EQTA00000008", 1, 1, 5003, 1, 10, "2026-01-05", "EQT-M1B");

            List<EQSIPFundHoldScrip> lstHold = EQSIP.GetEqSIPOrders((int)SchedulerMode.Auto, (int)ExportMode.AUTO, (int)CSVStructureType.Common, 2,
                (int)OrderPriceType.LTP, strTpl + "/", Allowed(bWeekly: false), "2026-01-05", "2026-01-05", 1, "MARGIN");
            // An order with no date is due in every window: gone before the other runs.
            TestDb.Execute(strWebAdmin, "DELETE FROM tbl_WAEQSIPOrders WHERE sSIPId = 'EQTA00000007'");

            Assert.Empty(lstHold);
            // The three valid orders of manager EQT-M1 share a single file. The order of EQT-M1B,
            // whose manager has no path, is written to its own file in BulkOrderFiles.
            string[] arrFiles = Directory.GetFiles(strOut, "*_EQT-M1.csv");
            Assert.Single(arrFiles);
            Assert.Single(Directory.GetFiles(Path.Combine(strTpl, "BulkOrderFiles"), "*_EQT-M1B.csv"));
            // Buy: LTP 100.00 +2% = 102.00, capped at 101.50, DPR high 101.20, tick 0.25 down to 101.00.
            // Sell by amount: 24.50 -2% = 24.01, tick 0.05 up to 24.05; 100000 / 2405 = 41, lot 10 up to 50.
            // Buy by amount: 102.00; 1000000 / 10200 = 98, lot 5 down to 95.
            Assert.Equal(new[]
            {
                WithCheckSum("NSE,SYM5001,EQ,BUY,10,101,MARGIN,DAY,0,EQTC1,EQTG1,EQTA00000001"),
                WithCheckSum("BSE,SYM5002,EQ,SELL,50,24.05,MARGIN,EOTODY,0,EQTC1,EQTG1,EQTA00000002"),
                WithCheckSum("NSE,SYM5003,EQ,BUY,95,102,MARGIN,DAY,0,EQTC1,EQTG1,EQTA00000003"),
            }, File.ReadAllLines(arrFiles[0]));

            // After export the order has one installment fewer (5 to 4). Its installment row is
            // number 12 - 5 + 1 = 8, the next date moves one month on, and nOrderPrice holds the
            // exported 101.00 as 10100.
            DataRow dr = TestDb.Table(strWebAdmin, "SELECT * FROM tbl_WAEQSIPOrders WHERE sSIPId = 'EQTA00000001'").Rows[0];
            Assert.Equal(4, Convert.ToInt32(dr["nRemainingInstallments"]));
            Assert.Equal(8, Convert.ToInt32(TestDb.Scalar(strWebAdmin, "SELECT nInstallmentNo FROM tbl_WAEQSIPInstallments WHERE sSIPId = 'EQTA00000001'")));
            Assert.Equal(new DateTime(2026, 2, 5), Convert.ToDateTime(dr["dtInstallmentDate"]));
            Assert.Equal(10100, Convert.ToInt32(dr["nOrderPrice"]));
            Assert.Equal("1:", Remarks("EQTA00000001"));
            Assert.Equal("0:EQSIPLIC", Remarks("EQTA00000004"));
            Assert.Equal("0:EQSIPSIP", Remarks("EQTA5"));
            Assert.Equal("0:EQSIPDPR", Remarks("EQTA00000006"));
            Assert.Equal("0:EQSIPID", Remarks("EQTA00000007"));
            // A rejected order keeps its remaining count, so it is due again on the next run.
            Assert.Equal(5, Convert.ToInt32(TestDb.Scalar(strWebAdmin, "SELECT nRemainingInstallments FROM tbl_WAEQSIPOrders WHERE sSIPId = 'EQTA00000004'")));
        }

        [Fact]
        public void GetEqSIPOrders_ExportExcel_WritesExchangeFilesFromStoredOrders()
        {
            string strBaseDir = Folder("excel");
            // The excel export reads templates from Files/EQSIP/ExchangeFileFormat under the base
            // path and writes one file per manager and exchange into Files/EQSIP/Import.
            Templates(Path.Combine(strBaseDir, "Files", "EQSIP", "ExchangeFileFormat"));
            Manager("EQT-M2", null);
            Feed(1, 5011, 1990, 2010, 2000, 1950, "18.00-22.00", 5, 1);
            Feed(8, 5012, 1990, 2010, 2000, 1950, "18.00-22.00", 5, 1);
            Order("EQTB00000001", 1, 1, 5011, 1, 7, "2026-01-06", "EQT-M2");
            Order("EQTB00000002", 1, 8, 5012, 2, 50000, "2026-01-06", "EQT-M2");

            EQSIP.GetEqSIPOrders(2, (int)ExportMode.EXPORT_EXCEL, (int)CSVStructureType.Exchange_Specific, 2, (int)OrderPriceType.MKT,
                strBaseDir, Allowed(), "2026-01-06", "2026-01-06", 1, "DELIVERY");

            string strImport = Path.Combine(strBaseDir, "Files", "EQSIP", "Import");
            // At market the exchange files carry price 0; the BSE quantity is 50000 / 20.10 = 24.
            Assert.Equal(new[] { "1,SYM5011,EQ,1,7,0,2,DAY,EQTC1,EQTB00000001" }, File.ReadAllLines(Directory.GetFiles(strImport, "*_EQT-M2_NSE.txt").Single()));
            Assert.Equal(new[] { "SYM5012|B|24|0|M|2|EOTODY|EQTC1|EQTB00000002" }, File.ReadAllLines(Directory.GetFiles(strImport, "*_EQT-M2_BSE.txt").Single()));
            // The quantity worked out from the amount is stored back on the order.
            Assert.Equal(24, Convert.ToInt32(TestDb.Scalar(strWebAdmin, "SELECT nOriginalQuantity FROM tbl_WAEQSIPOrders WHERE sSIPId = 'EQTB00000002'")));
        }

        [Fact]
        public void GetEqSIPOrders_MissingMarketPrice_RetriedThenRejected()
        {
            string strOut = CommonFileManager("EQT-M3", "retry");
            string strTpl = Path.Combine(strOut, "tpl");
            // With an LTP of -1 neither token has a market-watch row when the run starts.
            Feed(1, 5021, 0, 0, -1, 0, "", 5, 1);
            Feed(1, 5022, 0, 0, -1, 0, "", 5, 1);
            Order("EQTC00000001", 1, 1, 5021, 1, 3, "2026-01-07", "EQT-M3");
            Order("EQTC00000002", 1, 1, 5022, 1, 3, "2026-01-07", "EQT-M3");
            // The price of the first scrip reaches the feed while the run waits between attempts.
            Task tFeed = Task.Run(() => { System.Threading.Thread.Sleep(300); Feed(1, 5021, 4990, 5010, 5000, 4900, "", 5, 1); });

            EQSIP.GetEqSIPOrders(1, (int)ExportMode.AUTO, (int)CSVStructureType.Common, 2, (int)OrderPriceType.MKT,
                strTpl + "/", Allowed(), "2026-01-07", "2026-01-07", 1, "MARGIN");
            // Waiting on the task makes sure the feed write has finished and surfaces any
            // exception it threw.
            tFeed.Wait();

            // Once its row appears, token 5021 is priced at market from the sell price 5010, which
            // is written as 50.1.
            Assert.Equal(new[] { WithCheckSum("NSE,SYM5021,EQ,BUY,3,50.1,MARGIN,DAY,1,EQTC1,EQTG1,EQTC00000001") },
                File.ReadAllLines(Directory.GetFiles(strOut, "*_EQT-M3.csv").Single()));
            // Token 5022 never gets a price, so it is rejected with EQSIPMKT and its installments
            // stay at 5.
            Assert.Equal("0:EQSIPMKT", Remarks("EQTC00000002"));
            Assert.Equal(5, Convert.ToInt32(TestDb.Scalar(strWebAdmin, "SELECT nRemainingInstallments FROM tbl_WAEQSIPOrders WHERE sSIPId = 'EQTC00000002'")));
        }

        [Fact]
        public void GetEqSIPOrders_MSMQ_QueuedOnlyWhileTheServiceRuns()
        {
            string strQueue = PGConfigManager.PG_MSMQ_PATH;
            // Empties the queue so that the one message read at the end comes from this test.
            EQSIPFundHoldReqResTests.EmptyQueue(strQueue);
            Manager("EQT-M4", null);
            Feed(1, 5031, 4990, 5010, 5000, 4900, "45.00-55.00", 5, 1);
            Order("EQTD00000001", 1, 1, 5031, 1, 3, "2026-01-08", "EQT-M4");
            // Weekly, refused by the licence: it is not queued, but its remarks are recorded.
            Order("EQTD00000002", 1, 1, 5031, 1, 3, "2026-01-08", "EQT-M4", nFrequency: 2);
            Action Run = () => EQSIP.GetEqSIPOrders(1, (int)ExportMode.MSMQ, (int)CSVStructureType.Common, 2, (int)OrderPriceType.MKT,
                strBase, Allowed(bWeekly: false), "2026-01-08", "2026-01-08", 1, "MARGIN");

            // No process named NetNetService: the OMS counts as not running and the order stays due.
            Run();
            // Null means no installment row exists, so the order was neither placed nor rejected.
            Assert.Null(Remarks("EQTD00000001"));
            Assert.Equal(5, Convert.ToInt32(TestDb.Scalar(strWebAdmin, "SELECT nRemainingInstallments FROM tbl_WAEQSIPOrders WHERE sSIPId = 'EQTD00000001'")));

            string strService = Path.Combine(Folder("service"), "NetNetService");
            // A copy of sleep named NetNetService gives a process with the name the run looks for.
            // Its 60-second sleep outlasts the three runs.
            File.Copy("/bin/sleep", strService);
            Process objService = Process.Start(strService, "60");
            try
            {
                // The service stopped (its process stopped): still not running.
                Process.Start("kill", "-STOP " + objService.Id).WaitForExit();
                Run();
                Assert.Null(Remarks("EQTD00000001"));
                // SIGCONT resumes the process, so this third run sees the service and queues the
                // order.
                Process.Start("kill", "-CONT " + objService.Id).WaitForExit();
                Run();
            }
            finally
            {
                // Kills the process in finally so it does not outlive a failing test.
                objService.Kill();
            }
            byte[] arrData = EQSIPFundHoldReqResTests.Receive(strQueue, false);
            // A single header and a single record means the paused run queued nothing and the
            // weekly order was left out.
            Assert.Equal(78 + 201, arrData.Length);
            // The transaction id is the SIP id plus "_" and the installment number 12 - 5 + 1 = 8.
            Assert.Equal("EQTD00000001_8", EQSIPFundHoldReqResTests.Text(arrData, 78 + 111, 50));
            Assert.Equal("1:|MSMQ", TestDb.Scalar(strWebAdmin, "SELECT CONCAT(nRequest, ':', sRemarks, '|', sExportMode) FROM tbl_WAEQSIPInstallments WHERE sSIPId = 'EQTD00000001'"));
            Assert.Equal("0:EQSIPLIC", Remarks("EQTD00000002"));
            Assert.Equal(4, Convert.ToInt32(TestDb.Scalar(strWebAdmin, "SELECT nRemainingInstallments FROM tbl_WAEQSIPOrders WHERE sSIPId = 'EQTD00000001'")));
        }

        [Fact]
        public void GetEqSIPOrders_SkippingNonBusinessDays_EachRunMovesTheNextInstallmentOn()
        {
            string strTpl = Path.Combine(CommonFileManager("EQT-M5", "calendar"), "tpl");
            Feed(1, 5051, 4990, 5010, 5000, 4900, "45.00-55.00", 5, 1);
            // The holiday falls on the fortnightly order's second due date.
            TestDb.Execute(strWebAdmin, "REPLACE INTO tbl_WAEQSIPNonBusinessDays VALUES ('2027-05-17', 'EQT')");
            Order("EQTG00000001", 1, 1, 5051, 1, 3, "2027-05-03", "EQT-M5", nFrequency: 3);
            // Monthly on the 5th.
            Order("EQTG00000002", 1, 1, 5051, 1, 3, "2027-05-05", "EQT-M5");

            // Each window starts where the previous run moved the fortnightly order.
            // NonBusinessDayExport.NO shifts an installment off a holiday.
            foreach (string[] arrWindow in new[] { new[] { "2027-05-03", "2027-05-05" }, new[] { "2027-05-18", "2027-06-05" }, new[] { "2027-05-31", "2027-07-05" } })
                EQSIP.GetEqSIPOrders(1, (int)ExportMode.AUTO, (int)CSVStructureType.Common, 2, (int)OrderPriceType.MKT, strTpl + "/", Allowed(),
                    arrWindow[0], arrWindow[1], (int)NonBusinessDayExport.NO, "MARGIN");

            // Fortnightly: the second moved off the 17th, the third 14 days after the 17th.
            Func<string, string> Dates = strSIPId => string.Join(",", TestDb.Table(strWebAdmin, "SELECT dtInstallmentDate FROM tbl_WAEQSIPInstallments WHERE sSIPId = @p0 ORDER BY nInstallmentId", strSIPId)
                .Rows.Cast<DataRow>().Select(r => Convert.ToDateTime(r[0]).ToString("MM-dd")));
            Assert.Equal("05-03,05-18,05-31", Dates("EQTG00000001"));
            Assert.Equal("05-05,06-05,07-05", Dates("EQTG00000002"));
            // The order's next date is 14 days after its third installment.
            Assert.Equal(new DateTime(2027, 6, 14), Convert.ToDateTime(TestDb.Scalar(strWebAdmin, "SELECT dtInstallmentDate FROM tbl_WAEQSIPOrders WHERE sSIPId = 'EQTG00000001'")));
        }

        [Fact]
        public void GetTouchLinePriceTickMarketLot_PricesTheScrips()
        {
            Feed(512, 5041, 11900, 12100, 12000, 11800, "108.00-132.00", 10, 50);
            List<EQSIPScrip> lst = new List<EQSIPScrip> { new EQSIPScrip { SIPId = "EQTE00000001", MarketId = 512, Token = 5041 } };

            EQSIP.GetTouchLinePriceTickMarketLot(lst, GenericConfigManager.ODINFEED_CONN_STRING, GenericConfigManager.ODIN_CONN_STRING);

            EQSIPScrip s = lst[0];
            // The DPR text 108.00-132.00 becomes 10800 and 13200 in hundredths. MarketPrice here
            // equals the sell price 12100.
            Assert.Equal(new[] { 12100, 12000, 11800, 10800, 13200, 10, 50 }, new[] { s.MarketPrice, s.LTP, s.LCP, s.DPRL, s.DPRH, s.PriceTick, s.RegularLot });
            Assert.True(s.IsPriceUpdated);

            // Only pairs found in the feed come back. Token 9 has no row, so Single gets the one
            // row with the raw DPR text.
            DataSet ds = EQSIP.GetMWDataSet("<ScripDetails><Sequence SegmentId=\"512\" Token=\"5041\" /><Sequence SegmentId=\"512\" Token=\"9\" /></ScripDetails>", GenericConfigManager.ODINFEED_CONN_STRING);
            Assert.Equal("108.00-132.00", ds.Tables[0].Rows.Cast<DataRow>().Single()["pDPR"]);
        }

        [Fact]
        public void InstallmentCalendar_AndHolidays()
        {
            // Two holidays in a row, the 8th and the 9th.
            TestDb.Execute(strWebAdmin, "REPLACE INTO tbl_WAEQSIPNonBusinessDays VALUES ('2027-03-08', 'EQT'), ('2027-03-09', 'EQT')");
            DataTable dtHolidays = EQSIP.GetNonBusinessDays();
            Assert.True(EQSIP.GetHolidaysStatus(new DateTime(2027, 3, 8), dtHolidays));
            Assert.False(EQSIP.GetHolidaysStatus(new DateTime(2027, 3, 10)));
            Assert.Equal(new DateTime(2027, 3, 10), EQSIP.GetNextBusinessDateFromThisDate(new DateTime(2027, 3, 8), dtHolidays));
            // The one-argument calls still see the seeded holidays, and weekends are not skipped:
            // the 7th is a Sunday and still counts as a business day.
            Assert.Equal(new DateTime(2027, 3, 7), EQSIP.GetLastBusinessDateBeforeThisDate(new DateTime(2027, 3, 10)));
            // A weekly step from the 1st lands on the holiday 8th, and then moves past the 9th to
            // the 10th.
            Assert.Equal(new DateTime(2027, 3, 10), EQSIP.GetNextBusinessDateFromProcedure(new DateTime(2027, 3, 1), 2, 1, 0, 0));

            // A run with no orders due sets the non-business-day choice: here, holidays are skipped.
            EQSIP.GetEqSIPOrders(1, (int)ExportMode.AUTO, 1, 2, 2, strBase, Allowed(), "1990-01-01", "1990-01-01", (int)NonBusinessDayExport.NO);
            // The fifth argument picks the step: 1 is a day, 2 a week, 3 a fortnight and 4 a
            // month. Each call here lands on the 8th and moves to the 10th. Results are MM/dd/yyyy
            // strings.
            Assert.Equal("03/10/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "07 Mar 2027", "", "EQTF1", 1, 5, 0, 0, 0, 0));
            Assert.Equal("03/10/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "01 Mar 2027", "", "EQTF1", 2, 5, 0, 1, 0, 0));
            // A fortnight from the 22nd of February is the 8th of March.
            Assert.Equal("03/10/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "22 Feb 2027", "", "EQTF1", 3, 5, 0, 0, 0, 0));
            Assert.Equal("03/10/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "08 Feb 2027", "08 Feb 2027", "EQTF1", 4, 5, 1, 0, 0, 8));
            // Monthly by weekday: the 2nd Monday (day 1) of March 2027 is the 8th, a holiday.
            Assert.Equal("03/10/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "08 Feb 2027", "", "EQTF1", 4, 5, 2, 1, 2, 0));
            // With 1 instead of 5 as the sixth argument, no next date is produced.
            Assert.Equal("", EQSIP.GetNextInstallmentDate(dtHolidays, "08 Feb 2027", "", "EQTF1", 4, 1, 1, 0, 0, 8));

            // Installments may fall on non-business days: plain calendar steps.
            EQSIP.GetEqSIPOrders(1, (int)ExportMode.AUTO, 1, 2, 2, strBase, Allowed(), "1990-01-01", "1990-01-01", (int)NonBusinessDayExport.YES);
            Assert.Equal("03/08/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "07 Mar 2027", "", "EQTF1", 1, 5, 0, 0, 0, 0));
            Assert.Equal("03/08/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "01 Mar 2027", "", "EQTF1", 2, 5, 0, 1, 0, 0));
            // A fortnight is 14 days.
            Assert.Equal("03/15/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "01 Mar 2027", "", "EQTF1", 3, 5, 0, 0, 0, 0));
            Assert.Equal("03/08/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "08 Feb 2027", "", "EQTF1", 4, 5, 1, 0, 0, 8));
            Assert.Equal("03/08/2027", EQSIP.GetNextInstallmentDate(dtHolidays, "08 Feb 2027", "", "EQTF1", 4, 5, 2, 1, 2, 0));
        }

        [Fact]
        public void AutoFundHoldSwitch_NeedsSettingAndDatabaseOn()
        {
            EQSIPMaster.SaveEQSIPMiscConfigSettings(new EQSIPMaster { AutoFundHoldAllowed = "ON", AutoFundHoldDefaultProduct = "EQT7", LogToEmailId = "eqt@127.0.0.1", EnteredBy = "eqt" });
            // Saving ON does not change PG_MELVAZO_AUTO_FUNDHOLD, and the check needs both the
            // setting and that value to be on.
            Assert.Equal("OFF", PGConfigManager.PG_MELVAZO_AUTO_FUNDHOLD);
            Assert.False(EQSIP.CheckIfMELVAZOAutoFundHoldAllowed());
            // The details are the allowed flag as "true" or "false", followed by the log address.
            Assert.Equal(new[] { "false", "eqt@127.0.0.1" }, EQSIP.GetEQSIPMiscConfigSettingsDetails());
            try
            {
                PGConfigManager.PG_MELVAZO_AUTO_FUNDHOLD = "ON";
                Assert.True(EQSIP.CheckIfMELVAZOAutoFundHoldAllowed());
                Assert.Equal("true", EQSIP.GetEQSIPMiscConfigSettingsDetails()[0]);
                EQSIPMaster.SaveEQSIPMiscConfigSettings(new EQSIPMaster { AutoFundHoldAllowed = "OFF", AutoFundHoldDefaultProduct = "EQT7", LogToEmailId = "eqt@127.0.0.1", EnteredBy = "eqt" });
                Assert.False(EQSIP.CheckIfMELVAZOAutoFundHoldAllowed());
            }
            finally
            {
                // Puts the shared value back to OFF in finally, so that other tests never see ON.
                PGConfigManager.PG_MELVAZO_AUTO_FUNDHOLD = "OFF";
                EQSIP.CheckIfMELVAZOAutoFundHoldAllowed();
            }
        }

        [Fact]
        public void ExportFileHelpers()
        {
            // Mode 1 strips the trailing comma, appends the checksum of "AB" (131) and then a
            // comma. Mode 2 returns the row unchanged, and an empty row gives an error text.
            Assert.Equal("AB131,", EQSIP.AddCheckSum("AB,", 1));
            Assert.Equal("AB,", EQSIP.AddCheckSum("AB,", 2));
            Assert.Equal("CheckSum error for this order", EQSIP.AddCheckSum("", 1));
            // 131 + 132 = 263, and 263 mod 256 = 7, padded to "007".
            Assert.Equal("007", EQSIP.GenerateCheckSum(new[] { '\u0083', '\u0084' }, 2));
            // The trailing space is trimmed and a slash is added only when one is missing.
            Assert.Equal("/tmp/x/", EQSIP.CheckDirectorySeparator("/tmp/x "));
            Assert.Equal("/tmp/x/", EQSIP.CheckDirectorySeparator("/tmp/x/"));
        }
    }
}
