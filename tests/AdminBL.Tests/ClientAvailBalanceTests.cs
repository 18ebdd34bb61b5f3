/*
 * Checks that a client's available balance per product is worked out from fund allocation and
 * withdrawal requests filed in the payment gateway database. A helper files each request through a
 * cheque payment object and asserts that it was accepted. The test then reads balances for one
 * client and for all clients. Every read depends on rows written by the earlier calls, so the
 * requests must be filed first.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ClientAvailBalanceTests
    {
        private static readonly string strPG = GenericConfigManager.PG_CONN_STRING;

        /// <summary>
        /// Files one allocation or withdrawal of dAmount for client CAB01, from product nFrom to
        /// product nTo. A refused request fails the test at once, so it cannot quietly skew the
        /// balances read later.
        /// </summary>
        private static void Request(string strRef, double dAmount, int nFrom, int nTo, bool bAllocation)
        {
            ChequePayment payment = new ChequePayment(strPG, GenericConfigManager.ODIN_CONN_STRING)
            {
                nProductCode = nFrom, nFromProductCode = nFrom, nToProductCode = nTo, sUserId = "CAB01",
                dChequeAmt = dAmount, sTxnRefNo = strRef, sTransactionFlag = "PG", sEnteredBy = "admin", sGroupId = "CABG"
            };
            Assert.True((bAllocation ? payment.InsertFundAllocationRequest() : payment.InsertFundWithdrawlRequest()).ResponseStatus);
        }

        [Fact]
        public void Balances_FromAllocationsAndWithdrawals()
        {
            new ClientAvailBalance(strPG);
            Request("CAB-REF-1", 1000, 2, 2, true);
            Request("CAB-REF-2", 300, 2, 2, false);
            Request("CAB-REF-3", 200, 2, 3, false);

            // Product 2 has 1000 allocated and 300 + 200 = 500 withdrawn, because the withdrawal
            // from 2 to 3 still counts against product 2. That leaves 1000 - 500 = 500 available.
            DataRow client = ClientAvailBalance.GetClientAvBalance(2, "CAB01").ResponseDataset.Tables[0].Rows[0];
            Assert.Equal(1000m, client["nAllocatedAmount"]);
            Assert.Equal(500m, client["nWithdrawnAmount"]);
            Assert.Equal(500m, client["nAvailableBalance"]);
            // The 200 moved to product 3 shows up as product 3's available balance. A client with
            // no requests still gets a row holding 0, not an empty table.
            Assert.Equal(200m, ClientAvailBalance.GetClientAvBalance(3, "CAB01").ResponseDataset.Tables[0].Rows[0]["nAvailableBalance"]);
            Assert.Equal(0m, ClientAvailBalance.GetClientAvBalance(2, "CAB-NONE").ResponseDataset.Tables[0].Rows[0]["nAvailableBalance"]);

            GenericResponse all = ClientAvailBalance.GetAllClientAvBalance(2);
            Assert.True(all.ResponseStatus);
            DataRow row = all.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["sClientId"] == "CAB01");
            Assert.Equal(500m, row["nAvailableBalance"]);
        }
    }
}
