-- Stand-in for a trading-system manager's own database (odin) as the auto fund hold reaches it
-- for ODIN users (EQSIPFundHoldReqRes.cs, over the connection built from the manager's settings
-- row): the per-periodicity limit deposits and the rollback of a failed allocation. The
-- allocation requests are FundRequests.sql's.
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
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uq_PGFundPeriodicity (sTxnRefNo, nPeriodicity)
);

DELIMITER //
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

-- The allocation request of that amount and the limit deposits of the reference; the mode value
-- is not used here.
CREATE PROCEDURE stp_PGDeleteFundAllocationForPGFailure(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nMode INT,
  IN p_sTxnRefNo VARCHAR(50), IN p_nAmount DECIMAL(18,2))
BEGIN
  DELETE FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = p_sTxnRefNo AND sUserId = TRIM(p_sUserId) AND nAmount = p_nAmount;
  DELETE FROM tbl_PGFundPeriodicityMapping WHERE sTxnRefNo = p_sTxnRefNo AND sDealerId = p_sUserId;
END //
DELIMITER ;
