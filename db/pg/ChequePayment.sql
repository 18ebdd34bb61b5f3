-- Payment-gateway back office (ChequePayment.cs): fund withdrawal and allocation requests, cheque
-- payment records, unique ids, and the banks, products and client users it looks up. The fund
-- request tables are also read by ClientAvailBalance.sql. Dates come as 'dd/MM/yyyy' strings.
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

CREATE TABLE tbl_PGChequePaymentDetails (
  nChequeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nProductId INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sTxnRefNo VARCHAR(50) NOT NULL,
  sAccountNo VARCHAR(30) NOT NULL,
  sChequeNo VARCHAR(20) NOT NULL,
  nChequeAmt DECIMAL(18,2) NOT NULL,
  dtChequeDate DATE NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  sDrawnBank VARCHAR(100) NULL,
  sPayTo VARCHAR(100) NULL,
  sMICRCode VARCHAR(20) NULL,
  sEnteredBy VARCHAR(50) NULL,
  sGroupId VARCHAR(50) NULL,
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uq_PGCheque (sBankId, sAccountNo, sChequeNo)
);

CREATE TABLE tbl_PGUniqueId (
  nValue INT NOT NULL PRIMARY KEY,
  nLastId BIGINT NOT NULL
);

CREATE TABLE tbl_PGBankMaster (
  sBankId VARCHAR(20) NOT NULL PRIMARY KEY,
  sBankName VARCHAR(100) NOT NULL,
  sAccountNo VARCHAR(30) NULL,
  sMICRCode VARCHAR(20) NULL,
  nStatus INT NOT NULL DEFAULT 1
);

CREATE TABLE tbl_PGProductMaster (
  nProductId INT NOT NULL PRIMARY KEY,
  sProductName VARCHAR(100) NOT NULL,
  nStatus INT NOT NULL DEFAULT 1
);

INSERT INTO tbl_PGProductMaster (nProductId, sProductName, nStatus) VALUES
  (1, 'Equity', 1), (2, 'Derivatives', 1), (3, 'Currency', 1), (4, 'Commodity', 0);

-- The payment-gateway client users: the client and group id behind a login.
CREATE TABLE tbl_PGUserDetails (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sClientId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NULL,
  sUserName VARCHAR(100) NULL
);

DELIMITER //

-- A withdrawal of the amount from one product (to another when they differ); one request per
-- transaction reference, so a reference already used writes nothing.
CREATE PROCEDURE stp_PGInsertFundWithdrawalRequest(IN p_nFromProductId INT, IN p_nToProductId INT, IN p_sUserId VARCHAR(50),
  IN p_nAmount DECIMAL(18,2), IN p_sTxnRefNo VARCHAR(50), IN p_sEnteredBy VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  INSERT INTO tbl_PGFundWithdrawalRequest (nFromProductId, nToProductId, sUserId, nAmount, sTxnRefNo, sEnteredBy, sGroupId)
  SELECT p_nFromProductId, p_nToProductId, TRIM(p_sUserId), p_nAmount, p_sTxnRefNo, p_sEnteredBy, p_sGroupId
  FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM tbl_PGFundWithdrawalRequest WHERE sTxnRefNo = p_sTxnRefNo);
END //

-- An allocation of the amount to a product; one request per transaction reference.
CREATE PROCEDURE stp_PGInsertFundAllocationRequest(IN p_nProductId INT, IN p_sUserId VARCHAR(50), IN p_nAmount DECIMAL(18,2),
  IN p_sTxnRefNo VARCHAR(50), IN p_sTransactionFlag VARCHAR(10), IN p_sEnteredBy VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  INSERT INTO tbl_PGFundAllocationRequest (nProductId, sUserId, nAmount, sTxnRefNo, sTransactionFlag, sEnteredBy, sGroupId)
  SELECT p_nProductId, TRIM(p_sUserId), p_nAmount, p_sTxnRefNo, p_sTransactionFlag, p_sEnteredBy, p_sGroupId
  FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM tbl_PGFundAllocationRequest WHERE sTxnRefNo = p_sTxnRefNo);
END //

