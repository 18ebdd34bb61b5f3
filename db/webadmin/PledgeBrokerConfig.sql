-- The broker's pledge configuration per DP id (PledgeBrokerConfig.cs).
CREATE TABLE tbl_WADPPledgeBrokerConfig (
  sDPId VARCHAR(20) NOT NULL PRIMARY KEY,
  sBrokerName VARCHAR(100) NULL,
  sBrokerId VARCHAR(20) NULL,
  sDepository VARCHAR(10) NULL,
  sClientId VARCHAR(20) NULL,
  sAPIurl VARCHAR(500) NULL,
  sSuccessurl VARCHAR(500) NULL,
  sFailureurl VARCHAR(500) NULL,
  sReconciliationurl VARCHAR(500) NULL,
  sCmbpid VARCHAR(20) NULL,
  sPrefExch VARCHAR(10) NULL,
  sTradingId VARCHAR(20) NULL,
  sTradingIdBSE VARCHAR(20) NULL,
  sTradingIdMSE VARCHAR(20) NULL,
  sActive VARCHAR(5) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Adds or updates the configuration of the DP id: '0' saved, '1' no DP id given.
CREATE PROCEDURE stp_AddUpdateWADPPledgeBrokerConfig(IN p_sBrokerName VARCHAR(100), IN p_sBrokerId VARCHAR(20), IN p_sDepository VARCHAR(10),
  IN p_sDPId VARCHAR(20), IN p_sClientId VARCHAR(20), IN p_sAPIurl VARCHAR(500), IN p_sSuccessurl VARCHAR(500), IN p_sFailureurl VARCHAR(500),
  IN p_sReconciliationurl VARCHAR(500), IN p_sCmbpid VARCHAR(20), IN p_sPrefExch VARCHAR(10), IN p_sTradingId VARCHAR(20),
  IN p_sTradingIdBSE VARCHAR(20), IN p_sTradingIdMSE VARCHAR(20), IN p_sActive VARCHAR(5))
BEGIN
  IF IFNULL(TRIM(p_sDPId), '') = '' THEN
    SELECT '1' AS sResult;
  ELSE
    INSERT INTO tbl_WADPPledgeBrokerConfig (sDPId, sBrokerName, sBrokerId, sDepository, sClientId, sAPIurl, sSuccessurl, sFailureurl,
      sReconciliationurl, sCmbpid, sPrefExch, sTradingId, sTradingIdBSE, sTradingIdMSE, sActive)
    VALUES (TRIM(p_sDPId), p_sBrokerName, p_sBrokerId, p_sDepository, p_sClientId, p_sAPIurl, p_sSuccessurl, p_sFailureurl,
      p_sReconciliationurl, p_sCmbpid, p_sPrefExch, p_sTradingId, p_sTradingIdBSE, p_sTradingIdMSE, p_sActive)
    ON DUPLICATE KEY UPDATE sBrokerName = p_sBrokerName, sBrokerId = p_sBrokerId, sDepository = p_sDepository, sClientId = p_sClientId,
      sAPIurl = p_sAPIurl, sSuccessurl = p_sSuccessurl, sFailureurl = p_sFailureurl, sReconciliationurl = p_sReconciliationurl,
      sCmbpid = p_sCmbpid, sPrefExch = p_sPrefExch, sTradingId = p_sTradingId, sTradingIdBSE = p_sTradingIdBSE,
      sTradingIdMSE = p_sTradingIdMSE, sActive = p_sActive, dtModifiedOn = NOW();
    SELECT '0' AS sResult;
  END IF;
END //

DELIMITER ;
