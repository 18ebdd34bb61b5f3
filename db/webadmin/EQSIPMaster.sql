-- Equity SIP/SWP settings, manager export paths, scrips assigned to SIP, corporate action
-- adjustments and the systematic order book (EQSIPMaster.cs). The SIP orders, their installments
-- and the manager paths are also read by EQSIP.cs (the installment run). Save procedures answer
-- '0' saved or '2' the same record already exists.

-- The one row of SIP settings.
CREATE TABLE tbl_WAEQSIPSettings (
  nSettingId INT NOT NULL PRIMARY KEY,
  sTransactionTypesAllowed VARCHAR(50) NULL,
  sInvestmentName VARCHAR(100) NULL,
  sWithdrawalName VARCHAR(100) NULL,
  sFrequencyAllowed VARCHAR(50) NULL,
  sDaysWeekly VARCHAR(100) NULL,
  sDatesForthNightly VARCHAR(100) NULL,
  sSpecificDayDate VARCHAR(100) NULL,
  sSpecificDateMonthly VARCHAR(200) NULL,
  nIsAnyDate INT NOT NULL DEFAULT 0,
  sSpecificWeeksMonthly VARCHAR(100) NULL,
  sSpecificDaysMonthly VARCHAR(100) NULL,
  sOrderPrice VARCHAR(20) NULL,
  nBufferValue INT NOT NULL DEFAULT 0,
  nProductType INT NOT NULL DEFAULT 0,
  nFileExportMode INT NOT NULL DEFAULT 1,
  nFileType INT NOT NULL DEFAULT 1,
  tEQExportTime TIME NULL,
  tMFExportTime TIME NULL,
  nHolidayExport INT NOT NULL DEFAULT 1,
  nBufferTime INT NOT NULL DEFAULT 0,
  nMinValueBased INT NOT NULL DEFAULT 0,
  nMinBasketValue INT NOT NULL DEFAULT 0,
  nPriorNotificationDays INT NOT NULL DEFAULT 0,
  nSIPSWPHistory INT NOT NULL DEFAULT 0,
  nMaxScripAllowed INT NOT NULL DEFAULT 0,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
INSERT INTO tbl_WAEQSIPSettings (nSettingId, sTransactionTypesAllowed, sInvestmentName, sWithdrawalName, sFrequencyAllowed, sOrderPrice)
VALUES (1, '1,2', 'SIP', 'SWP', '1,2,3,4', '1');

-- Frequency ids as EQSIP.cs counts them: 1 daily, 2 weekly, 3 fortnightly, 4 monthly.
CREATE TABLE tbl_WAEQSIPFrequencyMaster (
  nFrequencyId INT NOT NULL PRIMARY KEY,
  sFrequencyName VARCHAR(20) NOT NULL,
  nMinInstallments INT NOT NULL DEFAULT 1,
  nMaxInstallments INT NOT NULL DEFAULT 999
);
INSERT INTO tbl_WAEQSIPFrequencyMaster (nFrequencyId, sFrequencyName) VALUES
  (1, 'Daily'), (2, 'Weekly'), (3, 'Fortnightly'), (4, 'Monthly');

CREATE TABLE tbl_WAEQSIPMiscConfigSettings (
  nSettingId INT NOT NULL PRIMARY KEY,
  sAutoFundHoldAllowed VARCHAR(5) NOT NULL DEFAULT 'OFF',
  sDefaultProductId VARCHAR(20) NULL,
  sEmailId VARCHAR(500) NULL,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
INSERT INTO tbl_WAEQSIPMiscConfigSettings (nSettingId, sAutoFundHoldAllowed, sDefaultProductId, sEmailId) VALUES (1, 'OFF', '', '');

CREATE TABLE tbl_WAEQSIPAssetMaster (
  nAssetId INT NOT NULL PRIMARY KEY,
  sAssetName VARCHAR(50) NOT NULL
);
INSERT INTO tbl_WAEQSIPAssetMaster (nAssetId, sAssetName) VALUES (1, 'Equity'), (2, 'Mutual Fund');

-- Transaction types as EQSIP.cs counts them: 1 BUY (SIP), 2 SELL (SWP).
CREATE TABLE tbl_WAEQSIPTransactionTypeMaster (
  nTransactionType INT NOT NULL PRIMARY KEY,
  sTransactionTypeName VARCHAR(50) NOT NULL
);
INSERT INTO tbl_WAEQSIPTransactionTypeMaster VALUES (1, 'SIP'), (2, 'SWP');

-- Order status ids as EQSIP.cs counts them: 1 active, 2 paused, 3 completed, 6 stopped.
CREATE TABLE tbl_WAEQSIPStatusMaster (
  nStatusId INT NOT NULL PRIMARY KEY,
  sStatusName VARCHAR(50) NOT NULL
);
INSERT INTO tbl_WAEQSIPStatusMaster VALUES (1, 'Active'), (2, 'Paused'), (3, 'Completed'), (6, 'Stopped');

-- Export file and queue paths per trading manager; the installment run reads them per mapped IP.
CREATE TABLE tbl_WAEQSIPManagerPath (
  sManagerIP VARCHAR(50) NOT NULL PRIMARY KEY,
  sMappedManagerIP VARCHAR(50) NOT NULL,
  sEQSIPBSEFilePath VARCHAR(500) NULL,
  sEQSIPNSEFilePath VARCHAR(500) NULL,
  sEQSIPMSMQPath VARCHAR(500) NULL,
  sEQSIPCOMFilePath VARCHAR(500) NULL,
  sEQSIPMSEFilePath VARCHAR(500) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Scrips open to SIP, per exchange (market segment id) and category.
CREATE TABLE tbl_WAEQSIPAssignedScrips (
  nCategory INT NOT NULL,
  nExchange INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sSeries VARCHAR(20) NOT NULL,
  sCreatedBy VARCHAR(50) NULL,
  dtCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nCategory, nExchange, nToken)
);

-- Staging for SaveDefaultColumnPreference's bulk copy (ordinals 0..2 of the caller's table).
CREATE TABLE tbl_WAEQSIPBulkScrips (
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sSeries VARCHAR(20) NOT NULL
);

-- Staging for GetScripSymbolsForEQSIP's bulk copy of the ODIN scrip master rows (source
-- columns 0-8, 10-13, 15, 16 of stp_ODINGetScripMasterRevampForEQSIP).
CREATE TABLE tbl_WAEQSIPBulkScripsOM (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sSeries VARCHAR(10) NULL,
  sInstrumentName VARCHAR(20) NULL,
  sExpiryDate VARCHAR(20) NULL,
  nStrikePrice DOUBLE NULL,
  sOptionType VARCHAR(5) NULL,
  sSecurityDesc VARCHAR(100) NULL,
  nPriceTick INT NULL,
  sISINCode VARCHAR(20) NULL,
  nPriceBdAttribute INT NULL,
  nTradeable TINYINT NULL,
  sGlobalNormalFlag VARCHAR(5) NULL,
  nAssetToken INT NULL
);

