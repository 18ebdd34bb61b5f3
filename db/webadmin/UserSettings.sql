-- The admin password and session policy: one row (UserSettings).
CREATE TABLE tbl_WAUserSettings (
  nId INT NOT NULL PRIMARY KEY,
  nMaxDaysAllowedForPasswordExpiry INT NOT NULL,
  nDaysForPwdExpiryWarning INT NOT NULL,
  nMaxFailedAttemptAllowed INT NOT NULL,
  nNoOfLastPasswordsNotAllowToSet INT NOT NULL,
  nUserKeepAliveTime INT NOT NULL,
  sEnteredBy VARCHAR(50) NOT NULL,
  dtEnteredOn DATETIME NOT NULL DEFAULT NOW()
);

INSERT INTO tbl_WAUserSettings VALUES (1, 90, 7, 3, 3, 20, 'system', NOW());

DELIMITER //
CREATE PROCEDURE stp_GetUserSettings()
BEGIN
  SELECT nMaxDaysAllowedForPasswordExpiry, nDaysForPwdExpiryWarning, nMaxFailedAttemptAllowed,
         nNoOfLastPasswordsNotAllowToSet, nUserKeepAliveTime, sEnteredBy, dtEnteredOn
  FROM tbl_WAUserSettings WHERE nId = 1;
END //

-- Saves the policy (1 row); a save that does not say who entered it changes nothing (0 rows).
CREATE PROCEDURE stp_SetUserSettings(IN p_nMaxDaysPwdExpiry INT, IN p_nDaysPwdExpiryWarning INT, IN p_nMaxFailedAttempts INT,
  IN p_nLastPwdsBlocked INT, IN p_nKeepAliveTime INT, IN p_sEnteredBy VARCHAR(50))
BEGIN
  UPDATE tbl_WAUserSettings
  SET nMaxDaysAllowedForPasswordExpiry = p_nMaxDaysPwdExpiry, nDaysForPwdExpiryWarning = p_nDaysPwdExpiryWarning,
      nMaxFailedAttemptAllowed = p_nMaxFailedAttempts, nNoOfLastPasswordsNotAllowToSet = p_nLastPwdsBlocked,
      nUserKeepAliveTime = p_nKeepAliveTime, sEnteredBy = p_sEnteredBy, dtEnteredOn = NOW()
  WHERE nId = 1 AND IFNULL(p_sEnteredBy, '') <> '';
END //
DELIMITER ;
