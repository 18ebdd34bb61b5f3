-- Index constituents upload (UploadIndex.cs): exchanges and indexes, the constituents saved here,
-- the staging tables the sheet and the scrip info are bulk-copied into, the upload's error log and
-- the log of the pushes to the feed databases. Segment ids are the trading host's mapped ids.
CREATE TABLE tbl_PHOENIXExchangeMaster (
  nMarketSegmentId INT NOT NULL PRIMARY KEY,
  sExchangeName VARCHAR(20) NOT NULL
);

INSERT INTO tbl_PHOENIXExchangeMaster (nMarketSegmentId, sExchangeName) VALUES
  (1, 'NSE'), (8, 'BSE'), (32, 'MCX'), (64, 'NCDEX');

CREATE TABLE tbl_PHOENIXIndexMaster (
  nIndexId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sIndexName VARCHAR(50) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nStatus INT NOT NULL DEFAULT 1,
  sGroupIds VARCHAR(500) NULL,
  dtCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uq_PHOENIXIndex (nMarketSegmentId, sIndexName)
);

INSERT INTO tbl_PHOENIXIndexMaster (sIndexName, nMarketSegmentId) VALUES ('NIFTY 50', 1), ('SENSEX', 8);

CREATE TABLE tbl_PHOENIXIndexConstituents (
  sIndexName VARCHAR(50) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NULL,
  sSeries VARCHAR(10) NULL,
  sISINCode VARCHAR(20) NULL,
  sInstrumentName VARCHAR(20) NULL,
  dtUploadedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nMarketSegmentId, sIndexName, nToken)
);

-- Scrip info of the sheet's scrips from the trading host (stp_PHOENIXGetScripInfo), by position.
CREATE TABLE tbl_PHOENIXBulkISINMapping (
  sSymbol VARCHAR(50) NULL,
  sSeries VARCHAR(10) NULL,
  sISINCode VARCHAR(20) NULL,
  nToken INT NULL,
  nMarketSegmentId INT NULL,
  sInstrumentName VARCHAR(20) NULL,
  nExpiryDate INT NULL
);

