/*
 * Runs one offer through add, partial save and delete, reading the offer list after each step to
 * see what the store holds.
 */
using System.Data;
using System.Linq;
using AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class AppsOffersTests
    {
        private static DataRow Offer(int nId)
        {
            // SingleOrDefault gives null once the offer is deleted, and the test uses that to
            // prove the row is gone.
            return AppsOffers.GetOfferDetails().ResponseDataset.Tables[0].Rows.Cast<DataRow>().SingleOrDefault(r => System.Convert.ToInt32(r["nOfferId"]) == nId);
        }

        [Fact]
        public void Offers_AddSaveAndDelete()
        {
            GenericResponse added = AppsOffers.AddNewOffer("AO Festive", "img/ao.png", "http://127.0.0.1/ao", 2, 1);
            Assert.True(added.ResponseStatus);
            int nId = System.Convert.ToInt32(added.ResponseDataset.Tables[0].Rows[0]["nOfferId"]);
            Assert.Equal("AO Festive", Offer(nId)["sOfferName"]);

            // Only the listed attributes are saved: sImgSrc keeps the value from AddNewOffer, and
            // &amp; is stored as a plain ampersand.
            string strXml = "<Offers><Offer nOfferId=\"" + nId + "\" sOfferName=\"AO Monsoon &amp; More\" nStatus=\"0\"/></Offers>";
            Assert.Equal(1, System.Convert.ToInt32(AppsOffers.SaveOfferDetails("Offers", "Offer", strXml).ResponseDataset.Tables[0].Rows[0]["nUpdated"]));
            DataRow saved = Offer(nId);
            Assert.Equal("AO Monsoon & More", saved["sOfferName"]);
            Assert.Equal(0, System.Convert.ToInt32(saved["nStatus"]));
            Assert.Equal("img/ao.png", saved["sImgSrc"]);

            Assert.Equal(1, System.Convert.ToInt32(AppsOffers.DeleteOffer(nId).ResponseDataset.Tables[0].Rows[0]["nDeleted"]));
            Assert.Null(Offer(nId));
            // A second delete of the same id reports nDeleted 0 rather than failing.
            Assert.Equal(0, System.Convert.ToInt32(AppsOffers.DeleteOffer(nId).ResponseDataset.Tables[0].Rows[0]["nDeleted"]));
        }
    }
}
