-- Dynamic link templates: named sets of links (front end, link type, display name, URL, menu
-- position, icon, tooltip) that a connection template points at (DynamicLinksMaster.cs), with
-- the front-end, link-type and menu masters they choose from.
CREATE TABLE tbl_WAMasterFrontEndType (
  nFrontEndType INT NOT NULL PRIMARY KEY,
  sFrontEndName VARCHAR(50) NOT NULL
);
INSERT INTO tbl_WAMasterFrontEndType VALUES (1, 'Internet Booking'), (2, 'DIET'), (3, 'TWS'), (4, 'CNT'), (5, 'RIBBON');

CREATE TABLE tbl_WAMasterLinkType (
  nLinkType INT NOT NULL PRIMARY KEY,
  nFrontEndType INT NOT NULL,
  sLinkTypeName VARCHAR(50) NOT NULL
);
INSERT INTO tbl_WAMasterLinkType VALUES (1, 1, 'Menu link'), (2, 1, 'Footer link'), (3, 2, 'Menu link'), (4, 3, 'Menu link');

-- A menu entry: level 1 rows have level 2 and 3 at 0, level 2 rows level 3 at 0.
CREATE TABLE tbl_WADynamicLinkMenu (
  nFrontEndType INT NOT NULL,
  nMenuLevel1 INT NOT NULL,
  nMenuLevel2 INT NOT NULL DEFAULT 0,
  nMenuLevel3 INT NOT NULL DEFAULT 0,
  sMenuName VARCHAR(100) NOT NULL,
  PRIMARY KEY (nFrontEndType, nMenuLevel1, nMenuLevel2, nMenuLevel3)
);
INSERT INTO tbl_WADynamicLinkMenu VALUES
  (1, 1, 0, 0, 'Market'), (1, 1, 1, 0, 'Watch'), (1, 1, 1, 1, 'Indices'), (1, 1, 1, 2, 'Movers'), (1, 1, 2, 0, 'News'),
  (1, 2, 0, 0, 'Reports'), (1, 2, 1, 0, 'Ledger'), (2, 1, 0, 0, 'Tools');