-- SIP orders: one row per scrip of a SIP basket. The installment run (EQSIP.cs) reads and updates
-- them; the columns carry the names it reads.
CREATE TABLE tbl_WAEQSIPOrders (
  sSIPId VARCHAR(50) NOT NULL PRIMARY KEY,
  sBasketName VARCHAR(100) NULL,
  sLoginUserId VARCHAR(50) NOT NULL,
  sLoginGroupId VARCHAR(50) NOT NULL,
  nAsset INT NOT NULL DEFAULT 1,
  nTransactionType INT NOT NULL DEFAULT 1,
  nMarketId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sSeries VARCHAR(20) NOT NULL,
  sManagerIP VARCHAR(50) NULL,
  nFrequencyTypeId INT NOT NULL,
  nDayId INT NOT NULL DEFAULT 0,
  nWeekId INT NOT NULL DEFAULT 0,
  nSpecificDate INT NOT NULL DEFAULT 0,
  nMonthlyOpt INT NOT NULL DEFAULT 0,
  nInvestedBy INT NOT NULL DEFAULT 1,
  nInvestedVal DECIMAL(18, 2) NOT NULL DEFAULT 0,
  nCapPrice DECIMAL(18, 2) NOT NULL DEFAULT 0,
  nNoOfInstallments INT NOT NULL DEFAULT 0,
  nRemainingInstallments INT NOT NULL DEFAULT 0,
  dtStartDate DATE NULL,
  dtInstallmentDate DATE NULL,
  dtActualInstallmentDate DATE NULL,
  nStatusId INT NOT NULL DEFAULT 1,
  nOrderPrice INT NOT NULL DEFAULT 0,
  nOriginalQuantity INT NOT NULL DEFAULT 0,
  sCreatedByProduct VARCHAR(20) NULL,
  sAccountNo VARCHAR(50) NULL,
  bODINUser TINYINT(1) NOT NULL DEFAULT 0,
  bLoginThruODIN TINYINT(1) NOT NULL DEFAULT 0,
  sCreatedBy VARCHAR(50) NULL,
  dtCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- One row per installment sent (or rejected) by the installment run.
CREATE TABLE tbl_WAEQSIPInstallments (
  nInstallmentId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sSIPId VARCHAR(50) NOT NULL,
  nInstallmentNo INT NOT NULL,
  dtInstallmentDate DATE NULL,
  nOrderPrice INT NOT NULL DEFAULT 0,
  nOriginalQuantity INT NOT NULL DEFAULT 0,
  nRequest INT NOT NULL DEFAULT 1,
  sRemarks VARCHAR(500) NULL,
  nStatusId INT NULL,
  sExportMode VARCHAR(20) NULL,
  nOdinSentStatus INT NULL,
  sCreatedBy VARCHAR(50) NULL,
  dtCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (sSIPId)
);

CREATE TABLE tbl_WAEQSIPStatusLog (
  nLogId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sSIPId VARCHAR(50) NOT NULL,
  nOldStatusId INT NOT NULL,
  nNewStatusId INT NOT NULL,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (sSIPId)
);

-- SIP ids whose notification message went out.
CREATE TABLE tbl_WAEQSIPMessageLog (
  nLogId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sSIPId VARCHAR(50) NOT NULL,
  dtLoggedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Corporate actions applied to the SIP orders of a scrip (old:new ratio, as of a date).
CREATE TABLE tbl_WAEQSIPCAALog (
  nLogId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  dtEffectiveDate DATE NOT NULL,
  nOldSeries DOUBLE NOT NULL,
  nNewSeries DOUBLE NOT NULL,
  nToken INT NOT NULL,
  sScrip VARCHAR(50) NOT NULL,
  sSeries VARCHAR(20) NULL,
  sExchange VARCHAR(20) NOT NULL,
  nAffectedSIPs INT NOT NULL DEFAULT 0,
  sEnteredBy VARCHAR(50) NULL,
  dtAppliedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- A date given as d/m/Y, Y-m-d or d-m-Y (a time after a space is dropped); NULL when it is none.
CREATE FUNCTION fn_WAEQSIPToDate(p_sDate VARCHAR(30)) RETURNS DATE DETERMINISTIC
BEGIN
  DECLARE v_sDate VARCHAR(30) DEFAULT SUBSTRING_INDEX(TRIM(IFNULL(p_sDate, '')), ' ', 1);
  DECLARE v_dt DATE DEFAULT NULL;
  DECLARE CONTINUE HANDLER FOR SQLEXCEPTION SET v_dt = NULL;
  IF v_sDate REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}$' THEN SET v_dt = STR_TO_DATE(v_sDate, '%d/%m/%Y');
  ELSEIF v_sDate REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}$' THEN SET v_dt = STR_TO_DATE(v_sDate, '%Y-%m-%d');
  ELSEIF v_sDate REGEXP '^[0-9]{1,2}-[0-9]{1,2}-[0-9]{4}$' THEN SET v_dt = STR_TO_DATE(v_sDate, '%d-%m-%Y');
  END IF;
  RETURN v_dt;
END //

-- Table 0 the settings, table 1 the frequencies.
CREATE PROCEDURE stp_WAEQSIPGetSettingDetails()
BEGIN
  SELECT sTransactionTypesAllowed, sInvestmentName, sWithdrawalName, sFrequencyAllowed, sDaysWeekly, sDatesForthNightly,
    sSpecificDayDate, sSpecificDateMonthly, nIsAnyDate, sSpecificWeeksMonthly, sSpecificDaysMonthly, sOrderPrice, nBufferValue,
    nProductType, nFileExportMode, nFileType, tEQExportTime, tMFExportTime, nHolidayExport, nBufferTime, nMinValueBased,
    nMinBasketValue, nPriorNotificationDays, nSIPSWPHistory, nMaxScripAllowed, sModifiedBy, dtModifiedOn
  FROM tbl_WAEQSIPSettings WHERE nSettingId = 1;
  SELECT nFrequencyId, sFrequencyName, nMinInstallments, nMaxInstallments,
    FIND_IN_SET(nFrequencyId, (SELECT sFrequencyAllowed FROM tbl_WAEQSIPSettings WHERE nSettingId = 1)) > 0 AS bAllowed
  FROM tbl_WAEQSIPFrequencyMaster ORDER BY nFrequencyId;
END //

CREATE PROCEDURE stp_WAEQSIPGetMiscConfigSettingDetails()
BEGIN
  SELECT sAutoFundHoldAllowed, sDefaultProductId, sEmailId, sModifiedBy, dtModifiedOn FROM tbl_WAEQSIPMiscConfigSettings WHERE nSettingId = 1;
END //

CREATE PROCEDURE stp_WAEQSIPSaveTransactionDetails(IN p_sTransactionTypesAllowed VARCHAR(50), IN p_sInvestmentName VARCHAR(100),
  IN p_sWithdrawalName VARCHAR(100))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAEQSIPSettings WHERE nSettingId = 1 AND sTransactionTypesAllowed <=> p_sTransactionTypesAllowed
      AND sInvestmentName <=> p_sInvestmentName AND sWithdrawalName <=> p_sWithdrawalName) THEN
    SELECT '2' AS sResult;
  ELSE
    UPDATE tbl_WAEQSIPSettings SET sTransactionTypesAllowed = p_sTransactionTypesAllowed, sInvestmentName = p_sInvestmentName,
      sWithdrawalName = p_sWithdrawalName, dtModifiedOn = NOW() WHERE nSettingId = 1;
    SELECT '0' AS sResult;
  END IF;
