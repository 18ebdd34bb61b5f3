-- Application parameters per product, SMS-service parameters, and the reserve-block audit log
-- (AppConfigSettings). The saves take XML: <AnyRoot><Param sParamName=".." sParamValue=".."/>...</AnyRoot>.
CREATE TABLE tbl_WAAppConfigGroupMaster (
  nGroupId INT NOT NULL PRIMARY KEY,
  sGroupName VARCHAR(100) NOT NULL
);

INSERT INTO tbl_WAAppConfigGroupMaster (nGroupId, sGroupName) VALUES
  (1, 'General'), (2, 'Security'), (3, 'Mail');

CREATE TABLE tbl_WAApplicationParams (
  nProductId INT NOT NULL,
  sParamName VARCHAR(100) NOT NULL,
  sParamValue VARCHAR(1000) NULL,
  sDescription VARCHAR(200) NULL,
  nGroupId INT NOT NULL DEFAULT 1,
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW(),
  PRIMARY KEY (nProductId, sParamName)
);

INSERT INTO tbl_WAApplicationParams (nProductId, sParamName, sParamValue, sDescription, nGroupId) VALUES
  (1, 'SESSION_TIMEOUT', '20', 'Minutes before an idle admin session ends', 2),
  (1, 'SITE_TITLE', 'Admin', 'Title shown on every page', 1),
  (1, 'MAIL_FOOTER', 'Regards', 'Footer of outgoing mails', 3),
  (2, 'SITE_TITLE', 'Web Trading', 'Title shown on every page', 1);

CREATE TABLE tbl_WASMSServiceParams (
  sParamName VARCHAR(100) NOT NULL PRIMARY KEY,
  sParamValue VARCHAR(1000) NULL,
  sDescription VARCHAR(200) NULL,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW()
);

INSERT INTO tbl_WASMSServiceParams (sParamName, sParamValue, sDescription) VALUES
  ('SMS_POLL_INTERVAL', '30', 'Seconds between two reads of the SMS queue'),
  ('SMS_RETRY_COUNT', '3', 'Attempts before a message is dropped'),
  ('SMS_SENDER_NAME', 'ADMIN', 'Sender name of outgoing SMS');

CREATE TABLE tbl_WAReserveBlockLogAudit (
  nAuditId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nAbsoluteReserveAmount DECIMAL(18,2) NULL,
  nPercentReserveAmount DECIMAL(7,2) NULL,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW()
);

DELIMITER //
-- The text of an XML attribute or element with the five predefined entities decoded.
CREATE FUNCTION fn_WAXmlDecode(p_sText TEXT) RETURNS TEXT DETERMINISTIC
BEGIN
  RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(p_sText, '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&');
END //

-- A date given as d/m/Y or Y-m-d (what follows the first space is dropped); NULL when it is
-- neither. The date filters of the notice, role, feedback and inbox procedures.
CREATE FUNCTION fn_WAToDate(p_sDate VARCHAR(20)) RETURNS DATE DETERMINISTIC
BEGIN
  RETURN CASE WHEN p_sDate REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}' THEN STR_TO_DATE(SUBSTRING_INDEX(p_sDate, ' ', 1), '%d/%m/%Y')
    WHEN p_sDate REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}' THEN STR_TO_DATE(SUBSTRING_INDEX(p_sDate, ' ', 1), '%Y-%m-%d') END;
END //

CREATE PROCEDURE stp_GetApplicationParams()
BEGIN
  SELECT a.nProductId, a.sParamName, a.sParamValue, a.sDescription, a.nGroupId, g.sGroupName
  FROM tbl_WAApplicationParams a LEFT JOIN tbl_WAAppConfigGroupMaster g ON g.nGroupId = a.nGroupId
  ORDER BY a.nProductId, a.nGroupId, a.sParamName;
END //

CREATE PROCEDURE stp_GetApplicationParamsNew(IN p_sProduct VARCHAR(20))
BEGIN
  SELECT a.nProductId, a.sParamName, a.sParamValue, a.sDescription, a.nGroupId, g.sGroupName
  FROM tbl_WAApplicationParams a LEFT JOIN tbl_WAAppConfigGroupMaster g ON g.nGroupId = a.nGroupId
  WHERE a.nProductId = p_sProduct
  ORDER BY a.nGroupId, a.sParamName;
