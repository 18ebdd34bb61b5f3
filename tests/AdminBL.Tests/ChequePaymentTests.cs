/*
 * Checks ChequePayment, which records cheque payments and their fund withdrawal and allocation
 * requests in the PG database, and for ODIN users in the ODIN database as well. The object's
 * public fields carry all the request data, so each call reads whatever the fields hold at that
 * moment. Payment fills these fields for one client, bank and cheque, and Count checks the rows
 * stored per transaction reference. Dates are passed as day/month/year strings.
 */
using System;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ChequePaymentTests
    {
        private static readonly string strPG = GenericConfigManager.PG_CONN_STRING;
        private static readonly string strODIN = GenericConfigManager.ODIN_CONN_STRING;

        private static ChequePayment Payment(string strRef, string strChequeNo, string strChequeDate = "10/12/2026")
        {
            return new ChequePayment(strPG, strODIN)
            {
                nFromProductCode = 1, nToProductCode = 1, nProductCode = 1, sUserId = "CPU01", sTxnRefNo = strRef,
                sAccountNo = "ACC-CP-1", sChequeNo = strChequeNo, dChequeAmt = 2500.5, dtChequeDate = strChequeDate,
                sBankId = "CPB01", sDrawnBank = "Drawn Bank", sPayTo = "Client CPU01", sMICRCode = "400002001",
                sEnteredBy = "admin", sGroupId = "CPG", sTransactionFlag = "PG"
            };
        }

        /// <summary>
        /// Counts the rows in one table whose sTxnRefNo matches; the reference is sent as a
        /// parameter, while the table name is joined into the SQL.
        /// </summary>
        internal static long Count(string strConn, string strTable, string strRef)
        {
            return Convert.ToInt64(TestDb.Scalar(strConn, "SELECT COUNT(*) FROM " + strTable + " WHERE sTxnRefNo = @p0", strRef));
        }

        [Fact]
        public void InsertCheckPaymentDetails_OdinUser_WritesPgAndOdin()
        {
            ChequePayment payment = Payment("CP-REF-01", "CPQ001");
            payment.nToProductCode = 2;
            // With true the call also writes to ODIN, and the nToProductCode of 2 set just above
            // must be recorded in both databases.
            GenericResponse response = payment.InsertCheckPaymentDetails(true);
            Assert.True(response.ResponseStatus);
            Assert.Equal("Cheque Payment details inserted successfully for User - CPU01", response.Messages[0]);
            foreach (string strTable in new[] { "tbl_PGFundWithdrawalRequest", "tbl_PGFundAllocationRequest", "tbl_PGChequePaymentDetails" })
                Assert.Equal(1, Count(strPG, strTable, "CP-REF-01"));
            Assert.Equal(1, Count(strODIN, "tbl_PGFundWithdrawalRequest", "CP-REF-01"));
            Assert.Equal(1, Count(strODIN, "tbl_PGFundAllocationRequest", "CP-REF-01"));
            // The withdrawal goes from product 1 to product 2, in both databases.
            foreach (string strConn in new[] { strPG, strODIN })
                Assert.Equal(2, Convert.ToInt32(TestDb.Scalar(strConn, "SELECT nToProductId FROM tbl_PGFundWithdrawalRequest WHERE sTxnRefNo = @p0", "CP-REF-01")));

            // With false only the PG tables are written, so ODIN has no allocation for this
            // reference.
            Assert.True(Payment("CP-REF-02", "CPQ002").InsertCheckPaymentDetails(false).ResponseStatus);
            Assert.Equal(1, Count(strPG, "tbl_PGChequePaymentDetails", "CP-REF-02"));
            Assert.Equal(0, Count(strODIN, "tbl_PGFundAllocationRequest", "CP-REF-02"));
        }

        [Fact]
        public void InsertCheckPaymentDetails_ChequeRecordFails_RollsBackBoth()
        {
            // 31/02 is no date: the cheque record, the last step, fails after the fund requests ran.
            GenericResponse response = Payment("CP-REF-03", "CPQ003", "31/02/2026").InsertCheckPaymentDetails(true);
            Assert.False(response.ResponseStatus);
            Assert.Equal("Error occured, while inserting Cheque Payment details", response.Messages[0]);
            // Neither database keeps any fund rows, so when the cheque step fails the requests
            // already made are undone in PG and ODIN alike.
            foreach (string strConn in new[] { strPG, strODIN })
            {
                Assert.Equal(0, Count(strConn, "tbl_PGFundWithdrawalRequest", "CP-REF-03"));
                Assert.Equal(0, Count(strConn, "tbl_PGFundAllocationRequest", "CP-REF-03"));
            }
            Assert.Equal(0, Count(strPG, "tbl_PGChequePaymentDetails", "CP-REF-03"));
        }

        [Fact]
        public void InsertCheckPaymentDetails1_SavesThenReportsChequeEnteredTwice()
        {
            GenericResponse saved = Payment("CP-REF-04", "CPQ004").InsertCheckPaymentDetails1();
            Assert.True(saved.ResponseStatus);
            Assert.Equal("Record saved successfully", saved.Messages[0]);

            // A second reference with the same cheque number fails with code 1 and writes no
            // cheque row.
            GenericResponse twice = Payment("CP-REF-05", "CPQ004").InsertCheckPaymentDetails1();
            Assert.False(twice.ResponseStatus);
            Assert.Equal(1, twice.ResponseCode);
            Assert.Equal("Cheque Exists", twice.Messages[0]);
            Assert.Equal(0, Count(strPG, "tbl_PGChequePaymentDetails", "CP-REF-05"));
        }

        [Fact]
        public void FundRequests_PgAndOdin_OnePerReference()
        {
            // The empty cheque number shows that fund requests don't need one; each request writes
            // one row per reference, and repeating a request fails.
            ChequePayment payment = Payment("CP-REF-06", "");
            Assert.True(payment.InsertFundWithdrawlRequest().ResponseStatus);
            Assert.True(payment.InsertFundAllocationRequest().ResponseStatus);
            Assert.True(payment.InsertODINFundWithdrawlRequest().ResponseStatus);
            GenericResponse odinAllocation = payment.InsertODINFundAllocationRequest();
            // The ODIN allocation reports ResponseCode 1 on success.
            Assert.Equal(1, odinAllocation.ResponseCode);
            Assert.Equal("Record saved successfully", odinAllocation.Messages[0]);
            Assert.Equal(1, Count(strODIN, "tbl_PGFundAllocationRequest", "CP-REF-06"));

            GenericResponse again = payment.InsertFundWithdrawlRequest();
            Assert.False(again.ResponseStatus);
            Assert.Equal("Cheque Add Error", again.Messages[0]);
            Assert.False(payment.InsertODINFundAllocationRequest().ResponseStatus);
        }

        [Fact]
        public void LookupsAndReport()
        {
            ChequePayment payment = Payment("CP-REF-07", "CPQ007");
            // With nValue set, two GetUniqueID calls in a row return ids one apart.
            payment.nValue = 71;
            long nFirst = Convert.ToInt64(payment.GetUniqueID().ResponseDataset.Tables[0].Rows[0]["nUniqueId"]);
            Assert.Equal(nFirst + 1, Convert.ToInt64(payment.GetUniqueID().ResponseDataset.Tables[0].Rows[0]["nUniqueId"]));

            // Maps CPU01 to client CPC01, so GetClientUserDetails can find it by sUserId.
            TestDb.Execute(strPG, "INSERT INTO tbl_PGUserDetails (sUserId, sClientId, sGroupId) VALUES (@p0, @p1, @p2)", "CPU01", "CPC01", "CPG");
            Assert.Equal("CPC01", payment.GetClientUserDetails().ResponseDataset.Tables[0].Rows[0]["sClientId"]);

            // CPB01 is active and CPB02 closed, giving one bank of each status.
            TestDb.Execute(strPG, "INSERT INTO tbl_PGBankMaster (sBankId, sBankName, nStatus) VALUES (@p0, 'CP Bank', 1), (@p1, 'CP Closed Bank', 0)", "CPB01", "CPB02");
            // With sBankId set, only that active bank is returned. With sBankId empty, every
            // active bank is listed and CPB02, with nStatus 0, is left out.
            Assert.Single(payment.GetActiveBankDetails().ResponseDataset.Tables[0].Rows);
            payment.sBankId = "";
            DataRowCollection banks = payment.GetActiveBankDetails().ResponseDataset.Tables[0].Rows;
            Assert.DoesNotContain(banks.Cast<DataRow>(), r => (string)r["sBankId"] == "CPB02");

            payment.sOption = "A";
            // Option A leaves product 4 out of the product master.
            Assert.DoesNotContain(payment.GetPGProductMaster().ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => (int)r["nProductId"] == 4);

            payment.sBankId = "CPB01";
            Assert.True(payment.InsertCheckPaymentDetails(false).ResponseStatus);
            // Option C with a from and to date runs the report over cheque dates; the amount
            // 2500.5 reads back as decimal 2500.50.
            payment.sOption = "C";
            payment.dtFromDate = "01/12/2026";
            payment.dtToDate = "31/12/2026";
            DataTable report = payment.GenerateChequePaymentReport().ResponseDataset.Tables[0];
            Assert.Contains(report.Rows.Cast<DataRow>(), r => (string)r["sChequeNo"] == "CPQ007" && (decimal)r["nChequeAmt"] == 2500.50m);
            // Moving the from-date to the day after the cheque date drops the cheque from the
            // report, so the range is compared against the cheque date.
            payment.dtFromDate = "11/12/2026";
            Assert.DoesNotContain(payment.GenerateChequePaymentReport().ResponseDataset.Tables[0].Rows.Cast<DataRow>(), r => (string)r["sChequeNo"] == "CPQ007");
        }
    }
}
