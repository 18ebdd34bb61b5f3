/*
 * Checks that PGHoldDeposit turns one deposit record into a fixed-width binary message on a
 * private queue, with the layout chosen by the code given to the constructor. SendOne builds the
 * same record each time, sends it and reads one message back with Receive from the statically
 * imported EQSIPFundHoldReqResTests. The test then reads fields at fixed offsets: code 13000 gives
 * 150 bytes, 13015 gives 326 bytes, and any other code throws and queues nothing.
 */
using System;
using LORVETRO.AdminBL;
using Xunit;
using static AdminBL.Tests.EQSIPFundHoldReqResTests;

namespace AdminBL.Tests
{
    public class PGHoldDepositTests
    {
        /// <summary>
        /// The sender and the receiver share this private queue, so a message left by an earlier
        /// run would be read first; the test therefore empties it before sending.
        /// </summary>
        private const string strPath = @"localhost\private$\pghdeposits";

        private static byte[] SendOne(short nCode, string strVersion)
        {
            PGHoldDeposit objDeposit = new PGHoldDeposit(strPath, nCode);
            objDeposit.Add(new tagDepositStructHold
            {
                DealerId = "PGHU1", GroupId = "PGHG ", CashCollateral = 5000, Periodicity = 3, ManagerId = "PGHMGR", TransactionId = "PGHTXN1",
                RequestStatusFlag = "Y", ManagerVersion = strVersion, OperationCode = 2, CashDeposit = 11, NotionalDeposit = 12, MiscDeposit = 13,
                ManualCollateral = 14, Reserved = "PGHRES"
            });
            objDeposit.SendDataToOMS();
            // The third Receive argument is larger only for the two codes expected to queue a
            // message; other codes get a short wait because nothing should arrive.
            return Receive(strPath, true, nCode == 13000 || nCode == 13015 ? 10 : 0.5);
        }

        [Fact]
        public void SendDataToOMS_WritesTheHoldAndCollateralLayouts()
        {
            EmptyQueue(strPath);
            byte[] arrHold = SendOne(13000, "10.0.0.7");
            // Hold layout: manager id is 50 bytes from 0 and the code is an Int16 at 57. Dealer
            // and group are 16 bytes each from 76 and 92, and the group's trailing space is gone
            // on read-back. Collateral is an Int32 at 108, periodicity an Int64 at 112,
            // transaction id 20 bytes at 120, and the flag 10 bytes at 140, ending at 150.
            Assert.Equal((150, "PGHMGR", (short)13000, "PGHU1", "PGHG", 5000, 3L, "PGHTXN1", "Y"),
                (arrHold.Length, Text(arrHold, 0, 50), BitConverter.ToInt16(arrHold, 57), Text(arrHold, 76, 16), Text(arrHold, 92, 16),
                 BitConverter.ToInt32(arrHold, 108), BitConverter.ToInt64(arrHold, 112), Text(arrHold, 120, 20), Text(arrHold, 140, 10)));

            byte[] arrCollateral = SendOne(13015, "10.0.0.5");
            // Collateral layout: operation code is an Int16 at 108, then six Int32 values run from
            // 110 to 130 (collateral, cash, notional, misc, manual, periodicity). Transaction id
            // is 50 bytes at 138, reserved 128 bytes at 188, and the flag 10 bytes at 316, giving
            // 326; periodicity takes four bytes here, not eight.
            Assert.Equal((326, (short)13015, (short)2, 5000, 11, 12, 13, 14, 3, "PGHTXN1", "PGHRES", "Y"),
                (arrCollateral.Length, BitConverter.ToInt16(arrCollateral, 57), BitConverter.ToInt16(arrCollateral, 108), BitConverter.ToInt32(arrCollateral, 110),
                 BitConverter.ToInt32(arrCollateral, 114), BitConverter.ToInt32(arrCollateral, 118), BitConverter.ToInt32(arrCollateral, 122),
                 BitConverter.ToInt32(arrCollateral, 126), BitConverter.ToInt32(arrCollateral, 130), Text(arrCollateral, 138, 50),
                 Text(arrCollateral, 188, 128), Text(arrCollateral, 316, 10)));

            // Another message code has no layout: nothing is queued, and the send fails.
            Assert.ThrowsAny<Exception>(() => SendOne(13001, "10.0.0.5"));
            // Null shows that the failed send left the queue empty.
            Assert.Null(Receive(strPath, true, 0.5));
        }
    }
}
