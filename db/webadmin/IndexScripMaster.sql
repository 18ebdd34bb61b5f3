-- Index list and the default scrip templates (IndexScripMaster.cs). The indexes themselves live in
-- UploadIndex.sql (the index upload writes them).
CREATE TABLE tbl_WAScripTemplateMaster (
  sTemplateName VARCHAR(50) NOT NULL PRIMARY KEY,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WAScripTemplateDetails (
  sTemplateName VARCHAR(50) NOT NULL,
  nMarketType INT NULL,
  sExchange VARCHAR(20) NOT NULL,
  sScripCode VARCHAR(50) NOT NULL,
  sSeries VARCHAR(10) NULL,
  sScripName VARCHAR(100) NULL,
  sMappedCode VARCHAR(50) NULL,
  sStatus VARCHAR(5) NULL,
  PRIMARY KEY (sTemplateName, sExchange, sScripCode)
);

-- Staging, by position: market type, exchange, scrip code, series, scrip name, mapped code, status.
CREATE TABLE tbl_WABulkScripTemplatesDetails (
  nMarketType INT NULL,
  sExchange VARCHAR(20) NULL,
  sScripCode VARCHAR(50) NULL,
  sSeries VARCHAR(10) NULL,
  sScripName VARCHAR(100) NULL,
  sMappedCode VARCHAR(50) NULL,
  sStatus VARCHAR(5) NULL
);

DELIMITER //

-- Status: 0 all, 1 active, 2 inactive. A group sees the indexes open to every group and those
-- naming it.
CREATE PROCEDURE stp_PHOENIXGetIndexList(IN p_sExchange VARCHAR(20), IN p_sIndexName VARCHAR(50), IN p_nStatus INT, IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT i.nIndexId, i.sIndexName, e.sExchangeName, i.nMarketSegmentId, i.nStatus,
    (SELECT COUNT(*) FROM tbl_PHOENIXIndexConstituents c WHERE c.nMarketSegmentId = i.nMarketSegmentId AND c.sIndexName = i.sIndexName) AS nConstituents
  FROM tbl_PHOENIXIndexMaster i JOIN tbl_PHOENIXExchangeMaster e ON e.nMarketSegmentId = i.nMarketSegmentId
  WHERE (IFNULL(p_sExchange, '') = '' OR e.sExchangeName = p_sExchange)
    AND (IFNULL(p_sIndexName, '') = '' OR i.sIndexName LIKE CONCAT('%', p_sIndexName, '%'))
    AND (IFNULL(p_nStatus, 0) = 0 OR i.nStatus = IF(p_nStatus = 1, 1, 0))
    AND (IFNULL(p_sGroupId, '') = '' OR IFNULL(i.sGroupIds, '') = '' OR FIND_IN_SET(p_sGroupId, i.sGroupIds) > 0)
  ORDER BY e.sExchangeName, i.sIndexName;
END //

CREATE PROCEDURE stp_ARIANTHGetIndexList()
BEGIN
  SELECT i.nIndexId, i.sIndexName, i.nMarketSegmentId, e.sExchangeName
  FROM tbl_PHOENIXIndexMaster i JOIN tbl_PHOENIXExchangeMaster e ON e.nMarketSegmentId = i.nMarketSegmentId
  WHERE i.nStatus = 1 ORDER BY e.sExchangeName, i.sIndexName;
END //

CREATE PROCEDURE stp_WAGetDefaultTemplatesForApp()
BEGIN
  SELECT t.sTemplateName, COUNT(d.sScripCode) AS nScrips
  FROM tbl_WAScripTemplateMaster t LEFT JOIN tbl_WAScripTemplateDetails d ON d.sTemplateName = t.sTemplateName
  GROUP BY t.sTemplateName ORDER BY t.sTemplateName;
END //

CREATE PROCEDURE stp_WAGetScripTemplateDetails(IN p_sTemplateName VARCHAR(50))
BEGIN
  SELECT nMarketType, sExchange, sScripCode, sSeries, sScripName, sMappedCode, sStatus
  FROM tbl_WAScripTemplateDetails WHERE sTemplateName = p_sTemplateName ORDER BY sExchange, sScripName;
END //

-- Replaces the template's scrips with the staged rows: 1 saved, 0 no name or nothing staged.
-- The staged rows are cleared either way.
CREATE PROCEDURE stp_WASaveScripTemplateDetails(IN p_sTemplateName VARCHAR(50))
BEGIN
  IF IFNULL(p_sTemplateName, '') = '' OR NOT EXISTS (SELECT 1 FROM tbl_WABulkScripTemplatesDetails) THEN
    DELETE FROM tbl_WABulkScripTemplatesDetails;
    SELECT 0 AS nResult;
  ELSE
    INSERT INTO tbl_WAScripTemplateMaster (sTemplateName) VALUES (p_sTemplateName) ON DUPLICATE KEY UPDATE dtModifiedOn = NOW();
    DELETE FROM tbl_WAScripTemplateDetails WHERE sTemplateName = p_sTemplateName;
    INSERT IGNORE INTO tbl_WAScripTemplateDetails (sTemplateName, nMarketType, sExchange, sScripCode, sSeries, sScripName, sMappedCode, sStatus)
    SELECT p_sTemplateName, nMarketType, sExchange, sScripCode, sSeries, sScripName, sMappedCode, sStatus
    FROM tbl_WABulkScripTemplatesDetails WHERE sExchange IS NOT NULL AND sScripCode IS NOT NULL;
    DELETE FROM tbl_WABulkScripTemplatesDetails;
    SELECT 1 AS nResult;
  END IF;
END //

DELIMITER ;