-- The sheet's rows, by position; stp_PHOENIXTokenMapping fills in the rest and sets nMapped.
CREATE TABLE tbl_PHOENIXBulkIndexDetails (
  sSymbol VARCHAR(50) NULL,
  nToken VARCHAR(20) NULL,
  sISINCode VARCHAR(20) NULL,
  sSeries VARCHAR(10) NULL,
  sInstrumentName VARCHAR(20) NULL,
  nMarketSegmentId INT NULL,
  sIndex VARCHAR(50) NULL,
  nMapped TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE tbl_PHOENIXUploadErrorLog (
  nRowId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sIndexName VARCHAR(50) NULL,
  sScrip VARCHAR(50) NULL,
  sErrorMessage VARCHAR(200) NOT NULL
);

CREATE TABLE tbl_PHOENIXUploadUtilityLog (
  nLogId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sEnteredBy VARCHAR(50) NULL,
  sTemplateId VARCHAR(50) NULL,
  sServerIp VARCHAR(100) NULL,
  sDbName VARCHAR(100) NULL,
  sStatus VARCHAR(20) NULL,
  sErrMsg VARCHAR(1000) NULL,
  dtLoggedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Application-wide switches read by name; the upload reads CONST_SINGLE_USER_INTERFACE_FLAG (ON:
-- push to every template's feed database).
CREATE TABLE tbl_ApplicationConfig (
  sParamName VARCHAR(100) NOT NULL PRIMARY KEY,
  sParamValue VARCHAR(1000) NULL
);

INSERT INTO tbl_ApplicationConfig (sParamName, sParamValue) VALUES ('CONST_SINGLE_USER_INTERFACE_FLAG', 'OFF');

DELIMITER //

CREATE PROCEDURE stp_PHOENIXGetExchangeNames()
BEGIN
  SELECT nMarketSegmentId, sExchangeName FROM tbl_PHOENIXExchangeMaster ORDER BY nMarketSegmentId;
END //

CREATE PROCEDURE stp_PHOENIXGetIndexNames(IN p_nMarketSegmentId INT)
BEGIN
  SELECT nIndexId, sIndexName, nMarketSegmentId FROM tbl_PHOENIXIndexMaster
  WHERE nMarketSegmentId = p_nMarketSegmentId AND nStatus = 1 ORDER BY sIndexName;
END //

-- Maps the staged sheet rows of a segment to tokens: rows naming an ISIN code (NSE) by ISIN and
-- series, rows naming a scrip code (BSE) by token, rows naming a symbol (MCX, NCDEX) to its
-- nearest running future.
CREATE PROCEDURE stp_PHOENIXTokenMapping(IN p_nMarketSegmentId INT)
BEGIN
  UPDATE tbl_PHOENIXBulkIndexDetails d
    JOIN tbl_PHOENIXBulkISINMapping m ON m.sISINCode = d.sISINCode AND (IFNULL(d.sSeries, '') = '' OR m.sSeries = d.sSeries)
  SET d.nToken = m.nToken, d.sSymbol = m.sSymbol, d.sSeries = m.sSeries, d.sInstrumentName = m.sInstrumentName, d.nMapped = 1
  WHERE d.nMarketSegmentId = p_nMarketSegmentId AND IFNULL(d.sISINCode, '') <> '';

  UPDATE tbl_PHOENIXBulkIndexDetails d
    JOIN tbl_PHOENIXBulkISINMapping m ON m.nToken = d.nToken
  SET d.sSymbol = m.sSymbol, d.sSeries = m.sSeries, d.sISINCode = m.sISINCode, d.sInstrumentName = m.sInstrumentName, d.nMapped = 1
  WHERE d.nMarketSegmentId = p_nMarketSegmentId AND d.nMapped = 0 AND IFNULL(d.sISINCode, '') = '' AND IFNULL(d.nToken, '') <> '';

  UPDATE tbl_PHOENIXBulkIndexDetails d
    JOIN tbl_PHOENIXBulkISINMapping m ON m.sSymbol = d.sSymbol
      AND m.nExpiryDate = (SELECT MIN(m2.nExpiryDate) FROM tbl_PHOENIXBulkISINMapping m2 WHERE m2.sSymbol = m.sSymbol)
  SET d.nToken = m.nToken, d.sSeries = m.sSeries, d.sISINCode = m.sISINCode, d.sInstrumentName = m.sInstrumentName, d.nMapped = 1
  WHERE d.nMarketSegmentId = p_nMarketSegmentId AND d.nMapped = 0 AND IFNULL(d.sISINCode, '') = ''
    AND IFNULL(d.nToken, '') = '' AND IFNULL(d.sSymbol, '') <> '';

  SELECT COUNT(*) AS nMapped FROM tbl_PHOENIXBulkIndexDetails WHERE nMarketSegmentId = p_nMarketSegmentId AND nMapped = 1;
END //

-- Logs the rows that did not map, replaces the constituents of each uploaded index with the mapped
-- rows and empties the staging tables. Returns the constituents of the uploaded indexes (for the
-- feed databases), then the sheet rows that were mapped.
CREATE PROCEDURE stp_PHOENIXFillIndexConstituents(IN p_nMarketSegmentId INT)
BEGIN
  DELETE FROM tbl_PHOENIXUploadErrorLog;
  INSERT INTO tbl_PHOENIXUploadErrorLog (sIndexName, sScrip, sErrorMessage)
  SELECT sIndex, COALESCE(NULLIF(sISINCode, ''), NULLIF(nToken, ''), sSymbol),
    IF(IFNULL(sIndex, '') = '', 'Index name is blank', 'Scrip not found in the scrip master')
  FROM tbl_PHOENIXBulkIndexDetails
  WHERE nMarketSegmentId = p_nMarketSegmentId AND (nMapped = 0 OR IFNULL(sIndex, '') = '');

  DROP TEMPORARY TABLE IF EXISTS tmp_PHOENIXMapped;
  CREATE TEMPORARY TABLE tmp_PHOENIXMapped AS
    SELECT DISTINCT sIndex, CAST(nToken AS INT) AS nToken, sSymbol, sSeries, sISINCode, sInstrumentName
    FROM tbl_PHOENIXBulkIndexDetails
    WHERE nMarketSegmentId = p_nMarketSegmentId AND nMapped = 1 AND IFNULL(sIndex, '') <> '';

  INSERT IGNORE INTO tbl_PHOENIXIndexMaster (sIndexName, nMarketSegmentId) SELECT DISTINCT sIndex, p_nMarketSegmentId FROM tmp_PHOENIXMapped;
  DELETE FROM tbl_PHOENIXIndexConstituents
  WHERE nMarketSegmentId = p_nMarketSegmentId AND sIndexName IN (SELECT sIndex FROM tmp_PHOENIXMapped);
  INSERT IGNORE INTO tbl_PHOENIXIndexConstituents (sIndexName, nMarketSegmentId, nToken, sSymbol, sSeries, sISINCode, sInstrumentName)
  SELECT sIndex, p_nMarketSegmentId, nToken, sSymbol, sSeries, sISINCode, sInstrumentName FROM tmp_PHOENIXMapped;

  SELECT c.sIndexName, c.nMarketSegmentId, c.nToken, c.sSymbol, c.sSeries, c.sISINCode, c.sInstrumentName, c.dtUploadedOn
  FROM tbl_PHOENIXIndexConstituents c
  WHERE c.nMarketSegmentId = p_nMarketSegmentId AND c.sIndexName IN (SELECT sIndex FROM tmp_PHOENIXMapped)
  ORDER BY c.sIndexName, c.sSymbol;
  SELECT sIndex, sSymbol, nToken FROM tmp_PHOENIXMapped ORDER BY sIndex, sSymbol;

  DROP TEMPORARY TABLE tmp_PHOENIXMapped;
  DELETE FROM tbl_PHOENIXBulkIndexDetails;
  DELETE FROM tbl_PHOENIXBulkISINMapping;
END //

CREATE PROCEDURE stp_PHOENIXGetUploadErrorLog()
BEGIN
  SELECT sIndexName, sScrip, sErrorMessage FROM tbl_PHOENIXUploadErrorLog ORDER BY nRowId;
END //

-- Empties the log of the last push to the feed databases.
CREATE PROCEDURE stp_PHOENIXCleanLastUploadLog()
BEGIN
  DELETE FROM tbl_PHOENIXUploadUtilityLog;
END //

CREATE PROCEDURE stp_PHOENIXInsertUploadUtilityLog(IN p_sEnteredBy VARCHAR(50), IN p_sTemplateId VARCHAR(50), IN p_sServerIp VARCHAR(100),
  IN p_sDbName VARCHAR(100), IN p_sStatus VARCHAR(20), IN p_sErrMsg VARCHAR(1000))
BEGIN
  INSERT INTO tbl_PHOENIXUploadUtilityLog (sEnteredBy, sTemplateId, sServerIp, sDbName, sStatus, sErrMsg)
  VALUES (p_sEnteredBy, p_sTemplateId, p_sServerIp, p_sDbName, p_sStatus, p_sErrMsg);
END //

DELIMITER ;
