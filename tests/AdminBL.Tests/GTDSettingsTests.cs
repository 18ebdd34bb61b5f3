/*
 * Saves the GTD config settings, checks that saving identical settings again is refused with code
 * 2, then changes one field, saves it and reads the stored row back.
 */
using System;
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class GTDSettingsTests
    {
        [Fact]
        public void GTDSettings_SaveRepeatAndGet()
        {
            GTDSettings objSettings = new GTDSettings
            {
                AutoStockHoldAllowed = "Y", AutoFundHoldAllowed = "N", AutoFundHoldDefaultProduct = "CNC",
                LogToEmailId = "gtd@example.com", HoldInitiationTime = new DateTime(2026, 12, 14, 9, 5, 0), EnteredBy = "admin"
            };
            GenericResponse saved = GTDSettings.SaveGTDConfigSettings(objSettings);
            Assert.True(saved.ResponseStatus);
            Assert.Equal("Record saved successfully", saved.Messages[0]);

            GenericResponse same = GTDSettings.SaveGTDConfigSettings(objSettings);
            Assert.Equal(2, same.ResponseCode);
            Assert.Equal("Record already exists", same.Messages[0]);

            objSettings.AutoFundHoldAllowed = "Y";
            Assert.True(GTDSettings.SaveGTDConfigSettings(objSettings).ResponseStatus);
            DataRow row = GTDSettings.GetGTDConfigSettings().Tables[0].Rows[0];
            Assert.Equal("Y", row["sAutoFundHoldAllowed"]);
            // The hold time comes back as HH:mm text with its date part dropped.
            Assert.Equal("09:05", row["sHoldInitiationTime"]);
        }
    }
}
