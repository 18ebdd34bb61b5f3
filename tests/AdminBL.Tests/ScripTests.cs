/*
 * Tests Scrip's lookup and status queries against the host scrip master in the Odin database and a
 * few OC tables. Scrips seeds one equity and four SCTNIF index contracts, and each contract
 * differs in one respect. 910003 has already expired, 910004 is a future, and 910005 cannot be
 * traded. A lookup's row count therefore shows which filters it applies. Expiry and ExpiryText
 * express the same day as the stored number and as the shown text, so assertions can compare both
 * forms.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class ScripTests
    {
        private static readonly string strOdin = GenericConfigManager.ODIN_CONN_STRING;
        private static readonly string strOC = GenericConfigManager.OCPROFILEDB_CONN_STRING;

        /// <summary>An expiry in the host's form: seconds since 1 Jan 1980, days from today at 14:30.</summary>
        internal static int Expiry(int nDays)
        {
            // 52200 seconds is 14.5 hours, which gives the 14:30 in the summary. For ten days
            // ahead, the value is the whole days since 1980 times 86400 plus 52200.
            return (int)(DateTime.Today.AddDays(nDays) - new DateTime(1980, 1, 1)).TotalSeconds + 52200;
        }

        internal static string ExpiryText(int nDays)
        {
            // Invariant culture keeps the month abbreviation in English, and ToUpper makes it
            // capitals: two-digit day, three-letter month and four-digit year with no separators.
            return DateTime.Today.AddDays(nDays).ToString("ddMMMyyyy", System.Globalization.CultureInfo.InvariantCulture).ToUpper();
        }

        /// <summary>A contract of the host's scrip master (mapped segment id).</summary>
        internal static void AddScrip(int nSeg, int nToken, string strSymbol, string strInst, int nExpiry = 0, double dStrike = -1,
            string strOpt = "", string strSeries = "", string strISIN = null, int nAsset = 0, int nTradeable = 1)
        {
            // TestDb binds the arguments by position as @p0 to @p10, so their order must follow
            // the column list.
            TestDb.Execute(strOdin, "INSERT INTO tbl_ScripMaster (nMarketSegmentId, nToken, sSymbol, sSeries, sInstrumentName, nExpiryDate, nStrikePrice, sOptionType, sISINCode, nAssetToken, nTradeable) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                nSeg, nToken, strSymbol, strSeries, strInst, nExpiry, dStrike, strOpt, strISIN, nAsset, nTradeable);
        }

        /// <summary>
        /// Static, so the seed rows are inserted only once for all facts of this class in a
        /// process.
        /// </summary>
        private static bool bScrips;

        private static void Scrips()
        {
            if (bScrips) return;
            // The flag is set before seeding, so any later call returns at once.
            bScrips = true;
            AddScrip(1, 910001, "SCTREL", "EQUITIES", strSeries: "EQ", strISIN: "INE0SCT00001");
            // These extra columns are what the equity lookup later reads as CompanyName, FIIFLAG,
            // SPOS, PreOpen and GlobalScrip.
            TestDb.Execute(strOdin, "UPDATE tbl_ScripMaster SET sSecurityDesc = 'SCT Refineries Ltd', nFIIFlag = 1, sGlobalNormalFlag = '1', nSPOS = 12, nSPOSType = 12 WHERE nToken = 910001");
            AddScrip(2, 910002, "SCTNIF", "OPTIDX", Expiry(10), 22000, "CE", nAsset: 910000);
            AddScrip(2, 910003, "SCTNIF", "OPTIDX", Expiry(-1), 22000, "CE", nAsset: 910000);
            AddScrip(2, 910004, "SCTNIF", "FUTIDX", Expiry(10), -1, "XX", nAsset: 910000);
            AddScrip(2, 910005, "SCTNIF", "FUTIDX", Expiry(40), -1, "XX", nAsset: 910000, nTradeable: 0);
        }

        [Fact]
        public void Lookups_ReturnTheMatchingScrips()
        {
            Scrips();
            Scrip search = new Scrip { MarketSegmentId = 2, Symbol = "SCTNIF" };
            Collection<Scrip> found = Scrip.GetLookupFromDb(strOdin, search);
            // Three of the four SCTNIF contracts come back; the expired 910003 is left out. The
            // lookup also resets the search object itself, setting ExpiryDate to "0" and TokenNo
            // to 0.
            Assert.Equal(3, found.Count);
            Assert.Equal("0", search.ExpiryDate);
            Assert.Equal(0, search.TokenNo);
            Scrip option = found.Single(s => s.TokenNo == 910002);
            Assert.Equal(ExpiryText(10), option.ExpiryDate);
            Assert.Equal("SCTNIF " + ExpiryText(10) + " 22000 CE", option.SecurityDesc);
            Assert.Equal("NSE", option.ExchangeName);
            Scrip future = found.Single(s => s.TokenNo == 910004);
            // A future's stored "XX" option type and -1 strike come back as empty strings.
            Assert.Equal("", future.OptionType);
            Assert.Equal("", future.StrikePrice);

            // The bulk order lookup returns one contract fewer than the plain lookup for the same
            // search.
            Assert.Equal(2, Scrip.GetLookupFromDbForBulkOrder(strOdin, new Scrip { MarketSegmentId = 2, Symbol = "SCTNIF" }).Count);

            // The search text "Refineries" is found through the description set in Scrips, not
            // through the symbol SCTREL.
            Scrip equity = Scrip.GetLookupFromDb(strOdin, new Scrip { MarketSegmentId = 1, Symbol = "Refineries" }, 0, 1).Single();
            Assert.Equal("INE0SCT00001", equity.ISIN);
            Assert.Equal(1, equity.FIIFLAG);
            Assert.Equal("12", equity.SPOS);
            Assert.Equal("1", equity.PreOpen);
            Assert.Equal(1, equity.GlobalScrip);
            Assert.Equal("SCT Refineries Ltd", equity.CompanyName);

            Assert.Equal("SCTREL", Scrip.GetEQSIPLookupFromDb(strOdin, new Scrip { MarketSegmentId = 1, Symbol = "SCTREL" }).Rows[0]["sSymbol"]);
            DataTable group = Scrip.GetLookupGroupWiseFromDb(strOdin, new Scrip { MarketSegmentId = 1, InstrumentName = "EQUITIES" });
            Assert.Contains(group.Rows.Cast<DataRow>(), r => (string)r["sSymbol"] == "SCTREL");
        }

        [Fact]
        public void LookupType5_ClearsTheExpiryOfDerivativesAndReadsTheExtraColumns()
        {
            Scrips();
            // The lookup type is a shared static, so the finally block puts back "1" for the other
            // facts.
            GenericConfigManager.DEFAULT_PROFILE_LOOKREQ_TYPE = "5";
            try
            {
                Scrip search = new Scrip { MarketSegmentId = 2, Symbol = "SCTNIF", ExpiryDate = ExpiryText(10) };
                Collection<Scrip> found = Scrip.GetLookupFromDb(strOdin, search);
                Assert.Equal("0", search.ExpiryDate);
                // With type 5, the expired 910003 is also returned, giving all four. The expiry
                // given in the search is still cleared to "0".
                Assert.Equal(4, found.Count);
                // ExpDate keeps the raw seconds value, so it is compared with Expiry(-1).
                Assert.Equal(Expiry(-1), found.Single(s => s.TokenNo == 910003).ExpDate);
            }
            finally
            {
                GenericConfigManager.DEFAULT_PROFILE_LOOKREQ_TYPE = "1";
            }
        }

        [Fact]
        public void ContractSecurityAndStatusFlags()
        {
            Scrips();
            // Passing the text "NULL" for expiry and strike returns 3 SCTNIF rows. A full key
            // finds the single option, and a strike of 23000 finds nothing.
            Assert.Equal(3, Scrip.GetContractInfoData(strOdin, "2", "SCTNIF", "NULL", "", "NULL", "").Tables[0].Rows.Count);
            Assert.Single(Scrip.GetContractInfoData(strOdin, "2", "SCTNIF", ExpiryText(10), "OPTIDX", "22000", "CE").Tables[0].Rows);
            Assert.Empty(Scrip.GetContractInfoData(strOdin, "2", "SCTNIF", ExpiryText(10), "OPTIDX", "23000", "CE").Tables[0].Rows);
            Assert.Equal("SCTNIF", Scrip.GetSecurityInfoData(strOdin, 2, 910002).Tables[0].Rows[0]["sSymbol"]);

            TestDb.Execute(strOdin, "INSERT INTO tbl_ODINBannedSecurity (nMarketSegmentId, nToken) VALUES (2, 910004)");
            // After 910004 is inserted into the banned table its status is 1, while the unbanned
            // 910002 stays 0.
            Assert.Equal(1, Scrip.GetBannedScripStatus(strOdin, 2, 910004));
            Assert.Equal(0, Scrip.GetBannedScripStatus(strOdin, 2, 910002));

            TestDb.Execute(strOC, "INSERT INTO tbl_OCScripSPOS (nMarketSegmentId, nToken, nTokenSPOS, nSPOSFlag, nPOSFlag) VALUES (1, 910001, 1, 12, 12), (512, 910009, 1, 0, 0)");
            // Token 910001, with both flags at 12, gives 3. Segment 512 with flags 0 gives 1, and
            // a token with no row gives 0.
            Assert.Equal(3, Scrip.GetMCXSXSPOSStatus(strOC, 1, 910001));
            Assert.Equal(1, Scrip.GetMCXSXSPOSStatus(strOC, 512, 910009));
            Assert.Equal(0, Scrip.GetMCXSXSPOSStatus(strOC, 512, 910008));
            // The result joins the SPOS value and the pre-open value with '|'. When the OC
            // connection is passed in place of Odin, the pre-open half reads 0.
            Assert.Equal("12|1", Scrip.GetMSXSPOS_PREOPENStatus("910001", "1", strOdin, strOC));
            Assert.Equal("12|0", Scrip.GetMSXSPOS_PREOPENStatus("910001", "1", strOC, strOC));

            Assert.Contains(Scrip.GetScripSymbolsForFutAndOptions(strOdin, "2").Tables[0].Rows.Cast<DataRow>(), r => (string)r["sSymbol"] == "SCTNIF");
            // The SCTNIF contracts carry three different expiries, and 2 of them are listed.
            Assert.Equal(2, Scrip.GetScripExpDateForFutAndOptions(strOdin, "2", "SCTNIF").Tables[0].Rows.Count);
            // A connection to a database that does not exist gives a DataSet with no tables, not
            // an exception.
            Assert.Empty(Scrip.GetScripExpDateForFutAndOptions("Server=127.0.0.1;Database=nodb;Uid=adminbl;Pwd=adminbl", "2", "SCTNIF").Tables);
        }
    }
}
