/*
 * Checks that BOBPGRequest writes each bank request to tbl_PGBOBRequestResponse in the PG database
 * and puts a fixed-width message on the write queue. The queue is emptied first, so the three
 * receives read exactly the three messages sent, in the order they were sent.
 */
using System;
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;
using static AdminBL.Tests.EQSIPFundHoldReqResTests;

namespace AdminBL.Tests
{
    public class BOBPGRequestTests
    {
        private static readonly string strPG = GenericConfigManager.PG_CONN_STRING;

        /// <summary>
        /// Cuts a 120-byte message into its seven fields: a 10-byte request name, five 20-byte
        /// fields (user, group, amount, reference, account) and a 10-byte flag.
        /// </summary>
        private static string[] Slots(byte[] arrData)
        {
            return new[] { Text(arrData, 0, 10), Text(arrData, 10, 20), Text(arrData, 30, 20), Text(arrData, 50, 20), Text(arrData, 70, 20), Text(arrData, 90, 20), Text(arrData, 110, 10) };
        }

        [Fact]
        public void SendDataToBOBAndUpdatedinDB_RecordsTheRequestAndQueuesIt()
        {
            string strPath = PGConfigManager.PG_BOB_WRITE_QUEUEPATH;
            EmptyQueue(strPath);
            BOBPGRequest objRequest = new BOBPGRequest();

            objRequest.SendDataToBOBAndUpdatedinDB("BOB", "BPRTXN01", "BPRU1", "BPRG", 1, "BPRACC1", 0, 0, false, "", "bpr", "BPRB1");
            objRequest.SendDataToBOBAndUpdatedinDB("BOB", "BPRTXN02", "BPRU1", "BPRG", 2, "BPRACC1", 1250.5, 0, false, "P", "bpr", "BPRB1");
            // This call repeats BPRTXN02, pads the group with spaces and marks the response
            // received; the group still reaches its slot as BPRG.
            objRequest.SendDataToBOBAndUpdatedinDB("BOB", "BPRTXN02", "BPRU1", " BPRG ", 3, "BPRACC1", 1250.5, 4000, true, "R", "bpr", "BPRB1");

            // Request types 1, 2 and 3 become BALINQ, FUNDHOLD and FUNDREL. The amount fills its
            // 16 characters with leading zeros, so 1250.5 becomes 00000000001250.5 and 0 becomes
            // sixteen zeros.
            Assert.Equal(new[] { "BALINQ", "BPRU1", "BPRG", "0000000000000000", "BPRTXN01", "BPRACC1", "" }, Slots(Receive(strPath, true)));
            Assert.Equal(new[] { "FUNDHOLD", "BPRU1", "BPRG", "00000000001250.5", "BPRTXN02", "BPRACC1", "P" }, Slots(Receive(strPath, true)));
            byte[] arrRelease = Receive(strPath, true);
            Assert.Equal(120, arrRelease.Length);
            Assert.Equal(new[] { "FUNDREL", "BPRU1", "BPRG", "00000000001250.5", "BPRTXN02", "BPRACC1", "R" }, Slots(arrRelease));

            DataRow drRow = TestDb.Table(strPG, "SELECT * FROM tbl_PGBOBRequestResponse WHERE sTxnRefNo = 'BPRTXN02'").Rows[0];
            // The row read back for BPRTXN02 carries the release call's values: type 3, balance
            // 4000 and the received flag.
            Assert.Equal((3, 1250.50m, 4000m, true, "BPRB1"),
                (Convert.ToInt32(drRow["nRequestType"]), (decimal)drRow["nBlockedAmt"], (decimal)drRow["nAvailBalance"], Convert.ToBoolean(drRow["bResponseRecd"]), (string)drRow["sBatchId"]));

            // An unknown request type: the row is written, nothing is queued, and the call fails.
            Assert.ThrowsAny<Exception>(() => objRequest.SendDataToBOBAndUpdatedinDB("BOB", "BPRTXN03", "BPRU1", "BPRG", 4, "BPRACC1", 10, 0, false, "P", "bpr", "BPRB1"));
            Assert.Equal(1L, Convert.ToInt64(TestDb.Scalar(strPG, "SELECT COUNT(*) FROM tbl_PGBOBRequestResponse WHERE sTxnRefNo = 'BPRTXN03'")));
            Assert.Null(Receive(strPath, true, 0.5));
        }
    }
}