-- Returns '0' saved, '1' the cheque (bank, account, cheque number) is already recorded.
CREATE PROCEDURE stp_InsertCheckPaymentDetails(IN p_nProductId INT, IN p_sUserId VARCHAR(50), IN p_sTxnRefNo VARCHAR(50),
  IN p_sAccountNo VARCHAR(30), IN p_sChequeNo VARCHAR(20), IN p_nChequeAmt DECIMAL(18,2), IN p_sChequeDate VARCHAR(20),
  IN p_sBankId VARCHAR(20), IN p_sDrawnBank VARCHAR(100), IN p_sPayTo VARCHAR(100), IN p_sMICRCode VARCHAR(20),
  IN p_sEnteredBy VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_PGChequePaymentDetails
      WHERE sBankId = TRIM(p_sBankId) AND sAccountNo = TRIM(p_sAccountNo) AND sChequeNo = TRIM(p_sChequeNo)) THEN
    SELECT '1' AS sResult;
  ELSE
    INSERT INTO tbl_PGChequePaymentDetails (nProductId, sUserId, sTxnRefNo, sAccountNo, sChequeNo, nChequeAmt, dtChequeDate,
      sBankId, sDrawnBank, sPayTo, sMICRCode, sEnteredBy, sGroupId)
    VALUES (p_nProductId, TRIM(p_sUserId), TRIM(p_sTxnRefNo), TRIM(p_sAccountNo), TRIM(p_sChequeNo), p_nChequeAmt,
      STR_TO_DATE(p_sChequeDate, '%d/%m/%Y'), TRIM(p_sBankId), p_sDrawnBank, p_sPayTo, p_sMICRCode, p_sEnteredBy, p_sGroupId);
    SELECT '0' AS sResult;
  END IF;
END //

-- The next id of the sequence p_nValue, starting at 1.
CREATE PROCEDURE stp_GetUniqueID(IN p_nValue INT)
BEGIN
  INSERT INTO tbl_PGUniqueId (nValue, nLastId) VALUES (IFNULL(p_nValue, 0), 1)
    ON DUPLICATE KEY UPDATE nLastId = nLastId + 1;
  SELECT nLastId AS nUniqueId FROM tbl_PGUniqueId WHERE nValue = IFNULL(p_nValue, 0);
END //

CREATE PROCEDURE stp_GetUserDetails(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sUserId, sClientId, sGroupId, sUserName FROM tbl_PGUserDetails WHERE sUserId = TRIM(p_sUserId);
END //

-- The active banks, or the one asked for.
CREATE PROCEDURE stp_GetActiveBankDetails(IN p_sBankId VARCHAR(20))
BEGIN
  SELECT sBankId, sBankName, sAccountNo, sMICRCode FROM tbl_PGBankMaster
  WHERE nStatus = 1 AND (IFNULL(p_sBankId, '') = '' OR sBankId = p_sBankId) ORDER BY sBankName;
END //

-- Option 'A': active products only; otherwise all.
CREATE PROCEDURE stp_PGGetProductMaster(IN p_sOption VARCHAR(10))
BEGIN
  SELECT nProductId, sProductName, nStatus FROM tbl_PGProductMaster
  WHERE IFNULL(p_sOption, '') <> 'A' OR nStatus = 1 ORDER BY nProductId;
END //

-- Cheque payments of a user (all users when none is given) and group, between two dates
-- ('dd/MM/yyyy', either may be left out); option 'C' takes the dates as cheque dates, otherwise
-- as entry dates.
CREATE PROCEDURE stp_PGGetChequePaymentReport(IN p_sUserId VARCHAR(50), IN p_sOption VARCHAR(10), IN p_sFromDate VARCHAR(20),
  IN p_sToDate VARCHAR(20), IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT sUserId, sGroupId, nProductId, sTxnRefNo, sAccountNo, sChequeNo, nChequeAmt, dtChequeDate, sBankId, sDrawnBank,
    sPayTo, sMICRCode, sEnteredBy, dtEnteredDate
  FROM tbl_PGChequePaymentDetails
  WHERE (IFNULL(p_sUserId, '') = '' OR sUserId = TRIM(p_sUserId))
    AND (IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId)
    AND (IFNULL(p_sFromDate, '') = '' OR IF(p_sOption = 'C', dtChequeDate, DATE(dtEnteredDate)) >= STR_TO_DATE(p_sFromDate, '%d/%m/%Y'))
    AND (IFNULL(p_sToDate, '') = '' OR IF(p_sOption = 'C', dtChequeDate, DATE(dtEnteredDate)) <= STR_TO_DATE(p_sToDate, '%d/%m/%Y'))
  ORDER BY dtEnteredDate, nChequeId;
END //

DELIMITER ;
