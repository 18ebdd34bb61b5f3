/*
 * Drives the automatic fund hold run for equity SIP orders from end to end.
 * ProcessFundHoldRequests picks the eligible orders, writes request rows in pg and puts one
 * fixed-width hold message per order on the bank write queue. ProcessFundHoldResponses then reads
 * the bank's answers from pg, allocates funds, sends limit deposits to the deposit queue, and
 * reports failures by CSV file and mail. The tests play the bank by updating response rows, and
 * play the manager by reading the deposit queue. They redirect the deposit queue and SMTP port,
 * putting both back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class EQSIPFundHoldReqResTests
    {
        private static readonly string strPG = GenericConfigManager.PG_CONN_STRING;
        private static readonly string strODIN = GenericConfigManager.ODIN_CONN_STRING;
        /// <summary>
        /// A private queue that the deposit path is pointed at during the response tests, so
        /// deposits can be read and counted.
        /// </summary>
        private const string strDepositQueue = @"localhost\private$\efhdeposits";

        #region helpers (also used by the BOBPGRequest, PGDeposit and PGHoldDeposit tests)

        /// <summary>
        /// Creates the queue when it is missing and discards any leftover messages, so later
        /// receives see only what the current test sends.
        /// </summary>
        internal static void EmptyQueue(string strPath)
        {
            if (!MessageQueue.Exists(strPath))
                MessageQueue.Create(strPath);
            // Each receive waits 0.2 seconds, and the loop ends at the first timeout, when Receive
            // returns null.
            while (Receive(strPath, false, 0.2) != null) { }
        }

        /// <summary>The next message's bytes (Binary: through BinaryMessageFormatter), null when none comes.</summary>
        internal static byte[] Receive(string strPath, bool bBinary, double dSeconds = 10)
        {
            try
            {
                // Receive throws MessageQueueException when the wait runs out, and the catch below
                // turns that into null.
                Message objMessage = new MessageQueue(strPath).Receive(TimeSpan.FromSeconds(dSeconds));
                if (bBinary)
                {
                    // In binary mode the body is read as a byte array serialised by
                    // BinaryMessageFormatter. Otherwise the raw body stream is copied exactly as
                    // sent.
                    objMessage.Formatter = new BinaryMessageFormatter();
                    return (byte[])objMessage.Body;
                }
                MemoryStream ms = new MemoryStream();
                // Rewinds the body stream so the copy always starts from its first byte.
                objMessage.BodyStream.Position = 0;
                objMessage.BodyStream.CopyTo(ms);
                return ms.ToArray();
            }
            catch (MessageQueueException)
            {
                return null;
            }
        }

        internal static string Text(byte[] arrData, int nOffset, int nLength)
        {
            // Message fields are fixed width and padded with NUL bytes, so the padding is
            // stripped. An all-NUL field comes back as an empty string.
            return Encoding.ASCII.GetString(arrData, nOffset, nLength).TrimEnd('\0');
        }

        #endregion

        /// <summary>
        /// Builds one SIP order for a client. The defaults make it a candidate: hold flag on, ODIN
        /// user, manager 127.0.0.1. The client id is also built into the SIP id, account number and
        /// symbol, so each of them can be checked.
        /// </summary>
        private static EQSIPScrip Scrip(string strClient, int nOrderPrice, int nMarketPrice, int nQuantity, bool bHold = true, string strManagerIP = "127.0.0.1")
        {
            return new EQSIPScrip
            {
                SIPId = "SIP-" + strClient, ClientId = strClient, GroupId = "EFHG", ManagerIP = strManagerIP, BankAccountNo = "ACC" + strClient,
                OrderPrice = nOrderPrice, MarketPrice = nMarketPrice, Quantity = nQuantity, AutoFundHoldFlag = bHold, IsODINUser = true,
                RecordNo = 1, Symbol = "SYM" + strClient
            };
        }

        /// <summary>
        /// Builds the settings table with a single sDefaultProductId row. Product 1 gets
        /// periodicity limits on success, product 8 gets the allocation alone, and with 0 nothing
        /// is sent.
        /// </summary>
        private static DataTable Misc(string strProductId)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("sDefaultProductId", typeof(string));
            dt.Rows.Add(strProductId);
            return dt;
        }

        /// <summary>The gateway's answer to a request, as the bank gateway writes it in pg.</summary>
        private static void BankAnswers(string strTxnRefNo, string strCode, string strDesc)
        {
            // Marks the request's response as received with the given code and description, as the
            // gateway would.
            TestDb.Execute(strPG, "UPDATE tbl_PGBOBRequestResponse SET bResponseRecd = 1, sResponseCode = @p1, sResponseDesc = @p2, dtResponseDate = NOW() WHERE sTxnRefNo = @p0",
                strTxnRefNo, strCode, strDesc);
        }

        [Fact]
        public void ProcessFundHoldRequests_SendsOneHoldPerEligibleOrder()
        {
            EmptyQueue(PGConfigManager.PG_BOB_WRITE_QUEUEPATH);
            // Price type 1 values the order at the market price: 2550 x 4 / 100 = 102.00.
            List<EQSIPScrip> lstScrips = new List<EQSIPScrip> { Scrip("EFHU1", 0, 2550, 4), Scrip("EFHU1B", 100, 100, 1, false), Scrip("EFHU1C", 100, 100, 0) };

            List<EQSIPFundHoldScrip> lstSent = EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.1", lstScrips, Misc("1"), "BOB", "EFHB1", 1);

            // EFHU1B has its hold flag off and EFHU1C has quantity 0, so only EFHU1 is sent. Its
            // OrderPrice is overwritten with the market price, 2550.
            EQSIPFundHoldScrip objSent = Assert.Single(lstSent);
            Assert.Equal(2550, lstScrips[0].OrderPrice);
            Assert.Equal(("EFHU1", 102.0, "1", "1,2", "10.0.0.7", "BOBEQ0001", "EFHB1"),
                (objSent.ClientId, objSent.Amount, objSent.ProductId, objSent.Periodicity, objSent.ManagerVersion, objSent.MerchantId, objSent.BatchId));
            Assert.Equal("Server=127.0.0.1;DataBase=odin;Uid=odinmgr;Pwd=", objSent.ODINDBConn);
            Assert.StartsWith("EPI", objSent.PGTransactionRefNo);

            // The pg request row stores 102.00 as a HOLD in status P, along with the periodicities
            // and the manager IP.
            DataRow drRequest = TestDb.Table(strPG, "SELECT * FROM tbl_PGBankRequest WHERE sTxnRefNo = @p0", objSent.PGTransactionRefNo).Rows[0];
            Assert.Equal(("EFHU1", 102.00m, "HOLD", "P", "1,2", "127.0.0.1"),
                ((string)drRequest["sClientId"], (decimal)drRequest["nAmount"], (string)drRequest["sTransactionType"], (string)drRequest["sRequestStatus"],
                 (string)drRequest["sPeriodicityIds"], (string)drRequest["sManagerIP"]));
            Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(strPG, "SELECT COUNT(*) FROM tbl_PGBankRequest WHERE sClientId IN ('EFHU1B', 'EFHU1C')")));
            DataRow drBOB = TestDb.Table(strPG, "SELECT * FROM tbl_PGBOBRequestResponse WHERE sTxnRefNo = @p0", objSent.PGTransactionRefNo).Rows[0];
            // The BOB response row holds request type 2 and the blocked amount in hundredths:
            // 102.00 x 100 = 10200.
            Assert.Equal((2, 10200m, "EFHB1"), (Convert.ToInt32(drBOB["nRequestType"]), (decimal)drBOB["nBlockedAmt"], (string)drBOB["sBatchId"]));

            byte[] arrData = Receive(PGConfigManager.PG_BOB_WRITE_QUEUEPATH, true);
            // The message is 120 bytes of fixed fields: type 10, client 20, group 20, amount 20,
            // reference 20, account 20 and status 10. The amount 10200 is zero-padded to 16
            // digits.
            Assert.Equal(120, arrData.Length);
            Assert.Equal(new[] { "FUNDHOLD", "EFHU1", "EFHG", "0000000000010200", objSent.PGTransactionRefNo, "ACCEFHU1", "P" },
                new[] { Text(arrData, 0, 10), Text(arrData, 10, 20), Text(arrData, 30, 20), Text(arrData, 50, 20), Text(arrData, 70, 20), Text(arrData, 90, 20), Text(arrData, 110, 10) });
            // A short second receive proves that exactly one message was queued for the three
            // orders.
            Assert.Null(Receive(PGConfigManager.PG_BOB_WRITE_QUEUEPATH, true, 0.5));
        }

        [Fact]
        public void ProcessFundHoldRequests_SendsNothingForARejectedOrderOrWithoutLinkManagerProductOrPeriodicity()
        {
            // With the BOB link marked down nothing is sent, and the finally block marks the link
            // up again.
            TestDb.Execute(strPG, "UPDATE tbl_PGBankConnectionStatus SET bStatus = 0, sErrorDesc = 'Link down' WHERE sBankId = 'BOB'");
            try
            {
                Assert.Empty(EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.1", new List<EQSIPScrip> { Scrip("EFHU6", 100, 100, 1) }, Misc("1"), "BOB", "EFHB6", 0));
            }
            finally
            {
                TestDb.Execute(strPG, "UPDATE tbl_PGBankConnectionStatus SET bStatus = 1, sErrorDesc = '' WHERE sBankId = 'BOB'");
            }
            Assert.Empty(EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.9", new List<EQSIPScrip> { Scrip("EFHU6", 100, 100, 1, true, "127.0.0.9") }, Misc("1"), "BOB", "EFHB6", 0));
            Assert.Empty(EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.1", new List<EQSIPScrip> { Scrip("EFHU6", 100, 100, 1) }, Misc("0"), "BOB", "EFHB6", 0));
            // An order the run rejected.
            EQSIPScrip objRejected = Scrip("EFHU6", 100, 100, 1);
            objRejected.IsValidationFailed = true;
            Assert.Empty(EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.1", new List<EQSIPScrip> { objRejected }, Misc("1"), "BOB", "EFHB6", 0));
            // A manager version without limit periodicities.
            TestDb.Execute(strODIN, "UPDATE tbl_ManagerVersion SET sManagerVersion = '10.0.0.6'");
            try
            {
                Assert.Empty(EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.1", new List<EQSIPScrip> { Scrip("EFHU6", 100, 100, 1) }, Misc("1"), "BOB", "EFHB6", 0));
            }
            finally
            {
                TestDb.Execute(strODIN, "UPDATE tbl_ManagerVersion SET sManagerVersion = '10.0.0.7'");
            }
            // None of these runs left a request row, so each refusal happens before anything is
            // written.
            Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(strPG, "SELECT COUNT(*) FROM tbl_PGBankRequest WHERE sClientId = 'EFHU6'")));
        }

        [Fact]
        public void ProcessFundHoldResponses_AllocatesDepositsAndMailsTheFailures()
        {
            // A fresh folder for the failure CSV on every run, removed in the finally block.
            string strFolder = Path.Combine(Path.GetTempPath(), "adminbl-tests", "efh-" + Guid.NewGuid().ToString("N"));
            string strQueue = PGConfigManager.PG_MSMQ_PATH;
            int nPort = GenericConfigManager.SMTP_SERVER_PORT;
            EmptyQueue(strDepositQueue);
            // Deposits go to the private queue and mail goes to MailCapture's port. Both original
            // settings are saved above and restored in the finally block.
            PGConfigManager.PG_MSMQ_PATH = strDepositQueue;
            try
            {
                // Price type 0 values orders at OrderPrice. EFHU2 gives 2550 x 4 / 100 = 102.00,
                // EFHU3 gives 1000 x 3 / 100 = 30.00, and EFHU4 gives 500 x 2 / 100 = 10.00. EFHU4
                // is sent separately, so its hold is allocated under product 8.
                List<EQSIPFundHoldScrip> lstSent = EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.1", new List<EQSIPScrip> { Scrip("EFHU2", 2550, 0, 4), Scrip("EFHU3", 1000, 0, 3) }, Misc("1"), "BOB", "EFHB2", 0);
                lstSent.AddRange(EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.1", new List<EQSIPScrip> { Scrip("EFHU4", 500, 0, 2) }, Misc("8"), "BOB", "EFHB2", 0));
                Assert.Equal(3, lstSent.Count);
                Dictionary<string, string> dictRef = lstSent.ToDictionary(x => x.ClientId, x => x.PGTransactionRefNo);
                // EFHU2 and EFHU4 are approved and EFHU3 is refused, which decides what is
                // allocated and what is reported.
                BankAnswers(dictRef["EFHU2"], "000", "Success");
                BankAnswers(dictRef["EFHU3"], "051", "Insufficient funds");
                BankAnswers(dictRef["EFHU4"], "000", "Success");

                string strTemplate = EQSIPFundHoldReqRes.GetFundHoldEmailContentFromTemplate(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "AutoFundHoldMail.html"));
                Assert.Contains("%%=MESSAGE=%%", strTemplate);
                string strMail;
                using (MailCapture objMail = new MailCapture())
                {
                    GenericConfigManager.SMTP_SERVER_PORT = objMail.Port;
                    // The call handles every sent hold and empties the list it was given.
                    Assert.True(EQSIPFundHoldReqRes.ProcessFundHoldResponses(lstSent, strFolder, "ops-efh@adminbl.test", strTemplate));
                    strMail = objMail.Mail;
                }
                Assert.Empty(lstSent);

                // Product 1: allocation, one limit deposit per periodicity in pg and the manager's database, one message each to the OMS.
                Assert.Equal(10200m, TestDb.Scalar(strPG, "SELECT nAmount FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = @p0 AND nProductId = 1", dictRef["EFHU2"]));
                Assert.Equal("1:10200,2:10200", TestDb.Scalar(strPG, "SELECT GROUP_CONCAT(nPeriodicity, ':', nCashCollateral ORDER BY nPeriodicity) FROM tbl_PGFundPeriodicityMapping WHERE sTxnRefNo = @p0", dictRef["EFHU2"]));
                Assert.Equal(2L, Convert.ToInt64(TestDb.Scalar(strODIN, "SELECT COUNT(*) FROM tbl_PGFundPeriodicityMapping WHERE sTxnRefNo = @p0", dictRef["EFHU2"])));
                foreach (long nPeriodicity in new long[] { 1, 2 })
                {
                    // There is one 148-byte deposit per periodicity, read in raw mode. It holds
                    // the client at offset 74, an Int32 amount at 106, an Int64 periodicity at
                    // 110, the reference at 118 and the status flag Y at 138.
                    byte[] arrDeposit = Receive(strDepositQueue, false);
                    Assert.Equal(148, arrDeposit.Length);
                    Assert.Equal(("EFHU2", 10200, nPeriodicity, dictRef["EFHU2"], "Y"),
                        (Text(arrDeposit, 74, 16), BitConverter.ToInt32(arrDeposit, 106), BitConverter.ToInt64(arrDeposit, 110), Text(arrDeposit, 118, 20), Text(arrDeposit, 138, 10)));
                }
                // Product 8 and the refused hold add no deposit, so the queue is empty after the
                // two deposits.
                Assert.Null(Receive(strDepositQueue, false, 0.5));
                // Product 8: the allocation alone, in pg and the manager's database. The refused hold: nothing allocated.
                Assert.Equal(1000m, TestDb.Scalar(strPG, "SELECT nAmount FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = @p0 AND nProductId = 8", dictRef["EFHU4"]));
                Assert.Equal(1000m, TestDb.Scalar(strODIN, "SELECT nAmount FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = @p0 AND nProductId = 8", dictRef["EFHU4"]));
                Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(strPG, "SELECT COUNT(*) FROM tbl_PGFundPeriodicityMapping WHERE sTxnRefNo = @p0", dictRef["EFHU4"])));
                Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(strPG, "SELECT COUNT(*) FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = @p0", dictRef["EFHU3"])));
                // Each request ends with status S or F and a cRequestFlag, which is null for the
                // product 1 hold and Y for the other two. IFNULL shows the null as -.
                Assert.Equal("EFHU2:S-,EFHU3:FY,EFHU4:SY", TestDb.Scalar(strPG, "SELECT GROUP_CONCAT(sClientId, ':', sRequestStatus, IFNULL(cRequestFlag, '-') ORDER BY sClientId) FROM tbl_PGBankRequest WHERE sTxnRefNo IN (@p0, @p1, @p2)",
                    dictRef["EFHU2"], dictRef["EFHU3"], dictRef["EFHU4"]));
                // The batch rows keep 1 for each success, and 0 together with the bank's
                // description for the refusal.
                Assert.Equal("EFHU2:1:,EFHU3:0:Insufficient funds,EFHU4:1:", TestDb.Scalar(strPG, "SELECT GROUP_CONCAT(sUserId, ':', nStatus, ':', sFailureReason ORDER BY sUserId) FROM tbl_PGAutoFundHoldRequests WHERE sBatchId = 'EFHB2'"));

                // One CSV file is written per run, with one row per failure: EFHU3, valued at
                // 30.00, with the bank's reason.
                string[] arrCsv = File.ReadAllLines(Directory.GetFiles(strFolder, "AutoFundHold_*.csv").Single());
                Assert.Equal("Row No,User Id,Scrip Name,Amount,Transaction Date,Reason for Failure", arrCsv[0]);
                Assert.StartsWith("1,EFHU3,SYMEFHU3,30.00,", arrCsv[1]);
                Assert.EndsWith(",Insufficient funds", arrCsv[1]);
                Assert.Equal(2, arrCsv.Length);

                Assert.Contains("ops-efh@adminbl.test", strMail);
                Assert.Contains("Subject: Auto Fund Hold Failure Report generated on", strMail);
                Assert.Contains("AutoFundHold_", strMail);
                // The mail body is quoted-printable, so soft line breaks and =3D are undone before
                // the text is searched.
                string strBody = strMail.Replace("=\r\n", "").Replace("=3D", "=");
                Assert.Contains("The auto fund hold run has finished", strBody);
                Assert.Contains("<b>Records Count</b>", strBody);
            }
            finally
            {
                PGConfigManager.PG_MSMQ_PATH = strQueue;
                GenericConfigManager.SMTP_SERVER_PORT = nPort;
                if (Directory.Exists(strFolder))
                    Directory.Delete(strFolder, true);
            }
        }

        [Fact]
        public void ProcessFundHoldResponses_RollsBackWhenTheManagerRefusesTheLimit()
        {
            string strQueue = PGConfigManager.PG_MSMQ_PATH;
            Dictionary<string, string> dictSSO = GenericConfigManager.MANAGER_VERSION_10XPLUS_SSO_LIST;
            EmptyQueue(strDepositQueue);
            PGConfigManager.PG_MSMQ_PATH = strDepositQueue;
            // The manager (10.0.0.7) answers the limit update itself: its version in the SSO list.
            GenericConfigManager.MANAGER_VERSION_10XPLUS_SSO_LIST = new Dictionary<string, string> { { "10.0.0.7", "10.0.0.7" } };
            try
            {
                // 2000 x 5 / 100 = 100.00, held under product 1.
                List<EQSIPFundHoldScrip> lstSent = EQSIPFundHoldReqRes.ProcessFundHoldRequests("127.0.0.1", new List<EQSIPScrip> { Scrip("EFHU5", 2000, 0, 5) }, Misc("1"), "BOB", "EFHB5", 0);
                string strRef = lstSent.Single().PGTransactionRefNo;
                BankAnswers(strRef, "000", "Success");

                // The manager reads the deposit (no status flag: it decides) and refuses the limit.
                Task<byte[]> taskManager = Task.Run(() =>
                {
                    byte[] arrDeposit = Receive(strDepositQueue, false);
                    TestDb.Execute(strPG, "UPDATE tbl_PGFundPeriodicityMapping SET nStatus = 0, sErrorDesc = 'Limit refused' WHERE sTxnRefNo = @p0", Text(arrDeposit, 118, 20));
                    return arrDeposit;
                });
                // An empty mail address and template are accepted, and the call still returns
                // true.
                Assert.True(EQSIPFundHoldReqRes.ProcessFundHoldResponses(lstSent, Path.GetTempPath(), "", ""));

                Assert.Equal("", Text(taskManager.Result, 138, 10));
                // After the refusal nothing stays allocated or mapped in either database. The
                // request ends as F with flag N, and the failure reason recorded is the manager's,
                // not the bank's.
                Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(strPG, "SELECT COUNT(*) FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = @p0", strRef)));
                Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(strPG, "SELECT COUNT(*) FROM tbl_PGFundPeriodicityMapping WHERE sTxnRefNo = @p0", strRef)));
                Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar(strODIN, "SELECT COUNT(*) FROM tbl_PGFundPeriodicityMapping WHERE sTxnRefNo = @p0", strRef)));
                Assert.Equal("FN", TestDb.Scalar(strPG, "SELECT CONCAT(sRequestStatus, cRequestFlag) FROM tbl_PGBankRequest WHERE sTxnRefNo = @p0", strRef));
                Assert.Equal("Limit refused", TestDb.Scalar(strPG, "SELECT sFailureReason FROM tbl_PGAutoFundHoldRequests WHERE sTxnRefNo = @p0", strRef));
            }
            finally
            {
                PGConfigManager.PG_MSMQ_PATH = strQueue;
                GenericConfigManager.MANAGER_VERSION_10XPLUS_SSO_LIST = dictSSO;
            }
        }

        /// <summary>Takes one mail over SMTP on a port of its own and gives its text.</summary>
        private sealed class MailCapture : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port, which the Port property reads back.
            /// </summary>
            private readonly TcpListener objListener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Task<string> taskMail;

            public MailCapture()
            {
                objListener.Start();
                // Starts serving one client in the background as soon as the object is built, so
                // the port is ready before the SMTP setting points at it.
                taskMail = Task.Run(() => Serve());
            }

            public int Port => ((IPEndPoint)objListener.LocalEndpoint).Port;

            /// <summary>
            /// Waits up to 10 seconds for the session to end, and gives an empty string if no mail
            /// arrived.
            /// </summary>
            public string Mail => taskMail.Wait(10000) ? taskMail.Result : "";

            /// <summary>
            /// Acts as a minimal SMTP server. It greets with 220, records every command line and
            /// answers 250, collects data after DATA until a line holding only a dot, and stops at
            /// QUIT.
            /// </summary>
            private string Serve()
            {
                using (TcpClient objClient = objListener.AcceptTcpClient())
                using (NetworkStream objStream = objClient.GetStream())
                {
                    StreamReader objReader = new StreamReader(objStream, Encoding.ASCII);
                    StreamWriter objWriter = new StreamWriter(objStream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    StringBuilder sbMail = new StringBuilder();
                    bool bData = false;
                    objWriter.WriteLine("220 capture");
                    string strLine;
                    while ((strLine = objReader.ReadLine()) != null)
                    {
                        if (bData)
                        {
                            if (strLine == ".") { bData = false; objWriter.WriteLine("250 OK"); }
                            else sbMail.Append(strLine).Append("\r\n");
                        }
                        else if (strLine.StartsWith("DATA", StringComparison.OrdinalIgnoreCase)) { bData = true; objWriter.WriteLine("354 go on"); }
                        else if (strLine.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase)) { objWriter.WriteLine("221 bye"); break; }
                        else { sbMail.Append(strLine).Append("\r\n"); objWriter.WriteLine("250 OK"); }
                    }
                    return sbMail.ToString();
                }
            }

            public void Dispose()
            {
                // Stopping the listener frees the port.
                objListener.Stop();
            }
        }
    }
}