END //

-- Min and max installments go to the frequency master, the day and date choices to the settings.
CREATE PROCEDURE stp_WAEQSIPSaveFrequencyDetails(IN p_sFrequencyAllowed VARCHAR(50), IN p_nDailyMin INT, IN p_nDailyMax INT,
  IN p_nWeeklyMin INT, IN p_nWeeklyMax INT, IN p_nForthNightlyMin INT, IN p_nForthNightlyMax INT, IN p_nMonthlyMin INT,
  IN p_nMonthlyMax INT, IN p_sDaysWeekly VARCHAR(100), IN p_sDatesForthNightly VARCHAR(100), IN p_sSpecificDayDate VARCHAR(100),
  IN p_sSpecificDateMonthly VARCHAR(200), IN p_nIsAnyDate INT, IN p_sSpecificWeeksMonthly VARCHAR(100), IN p_sSpecificDaysMonthly VARCHAR(100))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAEQSIPSettings WHERE nSettingId = 1 AND sFrequencyAllowed <=> p_sFrequencyAllowed
      AND sDaysWeekly <=> p_sDaysWeekly AND sDatesForthNightly <=> p_sDatesForthNightly AND sSpecificDayDate <=> p_sSpecificDayDate
      AND sSpecificDateMonthly <=> p_sSpecificDateMonthly AND nIsAnyDate <=> p_nIsAnyDate
      AND sSpecificWeeksMonthly <=> p_sSpecificWeeksMonthly AND sSpecificDaysMonthly <=> p_sSpecificDaysMonthly)
    AND (SELECT COUNT(*) FROM tbl_WAEQSIPFrequencyMaster WHERE (nFrequencyId, nMinInstallments, nMaxInstallments) IN
      ((1, p_nDailyMin, p_nDailyMax), (2, p_nWeeklyMin, p_nWeeklyMax), (3, p_nForthNightlyMin, p_nForthNightlyMax), (4, p_nMonthlyMin, p_nMonthlyMax))) = 4 THEN
    SELECT '2' AS sResult;
  ELSE
    UPDATE tbl_WAEQSIPSettings SET sFrequencyAllowed = p_sFrequencyAllowed, sDaysWeekly = p_sDaysWeekly,
      sDatesForthNightly = p_sDatesForthNightly, sSpecificDayDate = p_sSpecificDayDate, sSpecificDateMonthly = p_sSpecificDateMonthly,
      nIsAnyDate = IFNULL(p_nIsAnyDate, 0), sSpecificWeeksMonthly = p_sSpecificWeeksMonthly, sSpecificDaysMonthly = p_sSpecificDaysMonthly,
      dtModifiedOn = NOW() WHERE nSettingId = 1;
    UPDATE tbl_WAEQSIPFrequencyMaster SET
      nMinInstallments = CASE nFrequencyId WHEN 1 THEN p_nDailyMin WHEN 2 THEN p_nWeeklyMin WHEN 3 THEN p_nForthNightlyMin ELSE p_nMonthlyMin END,
      nMaxInstallments = CASE nFrequencyId WHEN 1 THEN p_nDailyMax WHEN 2 THEN p_nWeeklyMax WHEN 3 THEN p_nForthNightlyMax ELSE p_nMonthlyMax END;
    SELECT '0' AS sResult;
  END IF;
