/*
 * Seeds two recommendations under one master id, plus one live order and one history order. Then
 * checks how Recommendation reads the chain of recommendations, picks the live or history order
 * table from a string, and labels execution per recommendation.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class RecommendationTests
    {
        private static readonly string strConn = GenericConfigManager.WEBADMIN_CONN_STRING;

        [Fact]
        public void Recommendation_HistoryOrdersAndExecution()
        {
            TestDb.Execute(strConn, "INSERT INTO tbl_MURecoMaster (sRecoId, sMasterRecoId, sScripName, sBuySell, nPrice, nQuantity, dtCreatedOn) VALUES " +
                "('RCT1', 'RCTM', 'ABC', 'B', 100, 10, '2026-01-01 10:00'), ('RCT2', 'RCTM', 'ABC', 'B', 105, 10, '2026-01-01 11:00')");
            TestDb.Execute(strConn, "INSERT INTO tbl_MURecoOrders (sRecoId, sClientId, nQuantity, nTradedQty, sOrderStatus) VALUES ('RCT2', 'RCTC1', 10, 4, 'PARTIAL')");
            TestDb.Execute(strConn, "INSERT INTO tbl_MURecoOrdersHistory (sRecoId, sClientId, nQuantity, nTradedQty, sOrderStatus) VALUES ('RCT1', 'RCTC1', 5, 5, 'TRADED')");

            // Asking for RCT2 returns both recommendations of its master RCTM, with the
            // earlier-created RCT1 first.
            DataTable history = Recommendation.GetRecoHistory("RCT2", strConn).ResponseDataset.Tables[0];
            Assert.Equal(new[] { "RCT1", "RCT2" }, history.Rows.Cast<DataRow>().Select(r => (string)r["sRecoId"]));

            // The third argument chooses the table: RECO reads live orders and RECOHISTORY reads
            // the history. So RCT2 appears only in the first and RCT1 only in the second.
            GenericResponse live = Recommendation.GetOrdersHistory("RCT2", strConn, "RECO");
            Assert.True(live.ResponseStatus);
            Assert.Equal("PARTIAL", live.ResponseDataset.Tables[0].Rows.Cast<DataRow>().Single()["sOrderStatus"]);
            Assert.Empty(Recommendation.GetOrdersHistory("RCT2", strConn, "RECOHISTORY").ResponseDataset.Tables[0].Rows);
            Assert.Single(Recommendation.GetOrdersHistory("RCT1", strConn, "RECOHISTORY").ResponseDataset.Tables[0].Rows);

            DataTable partial = Recommendation.GetRecoPartialData(strConn, "RCTM").Tables[0];
            // RCT1's history order traded 5 of 5 and reads FULL; RCT2's live order traded 4 of 10
            // and reads PARTIAL.
            Assert.Equal(new[] { "FULL", "PARTIAL" }, partial.Rows.Cast<DataRow>().Select(r => (string)r["sExecution"]));
        }
    }
}