CREATE TABLE tbl_WADynamicLinksTemplate (
  nLinkTemplateId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sLinkTemplateName VARCHAR(100) NOT NULL UNIQUE,
  nStatus INT NOT NULL DEFAULT 1,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WADynamicLinks (
  nLinkId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nLinkTemplateId INT NOT NULL,
  nFrontEndType INT NOT NULL,
  nLinkType INT NOT NULL,
  sLinkDisplayName VARCHAR(200) NULL,
  sLinkURL VARCHAR(1000) NULL,
  nMenuLevel1 INT NOT NULL DEFAULT 0,
  nMenuLevel2 INT NOT NULL DEFAULT 0,
  nMenuLevel3 INT NOT NULL DEFAULT 0,
  sMenuIconPath VARCHAR(500) NULL,
  sToolTipHeader VARCHAR(200) NULL,
  sToolTipText VARCHAR(1000) NULL
);

DELIMITER //

-- Template id 0 lists the templates; another id gives that template, then its links.
CREATE PROCEDURE stp_WAGetDynamicLinksTemplate(IN p_nLinkTemplateId INT)
BEGIN
  SELECT nLinkTemplateId, sLinkTemplateName, nStatus, sModifiedBy, dtModifiedOn
  FROM tbl_WADynamicLinksTemplate
  WHERE IFNULL(p_nLinkTemplateId, 0) = 0 OR nLinkTemplateId = p_nLinkTemplateId
  ORDER BY nLinkTemplateId;
  IF IFNULL(p_nLinkTemplateId, 0) <> 0 THEN
    SELECT l.nLinkId, l.nFrontEndType, f.sFrontEndName, l.nLinkType, t.sLinkTypeName, l.sLinkDisplayName, l.sLinkURL,
      l.nMenuLevel1, l.nMenuLevel2, l.nMenuLevel3, l.sMenuIconPath, l.sToolTipHeader, l.sToolTipText
    FROM tbl_WADynamicLinks l
      LEFT JOIN tbl_WAMasterFrontEndType f ON f.nFrontEndType = l.nFrontEndType
      LEFT JOIN tbl_WAMasterLinkType t ON t.nLinkType = l.nLinkType
    WHERE l.nLinkTemplateId = p_nLinkTemplateId
    ORDER BY l.nLinkId;
  END IF;
END //

CREATE PROCEDURE stp_WAGetMasterFrontEndType()
BEGIN
  SELECT nFrontEndType, sFrontEndName FROM tbl_WAMasterFrontEndType ORDER BY nFrontEndType;
END //

CREATE PROCEDURE stp_WAGetMasterLinkType(IN p_nFrontEndType INT)
BEGIN
  SELECT nLinkType, sLinkTypeName FROM tbl_WAMasterLinkType WHERE nFrontEndType = p_nFrontEndType ORDER BY nLinkType;
END //

CREATE PROCEDURE stp_WAGetDynamicLinkMenuLevel1(IN p_nFrontEndType INT)
BEGIN
  SELECT nMenuLevel1 AS nMenuCode, sMenuName FROM tbl_WADynamicLinkMenu
  WHERE nFrontEndType = p_nFrontEndType AND nMenuLevel2 = 0 AND nMenuLevel3 = 0 ORDER BY nMenuLevel1;
END //

CREATE PROCEDURE stp_WAGetDynamicLinkMenuLevel2(IN p_nFrontEndType INT, IN p_nMenuLevel1 INT)
BEGIN
  SELECT nMenuLevel2 AS nMenuCode, sMenuName FROM tbl_WADynamicLinkMenu
  WHERE nFrontEndType = p_nFrontEndType AND nMenuLevel1 = p_nMenuLevel1 AND nMenuLevel2 <> 0 AND nMenuLevel3 = 0
  ORDER BY nMenuLevel2;
END //

CREATE PROCEDURE stp_WAGetDynamicLinkMenuLevel3(IN p_nFrontEndType INT, IN p_nMenuLevel1 INT, IN p_nMenuLevel2 INT)
BEGIN
  SELECT nMenuLevel3 AS nMenuCode, sMenuName FROM tbl_WADynamicLinkMenu
  WHERE nFrontEndType = p_nFrontEndType AND nMenuLevel1 = p_nMenuLevel1 AND nMenuLevel2 = p_nMenuLevel2 AND nMenuLevel3 <> 0
  ORDER BY nMenuLevel3;
END //

-- p_sXML: <DynamicLinks LTId LTN ST ACTION MODBY><Template><FET/><LT/><LDN/><URL/><MC1/><MC2/><MC3/>
-- <MIP/><TTH/><TTT/></Template>...</DynamicLinks>, its text XML-escaped. ACTION 'A' adds a template, 'E' replaces the
-- links of template LTId, 'D' deletes it. Returns (flag 1 done / 0 not, message code).
CREATE PROCEDURE stp_WASaveDynamicLinksTemplate(IN p_sXML MEDIUMTEXT)
proc: BEGIN
  DECLARE v_nId INT DEFAULT CAST(NULLIF(ExtractValue(p_sXML, '/DynamicLinks/@LTId'), '') AS INT);
  DECLARE v_sName VARCHAR(100) DEFAULT TRIM(fn_WAXmlDecode(ExtractValue(p_sXML, '/DynamicLinks/@LTN')));
  DECLARE v_sAction VARCHAR(5) DEFAULT ExtractValue(p_sXML, '/DynamicLinks/@ACTION');
  DECLARE v_sModBy VARCHAR(50) DEFAULT fn_WAXmlDecode(ExtractValue(p_sXML, '/DynamicLinks/@MODBY'));
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT CAST(ExtractValue(p_sXML, 'count(/DynamicLinks/Template)') AS INT);
  DECLARE v_sPath VARCHAR(50);
  IF v_sAction <> 'A' AND NOT EXISTS (SELECT 1 FROM tbl_WADynamicLinksTemplate WHERE nLinkTemplateId = v_nId) THEN
    SELECT 0 AS nFlag, 'WA4' AS sMsgCode; LEAVE proc;
  END IF;
  IF v_sAction = 'D' THEN
    DELETE FROM tbl_WADynamicLinks WHERE nLinkTemplateId = v_nId;
    DELETE FROM tbl_WADynamicLinksTemplate WHERE nLinkTemplateId = v_nId;
    SELECT 1 AS nFlag, 'WA2' AS sMsgCode; LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM tbl_WADynamicLinksTemplate WHERE sLinkTemplateName = v_sName
      AND (v_sAction = 'A' OR nLinkTemplateId <> v_nId)) THEN
    SELECT 0 AS nFlag, 'WA34' AS sMsgCode; LEAVE proc;
  END IF;
  IF v_sAction = 'A' THEN
    INSERT INTO tbl_WADynamicLinksTemplate (sLinkTemplateName, nStatus, sModifiedBy)
      VALUES (v_sName, CAST(ExtractValue(p_sXML, '/DynamicLinks/@ST') AS INT), v_sModBy);
    SET v_nId = LAST_INSERT_ID();
  ELSE
    UPDATE tbl_WADynamicLinksTemplate SET sLinkTemplateName = v_sName, nStatus = CAST(ExtractValue(p_sXML, '/DynamicLinks/@ST') AS INT),
      sModifiedBy = v_sModBy, dtModifiedOn = NOW() WHERE nLinkTemplateId = v_nId;
    DELETE FROM tbl_WADynamicLinks WHERE nLinkTemplateId = v_nId;
  END IF;
  WHILE i <= n DO
    SET v_sPath = CONCAT('/DynamicLinks/Template[', i, ']/');
    INSERT INTO tbl_WADynamicLinks (nLinkTemplateId, nFrontEndType, nLinkType, sLinkDisplayName, sLinkURL,
      nMenuLevel1, nMenuLevel2, nMenuLevel3, sMenuIconPath, sToolTipHeader, sToolTipText)
    VALUES (v_nId, CAST(ExtractValue(p_sXML, CONCAT(v_sPath, 'FET')) AS INT), CAST(ExtractValue(p_sXML, CONCAT(v_sPath, 'LT')) AS INT),
      fn_WAXmlDecode(ExtractValue(p_sXML, CONCAT(v_sPath, 'LDN'))), fn_WAXmlDecode(ExtractValue(p_sXML, CONCAT(v_sPath, 'URL'))),
      CAST(ExtractValue(p_sXML, CONCAT(v_sPath, 'MC1')) AS INT), CAST(ExtractValue(p_sXML, CONCAT(v_sPath, 'MC2')) AS INT),
      CAST(ExtractValue(p_sXML, CONCAT(v_sPath, 'MC3')) AS INT), fn_WAXmlDecode(ExtractValue(p_sXML, CONCAT(v_sPath, 'MIP'))),
      fn_WAXmlDecode(ExtractValue(p_sXML, CONCAT(v_sPath, 'TTH'))), fn_WAXmlDecode(ExtractValue(p_sXML, CONCAT(v_sPath, 'TTT'))));
    SET i = i + 1;
  END WHILE;
  SELECT 1 AS nFlag, 'WA3' AS sMsgCode;
END //

DELIMITER ;