END //

CREATE PROCEDURE stp_WAEQSIPSaveOrderPriceDetails(IN p_sOrderPrice VARCHAR(20), IN p_nBufferValue INT, IN p_nProductType INT,
  IN p_sEnteredBy VARCHAR(50))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAEQSIPSettings WHERE nSettingId = 1 AND sOrderPrice <=> p_sOrderPrice
      AND nBufferValue <=> p_nBufferValue AND nProductType <=> p_nProductType) THEN
    SELECT '2' AS sResult;
  ELSE
    UPDATE tbl_WAEQSIPSettings SET sOrderPrice = p_sOrderPrice, nBufferValue = p_nBufferValue, nProductType = p_nProductType,
      sModifiedBy = p_sEnteredBy, dtModifiedOn = NOW() WHERE nSettingId = 1;
    SELECT '0' AS sResult;
  END IF;
END //

-- The export times keep only their time of day.
CREATE PROCEDURE stp_WAEQSIPSaveSchedulerDetails(IN p_nFileExportMode INT, IN p_nFileType INT, IN p_dtEQExportTime DATETIME,
  IN p_dtMFExportTime DATETIME, IN p_nHolidayExport INT, IN p_nBufferTime INT, IN p_sEnteredBy VARCHAR(50))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAEQSIPSettings WHERE nSettingId = 1 AND nFileExportMode <=> p_nFileExportMode
      AND nFileType <=> p_nFileType AND tEQExportTime <=> TIME(p_dtEQExportTime) AND tMFExportTime <=> TIME(p_dtMFExportTime)
      AND nHolidayExport <=> p_nHolidayExport AND nBufferTime <=> p_nBufferTime) THEN
    SELECT '2' AS sResult;
  ELSE
    UPDATE tbl_WAEQSIPSettings SET nFileExportMode = p_nFileExportMode, nFileType = p_nFileType, tEQExportTime = TIME(p_dtEQExportTime),
      tMFExportTime = TIME(p_dtMFExportTime), nHolidayExport = p_nHolidayExport, nBufferTime = p_nBufferTime,
      sModifiedBy = p_sEnteredBy, dtModifiedOn = NOW() WHERE nSettingId = 1;
    SELECT '0' AS sResult;
  END IF;
END //

CREATE PROCEDURE stp_WAEQSIPSaveGeneralSettings(IN p_nMinValueBased INT, IN p_nMinBasketValue INT, IN p_nPriorNotificationDays INT,
  IN p_nSIPSWPHistory INT, IN p_nMaxScripAllowed INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAEQSIPSettings WHERE nSettingId = 1 AND nMinValueBased <=> p_nMinValueBased
      AND nMinBasketValue <=> p_nMinBasketValue AND nPriorNotificationDays <=> p_nPriorNotificationDays
      AND nSIPSWPHistory <=> p_nSIPSWPHistory AND nMaxScripAllowed <=> p_nMaxScripAllowed) THEN
    SELECT '2' AS sResult;
  ELSE
    UPDATE tbl_WAEQSIPSettings SET nMinValueBased = p_nMinValueBased, nMinBasketValue = p_nMinBasketValue,
      nPriorNotificationDays = p_nPriorNotificationDays, nSIPSWPHistory = p_nSIPSWPHistory, nMaxScripAllowed = p_nMaxScripAllowed,
      dtModifiedOn = NOW() WHERE nSettingId = 1;
    SELECT '0' AS sResult;
  END IF;
END //

CREATE PROCEDURE stp_WAEQSIPSaveMiscConfigSettings(IN p_sAutoFundHoldAllowed VARCHAR(5), IN p_sAutoFundHoldDefaultProduct VARCHAR(20),
  IN p_sLogToEmailId VARCHAR(500), IN p_sEnteredBy VARCHAR(50))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAEQSIPMiscConfigSettings WHERE nSettingId = 1 AND sAutoFundHoldAllowed <=> p_sAutoFundHoldAllowed
      AND sDefaultProductId <=> p_sAutoFundHoldDefaultProduct AND sEmailId <=> p_sLogToEmailId) THEN
    SELECT '2' AS sResult;
  ELSE
    UPDATE tbl_WAEQSIPMiscConfigSettings SET sAutoFundHoldAllowed = IFNULL(p_sAutoFundHoldAllowed, 'OFF'),
      sDefaultProductId = p_sAutoFundHoldDefaultProduct, sEmailId = p_sLogToEmailId, sModifiedBy = p_sEnteredBy, dtModifiedOn = NOW()
    WHERE nSettingId = 1;
    SELECT '0' AS sResult;
  END IF;
