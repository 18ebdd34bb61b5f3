-- Collateral hold quantity limits per symbol, the equity scrip list they are checked against,
-- the product that gets the collateral benefit (CollateralSettingsUpload.cs).
CREATE TABLE tbl_CollateralHoldlimit (
  sSymbol VARCHAR(50) NOT NULL PRIMARY KEY,
  sISINCode VARCHAR(20) NULL,
  nClientCollateral BIGINT NOT NULL,
  nMemberCollateral BIGINT NOT NULL,
  sLastUpdatedBy VARCHAR(50) NULL,
  dtLastUpdatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_BulkCollateralHoldquantity (
  sTransactionId VARCHAR(100) NOT NULL,
  sSymbol VARCHAR(50) NULL,
  nClientCollateral INT NULL,
  nMemberCollateral INT NULL,
  nLastUpdatedBy VARCHAR(50) NULL
);

CREATE TABLE tbl_CollateralHoldErrorLog (
  nRowId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sTransactionId VARCHAR(100) NOT NULL,
  sEnteredBy VARCHAR(50) NULL,
  sSymbol VARCHAR(50) NULL,
  sErrorMessage VARCHAR(200) NOT NULL
);

-- The equity scrips (symbol and ISIN) a collateral limit may be set for.
CREATE TABLE tbl_BulkEQScripDetails (
  sSymbol VARCHAR(50) NOT NULL,
  sISINCode VARCHAR(20) NULL
);

CREATE TABLE tbl_CollateralProduct (
  nProductId INT NOT NULL PRIMARY KEY,
  sProductName VARCHAR(50) NOT NULL,
  nIsDefault TINYINT NOT NULL DEFAULT 0
);

INSERT INTO tbl_CollateralProduct (nProductId, sProductName, nIsDefault) VALUES
  (1, 'Delivery', 1), (2, 'Intraday', 0), (3, 'Margin', 0);

DELIMITER //

-- Saves the transaction's staged rows whose symbol is in the equity scrip list (added or
-- updated, with the list's ISIN), logs the others, and empties the transaction's staging rows.
CREATE PROCEDURE stp_UploadBulkCollateralHoldquantity(IN p_sTransactionId VARCHAR(100), IN p_sUserId VARCHAR(50))
BEGIN
  INSERT INTO tbl_CollateralHoldErrorLog (sTransactionId, sEnteredBy, sSymbol, sErrorMessage)
  SELECT p_sTransactionId, p_sUserId, b.sSymbol, 'Symbol not found in the equity scrip list'
  FROM tbl_BulkCollateralHoldquantity b
  WHERE b.sTransactionId = p_sTransactionId AND NOT EXISTS (SELECT 1 FROM tbl_BulkEQScripDetails e WHERE e.sSymbol = b.sSymbol);

  INSERT INTO tbl_CollateralHoldlimit (sSymbol, sISINCode, nClientCollateral, nMemberCollateral, sLastUpdatedBy)
  SELECT b.sSymbol, (SELECT MAX(e.sISINCode) FROM tbl_BulkEQScripDetails e WHERE e.sSymbol = b.sSymbol),
    b.nClientCollateral, b.nMemberCollateral, p_sUserId
  FROM tbl_BulkCollateralHoldquantity b
  WHERE b.sTransactionId = p_sTransactionId AND EXISTS (SELECT 1 FROM tbl_BulkEQScripDetails e WHERE e.sSymbol = b.sSymbol)
  ON DUPLICATE KEY UPDATE sISINCode = VALUES(sISINCode), nClientCollateral = VALUES(nClientCollateral),
    nMemberCollateral = VALUES(nMemberCollateral), sLastUpdatedBy = VALUES(sLastUpdatedBy), dtLastUpdatedOn = NOW();

  DELETE FROM tbl_BulkCollateralHoldquantity WHERE sTransactionId = p_sTransactionId;
END //

-- The transaction's error count, then its errors as "symbol|message".
CREATE PROCEDURE stp_GetCollateralHoldErrorLogs(IN p_sTransactionId VARCHAR(100), IN p_sEnteredBy VARCHAR(50))
BEGIN
  SELECT COUNT(*) AS ErrorRecords FROM tbl_CollateralHoldErrorLog
  WHERE sTransactionId = p_sTransactionId AND (IFNULL(p_sEnteredBy, '') = '' OR sEnteredBy = p_sEnteredBy);
  SELECT CONCAT(IFNULL(sSymbol, ''), '|', sErrorMessage) AS ErrorMessage FROM tbl_CollateralHoldErrorLog
  WHERE sTransactionId = p_sTransactionId AND (IFNULL(p_sEnteredBy, '') = '' OR sEnteredBy = p_sEnteredBy) ORDER BY nRowId;
END //

-- Makes the product the default for the collateral benefit; an unknown product is an error.
CREATE PROCEDURE stp_UpdateCollateralProductBenefit(IN p_sProductId VARCHAR(20))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tbl_CollateralProduct WHERE nProductId = p_sProductId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Unknown product';
  END IF;
  UPDATE tbl_CollateralProduct SET nIsDefault = IF(nProductId = p_sProductId, 1, 0);
  SELECT nProductId, sProductName, nIsDefault FROM tbl_CollateralProduct WHERE nIsDefault = 1;
END //

-- Action 1 add, 2 edit, 3 delete. Returns the result code (1 done, 0 refused) and the message.
CREATE PROCEDURE stp_Update_Delete_CollateralHoldlimit(IN p_sSymbol VARCHAR(50), IN p_nClientLimit BIGINT, IN p_nMemberLimit BIGINT,
  IN p_sISINCode VARCHAR(20), IN p_sLoginUserId VARCHAR(50), IN p_nAction INT)
BEGIN
  DECLARE v_bExists INT DEFAULT (SELECT COUNT(*) FROM tbl_CollateralHoldlimit WHERE sSymbol = p_sSymbol);
  IF p_nAction = 1 AND v_bExists > 0 THEN
    SELECT 0 AS nResult, 'Collateral limit for the symbol already exists' AS sMessage;
  ELSEIF p_nAction <> 1 AND v_bExists = 0 THEN
    SELECT 0 AS nResult, 'Collateral limit for the symbol not found' AS sMessage;
  ELSEIF p_nAction = 1 THEN
    INSERT INTO tbl_CollateralHoldlimit (sSymbol, sISINCode, nClientCollateral, nMemberCollateral, sLastUpdatedBy)
    VALUES (p_sSymbol, p_sISINCode, p_nClientLimit, p_nMemberLimit, p_sLoginUserId);
    SELECT 1 AS nResult, 'Collateral limit added successfully' AS sMessage;
  ELSEIF p_nAction = 2 THEN
    UPDATE tbl_CollateralHoldlimit SET sISINCode = p_sISINCode, nClientCollateral = p_nClientLimit, nMemberCollateral = p_nMemberLimit,
      sLastUpdatedBy = p_sLoginUserId, dtLastUpdatedOn = NOW() WHERE sSymbol = p_sSymbol;
    SELECT 1 AS nResult, 'Collateral limit updated successfully' AS sMessage;
  ELSE
    DELETE FROM tbl_CollateralHoldlimit WHERE sSymbol = p_sSymbol;
    SELECT 1 AS nResult, 'Collateral limit deleted successfully' AS sMessage;
  END IF;
END //

CREATE PROCEDURE stp_GetCollateralHoldlimitDetails()
BEGIN
  SELECT sSymbol, sISINCode, nClientCollateral, nMemberCollateral, sLastUpdatedBy, dtLastUpdatedOn
  FROM tbl_CollateralHoldlimit ORDER BY sSymbol;
END //

CREATE PROCEDURE stp_GetCollateralProduct()
BEGIN
  SELECT nProductId, sProductName, nIsDefault FROM tbl_CollateralProduct ORDER BY nProductId;
END //

CREATE PROCEDURE stp_DelBulkEQScripDtls()
BEGIN
  DELETE FROM tbl_BulkEQScripDetails;
END //

DELIMITER ;
