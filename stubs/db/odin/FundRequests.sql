-- Stand-in for the trading host's (ODIN) fund request tables and the two procedures that write
-- them: the back office mirrors a client's fund withdrawals and allocations here for ODIN users
-- (ChequePayment.cs, EQSIPFundHoldReqRes.cs). One request per transaction reference.
CREATE TABLE tbl_PGFundWithdrawalRequest (
  nRequestId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nFromProductId INT NOT NULL,
  nToProductId INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  nAmount DECIMAL(18,2) NOT NULL,
  sTxnRefNo VARCHAR(50) NOT NULL UNIQUE,
  sEnteredBy VARCHAR(50) NULL,
  sGroupId VARCHAR(50) NULL,
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_PGFundAllocationRequest (
  nRequestId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nProductId INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  nAmount DECIMAL(18,2) NOT NULL,
  sTxnRefNo VARCHAR(50) NOT NULL UNIQUE,
  sTransactionFlag VARCHAR(10) NULL,
  sEnteredBy VARCHAR(50) NULL,
  sGroupId VARCHAR(50) NULL,
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

CREATE PROCEDURE stp_PGInsertFundWithdrawalRequest(IN p_nFromProductId INT, IN p_nToProductId INT, IN p_sUserId VARCHAR(50),
  IN p_nAmount DECIMAL(18,2), IN p_sTxnRefNo VARCHAR(50), IN p_sEnteredBy VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  INSERT INTO tbl_PGFundWithdrawalRequest (nFromProductId, nToProductId, sUserId, nAmount, sTxnRefNo, sEnteredBy, sGroupId)
  SELECT p_nFromProductId, p_nToProductId, TRIM(p_sUserId), p_nAmount, p_sTxnRefNo, p_sEnteredBy, p_sGroupId
  FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM tbl_PGFundWithdrawalRequest WHERE sTxnRefNo = p_sTxnRefNo);
END //

CREATE PROCEDURE stp_PGInsertFundAllocationRequest(IN p_nProductId INT, IN p_sUserId VARCHAR(50), IN p_nAmount DECIMAL(18,2),
  IN p_sTxnRefNo VARCHAR(50), IN p_sTransactionFlag VARCHAR(10), IN p_sEnteredBy VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  INSERT INTO tbl_PGFundAllocationRequest (nProductId, sUserId, nAmount, sTxnRefNo, sTransactionFlag, sEnteredBy, sGroupId)
  SELECT p_nProductId, TRIM(p_sUserId), p_nAmount, p_sTxnRefNo, p_sTransactionFlag, p_sEnteredBy, p_sGroupId
  FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = p_sTxnRefNo);
END //

DELIMITER ;