END //

CREATE PROCEDURE stp_WAEQSIPGetManagerMappedPath()
BEGIN
  SELECT sManagerIP, sMappedManagerIP, sEQSIPBSEFilePath, sEQSIPNSEFilePath, sEQSIPMSMQPath, sEQSIPCOMFilePath, sEQSIPMSEFilePath, dtModifiedOn
  FROM tbl_WAEQSIPManagerPath ORDER BY sManagerIP;
END //

-- Adds or updates the manager's paths; '2' when the mapped IP already belongs to another manager.
CREATE PROCEDURE stp_WAEQSIPSavePath(IN p_sManagerIP VARCHAR(50), IN p_sMappedManagerIP VARCHAR(50), IN p_sEQSIPBSEFilePath VARCHAR(500),
  IN p_sEQSIPNSEFilePath VARCHAR(500), IN p_sEQSIPMSMQPath VARCHAR(500), IN p_sEQSIPCOMMONFilePath VARCHAR(500), IN p_sEQSIPMCXSXFilePath VARCHAR(500))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAEQSIPManagerPath WHERE sMappedManagerIP = TRIM(p_sMappedManagerIP) AND sManagerIP <> TRIM(p_sManagerIP)) THEN
    SELECT '2' AS sResult;
  ELSE
    INSERT INTO tbl_WAEQSIPManagerPath (sManagerIP, sMappedManagerIP, sEQSIPBSEFilePath, sEQSIPNSEFilePath, sEQSIPMSMQPath, sEQSIPCOMFilePath, sEQSIPMSEFilePath)
    VALUES (TRIM(p_sManagerIP), TRIM(p_sMappedManagerIP), p_sEQSIPBSEFilePath, p_sEQSIPNSEFilePath, p_sEQSIPMSMQPath, p_sEQSIPCOMMONFilePath, p_sEQSIPMCXSXFilePath)
    ON DUPLICATE KEY UPDATE sMappedManagerIP = VALUES(sMappedManagerIP), sEQSIPBSEFilePath = VALUES(sEQSIPBSEFilePath),
      sEQSIPNSEFilePath = VALUES(sEQSIPNSEFilePath), sEQSIPMSMQPath = VALUES(sEQSIPMSMQPath), sEQSIPCOMFilePath = VALUES(sEQSIPCOMFilePath),
      sEQSIPMSEFilePath = VALUES(sEQSIPMSEFilePath), dtModifiedOn = NOW();
    SELECT '0' AS sResult;
  END IF;
END //

CREATE PROCEDURE stp_WAEQSIPGetAsset()
BEGIN
  SELECT nAssetId, sAssetName FROM tbl_WAEQSIPAssetMaster ORDER BY nAssetId;
END //

-- The scrips assigned in a category (0 all) of an exchange (0 all), symbol and series by prefix.
CREATE PROCEDURE stp_WAEQSIPGetScripsForAssign(IN p_nExchange INT, IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(20), IN p_nCategory INT)
BEGIN
  SELECT nToken, sSymbol, sSeries, nExchange, nCategory, sCreatedBy, dtCreatedOn FROM tbl_WAEQSIPAssignedScrips
  WHERE (IFNULL(p_nExchange, 0) = 0 OR nExchange = p_nExchange)
    AND (IFNULL(p_nCategory, 0) = 0 OR nCategory = p_nCategory)
    AND sSymbol LIKE CONCAT(UPPER(IFNULL(p_sSymbol, '')), '%')
    AND sSeries LIKE CONCAT(UPPER(IFNULL(p_sSeries, '')), '%')
  ORDER BY sSymbol, sSeries;
END //

-- The staged scrips become the category's assigned scrips of the exchange: when the page had a
-- search filter ('Y' or '1') only the assigned scrips within the symbol and series filter are
-- replaced, otherwise all of them. The staging table is emptied.
CREATE PROCEDURE stp_WAEQSIPSaveAssignedScrips(IN p_nExchange INT, IN p_sSeries VARCHAR(20), IN p_sSymbol VARCHAR(50),
  IN p_sCreatedBy VARCHAR(50), IN p_nCategory INT, IN p_sFilteredSearch VARCHAR(10))
BEGIN
  DECLARE v_bFiltered INT DEFAULT UPPER(IFNULL(p_sFilteredSearch, '')) IN ('Y', '1', 'TRUE');
  DELETE FROM tbl_WAEQSIPAssignedScrips WHERE nExchange = p_nExchange AND nCategory = p_nCategory
    AND (v_bFiltered = 0 OR (sSymbol LIKE CONCAT(IFNULL(p_sSymbol, ''), '%') AND sSeries LIKE CONCAT(IFNULL(p_sSeries, ''), '%')));
  INSERT IGNORE INTO tbl_WAEQSIPAssignedScrips (nCategory, nExchange, nToken, sSymbol, sSeries, sCreatedBy)
  SELECT p_nCategory, p_nExchange, nToken, UPPER(TRIM(sSymbol)), UPPER(TRIM(sSeries)), p_sCreatedBy FROM tbl_WAEQSIPBulkScrips;
  DELETE FROM tbl_WAEQSIPBulkScrips;
  SELECT COUNT(*) AS nAssigned FROM tbl_WAEQSIPAssignedScrips WHERE nExchange = p_nExchange AND nCategory = p_nCategory;
