-- Requests to the BOB payment gateway (BOBPGRequest.cs): one row per PG transaction reference,
-- written when the request is queued for the gateway. The gateway (a host, not rebuilt) records
-- its answer in the same row: bResponseRecd, sResponseCode ('000' success) and sResponseDesc,
-- which EQSIPFundHoldReqRes reads per batch. Amounts are in paise (a 102.00 hold is 10200).
CREATE TABLE tbl_PGBOBRequestResponse (
  sTxnRefNo VARCHAR(50) NOT NULL PRIMARY KEY,
  sBankId VARCHAR(20) NOT NULL,
  sUserId VARCHAR(50) NULL,
  sGroupId VARCHAR(50) NULL,
  nRequestType INT NOT NULL,
  nBlockedAmt DECIMAL(18,2) NOT NULL DEFAULT 0,
  nAvailBalance DECIMAL(18,2) NOT NULL DEFAULT 0,
  bResponseRecd TINYINT(1) NOT NULL DEFAULT 0,
  sResponseCode VARCHAR(10) NULL,
  sResponseDesc VARCHAR(500) NULL,
  sEnteredBy VARCHAR(50) NULL,
  sBatchId VARCHAR(50) NULL,
  dtRequestDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  dtResponseDate DATETIME NULL
);

DELIMITER //
-- Records a request (1 balance inquiry, 2 fund hold, 3 fund release) for a reference, or updates
-- the one already there; a response code left out (NULL) keeps the one recorded.
CREATE PROCEDURE stp_PGUpdateBOBRequestResponse(IN p_sBankId VARCHAR(20), IN p_sTxnRefNo VARCHAR(50), IN p_sUserId VARCHAR(50),
  IN p_sGroupId VARCHAR(50), IN p_nRequestType INT, IN p_nBlockedAmt DECIMAL(18,2), IN p_nAvailBalance DECIMAL(18,2),
  IN p_bResponseRecd TINYINT(1), IN p_sResponseCode VARCHAR(10), IN p_sEnteredBy VARCHAR(50), IN p_sBatchId VARCHAR(50))
BEGIN
  INSERT INTO tbl_PGBOBRequestResponse (sTxnRefNo, sBankId, sUserId, sGroupId, nRequestType, nBlockedAmt, nAvailBalance,
    bResponseRecd, sResponseCode, sEnteredBy, sBatchId)
  VALUES (p_sTxnRefNo, p_sBankId, p_sUserId, p_sGroupId, p_nRequestType, IFNULL(p_nBlockedAmt, 0), IFNULL(p_nAvailBalance, 0),
    IFNULL(p_bResponseRecd, 0), p_sResponseCode, p_sEnteredBy, p_sBatchId)
  ON DUPLICATE KEY UPDATE sBankId = p_sBankId, sUserId = p_sUserId, sGroupId = p_sGroupId, nRequestType = p_nRequestType,
    nBlockedAmt = IFNULL(p_nBlockedAmt, 0), nAvailBalance = IFNULL(p_nAvailBalance, 0), bResponseRecd = IFNULL(p_bResponseRecd, 0),
    sResponseCode = IFNULL(p_sResponseCode, sResponseCode), sEnteredBy = p_sEnteredBy, sBatchId = p_sBatchId,
    dtRequestDate = CURRENT_TIMESTAMP;
END //
DELIMITER ;