END //

CREATE PROCEDURE stp_SMSGetApplicationParams()
BEGIN
  SELECT sParamName, sParamValue, sDescription, sModifiedBy, dtModifiedOn FROM tbl_WASMSServiceParams ORDER BY sParamName;
END //

CREATE PROCEDURE stp_GetAppConfigGroupMaster()
BEGIN
  SELECT nGroupId, sGroupName FROM tbl_WAAppConfigGroupMaster ORDER BY nGroupId;
END //

-- Saves the product's parameters named in the XML. Returns no row when saved, else one row
-- with the reason (malformed XML, no parameter, or a name the product does not have).
CREATE PROCEDURE stp_UpdateApplicationConfig(IN p_sXml MEDIUMTEXT, IN p_nProductId INT)
proc: BEGIN
  DECLARE v_nCount INT DEFAULT 0;
  DECLARE v_nIndex INT DEFAULT 1;
  DECLARE v_sName VARCHAR(100);
  IF IFNULL(ExtractValue(p_sXml, 'count(/*/Param)'), 0) = 0 THEN
    SELECT 'Invalid configuration XML' AS sResult;
    LEAVE proc;
  END IF;
  SET v_nCount = ExtractValue(p_sXml, 'count(/*/Param)');
  WHILE v_nIndex <= v_nCount DO
    SET v_sName = fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT('/*/Param[', v_nIndex, ']/@sParamName')));
    IF NOT EXISTS (SELECT 1 FROM tbl_WAApplicationParams WHERE nProductId = p_nProductId AND sParamName = v_sName) THEN
      SELECT CONCAT('Unknown parameter ', v_sName) AS sResult;
      LEAVE proc;
    END IF;
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
  SET v_nIndex = 1;
  WHILE v_nIndex <= v_nCount DO
    UPDATE tbl_WAApplicationParams
    SET sParamValue = fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT('/*/Param[', v_nIndex, ']/@sParamValue'))), dtModifiedOn = NOW()
    WHERE nProductId = p_nProductId AND sParamName = fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT('/*/Param[', v_nIndex, ']/@sParamName')));
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
END //

-- The same for the SMS-service parameters, recording who saved them.
CREATE PROCEDURE stp_UpdateSMSServiceConfig(IN p_sXml MEDIUMTEXT, IN p_sUserId VARCHAR(50))
proc: BEGIN
  DECLARE v_nCount INT DEFAULT 0;
  DECLARE v_nIndex INT DEFAULT 1;
  DECLARE v_sName VARCHAR(100);
  IF IFNULL(ExtractValue(p_sXml, 'count(/*/Param)'), 0) = 0 THEN
    SELECT 'Invalid configuration XML' AS sResult;
    LEAVE proc;
  END IF;
  SET v_nCount = ExtractValue(p_sXml, 'count(/*/Param)');
  WHILE v_nIndex <= v_nCount DO
    SET v_sName = fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT('/*/Param[', v_nIndex, ']/@sParamName')));
    IF NOT EXISTS (SELECT 1 FROM tbl_WASMSServiceParams WHERE sParamName = v_sName) THEN
      SELECT CONCAT('Unknown parameter ', v_sName) AS sResult;
      LEAVE proc;
    END IF;
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
  SET v_nIndex = 1;
  WHILE v_nIndex <= v_nCount DO
    UPDATE tbl_WASMSServiceParams
    SET sParamValue = fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT('/*/Param[', v_nIndex, ']/@sParamValue'))),
        sModifiedBy = p_sUserId, dtModifiedOn = NOW()
    WHERE sParamName = fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT('/*/Param[', v_nIndex, ']/@sParamName')));
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
END //

-- Logs a change of the reserve-block amounts; no row back when logged (an amount that is not a
-- number fails the insert).
CREATE PROCEDURE stp_InsertReserveBlockLogAudit(IN p_sAbsoluteReserveAmount VARCHAR(30), IN p_sPercentReserveAmount VARCHAR(30),
  IN p_sModifiedBy VARCHAR(50))
BEGIN
  INSERT INTO tbl_WAReserveBlockLogAudit (nAbsoluteReserveAmount, nPercentReserveAmount, sModifiedBy)
  VALUES (p_sAbsoluteReserveAmount, p_sPercentReserveAmount, p_sModifiedBy);
END //
DELIMITER ;