END //

-- The staged ODIN scrips that are assigned to SIP; the staging table is emptied. Equities carry
-- a blank instrument name.
CREATE PROCEDURE stp_WAEQSIPGetScripsMasterWithSymbols()
BEGIN
  SELECT DISTINCT IFNULL(o.sInstrumentName, '') AS sInstrumentName, o.sSymbol, IFNULL(o.sSeries, '') AS sSeries, o.nToken, o.nMarketSegmentId
  FROM tbl_WAEQSIPBulkScripsOM o
    JOIN tbl_WAEQSIPAssignedScrips a ON a.nExchange = o.nMarketSegmentId AND a.nToken = o.nToken;
  DELETE FROM tbl_WAEQSIPBulkScripsOM;
END //

-- Orders of a user (or all when empty) and group, asset, transaction type (0 all), created between
-- two dates, summed per status.
CREATE PROCEDURE stp_WAEQSIPGetMISReport(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nAsset INT, IN p_sFromDate VARCHAR(20),
  IN p_sToDate VARCHAR(20), IN p_nTransactionType INT)
BEGIN
  DECLARE v_dtFrom DATE DEFAULT IFNULL(fn_WAEQSIPToDate(p_sFromDate), '1900-01-01');
  DECLARE v_dtTo DATE DEFAULT IFNULL(fn_WAEQSIPToDate(p_sToDate), '9999-12-31');
  SELECT s.nStatusId, s.sStatusName, COUNT(o.sSIPId) AS nSIPCount, IFNULL(SUM(o.nNoOfInstallments - o.nRemainingInstallments), 0) AS nInstallmentsDone,
    IFNULL(SUM(o.nRemainingInstallments), 0) AS nInstallmentsRemaining
  FROM tbl_WAEQSIPStatusMaster s
    LEFT JOIN tbl_WAEQSIPOrders o ON o.nStatusId = s.nStatusId
      AND (IFNULL(p_sUserId, '') = '' OR o.sLoginUserId = p_sUserId)
      AND (IFNULL(p_sGroupId, '') = '' OR o.sLoginGroupId = p_sGroupId)
      AND (IFNULL(p_nAsset, 0) = 0 OR o.nAsset = p_nAsset)
      AND (IFNULL(p_nTransactionType, 0) = 0 OR o.nTransactionType = p_nTransactionType)
      AND DATE(o.dtCreatedOn) BETWEEN v_dtFrom AND v_dtTo
  GROUP BY s.nStatusId, s.sStatusName ORDER BY s.nStatusId;
END //

CREATE PROCEDURE stp_WAEQSIPGETCAALogs(IN p_sScrip VARCHAR(50), IN p_sSeries VARCHAR(20), IN p_sExchange VARCHAR(20), IN p_nToken INT)
BEGIN
  SELECT nLogId, dtEffectiveDate, nOldSeries, nNewSeries, nToken, sScrip, sSeries, sExchange, nAffectedSIPs, sEnteredBy, dtAppliedOn
  FROM tbl_WAEQSIPCAALog
  WHERE (IFNULL(p_sScrip, '') = '' OR sScrip = p_sScrip)
    AND (IFNULL(p_sSeries, '') = '' OR sSeries = p_sSeries)
    AND (IFNULL(p_sExchange, '') = '' OR sExchange = p_sExchange)
    AND (IFNULL(p_nToken, 0) = 0 OR nToken = p_nToken)
  ORDER BY dtAppliedOn DESC, nLogId DESC;
END //

-- Applies a corporate action (old:new, e.g. a 1:2 split) to the live SIP orders (active or
-- paused, installments left) of the scrip: quantities are multiplied by new/old, cap prices by
-- old/new. Answers 0 applied, 1 the same action was applied before and p_nFlag is not 1 (reapply),
-- 2 a database error, 3 no live SIP order of the scrip, 4 the effective date is not a date,
-- 5 the ratio is not positive.
CREATE PROCEDURE stp_WAEQSIPApplyCAA(IN p_sEffectiveDate VARCHAR(20), IN p_nOldSeries DOUBLE, IN p_nNewSeries DOUBLE, IN p_nToken INT,
  IN p_sScrip VARCHAR(50), IN p_sExchange VARCHAR(20), IN p_sEnteredBy VARCHAR(50), IN p_nFlag INT)
