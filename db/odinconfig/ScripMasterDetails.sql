-- The templates' OC profile and feed database connections (one row per template), read by the
-- utilities that push scrips and index constituents to every template's databases when the single
-- interface is on (ScripMasterDetails, DefaultProfileScripsExpiry, UploadIndex).
CREATE TABLE tbl_DATUtilityTemplates (
  sTemplateId VARCHAR(50) NOT NULL PRIMARY KEY,
  sOCDSNString VARCHAR(500) NULL,
  sOCFeedDSNString VARCHAR(500) NULL
);

DELIMITER //

CREATE PROCEDURE stp_GetAllTemplatesForDATUtility()
BEGIN
  SELECT sTemplateId, sOCDSNString, sOCFeedDSNString FROM tbl_DATUtilityTemplates ORDER BY sTemplateId;
END //

DELIMITER ;
