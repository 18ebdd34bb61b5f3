-- The broker's EDIS configuration per DP id (EDISBrokerConfig.cs).
CREATE TABLE tbl_EDISBrokerConfig (
  sDPId VARCHAR(20) NOT NULL PRIMARY KEY,
  sBrokerName VARCHAR(100) NULL,
  sBrokerId VARCHAR(20) NULL,
  sManagerId VARCHAR(20) NULL,
  sDepository VARCHAR(10) NULL,
  sSuccessURL VARCHAR(500) NULL,
  sFailureURL VARCHAR(500) NULL,
  sCmbpID VARCHAR(20) NULL,
  sActive VARCHAR(5) NULL,
  sTradingMemberID VARCHAR(20) NULL,
  sEncryptionkey VARCHAR(200) NULL,
  sTradingMemberIDBSE VARCHAR(20) NULL,
  sTradingMemberIDMSE VARCHAR(20) NULL,
  sPreferredExchange VARCHAR(10) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Adds or updates the configuration of the DP id: '0' saved, '1' no DP id given.
CREATE PROCEDURE stp_AddUpdateEDISBrokerConfig(IN p_sBrokerName VARCHAR(100), IN p_sBrokerId VARCHAR(20), IN p_sManagerId VARCHAR(20),
  IN p_sDepository VARCHAR(10), IN p_sDPId VARCHAR(20), IN p_sSuccessURL VARCHAR(500), IN p_sFailureURL VARCHAR(500),
  IN p_sCmbpID VARCHAR(20), IN p_sActive VARCHAR(5), IN p_sTradingMemberID VARCHAR(20), IN p_sEncryptionkey VARCHAR(200),
  IN p_sTradingMemberIDBSE VARCHAR(20), IN p_sTradingMemberIDMSE VARCHAR(20), IN p_sPreferredExchange VARCHAR(10))
BEGIN
  IF IFNULL(TRIM(p_sDPId), '') = '' THEN
    SELECT '1' AS sResult;
  ELSE
    INSERT INTO tbl_EDISBrokerConfig (sDPId, sBrokerName, sBrokerId, sManagerId, sDepository, sSuccessURL, sFailureURL, sCmbpID, sActive,
      sTradingMemberID, sEncryptionkey, sTradingMemberIDBSE, sTradingMemberIDMSE, sPreferredExchange)
    VALUES (TRIM(p_sDPId), p_sBrokerName, p_sBrokerId, p_sManagerId, p_sDepository, p_sSuccessURL, p_sFailureURL, p_sCmbpID, p_sActive,
      p_sTradingMemberID, p_sEncryptionkey, p_sTradingMemberIDBSE, p_sTradingMemberIDMSE, p_sPreferredExchange)
    ON DUPLICATE KEY UPDATE sBrokerName = p_sBrokerName, sBrokerId = p_sBrokerId, sManagerId = p_sManagerId, sDepository = p_sDepository,
      sSuccessURL = p_sSuccessURL, sFailureURL = p_sFailureURL, sCmbpID = p_sCmbpID, sActive = p_sActive,
      sTradingMemberID = p_sTradingMemberID, sEncryptionkey = p_sEncryptionkey, sTradingMemberIDBSE = p_sTradingMemberIDBSE,
      sTradingMemberIDMSE = p_sTradingMemberIDMSE, sPreferredExchange = p_sPreferredExchange, dtModifiedOn = NOW();
    SELECT '0' AS sResult;
  END IF;
END //

DELIMITER ;