proc: BEGIN
  DECLARE v_dtEffective DATE DEFAULT fn_WAEQSIPToDate(p_sEffectiveDate);
  DECLARE v_nAffected INT DEFAULT 0;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT '2' AS sResult; END;
  IF v_dtEffective IS NULL THEN SELECT '4' AS sResult; LEAVE proc; END IF;
  IF IFNULL(p_nOldSeries, 0) <= 0 OR IFNULL(p_nNewSeries, 0) <= 0 THEN SELECT '5' AS sResult; LEAVE proc; END IF;
  IF IFNULL(p_nFlag, 0) <> 1 AND EXISTS (SELECT 1 FROM tbl_WAEQSIPCAALog WHERE nToken = p_nToken AND sExchange = p_sExchange
      AND dtEffectiveDate = v_dtEffective AND nOldSeries = p_nOldSeries AND nNewSeries = p_nNewSeries) THEN
    SELECT '1' AS sResult; LEAVE proc;
  END IF;
  SELECT COUNT(*) INTO v_nAffected FROM tbl_WAEQSIPOrders WHERE nToken = p_nToken AND nMarketId = p_sExchange
    AND nStatusId IN (1, 2) AND nRemainingInstallments > 0;
  IF v_nAffected = 0 THEN SELECT '3' AS sResult; LEAVE proc; END IF;
  START TRANSACTION;
  INSERT INTO tbl_WAEQSIPCAALog (dtEffectiveDate, nOldSeries, nNewSeries, nToken, sScrip, sSeries, sExchange, nAffectedSIPs, sEnteredBy)
  SELECT v_dtEffective, p_nOldSeries, p_nNewSeries, p_nToken, p_sScrip, MIN(sSeries), p_sExchange, v_nAffected, p_sEnteredBy
  FROM tbl_WAEQSIPOrders WHERE nToken = p_nToken AND nMarketId = p_sExchange AND nStatusId IN (1, 2) AND nRemainingInstallments > 0;
  UPDATE tbl_WAEQSIPOrders SET
    nInvestedVal = IF(nInvestedBy = 1, FLOOR(nInvestedVal * p_nNewSeries / p_nOldSeries), nInvestedVal),
    nCapPrice = ROUND(nCapPrice * p_nOldSeries / p_nNewSeries, 2), sModifiedBy = p_sEnteredBy, dtModifiedOn = NOW()
  WHERE nToken = p_nToken AND nMarketId = p_sExchange AND nStatusId IN (1, 2) AND nRemainingInstallments > 0;
  COMMIT;
  SELECT '0' AS sResult;
END //

-- Tables: assets, order statuses, transaction types, frequencies.
CREATE PROCEDURE stp_WAEQSIPGetSystematicOrderBookFilters()
BEGIN
  SELECT nAssetId, sAssetName FROM tbl_WAEQSIPAssetMaster ORDER BY nAssetId;
  SELECT nStatusId, sStatusName FROM tbl_WAEQSIPStatusMaster ORDER BY nStatusId;
  SELECT nTransactionType, sTransactionTypeName FROM tbl_WAEQSIPTransactionTypeMaster ORDER BY nTransactionType;
  SELECT nFrequencyId, sFrequencyName FROM tbl_WAEQSIPFrequencyMaster ORDER BY nFrequencyId;
END //

-- Filters left empty or 0 take all. Date type 1 compares the creation date, 2 the next
-- installment date.
CREATE PROCEDURE stp_WAEQSIPGetSystematicOrderBook(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nAsset INT, IN p_nStatus INT,
  IN p_nTransactionType INT, IN p_sFromDate VARCHAR(20), IN p_sToDate VARCHAR(20), IN p_nDateType INT)
BEGIN
  DECLARE v_dtFrom DATE DEFAULT IFNULL(fn_WAEQSIPToDate(p_sFromDate), '1900-01-01');
  DECLARE v_dtTo DATE DEFAULT IFNULL(fn_WAEQSIPToDate(p_sToDate), '9999-12-31');
  SELECT o.sSIPId, o.sBasketName, o.sLoginUserId, o.sLoginGroupId, a.sAssetName, t.sTransactionTypeName, o.sSymbol, o.sSeries, o.nMarketId,
    f.sFrequencyName, o.nInvestedBy, o.nInvestedVal, o.nNoOfInstallments, o.nRemainingInstallments, o.dtInstallmentDate, o.nStatusId,
    s.sStatusName, o.dtCreatedOn
  FROM tbl_WAEQSIPOrders o
    LEFT JOIN tbl_WAEQSIPAssetMaster a ON a.nAssetId = o.nAsset
    LEFT JOIN tbl_WAEQSIPTransactionTypeMaster t ON t.nTransactionType = o.nTransactionType
    LEFT JOIN tbl_WAEQSIPFrequencyMaster f ON f.nFrequencyId = o.nFrequencyTypeId
    LEFT JOIN tbl_WAEQSIPStatusMaster s ON s.nStatusId = o.nStatusId
  WHERE (IFNULL(p_sUserId, '') = '' OR o.sLoginUserId = p_sUserId)
    AND (IFNULL(p_sGroupId, '') = '' OR o.sLoginGroupId = p_sGroupId)
    AND (IFNULL(p_nAsset, 0) = 0 OR o.nAsset = p_nAsset)
    AND (IFNULL(p_nStatus, 0) = 0 OR o.nStatusId = p_nStatus)
    AND (IFNULL(p_nTransactionType, 0) = 0 OR o.nTransactionType = p_nTransactionType)
    AND IF(IFNULL(p_nDateType, 1) = 2, o.dtInstallmentDate, DATE(o.dtCreatedOn)) BETWEEN v_dtFrom AND v_dtTo
  ORDER BY o.dtCreatedOn DESC, o.sSIPId;
END //

-- Mode 'B' gives every order of the SIP's basket (same user and basket), any other mode the one order.
CREATE PROCEDURE stp_WAEQSIPGetSIPRequestDetails(IN p_sSIPId VARCHAR(50), IN p_sMode VARCHAR(5))
BEGIN
  SELECT o.* FROM tbl_WAEQSIPOrders o
  WHERE o.sSIPId = p_sSIPId
     OR (UPPER(IFNULL(p_sMode, '')) = 'B' AND EXISTS (SELECT 1 FROM tbl_WAEQSIPOrders b WHERE b.sSIPId = p_sSIPId
       AND b.sLoginUserId = o.sLoginUserId AND b.sBasketName <=> o.sBasketName))
  ORDER BY o.sSIPId;
END //

