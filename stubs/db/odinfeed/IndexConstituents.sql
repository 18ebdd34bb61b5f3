-- Stand-in for the trading host's feed database (ODINFEED): the index constituents the feed
-- serves, and the staging table UploadIndex bulk-copies an upload into.
CREATE TABLE tbl_IndexConstituents (
  sIndexName VARCHAR(50) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NULL,
  sSeries VARCHAR(10) NULL,
  sISINCode VARCHAR(20) NULL,
  sInstrumentName VARCHAR(20) NULL,
  dtUpdatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nMarketSegmentId, sIndexName, nToken)
);

CREATE TABLE tbl_PHOENIXBulkIndexConstituents (
  sIndexName VARCHAR(50) NULL,
  nMarketSegmentId INT NULL,
  nToken INT NULL,
  sSymbol VARCHAR(50) NULL,
  sSeries VARCHAR(10) NULL,
  sISINCode VARCHAR(20) NULL,
  sInstrumentName VARCHAR(20) NULL,
  dtUploadedOn DATETIME NULL
);

-- One row per update run, with the number of constituents it brought in.
CREATE TABLE tbl_PHOENIXConstituentsUpdateLog (
  nRunId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nConstituents INT NOT NULL,
  dtUpdatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

CREATE PROCEDURE stp_PHOENIXTruncateBulkConstituents()
BEGIN
  TRUNCATE TABLE tbl_PHOENIXBulkIndexConstituents;
END //

-- Replaces the constituents of every index in the staging table with the staged rows and logs
-- the run. The rows affected add up (log row, deleted and inserted constituents), so a run that
-- brought nothing in reports exactly 1, which the caller takes as a failure.
CREATE PROCEDURE stp_PHOENIXUpdateConstituents()
BEGIN
  INSERT INTO tbl_PHOENIXConstituentsUpdateLog (nConstituents)
  SELECT COUNT(*) FROM tbl_PHOENIXBulkIndexConstituents WHERE sIndexName IS NOT NULL AND nToken IS NOT NULL;
  DELETE c FROM tbl_IndexConstituents c
    JOIN (SELECT DISTINCT nMarketSegmentId, sIndexName FROM tbl_PHOENIXBulkIndexConstituents) b
      ON b.nMarketSegmentId = c.nMarketSegmentId AND b.sIndexName = c.sIndexName;
  INSERT IGNORE INTO tbl_IndexConstituents (sIndexName, nMarketSegmentId, nToken, sSymbol, sSeries, sISINCode, sInstrumentName)
  SELECT sIndexName, nMarketSegmentId, nToken, sSymbol, sSeries, sISINCode, sInstrumentName
  FROM tbl_PHOENIXBulkIndexConstituents WHERE sIndexName IS NOT NULL AND nToken IS NOT NULL;
  TRUNCATE TABLE tbl_PHOENIXBulkIndexConstituents;
END //

DELIMITER ;
