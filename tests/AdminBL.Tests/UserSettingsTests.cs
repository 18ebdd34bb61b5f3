/*
 * Saves user password and session settings with SetUseSettings, reads them back through
 * GetUseSettings to confirm what was stored, then blanks sEnteredBy and expects the next save to
 * fail.
 */
using System.Data;
using LORVETRO.AdminBL;
using LORVETRO.GenericBL;
using Xunit;

namespace AdminBL.Tests
{
    public class UserSettingsTests
    {
        [Fact]
        public void SetUseSettings_SavesWithSuccessTextOrFailsWithoutEnteredBy()
        {
            UserSettings settings = new UserSettings(GenericConfigManager.WEBADMIN_CONN_STRING)
            {
                nMaxDaysAllowedForPasswordExpiry = 60, nDaysForPwdExpiryWarning = 5, nMaxFailedAttemptAllowed = 4,
                nNoOfLastPasswordsNotAllowToSet = 2, nUserKeepAliveTime = 15, sEnteredBy = "US_ADMIN"
            };
            GenericResponse saved = settings.SetUseSettings();
            Assert.True(saved.ResponseStatus);
            Assert.Equal("PWD Prefer Success", saved.Messages[0]);
            // The read-back takes the first row of the first table, so the settings are expected
            // to come back as one row.
            DataRow row = settings.GetUseSettings().ResponseDataset.Tables[0].Rows[0];
            Assert.Equal(60, System.Convert.ToInt32(row["nMaxDaysAllowedForPasswordExpiry"]));
            Assert.Equal("US_ADMIN", row["sEnteredBy"]);

            // Only sEnteredBy changes here, so the failure is tied to the empty value.
            settings.sEnteredBy = "";
            GenericResponse failed = settings.SetUseSettings();
            Assert.False(failed.ResponseStatus);
            Assert.Equal("PWD Prefer Error", failed.Messages[0]);
        }
    }
}