-- Mode 1 the installments of the SIP, mode 2 its status changes.
CREATE PROCEDURE stp_WAEQSIPGetSystematicDetailedOrderBook(IN p_sSIPId VARCHAR(50), IN p_nMode INT)
BEGIN
  IF IFNULL(p_nMode, 1) = 2 THEN
    SELECT l.sSIPId, l.nOldStatusId, so.sStatusName AS sOldStatusName, l.nNewStatusId, sn.sStatusName AS sNewStatusName, l.sModifiedBy, l.dtModifiedOn
    FROM tbl_WAEQSIPStatusLog l
      LEFT JOIN tbl_WAEQSIPStatusMaster so ON so.nStatusId = l.nOldStatusId
      LEFT JOIN tbl_WAEQSIPStatusMaster sn ON sn.nStatusId = l.nNewStatusId
    WHERE l.sSIPId = p_sSIPId ORDER BY l.nLogId;
  ELSE
    SELECT sSIPId, nInstallmentNo, dtInstallmentDate, nOrderPrice, nOriginalQuantity, nRequest, sRemarks, nStatusId, sExportMode,
      nOdinSentStatus, dtCreatedOn
    FROM tbl_WAEQSIPInstallments WHERE sSIPId = p_sSIPId ORDER BY nInstallmentNo, nInstallmentId;
  END IF;
END //

-- Not called: EQSIPMaster.GetSchedularTime is private and unused.
CREATE PROCEDURE stp_WAEQSIPGetSchedularDetails(IN p_nTransactionType INT)
BEGIN
  SELECT nFileExportMode, nFileType, tEQExportTime, tMFExportTime, nHolidayExport, nBufferTime FROM tbl_WAEQSIPSettings WHERE nSettingId = 1;
END //

-- Frequency 0 gives all of them.
CREATE PROCEDURE stp_WAEQSIPGetFrequencyDetails(IN p_nFrequencyId INT)
BEGIN
  SELECT nFrequencyId, sFrequencyName, nMinInstallments, nMaxInstallments,
    FIND_IN_SET(nFrequencyId, (SELECT sFrequencyAllowed FROM tbl_WAEQSIPSettings WHERE nSettingId = 1)) > 0 AS bAllowed
  FROM tbl_WAEQSIPFrequencyMaster WHERE IFNULL(p_nFrequencyId, 0) = 0 OR nFrequencyId = p_nFrequencyId ORDER BY nFrequencyId;
END //

-- Table 0 nResult: 1 changed (and logged), 0 no such SIP or it is completed, 2 already in that
-- status; table 1 the order as it stands.
CREATE PROCEDURE stp_WAEQSIPInsertAndUpdateOrderStatus(IN p_sSIPId VARCHAR(50), IN p_nStatus INT, IN p_sUserId VARCHAR(50))
BEGIN
  DECLARE v_nOld INT DEFAULT (SELECT nStatusId FROM tbl_WAEQSIPOrders WHERE sSIPId = p_sSIPId);
  IF v_nOld IS NULL OR v_nOld = 3 THEN
    SELECT 0 AS nResult;
  ELSEIF v_nOld = p_nStatus THEN
    SELECT 2 AS nResult;
  ELSE
    UPDATE tbl_WAEQSIPOrders SET nStatusId = p_nStatus, sModifiedBy = p_sUserId, dtModifiedOn = NOW() WHERE sSIPId = p_sSIPId;
    INSERT INTO tbl_WAEQSIPStatusLog (sSIPId, nOldStatusId, nNewStatusId, sModifiedBy) VALUES (p_sSIPId, v_nOld, p_nStatus, p_sUserId);
    SELECT 1 AS nResult;
  END IF;
  SELECT sSIPId, nStatusId, sModifiedBy, dtModifiedOn FROM tbl_WAEQSIPOrders WHERE sSIPId = p_sSIPId;
END //

-- The comma-separated SIP ids (existing orders only) get a message log row each.
CREATE PROCEDURE stp_WAEQSIPMessageLog(IN p_sSIPList VARCHAR(8000))
BEGIN
  DECLARE v_sRest VARCHAR(8001) DEFAULT CONCAT(IFNULL(p_sSIPList, ''), ',');
  DECLARE v_sSIPId VARCHAR(50);
  WHILE LOCATE(',', v_sRest) > 0 DO
    SET v_sSIPId = TRIM(SUBSTRING_INDEX(v_sRest, ',', 1));
    SET v_sRest = SUBSTRING(v_sRest, LOCATE(',', v_sRest) + 1);
    IF v_sSIPId <> '' AND EXISTS (SELECT 1 FROM tbl_WAEQSIPOrders WHERE sSIPId = v_sSIPId) THEN
      INSERT INTO tbl_WAEQSIPMessageLog (sSIPId) VALUES (v_sSIPId);
    END IF;
  END WHILE;
END //

CREATE PROCEDURE stp_WAEQSIPGetSystematicOrderDetailsBySIPId(IN p_sSIPId VARCHAR(50))
BEGIN
  SELECT o.*, a.sAssetName, t.sTransactionTypeName, f.sFrequencyName, s.sStatusName
  FROM tbl_WAEQSIPOrders o
    LEFT JOIN tbl_WAEQSIPAssetMaster a ON a.nAssetId = o.nAsset
    LEFT JOIN tbl_WAEQSIPTransactionTypeMaster t ON t.nTransactionType = o.nTransactionType
    LEFT JOIN tbl_WAEQSIPFrequencyMaster f ON f.nFrequencyId = o.nFrequencyTypeId
    LEFT JOIN tbl_WAEQSIPStatusMaster s ON s.nStatusId = o.nStatusId
  WHERE o.sSIPId = p_sSIPId;
END //

DELIMITER ;
