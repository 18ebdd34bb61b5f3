-- What the template cache (TemplateMasterRedis, SITemplate, RedisSITemplateDiet) reads from the
-- connection templates of TemplateMaster.sql, and the path files a dynamic link template is
-- published as for each front end (front-end numbers as in webadmin's tbl_WAMasterFrontEndType:
-- 2 DIET, 3 TWS, 4 CNT, 5 ribbon), which the desktop front ends load their links from.
CREATE TABLE tbl_WALinkTemplateFiles (
  nLinkTemplateId INT NOT NULL,
  nFrontEndType INT NOT NULL,
  sPathDotTxt VARCHAR(500) NOT NULL,
  sPathDotTxt1 VARCHAR(500) NOT NULL DEFAULT '',
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nLinkTemplateId, nFrontEndType)
);

DELIMITER //
CREATE PROCEDURE stp_WAGetAllTemplatesName()
BEGIN
  SELECT sTemplateId FROM tbl_TemplateMaster ORDER BY sTemplateId;
END //

-- The templates that use a dynamic link template.
CREATE PROCEDURE stp_WAGetTemplateIdByDLId(IN p_nLinkTemplateId INT)
BEGIN
  SELECT sTemplateId FROM tbl_TemplateMaster WHERE nLinkTemplateId = p_nLinkTemplateId ORDER BY sTemplateId;
END //

-- First the template's settings (its own path file; the manager version from its JSONData; when
-- its link files last changed, Unix seconds, 0 when it has none), then the link path files of
-- its link template per front end ('' where there is none).
CREATE PROCEDURE stp_WAGetSITemplate(IN p_sTemplateId VARCHAR(50))
BEGIN
  SELECT t.sTemplateId, t.sOCIP, t.sOCIntPort, t.sOCIntWSSPort, t.sOCBcastIP, t.sOCBcastPort, t.sOCBcastWSSPort,
    t.sAuthDietURL, t.sChartsURL, t.sForgotPwdURL, t.sInteractIP, t.sInteractPort, t.sBcastTCPIP, t.sBcastTCPIPPort,
    t.sBcastUDPIP, t.sBcastUDPIPPort, t.sRemoteHost, t.sAutoReconnect, t.sReconnectTries, t.sReconnectTimeout,
    t.sBrokerInfodotTxt, t.sClientInfodotTxt, t.sPathdotTxt AS sPathDotTxt, '' AS sPathDotTxt1,
    t.sOCSessionRedisURL, t.sOCTransOCURL, t.JSONData,
    IFNULL(JSON_VALUE(t.JSONData, '$.ManagerVersion'), '') AS sManagerVersion,
    IFNULL((SELECT UNIX_TIMESTAMP(MAX(f.dtModifiedOn)) FROM tbl_WALinkTemplateFiles f WHERE f.nLinkTemplateId = t.nLinkTemplateId), 0) AS nLinkLastModifiedDate
  FROM tbl_TemplateMaster t WHERE t.sTemplateId = p_sTemplateId;
  SELECT IFNULL(MAX(CASE WHEN f.nFrontEndType = 2 THEN f.sPathDotTxt END), '') AS sPathDotTxtDIET,
    IFNULL(MAX(CASE WHEN f.nFrontEndType = 2 THEN f.sPathDotTxt1 END), '') AS sPathDotTxt1DIET,
    IFNULL(MAX(CASE WHEN f.nFrontEndType = 3 THEN f.sPathDotTxt END), '') AS sPathDotTxtTWS,
    IFNULL(MAX(CASE WHEN f.nFrontEndType = 3 THEN f.sPathDotTxt1 END), '') AS sPathDotTxt1TWS,
    IFNULL(MAX(CASE WHEN f.nFrontEndType = 5 THEN f.sPathDotTxt END), '') AS sPathDotTxtRIBBONDIET,
    IFNULL(MAX(CASE WHEN f.nFrontEndType = 5 THEN f.sPathDotTxt1 END), '') AS sPathDotTxt1RIBBONDIET,
    IFNULL(MAX(CASE WHEN f.nFrontEndType = 4 THEN f.sPathDotTxt END), '') AS sPathDotTxtCNT,
    IFNULL(MAX(CASE WHEN f.nFrontEndType = 4 THEN f.sPathDotTxt1 END), '') AS sPathDotTxt1CNT
  FROM tbl_TemplateMaster t LEFT JOIN tbl_WALinkTemplateFiles f ON f.nLinkTemplateId = t.nLinkTemplateId
  WHERE t.sTemplateId = p_sTemplateId;
END //
DELIMITER ;
