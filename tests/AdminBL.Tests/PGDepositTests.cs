/*
 * Tests PGDeposit, which collects deposit records and sends each one to a message queue as a fixed
 * binary layout chosen by manager version. Receive, EmptyQueue and Text come from
 * EQSIPFundHoldReqResTests, and each message read back is decoded at fixed offsets. Records are
 * keyed by periodicity: adding the same periodicity twice throws ArgumentException, and records
 * are sent in periodicity order regardless of the order they were added.
 */
using System;
using LORVETRO.AdminBL;
using Xunit;
using static AdminBL.Tests.EQSIPFundHoldReqResTests;

namespace AdminBL.Tests
{
    public class PGDepositTests
    {
        /// <summary>
        /// A private queue on the local machine, emptied at the start of the first test.
        /// </summary>
        private const string strPath = @"localhost\private$\pgddeposits";

        /// <summary>
        /// The group id carries surrounding spaces, and the decoded message holds "PGDG", so it is
        /// trimmed when sent. The transaction id ends in the periodicity: periodicity 2 gives
        /// "PGDTXN2".
        /// </summary>
        private static tagDepositStruct Deposit(long nPeriodicity, string strVersion)
        {
            return new tagDepositStruct
            {
                DealerId = "PGDU1", GroupId = " PGDG ", CashCollateral = 10200, Periodicity = nPeriodicity, ManagerId = "PGDMGR",
                TransactionId = "PGDTXN" + nPeriodicity, RequestStatusFlag = "Y", ManagerVersion = strVersion
            };
        }

        /// <summary>
        /// Sends a single periodicity-1 record for the given manager version and returns the first
        /// message read back.
        /// </summary>
        private static byte[] SendOne(string strVersion)
        {
            // The second argument reappears in each message as a two-byte value at offset 57.
            PGDeposit objDeposit = new PGDeposit(strPath, 13000);
            objDeposit.Add(Deposit(1, strVersion));
            objDeposit.SendDataToOMS();
            return Receive(strPath, false);
        }

        [Fact]
        public void SendDataToOMS_OneRecordPerPeriodicityInTheManagerVersionsLayout()
        {
            EmptyQueue(strPath);
            // 10.x-plus manager: 148 bytes, an 8-byte periodicity; records in periodicity order.
            PGDeposit objDeposit = new PGDeposit(strPath, 13000);
            objDeposit.Add(Deposit(2, "10.0.0.7"));
            objDeposit.Add(Deposit(1, "10.0.0.7"));
            Assert.Throws<ArgumentException>(() => objDeposit.Add(Deposit(1, "10.0.0.7")));
            objDeposit.SendDataToOMS();
            foreach (long nPeriodicity in new long[] { 1, 2 })
            {
                byte[] arrData = Receive(strPath, false);
                Assert.Equal(148, arrData.Length);
                // Expected 148-byte layout: manager id in 50 bytes at 0, 13000 at 57, dealer 16
                // bytes at 74, group 16 bytes at 90, collateral int at 106, periodicity long at
                // 110, transaction 20 bytes at 118, status 10 bytes at 138.
                Assert.Equal(("PGDMGR", (short)13000, "PGDU1", "PGDG", 10200, nPeriodicity, "PGDTXN" + nPeriodicity, "Y"),
                    (Text(arrData, 0, 50), BitConverter.ToInt16(arrData, 57), Text(arrData, 74, 16), Text(arrData, 90, 16), BitConverter.ToInt32(arrData, 106),
                     BitConverter.ToInt64(arrData, 110), Text(arrData, 118, 20), Text(arrData, 138, 10)));
            }

            // An older manager: 144 bytes, a 4-byte periodicity.
            byte[] arrOld = SendOne("10.0.0.5");
            // With a 4-byte periodicity, every field after it sits 4 bytes earlier: the
            // transaction at 114 and the status at 134.
            Assert.Equal((144, 1, "PGDTXN1", "Y"), (arrOld.Length, BitConverter.ToInt32(arrOld, 110), Text(arrOld, 114, 20), Text(arrOld, 134, 10)));

            // An integrated 10.x manager (also 10.x-plus): 150 bytes, fields from the dealer on 2 bytes later.
            byte[] arrIntegrated = SendOne("10.0.0.8");
            Assert.Equal((150, "PGDU1", 10200, 1L, "PGDTXN1", "Y"),
                (arrIntegrated.Length, Text(arrIntegrated, 76, 16), BitConverter.ToInt32(arrIntegrated, 108), BitConverter.ToInt64(arrIntegrated, 112),
                 Text(arrIntegrated, 120, 20), Text(arrIntegrated, 140, 10)));
            // Every send has been read, so Receive waits half a second and returns null.
            Assert.Null(Receive(strPath, false, 0.5));
        }

        [Fact]
        public void SendDataToOMS_QueueRefusesTheMessage_Throws()
        {
            // The broker takes no queue name longer than 255 bytes.
            PGDeposit objDeposit = new PGDeposit(@"localhost\private$\" + new string('q', 300), 13000);
            objDeposit.Add(Deposit(1, "10.0.0.7"));
            // Any exception type passes; SendDataToOMS must surface the queue's refusal rather
            // than swallow it.
            Assert.ThrowsAny<Exception>(() => objDeposit.SendDataToOMS());
        }
    }
}
