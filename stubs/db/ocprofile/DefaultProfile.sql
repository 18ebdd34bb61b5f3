-- Stand-in for the trading host's OC profile database: the default (system) profiles' scrips and
-- the staging table ScripMasterDetails and DefaultProfileScripsExpiry bulk-copy into. The profiles
-- keep the pages' (normal) segment ids; staged rows carry the host's mapped ids (MSID).
CREATE TABLE tbl_OCMarketSegment (
  nSegmentId INT NOT NULL PRIMARY KEY,
  nMarketSegmentId INT NOT NULL UNIQUE
);

INSERT INTO tbl_OCMarketSegment (nSegmentId, nMarketSegmentId) VALUES
  (1, 1), (2, 2), (13, 4), (3, 8), (4, 16), (5, 32), (7, 64), (15, 512), (16, 1024), (17, 2048);

CREATE TABLE tbl_SystemProfile (
  nProfileId INT NOT NULL,
  sProfileName VARCHAR(50) NULL,
  sUserCode VARCHAR(50) NULL,
  nSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NULL,
  sSeries VARCHAR(10) NULL,
  nExpiryDate INT NOT NULL DEFAULT 0,
  nStrikePrice DOUBLE NOT NULL DEFAULT -1,
  sOptionType VARCHAR(5) NOT NULL DEFAULT '',
  sInstrumentName VARCHAR(20) NOT NULL DEFAULT '',
  nInstrumentType INT NULL,
  nSequenceNum INT NOT NULL DEFAULT 0,
  nRegularLot INT NULL,
  nPriceTick INT NULL,
  nPriceBdAttribute INT NULL,
  nOldToken INT NULL,
  sISINCode VARCHAR(20) NULL,
  nAssetToken INT NOT NULL DEFAULT 0,
  PRIMARY KEY (nProfileId, nSegmentId, nToken)
);

-- Staging, by position: profile, name, user code, MSID, token, symbol, series, expiry, strike,
-- option type, instrument, instrument type, sequence, lot, tick, price attribute, old token, ISIN,
-- asset token.
CREATE TABLE tbl_BulkSystemProfile (
  nProfileId INT NULL,
  sProfileName VARCHAR(50) NULL,
  sUserCode VARCHAR(50) NULL,
  nMarketSegmentId INT NULL,
  nToken INT NULL,
  sSymbol VARCHAR(50) NULL,
  sSeries VARCHAR(10) NULL,
  nExpiryDate INT NULL,
  nStrikePrice DOUBLE NULL,
  sOptionType VARCHAR(5) NULL,
  sInstrumentName VARCHAR(20) NULL,
  nInstrumentType INT NULL,
  nSequenceNum INT NULL,
  nRegularLot INT NULL,
  nPriceTick INT NULL,
  nPriceBdAttribute INT NULL,
  nOldToken INT NULL,
  sISINCode VARCHAR(20) NULL,
  nAssetToken INT NULL
);

DELIMITER //

CREATE PROCEDURE stp_TruncateBulkSystemProfile()
BEGIN
  TRUNCATE TABLE tbl_BulkSystemProfile;
END //

-- Replaces the scrips of every staged profile with the staged rows: 1 saved, 0 nothing staged.
CREATE PROCEDURE stp_SaveDefaultProfileScripDetailsInSP()
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tbl_BulkSystemProfile WHERE nProfileId IS NOT NULL) THEN
    SELECT 0 AS nResult, 0 AS nScrips;
  ELSE
    DELETE FROM tbl_SystemProfile WHERE nProfileId IN (SELECT nProfileId FROM tbl_BulkSystemProfile);
    INSERT IGNORE INTO tbl_SystemProfile (nProfileId, sProfileName, sUserCode, nSegmentId, nToken, sSymbol, sSeries, nExpiryDate,
      nStrikePrice, sOptionType, sInstrumentName, nInstrumentType, nSequenceNum, nRegularLot, nPriceTick, nPriceBdAttribute,
      nOldToken, sISINCode, nAssetToken)
    SELECT b.nProfileId, b.sProfileName, b.sUserCode, IFNULL(m.nSegmentId, b.nMarketSegmentId), b.nToken, b.sSymbol, b.sSeries,
      IFNULL(b.nExpiryDate, 0), IFNULL(b.nStrikePrice, -1), IFNULL(b.sOptionType, ''), IFNULL(b.sInstrumentName, ''),
      b.nInstrumentType, IFNULL(b.nSequenceNum, 0), b.nRegularLot, b.nPriceTick, b.nPriceBdAttribute, b.nOldToken, b.sISINCode,
      IFNULL(b.nAssetToken, 0)
    FROM tbl_BulkSystemProfile b LEFT JOIN tbl_OCMarketSegment m ON m.nMarketSegmentId = b.nMarketSegmentId
    WHERE b.nProfileId IS NOT NULL AND b.nToken IS NOT NULL;
    SELECT 1 AS nResult, COUNT(*) AS nScrips FROM tbl_BulkSystemProfile WHERE nProfileId IS NOT NULL;
  END IF;
END //

CREATE PROCEDURE stp_GetDefaultProfileScripsList()
BEGIN
  SELECT nProfileId, sProfileName, sUserCode, nSegmentId, nToken, sSymbol, sSeries, nExpiryDate, nStrikePrice, sOptionType,
    sInstrumentName, nSequenceNum, nRegularLot, nPriceTick, sISINCode, nAssetToken
  FROM tbl_SystemProfile ORDER BY nProfileId, nSequenceNum, nToken;
END //

-- The profiles' contracts whose expiry has passed.
CREATE PROCEDURE stp_OCGetScripsExpiryDateFromSP()
BEGIN
  SELECT DISTINCT nSegmentId, nAssetToken, sInstrumentName, nStrikePrice, sOptionType
  FROM tbl_SystemProfile
  WHERE nExpiryDate > 0 AND DATE(DATE_ADD('1980-01-01', INTERVAL nExpiryDate SECOND)) < CURDATE();
END //

-- Puts each staged (latest expiry) contract in place of the expired contract of the same
-- underlying, instrument, strike and option type in every profile.
CREATE PROCEDURE stp_OCInsertLatestExpiryScripDetails()
BEGIN
  UPDATE IGNORE tbl_SystemProfile sp
    JOIN tbl_OCMarketSegment m ON m.nSegmentId = sp.nSegmentId
    JOIN tbl_BulkSystemProfile b ON b.nMarketSegmentId = m.nMarketSegmentId AND b.nAssetToken = sp.nAssetToken
      AND b.sInstrumentName = sp.sInstrumentName AND b.nStrikePrice = sp.nStrikePrice AND b.sOptionType = sp.sOptionType
  SET sp.nOldToken = sp.nToken, sp.nToken = b.nToken, sp.sSymbol = b.sSymbol, sp.sSeries = b.sSeries,
    sp.nExpiryDate = b.nExpiryDate, sp.nInstrumentType = b.nInstrumentType, sp.nRegularLot = b.nRegularLot,
    sp.nPriceTick = b.nPriceTick, sp.nPriceBdAttribute = b.nPriceBdAttribute, sp.sISINCode = b.sISINCode
  WHERE sp.nExpiryDate > 0 AND DATE(DATE_ADD('1980-01-01', INTERVAL sp.nExpiryDate SECOND)) < CURDATE();
  SELECT ROW_COUNT() AS nRolled;
END //

DELIMITER ;
