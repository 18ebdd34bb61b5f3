/*
 * Tests MsgConfigSettings, which lists message products and their messages and saves message texts
 * from XML through UpdateMsgMaster. A save is all or nothing: an unknown code or a blank text
 * fails it and leaves earlier texts as they were. Saved texts are what MsgManager.GetMsgCodeValue
 * returns afterwards. For product 19 a save also renames market watch columns in the cache
 * service, and a cache failure still saves the text but reports a different message.
 */
using System.Data;
using System.Linq;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminBL.Tests
{
    public class MsgConfigSettingsTests
    {
        /// <summary>
        /// Each save uses a new instance carrying only the XML, so no state passes from one save to
        /// the next.
        /// </summary>
        private static GenericResponse Save(string strProduct, string strXml)
        {
            return new MsgConfigSettings { strXmlData = strXml }.UpdateMsgMaster(strProduct);
        }

        [Fact]
        public void MsgMaster_ListsProductsAndTheirMessages()
        {
            MsgConfigSettings objSettings = new MsgConfigSettings();
            // nProductId is read as int, while the nMsgCount aggregate below arrives as long.
            Assert.Contains(objSettings.GetProductMaster().Rows.Cast<DataRow>(), r => (int)r["nProductId"] == 19);
            DataRow drDetails = objSettings.GetProductDetails().Rows.Cast<DataRow>().Single(r => (int)r["nProductId"] == 19);
            Assert.Equal(6L, drDetails["nMsgCount"]);
            DataTable dtMessages = objSettings.GetMsgMaster("19");
            Assert.Equal(6, dtMessages.Rows.Count);
            Assert.Contains(dtMessages.Rows.Cast<DataRow>(), r => (string)r["sMsgCode"] == "SV_SYMBOL");
        }

        [Fact]
        public void UpdateMsgMaster_SavesTextsMsgManagerReads_OrNothing()
        {
            // Seeds MCS1 with an old text so the update has a row to replace.
            TestDb.Execute(GenericConfigManager.WEBADMIN_CONN_STRING, "INSERT INTO tbl_WAMsgMaster (nProductId, sMsgCode, sMsgText) VALUES (1, @p0, 'old')", "MCS1");
            // The &amp; entity is decoded during the save, so the stored text holds a plain
            // ampersand.
            GenericResponse saved = Save("1", "<MsgMaster><Msg sMsgCode=\"MCS1\" sMsgText=\"Orders &amp; trades saved\"/></MsgMaster>");
            Assert.True(saved.ResponseStatus);
            Assert.Equal("Record saved successfully", saved.Messages[0]);
            Assert.Equal("Orders & trades saved", MsgManager.GetMsgCodeValue("MCS1"));

            // One unknown code among known ones fails the whole save, and MCS1 keeps its earlier
            // text, as the final assertion confirms.
            GenericResponse unknown = Save("1", "<MsgMaster><Msg sMsgCode=\"MCS1\" sMsgText=\"new\"/><Msg sMsgCode=\"MCS-NONE\" sMsgText=\"x\"/></MsgMaster>");
            Assert.False(unknown.ResponseStatus);
            Assert.Equal("An error occurred, please try again", unknown.Messages[0]);
            // A text that is only a space is refused as well.
            Assert.False(Save("1", "<MsgMaster><Msg sMsgCode=\"MCS1\" sMsgText=\" \"/></MsgMaster>").ResponseStatus);
            Assert.Equal("Orders & trades saved", MsgManager.GetMsgCodeValue("MCS1"));
        }

        [Fact]
        public void UpdateMsgMaster_MarketWatch_RenamesColumnsInTheCache()
        {
            GenericResponse saved = Save("19", "<MsgMaster><Msg sMsgCode=\"SV_BID\" sMsgText=\"Best Bid\"/></MsgMaster>");
            Assert.True(saved.ResponseStatus);
            Assert.Equal("Record saved successfully", saved.Messages[0]);
            // The cache's column details for 5 now list SV_BID with the new display name.
            NodeResponse cached = RestClientHelper.CacheServiceGetAsync(ConfigManager.CACHE_SERVICE_URL + "WAColumnDetails/5").Result;
            Assert.Contains(((JArray)cached.data).Cast<JObject>(), c => (string)c["sColumnId"] == "SV_BID" && (string)c["sDisplayName"] == "Best Bid");

            string strUrl = ConfigManager.CACHE_SERVICE_URL;
            // Pointing the static cache URL at an unreachable path makes only the cache step fail.
            // The finally block restores the URL because other tests share it.
            ConfigManager.CACHE_SERVICE_URL = "http://127.0.0.1:8089/elsewhere/";
            try
            {
                GenericResponse unsynced = Save("19", "<MsgMaster><Msg sMsgCode=\"SV_ASK\" sMsgText=\"Best Ask\"/></MsgMaster>");
                Assert.True(unsynced.ResponseStatus);
                Assert.Equal("Record saved successfully but Redis update failed. Kindly try later", unsynced.Messages[0]);
            }
            finally
            {
                ConfigManager.CACHE_SERVICE_URL = strUrl;
            }
            // The database text was saved even though the cache update failed.
            Assert.Equal("Best Ask", MsgManager.GetMsgCodeValue("SV_ASK"));
        }
    }
}
