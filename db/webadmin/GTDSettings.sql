-- Good-till-date hold settings: one row of settings (GTDSettings.cs).
CREATE TABLE tbl_WAGTDSettings (
  nId INT NOT NULL PRIMARY KEY DEFAULT 1,
  sAutoStockHoldAllowed VARCHAR(5) NULL,
  sAutoFundHoldAllowed VARCHAR(5) NULL,
  sAutoFundHoldDefaultProduct VARCHAR(20) NULL,
  sLogToEmailId VARCHAR(500) NULL,
  dtHoldInitiationTime DATETIME NULL,
  sEnteredBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

CREATE PROCEDURE stp_WAGetGTDSettingDetails()
BEGIN
  SELECT sAutoStockHoldAllowed, sAutoFundHoldAllowed, sAutoFundHoldDefaultProduct, sLogToEmailId,
    dtHoldInitiationTime, DATE_FORMAT(dtHoldInitiationTime, '%H:%i') AS sHoldInitiationTime, sEnteredBy, dtModifiedOn
  FROM tbl_WAGTDSettings;
END //

-- Returns '0' saved, '2' the same settings are saved already.
CREATE PROCEDURE stp_WASaveGTDConfigSettings(IN p_sAutoStockHold VARCHAR(5), IN p_sAutoFundHold VARCHAR(5),
  IN p_sAutoFundHoldDefaultProduct VARCHAR(20), IN p_sLogToEmailId VARCHAR(500), IN p_dtHoldInitiationTime DATETIME,
  IN p_sEnteredBy VARCHAR(50))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAGTDSettings WHERE sAutoStockHoldAllowed <=> p_sAutoStockHold AND sAutoFundHoldAllowed <=> p_sAutoFundHold
      AND sAutoFundHoldDefaultProduct <=> p_sAutoFundHoldDefaultProduct AND sLogToEmailId <=> p_sLogToEmailId
      AND dtHoldInitiationTime <=> p_dtHoldInitiationTime) THEN
    SELECT '2' AS sResult;
  ELSE
    INSERT INTO tbl_WAGTDSettings (nId, sAutoStockHoldAllowed, sAutoFundHoldAllowed, sAutoFundHoldDefaultProduct, sLogToEmailId,
      dtHoldInitiationTime, sEnteredBy)
    VALUES (1, p_sAutoStockHold, p_sAutoFundHold, p_sAutoFundHoldDefaultProduct, p_sLogToEmailId, p_dtHoldInitiationTime, p_sEnteredBy)
    ON DUPLICATE KEY UPDATE sAutoStockHoldAllowed = p_sAutoStockHold, sAutoFundHoldAllowed = p_sAutoFundHold,
      sAutoFundHoldDefaultProduct = p_sAutoFundHoldDefaultProduct, sLogToEmailId = p_sLogToEmailId,
      dtHoldInitiationTime = p_dtHoldInitiationTime, sEnteredBy = p_sEnteredBy, dtModifiedOn = NOW();
    SELECT '0' AS sResult;
  END IF;
END //

DELIMITER ;
