-- Auto fund hold through the bank gateway (EQSIPFundHoldReqRes.cs): the gateway's link status,
-- the bank's merchant id per product, the limit periodicities per manager version, the bank
-- requests and responses, the per-periodicity limit deposits (fund periodicity mapping) and the
-- run's summary. The allocation requests are ChequePayment.sql's; the BOB request rows (with the
-- bank's answers) are BOBPGRequest.sql's.

-- The link to each bank's gateway, as the gateway (a host) last reported it.
CREATE TABLE tbl_PGBankConnectionStatus (
  sBankId VARCHAR(20) NOT NULL PRIMARY KEY,
  bStatus TINYINT(1) NOT NULL DEFAULT 0,
  sErrorDesc VARCHAR(500) NULL,
  nMessageMode INT NOT NULL DEFAULT 1,
  dtUpdatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

INSERT INTO tbl_PGBankConnectionStatus (sBankId, bStatus, sErrorDesc, nMessageMode) VALUES ('BOB', 1, '', 1);

CREATE TABLE tbl_PGBankProductMapping (
  sBankId VARCHAR(20) NOT NULL,
  sProductId VARCHAR(20) NOT NULL,
  sMerchantId VARCHAR(50) NOT NULL,
  PRIMARY KEY (sBankId, sProductId)
);

INSERT INTO tbl_PGBankProductMapping (sBankId, sProductId, sMerchantId) VALUES ('BOB', '1', 'BOBEQ0001'), ('BOB', '8', 'BOBEQ0008');

-- The limit periodicities a manager of each version keeps (ids as the OMS knows them).
CREATE TABLE tbl_PGPeriodicityMapping (
  sVersionNumber VARCHAR(20) NOT NULL,
  nPGPeriodicityId BIGINT NOT NULL,
  sPeriodicityName VARCHAR(50) NOT NULL,
  PRIMARY KEY (sVersionNumber, nPGPeriodicityId)
);

INSERT INTO tbl_PGPeriodicityMapping (sVersionNumber, nPGPeriodicityId, sPeriodicityName) VALUES
  ('10.0.0.5', 1, 'Daily'), ('10.0.0.7', 1, 'Daily'), ('10.0.0.7', 2, 'Carry Forward'),
  ('10.0.0.8', 1, 'Daily'), ('10.0.0.8', 2, 'Carry Forward');

-- One row per request to a bank; sTxnRefNo (EPI + yyMMdd + 8-digit id) is the PG transaction
-- reference. sRequestStatus: P pending, S the bank accepted, F it refused or the limit update
-- failed; cRequestFlag Y once the response has been acted on, N when it was rolled back.
CREATE TABLE tbl_PGBankRequest (
  nRequestId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sTxnRefNo VARCHAR(50) NULL UNIQUE,
  sRequestSource VARCHAR(10) NOT NULL,
  sRequestStatus VARCHAR(5) NOT NULL,
  sMerchantId VARCHAR(50) NULL,
  sClientId VARCHAR(50) NOT NULL,
  sAccountNo VARCHAR(30) NULL,
  sTransactionType VARCHAR(10) NOT NULL,
  nAmount DECIMAL(18,2) NOT NULL,
  nCharges DECIMAL(18,2) NOT NULL DEFAULT 0,
  sCurrency VARCHAR(5) NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  dtTransactionDate DATETIME NOT NULL,
  sChannel VARCHAR(20) NULL,
  sManagerIP VARCHAR(50) NULL,
  sProductId VARCHAR(20) NULL,
  sGroupId VARCHAR(50) NULL,
  dtValidTill DATE NULL,
  nIsWebRetailUser INT NOT NULL DEFAULT 0,
  sManagerVersion VARCHAR(20) NULL,
  bAutoHold TINYINT(1) NOT NULL DEFAULT 0,
  sPeriodicityIds VARCHAR(200) NULL,
  cRequestFlag CHAR(1) NULL,
  sEnteredBy VARCHAR(50) NULL,
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_PGBankResponse (
  nResponseId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sRequestSource VARCHAR(10) NOT NULL,
  sTxnRefNo VARCHAR(50) NOT NULL,
  nStatus INT NOT NULL,
  sClientId VARCHAR(50) NULL,
  sCurrency VARCHAR(5) NULL,
  nAmount DECIMAL(18,2) NOT NULL,
  dtResponseDate DATETIME NOT NULL,
  sBankRefNo VARCHAR(50) NULL,
  sResponseDesc VARCHAR(500) NULL,
  sBankId VARCHAR(20) NULL,
  sAccountNo VARCHAR(30) NULL,
  sGroupId VARCHAR(50) NULL
);

-- The limit deposit of an allocation per periodicity, sent to the OMS. nStatus is the OMS's
-- answer: -1 pending, 1 applied, 0 refused (with sErrorDesc).
CREATE TABLE tbl_PGFundPeriodicityMapping (
  nMappingId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nProductId INT NOT NULL,
  nPeriodicity BIGINT NOT NULL,
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NULL,
  nCashCollateral BIGINT NOT NULL,
  sTxnRefNo VARCHAR(50) NOT NULL,
  cRequestFlag CHAR(1) NULL,
  sEnteredBy VARCHAR(50) NULL,
  sManagerVersion VARCHAR(20) NULL,
  nStatus INT NOT NULL DEFAULT -1,
  sErrorDesc VARCHAR(500) NULL,
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uq_PGFundPeriodicity (sTxnRefNo, nPeriodicity)
);

-- The summary of each response run (bulk-copied; nStatus 1 success, 0 failure).
CREATE TABLE tbl_PGAutoFundHoldRequests (
  nId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nRowNo INT NULL,
  sUserId VARCHAR(50) NULL,
  sGroupId VARCHAR(50) NULL,
  sBankId VARCHAR(20) NULL,
  sTxnRefNo VARCHAR(50) NULL,
  sAccountNo VARCHAR(30) NULL,
  nAmount DECIMAL(18,2) NULL,
  nStatus INT NULL,
  sProductId VARCHAR(20) NULL,
  sManagerIP VARCHAR(50) NULL,
  sManagerVersion VARCHAR(20) NULL,
  sBatchId VARCHAR(50) NULL,
  sSIPId VARCHAR(50) NULL,
  sScripName VARCHAR(100) NULL,
  sFailureReason VARCHAR(500) NULL,
  sEnteredBy VARCHAR(50) NULL,
  dtTransactionDate DATETIME NULL
);

DELIMITER //
-- The link status of a bank's gateway; a bank with no status recorded counts as down.
CREATE PROCEDURE stp_PGBOBCheckTCPConnection(IN p_sBankId VARCHAR(20))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_PGBankConnectionStatus WHERE sBankId = p_sBankId) THEN
    SELECT bStatus, sErrorDesc, nMessageMode FROM tbl_PGBankConnectionStatus WHERE sBankId = p_sBankId;
  ELSE
    SELECT 0 AS bStatus, CONCAT('No connection to bank ', IFNULL(p_sBankId, '')) AS sErrorDesc, 1 AS nMessageMode;
  END IF;
END //

-- The bank's merchant id for the product, then every version's limit periodicities. The last two
-- values (an XPlaza connection, an option) are not used here.
CREATE PROCEDURE stp_PGGetFundTransferRelatedSettings(IN p_sBankId VARCHAR(20), IN p_sProductId VARCHAR(20),
  IN p_sXplazaConn VARCHAR(500), IN p_sOption VARCHAR(20))
BEGIN
  SELECT sBankId, sProductId, sMerchantId FROM tbl_PGBankProductMapping WHERE sBankId = p_sBankId AND sProductId = p_sProductId;
  SELECT sVersionNumber, nPGPeriodicityId, sPeriodicityName FROM tbl_PGPeriodicityMapping ORDER BY sVersionNumber, nPGPeriodicityId;
END //

-- Records a request to a bank and answers its PG transaction reference. The values the fund hold
-- leaves empty (IFSC, branch, remarks, reserved) are not kept.
CREATE PROCEDURE stp_PGInsertBankRequest(IN p_sRequestSource VARCHAR(10), IN p_sRequestStatus VARCHAR(5), IN p_nRetryCount INT,
  IN p_sMerchantId VARCHAR(50), IN p_sClientId VARCHAR(50), IN p_sAccountNo VARCHAR(30), IN p_sIFSCCode VARCHAR(20),
  IN p_sBankBranch VARCHAR(100), IN p_sTransactionType VARCHAR(10), IN p_nAmount DECIMAL(18,2), IN p_nCharges DECIMAL(18,2),
  IN p_sCurrency VARCHAR(5), IN p_sIsRecurring VARCHAR(5), IN p_sIsRefund VARCHAR(5), IN p_sBankId VARCHAR(20),
  IN p_sTransactionDate VARCHAR(30), IN p_sChannel VARCHAR(20), IN p_sManagerIP VARCHAR(50), IN p_sProductId VARCHAR(20),
  IN p_sGroupId VARCHAR(50), IN p_sRemarks1 VARCHAR(200), IN p_sRemarks2 VARCHAR(200), IN p_sValidTill VARCHAR(20),
  IN p_sReserved1 VARCHAR(200), IN p_sReserved2 VARCHAR(200), IN p_sReserved3 VARCHAR(200), IN p_nIsWebRetailUser INT,
  IN p_sManagerVersion VARCHAR(20), IN p_sReserved4 VARCHAR(200), IN p_bAutoHold TINYINT(1), IN p_sPeriodicityXml VARCHAR(2000),
  IN p_sReserved5 VARCHAR(200), IN p_sEnteredBy VARCHAR(50))
BEGIN
  DECLARE v_nId BIGINT;
  INSERT INTO tbl_PGBankRequest (sRequestSource, sRequestStatus, sMerchantId, sClientId, sAccountNo, sTransactionType, nAmount,
    nCharges, sCurrency, sBankId, dtTransactionDate, sChannel, sManagerIP, sProductId, sGroupId, dtValidTill, nIsWebRetailUser,
    sManagerVersion, bAutoHold, sPeriodicityIds, sEnteredBy)
  VALUES (p_sRequestSource, p_sRequestStatus, p_sMerchantId, p_sClientId, p_sAccountNo, p_sTransactionType, p_nAmount,
    IFNULL(p_nCharges, 0), p_sCurrency, p_sBankId, IFNULL(STR_TO_DATE(p_sTransactionDate, '%d/%m/%Y %H:%i:%s'), NOW()), p_sChannel,
    p_sManagerIP, p_sProductId, p_sGroupId, STR_TO_DATE(NULLIF(p_sValidTill, ''), '%d/%m/%Y'), IFNULL(p_nIsWebRetailUser, 0),
    p_sManagerVersion, IFNULL(p_bAutoHold, 0), REPLACE(EXTRACTVALUE(IFNULL(p_sPeriodicityXml, ''), '//PId/@Id'), ' ', ','),
    p_sEnteredBy);
  SET v_nId = LAST_INSERT_ID();
  UPDATE tbl_PGBankRequest SET sTxnRefNo = CONCAT(p_sRequestSource, DATE_FORMAT(NOW(), '%y%m%d'), LPAD(v_nId, 8, '0'))
  WHERE nRequestId = v_nId;
  SELECT sTxnRefNo FROM tbl_PGBankRequest WHERE nRequestId = v_nId;
END //

-- The BOB answers so far to today's requests of a batch.
CREATE PROCEDURE stp_PGCheckIfTodaysBOBRequestProcessed(IN p_sBatchId VARCHAR(50))
BEGIN
  SELECT sTxnRefNo, bResponseRecd, sResponseCode, sResponseDesc FROM tbl_PGBOBRequestResponse
  WHERE sBatchId = p_sBatchId AND dtRequestDate >= CURDATE();
END //

-- Records a bank's answer (status 0 success, else failure) and marks the request S or F.
CREATE PROCEDURE stp_InsertBankResponse(IN p_sRequestSource VARCHAR(10), IN p_sTxnRefNo VARCHAR(50), IN p_nStatus INT,
  IN p_sClientId VARCHAR(50), IN p_sBankRefNo VARCHAR(50), IN p_sCurrency VARCHAR(5), IN p_nAmount DECIMAL(18,2),
  IN p_nCharges DECIMAL(18,2), IN p_sIsRecurring VARCHAR(5), IN p_sIsRefund VARCHAR(5), IN p_sResponseDate VARCHAR(30),
  IN p_sMerchantRefNo VARCHAR(50), IN p_sResponseDesc VARCHAR(500), IN p_sBankId VARCHAR(20), IN p_sAccountNo VARCHAR(30),
  IN p_sGroupId VARCHAR(50), IN p_sRemarks VARCHAR(200))
BEGIN
  INSERT INTO tbl_PGBankResponse (sRequestSource, sTxnRefNo, nStatus, sClientId, sCurrency, nAmount, dtResponseDate, sBankRefNo,
    sResponseDesc, sBankId, sAccountNo, sGroupId)
  VALUES (p_sRequestSource, p_sTxnRefNo, p_nStatus, p_sClientId, p_sCurrency, p_nAmount,
    IFNULL(STR_TO_DATE(p_sResponseDate, '%d/%m/%Y %H:%i:%s'), NOW()), NULLIF(p_sBankRefNo, ''), p_sResponseDesc, p_sBankId,
    p_sAccountNo, p_sGroupId);
  UPDATE tbl_PGBankRequest SET sRequestStatus = IF(p_nStatus = 0, 'S', 'F') WHERE sTxnRefNo = p_sTxnRefNo;
END //

-- The response to the request has been acted on.
CREATE PROCEDURE stp_PGUpdateBankRequestFlag(IN p_sTxnRefNo VARCHAR(50), IN p_cFlag CHAR(1))
BEGIN
  UPDATE tbl_PGBankRequest SET cRequestFlag = p_cFlag WHERE sTxnRefNo = p_sTxnRefNo;
END //

-- The limit update failed after the bank's hold: the request is marked failed with the flag.
CREATE PROCEDURE stp_PGUpdateBankRequestFlagForFailure(IN p_sTxnRefNo VARCHAR(50), IN p_cFlag CHAR(1))
BEGIN
  UPDATE tbl_PGBankRequest SET cRequestFlag = p_cFlag, sRequestStatus = 'F' WHERE sTxnRefNo = p_sTxnRefNo;
END //

-- One limit deposit per reference and periodicity, pending the OMS's answer.
CREATE PROCEDURE stp_PGInsertFundPeriodicityMapping(IN p_nProductId INT, IN p_nPeriodicity BIGINT, IN p_sDealerId VARCHAR(50),
  IN p_sGroupId VARCHAR(50), IN p_nCashCollateral BIGINT, IN p_sTxnRefNo VARCHAR(50), IN p_cRequestFlag CHAR(1),
  IN p_sEnteredBy VARCHAR(50), IN p_sManagerVersion VARCHAR(20))
BEGIN
  INSERT INTO tbl_PGFundPeriodicityMapping (nProductId, nPeriodicity, sDealerId, sGroupId, nCashCollateral, sTxnRefNo, cRequestFlag,
    sEnteredBy, sManagerVersion)
  SELECT p_nProductId, p_nPeriodicity, p_sDealerId, p_sGroupId, p_nCashCollateral, p_sTxnRefNo, p_cRequestFlag, p_sEnteredBy,
    p_sManagerVersion FROM DUAL
  WHERE NOT EXISTS (SELECT 1 FROM tbl_PGFundPeriodicityMapping WHERE sTxnRefNo = p_sTxnRefNo AND nPeriodicity = p_nPeriodicity);
END //

-- The OMS's answer for a reference's limit deposits: 1 when all applied, 0 with the reason when
-- one was refused (or none was recorded), -1 while any is pending.
CREATE PROCEDURE stp_PGCheckFundPeriodicityMapping(IN p_sDealerId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sTxnRefNo VARCHAR(50))
BEGIN
  SELECT CASE WHEN COUNT(*) = 0 THEN 0 WHEN SUM(nStatus NOT IN (1, -1)) > 0 THEN 0 WHEN SUM(nStatus = -1) > 0 THEN -1 ELSE 1 END AS nStatus,
    CASE WHEN COUNT(*) = 0 THEN 'No limit deposit recorded for the transaction'
      ELSE IFNULL(MAX(CASE WHEN nStatus NOT IN (1, -1) THEN sErrorDesc END), '') END AS sErrorDesc
  FROM tbl_PGFundPeriodicityMapping
  WHERE sTxnRefNo = p_sTxnRefNo AND sDealerId = p_sDealerId AND (sGroupId <=> p_sGroupId);
END //

-- Rolls back what a reference allocated when its limit update failed: the allocation request
-- (of that amount) and the limit deposits. The mode value (the caller passes 1) is not used here.
CREATE PROCEDURE stp_PGDeleteFundAllocationForPGFailure(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nMode INT,
  IN p_sTxnRefNo VARCHAR(50), IN p_nAmount DECIMAL(18,2))
BEGIN
  DELETE FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = p_sTxnRefNo AND sUserId = TRIM(p_sUserId) AND nAmount = p_nAmount;
  DELETE FROM tbl_PGFundPeriodicityMapping WHERE sTxnRefNo = p_sTxnRefNo AND sDealerId = p_sUserId;
END //
DELIMITER ;
