/*
 * Checks that EQSIPOrder packs the deposits added to it into one queue message, a fixed header
 * followed by one fixed-width record per deposit, and that SendDataToOMS returns false when the
 * queue host cannot be reached. The first test sends to a local private queue, reads the message
 * back and checks fields at fixed byte offsets. The second test runs the send inside a separate
 * AppDomain and passes the result back through that domain's data slots.
 */
using System;
using System.IO;
using System.Messaging;
using System.Text;
using LORVETRO.AdminBL;
using Xunit;

namespace AdminBL.Tests
{
    public class EQSIPOrderTests
    {
        /// <summary>
        /// Builds one deposit whose manager, client, group and order-type fields are fixed, so only
        /// the id, segment, symbol, quantity and price vary. UserRemarks takes the first 12
        /// characters of the transaction id, so a shorter id makes Substring throw.
        /// </summary>
        private static EQSIPtagDepositStruct Deposit(string strTransactionId, int nSegment, string strSymbol, int nQuantity, int nPrice)
        {
            return new EQSIPtagDepositStruct
            {
                ManagerId = "EQO-M1", MarketSegmentId = nSegment, Symbol = strSymbol, Series = "EQ", ProductType = 2, BuySell = "1", OrderType = "1",
                TotalQuantity = nQuantity, Price = nPrice, Validity = "1", COL = 1, UserRemarks = strTransactionId.Substring(0, 12), ParticipantCode = "",
                ClientId = "EQOC1", GroupId = "EQOG1", TransactionId = strTransactionId, cAccountCode = "", ErrorCode = "", cReserved = ""
            };
        }

        /// <summary>
        /// Reads a fixed-width ASCII field. TrimEnd drops the NUL padding, so a value shorter than
        /// its field compares equal to the plain string.
        /// </summary>
        private static string Text(byte[] arrData, int nOffset, int nLength)
        {
            return Encoding.ASCII.GetString(arrData, nOffset, nLength).TrimEnd('\0');
        }

        [Fact]
        public void SendDataToOMS_PutsHeaderAndRecordsOnTheQueue()
        {
            string strPath = @"localhost\private$\eqoorders";
            // The queue is created only when it is missing, so repeated runs reuse the same
            // private queue.
            if (!MessageQueue.Exists(strPath))
                MessageQueue.Create(strPath);
            EQSIPOrder objOrder = new EQSIPOrder(strPath, 13020);
            // The deposit with the larger transaction id is added first, which lets the asserts
            // show that the records are reordered before they are sent.
            objOrder.Add(Deposit("EQOS00000002_1", 8, "EQOSYM2", 25, 245000));
            objOrder.Add(Deposit("EQOS00000001_3", 1, "EQOSYM1", 10, 10100));

            objOrder.SendDataToOMS();

            // Receive blocks for up to 10 seconds and throws if no message arrives, which fails
            // the test.
            Message objMessage = new MessageQueue(strPath).Receive(TimeSpan.FromSeconds(10));
            MemoryStream ms = new MemoryStream();
            // Rewinds the body stream so the copy starts at its first byte.
            objMessage.BodyStream.Position = 0;
            objMessage.BodyStream.CopyTo(ms);
            byte[] arrData = ms.ToArray();

            // A 78-byte header plus one 201-byte record per deposit gives 78 + 402 = 480 bytes.
            // The Int16 checked at offset 70 equals this total.
            Assert.Equal(78 + 2 * 201, arrData.Length);
            Assert.Equal("EQO-M1", Text(arrData, 0, 50));
            Assert.Equal(13020, BitConverter.ToInt16(arrData, 57));
            Assert.Equal(480, BitConverter.ToInt16(arrData, 70));
            Assert.Equal(2, BitConverter.ToInt16(arrData, 76));
            // Only the low 32 bits of this header field are checked, and only against a broad
            // range, so the assert does not pin a value that differs between runs.
            Assert.InRange(BitConverter.ToInt64(arrData, 50) & 0xFFFFFFFF, 1400000000, 2000000000);
            // Records follow in transaction id order.
            int n = 78;
            // Offsets are relative to n: segment at 0, symbol at 4 (13 bytes), series at 17,
            // product type at 20, quantity at 28, price at 32, client id at 79 and transaction id
            // at 111 (50 bytes).
            Assert.Equal(1, BitConverter.ToInt32(arrData, n));
            Assert.Equal("EQOSYM1", Text(arrData, n + 4, 13));
            Assert.Equal("EQ", Text(arrData, n + 17, 3));
            Assert.Equal(2, BitConverter.ToInt32(arrData, n + 20));
            Assert.Equal(1, BitConverter.ToInt16(arrData, n + 24));
            Assert.Equal(10, BitConverter.ToInt32(arrData, n + 28));
            Assert.Equal(10100, BitConverter.ToInt32(arrData, n + 32));
            Assert.Equal(1, BitConverter.ToInt16(arrData, n + 36));
            Assert.Equal("EQOC1", Text(arrData, n + 79, 16));
            Assert.Equal("EQOS00000001_3", Text(arrData, n + 111, 50));
            // Steps 201 bytes to the second record, which holds the segment-8 deposit.
            n += 201;
            Assert.Equal(8, BitConverter.ToInt32(arrData, n));
            Assert.Equal(245000, BitConverter.ToInt32(arrData, n + 32));
            Assert.Equal("EQOS00000002_1", Text(arrData, n + 111, 50));
        }

        [Fact]
        public void SendDataToOMS_SaysWhenTheQueueDidNotTakeTheBatch()
        {
            // A queue on a host that cannot be reached, sent from a domain of its own: a failed
            // connection closes every queue connection of its domain.
            AppDomain objDomain = AppDomain.CreateDomain("eqo-unreachable", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack takes a static method with no arguments, so the result comes back
                // through SetData and GetData instead of a return value.
                objDomain.DoCallBack(SendToUnreachableQueue);
                Assert.Equal(false, objDomain.GetData("bSent"));
            }
            finally
            {
                // Unloading in finally removes the extra domain even when the call or the assert
                // throws.
                AppDomain.Unload(objDomain);
            }
        }

        private static void SendToUnreachableQueue()
        {
            // A host under the reserved .invalid name never resolves, so the send cannot reach the
            // queue.
            EQSIPOrder objOrder = new EQSIPOrder(@"eqo-nohost.invalid\private$\eqoorders", 13020);
            objOrder.Add(Deposit("EQOS00000003_1", 1, "EQOSYM1", 10, 10100));
            AppDomain.CurrentDomain.SetData("bSent", objOrder.SendDataToOMS());
        }
    }
}
