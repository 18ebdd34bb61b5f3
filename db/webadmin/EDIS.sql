-- EDIS (electronic delivery instruction) and pledge requests, which the trading front end records;
-- EDIS.cs reports on them and DPMaster.cs checks them before inactivating a beneficiary id.
CREATE TABLE tbl_WAEDISRequest (
  nRequestId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NULL,
  sChannel VARCHAR(20) NULL,
  sProduct VARCHAR(20) NULL,
  sProductType VARCHAR(20) NULL,
  sVersion VARCHAR(10) NULL,
  sStatus VARCHAR(20) NULL,
  sDepository VARCHAR(10) NULL,
  sDPId VARCHAR(20) NULL,
  sClientBenefId VARCHAR(20) NULL,
  sISIN VARCHAR(20) NULL,
  nQuantity INT NULL,
  dtRequest DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WAPledgeRequest (
  nRequestId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NULL,
  sChannel VARCHAR(20) NULL,
  sProduct VARCHAR(20) NULL,
  sRequestType VARCHAR(20) NULL,
  sStatus VARCHAR(20) NULL,
  sDepository VARCHAR(10) NULL,
  sDPId VARCHAR(20) NULL,
  sClientBenefId VARCHAR(20) NULL,
  sISIN VARCHAR(20) NULL,
  nQuantity INT NULL,
  dtRequest DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Empty or NULL filters match all; dates are dd/MM/yyyy or yyyy-MM-dd, both days included.
CREATE PROCEDURE stp_WAGetEDISReport(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sChannel VARCHAR(20),
  IN p_sProduct VARCHAR(20), IN p_sStatus VARCHAR(20), IN p_sDepository VARCHAR(10), IN p_sFromDate VARCHAR(30),
  IN p_sToDate VARCHAR(30), IN p_sProductType VARCHAR(20), IN p_sVersion VARCHAR(10))
BEGIN
  DECLARE v_dtFrom DATE DEFAULT IF(p_sFromDate LIKE '%/%', STR_TO_DATE(p_sFromDate, '%d/%m/%Y'), STR_TO_DATE(NULLIF(p_sFromDate, ''), '%Y-%m-%d'));
  DECLARE v_dtTo DATE DEFAULT IF(p_sToDate LIKE '%/%', STR_TO_DATE(p_sToDate, '%d/%m/%Y'), STR_TO_DATE(NULLIF(p_sToDate, ''), '%Y-%m-%d'));
  SELECT nRequestId, sUserId, sGroupId, sChannel, sProduct, sProductType, sVersion, sStatus, sDepository, sDPId, sClientBenefId,
    sISIN, nQuantity, dtRequest
  FROM tbl_WAEDISRequest
  WHERE (IFNULL(p_sUserId, '') = '' OR sUserId = p_sUserId)
    AND (IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId)
    AND (IFNULL(p_sChannel, '') = '' OR sChannel = p_sChannel)
    AND (IFNULL(p_sProduct, '') = '' OR sProduct = p_sProduct)
    AND (IFNULL(p_sStatus, '') = '' OR sStatus = p_sStatus)
    AND (IFNULL(p_sDepository, '') = '' OR sDepository = p_sDepository)
    AND (v_dtFrom IS NULL OR dtRequest >= v_dtFrom)
    AND (v_dtTo IS NULL OR dtRequest < v_dtTo + INTERVAL 1 DAY)
    AND (IFNULL(p_sProductType, '') = '' OR sProductType = p_sProductType)
    AND (IFNULL(p_sVersion, '') = '' OR sVersion = p_sVersion)
  ORDER BY dtRequest DESC, nRequestId DESC;
END //

CREATE PROCEDURE stp_WAGetPledgeReport(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sChannel VARCHAR(20),
  IN p_sProduct VARCHAR(20), IN p_sStatus VARCHAR(20), IN p_sDepository VARCHAR(10), IN p_sFromDate VARCHAR(30),
  IN p_sToDate VARCHAR(30), IN p_sRequestType VARCHAR(20))
BEGIN
  DECLARE v_dtFrom DATE DEFAULT IF(p_sFromDate LIKE '%/%', STR_TO_DATE(p_sFromDate, '%d/%m/%Y'), STR_TO_DATE(NULLIF(p_sFromDate, ''), '%Y-%m-%d'));
  DECLARE v_dtTo DATE DEFAULT IF(p_sToDate LIKE '%/%', STR_TO_DATE(p_sToDate, '%d/%m/%Y'), STR_TO_DATE(NULLIF(p_sToDate, ''), '%Y-%m-%d'));
  SELECT nRequestId, sUserId, sGroupId, sChannel, sProduct, sRequestType, sStatus, sDepository, sDPId, sClientBenefId,
    sISIN, nQuantity, dtRequest
  FROM tbl_WAPledgeRequest
  WHERE (IFNULL(p_sUserId, '') = '' OR sUserId = p_sUserId)
    AND (IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId)
    AND (IFNULL(p_sChannel, '') = '' OR sChannel = p_sChannel)
    AND (IFNULL(p_sProduct, '') = '' OR sProduct = p_sProduct)
    AND (IFNULL(p_sStatus, '') = '' OR sStatus = p_sStatus)
    AND (IFNULL(p_sDepository, '') = '' OR sDepository = p_sDepository)
    AND (v_dtFrom IS NULL OR dtRequest >= v_dtFrom)
    AND (v_dtTo IS NULL OR dtRequest < v_dtTo + INTERVAL 1 DAY)
    AND (IFNULL(p_sRequestType, '') = '' OR sRequestType = p_sRequestType)
  ORDER BY dtRequest DESC, nRequestId DESC;
END //

DELIMITER ;
