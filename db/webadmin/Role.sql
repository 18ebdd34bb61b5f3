-- Roles (Role.cs and the older RoleMaster.cs), the tab display status of a role per product, and
-- the E-Cipher (encryption rule) settings with their logs (Role.cs).
-- Categories are ranks 1, 2, 4, 8, 16 (1 highest); roles 1 to 5 are the built-in ones
-- (Role.GetSystemRoles, GetSystemRoleId: category 2 -> role 2, 4 -> 3, 8 -> 4, 16 -> 5).
CREATE TABLE tbl_WARoleMaster (
  nRoleId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sRoleName VARCHAR(100) NOT NULL UNIQUE,
  nCategoryId INT NOT NULL,
  bStatusId TINYINT(1) NOT NULL DEFAULT 1,
  sACL TEXT NULL,
  sEnteredBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

INSERT INTO tbl_WARoleMaster (nRoleId, sRoleName, nCategoryId, bStatusId, sACL, sEnteredBy) VALUES
  (1, 'SUPER ADMIN', 1, 1, '', 'SYSTEM'), (2, 'ADMIN', 2, 1, '', 'SYSTEM'),
  (3, 'BRANCH ADMIN', 4, 1, '', 'SYSTEM'), (4, 'DEALER', 8, 1, '', 'SYSTEM'),
  (5, 'CLIENT', 16, 1, '', 'SYSTEM');

CREATE TABLE tbl_WARoleDisplayStatus (
  nRoleId INT NOT NULL,
  sProductCode VARCHAR(20) NOT NULL,
  nDisplayStatus INT NOT NULL,
  PRIMARY KEY (nRoleId, sProductCode)
);

CREATE TABLE tbl_WAECipherRules (
  nRuleId INT NOT NULL PRIMARY KEY,
  sRuleName VARCHAR(100) NOT NULL,
  sRuleValue VARCHAR(500) NULL,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WAECipherChangeLog (
  nId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sValChange VARCHAR(1000) NULL,
  sEnteredBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- One row: whether E-Cipher is on.
CREATE TABLE tbl_WAECipherDetails (
  sECipherFlag VARCHAR(5) NOT NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
INSERT INTO tbl_WAECipherDetails (sECipherFlag) VALUES ('N');

-- Written by the front ends when a client's data is enciphered or deciphered.
CREATE TABLE tbl_WAECipherLogs (
  nLogId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NULL,
  sUniqueId VARCHAR(100) NULL,
  sLogText VARCHAR(1000) NULL,
  dtLogDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Two callers: Role passes (roleId, name, category, status, type, loggedInCategory, productCode),
-- RoleMaster passes (roleId, name, loggedInCategory), so status, type and loggedInCategory
-- arrive NULL and the third value is the logged-in category. roleId -1 lists, name matches as
-- LIKE; -1 is "any" for category, status (1 active, 0 inactive) and type (1 built-in, 2 own).
-- A user sees the roles of its own category and of the ones below it. Second result: the
-- display status of the role(s) for the product.
CREATE PROCEDURE stp_WAGetRoleMaster(IN p_nRoleId INT, IN p_sRoleName VARCHAR(100), IN p_nCategoryId INT,
  IN p_nStatus INT, IN p_nType INT, IN p_nLoggedInCategory INT, IN p_sProductCode VARCHAR(20))
BEGIN
  IF p_nStatus IS NULL AND p_nType IS NULL AND p_nLoggedInCategory IS NULL THEN
    SET p_nLoggedInCategory = p_nCategoryId, p_nCategoryId = -1;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmp_Roles;
  CREATE TEMPORARY TABLE tmp_Roles AS
    SELECT nRoleId, sRoleName, bStatusId, nCategoryId, sACL
    FROM tbl_WARoleMaster
    WHERE (IFNULL(p_nRoleId, -1) <= 0 OR nRoleId = p_nRoleId)
      AND (IFNULL(p_sRoleName, '') = '' OR sRoleName LIKE CONCAT('%', p_sRoleName, '%'))
      AND (IFNULL(p_nCategoryId, -1) = -1 OR nCategoryId = p_nCategoryId)
      AND (IFNULL(p_nStatus, -1) = -1 OR bStatusId = p_nStatus)
      AND (IFNULL(p_nType, -1) = -1 OR (p_nType = 1) = (nRoleId <= 5))
      AND (IFNULL(p_nLoggedInCategory, -1) <= 0 OR nCategoryId >= p_nLoggedInCategory);
  SELECT * FROM tmp_Roles ORDER BY nRoleId;
  SELECT d.nRoleId, d.sProductCode, d.nDisplayStatus
  FROM tbl_WARoleDisplayStatus d JOIN tmp_Roles r ON r.nRoleId = d.nRoleId
  WHERE d.sProductCode = p_sProductCode;
  DROP TEMPORARY TABLE tmp_Roles;
END //

-- Two callers. Role: (name, category, status, acl, enteredBy, mode, productCode, tabStatus);
-- add returns the new id or -1 when the name exists, edit (by name) returns 0 or 1 when the
-- role is missing. RoleMaster: (roleId, name, category, status, acl, enteredBy, mode), tabStatus
-- NULL; add returns 0 or -1 when the name exists, edit (by id) 0, 1 missing, -1 name taken.
CREATE PROCEDURE stp_WAInsertUpdateRoleMaster(IN p_v1 VARCHAR(100), IN p_v2 VARCHAR(100), IN p_n3 INT,
  IN p_v4 TEXT, IN p_v5 TEXT, IN p_v6 VARCHAR(50), IN p_v7 VARCHAR(20), IN p_nTabStatus INT)
proc: BEGIN
  DECLARE v_nRoleId INT;
  IF p_nTabStatus IS NOT NULL THEN
    SELECT nRoleId INTO v_nRoleId FROM tbl_WARoleMaster WHERE sRoleName = p_v1;
    IF p_v6 = 'A' THEN
      IF v_nRoleId IS NOT NULL THEN SELECT -1; LEAVE proc; END IF;
      INSERT INTO tbl_WARoleMaster (sRoleName, nCategoryId, bStatusId, sACL, sEnteredBy)
        VALUES (p_v1, CAST(p_v2 AS INT), p_n3, p_v4, p_v5);
      SET v_nRoleId = LAST_INSERT_ID();
    ELSE
      IF v_nRoleId IS NULL THEN SELECT 1; LEAVE proc; END IF;
      UPDATE tbl_WARoleMaster SET nCategoryId = CAST(p_v2 AS INT), bStatusId = p_n3, sACL = p_v4,
        sEnteredBy = p_v5, dtModifiedOn = NOW() WHERE nRoleId = v_nRoleId;
    END IF;
    IF IFNULL(p_v7, '') <> '' THEN
      INSERT INTO tbl_WARoleDisplayStatus (nRoleId, sProductCode, nDisplayStatus) VALUES (v_nRoleId, p_v7, p_nTabStatus)
        ON DUPLICATE KEY UPDATE nDisplayStatus = p_nTabStatus;
    END IF;
    SELECT IF(p_v6 = 'A', v_nRoleId, 0);
    LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM tbl_WARoleMaster WHERE sRoleName = p_v2 AND (p_v7 = 'A' OR nRoleId <> CAST(p_v1 AS INT))) THEN
    SELECT -1; LEAVE proc;
  END IF;
  IF p_v7 = 'A' THEN
    INSERT INTO tbl_WARoleMaster (sRoleName, nCategoryId, bStatusId, sACL, sEnteredBy)
      VALUES (p_v2, p_n3, CAST(p_v4 AS INT), p_v5, p_v6);
    SELECT 0;
  ELSEIF NOT EXISTS (SELECT 1 FROM tbl_WARoleMaster WHERE nRoleId = CAST(p_v1 AS INT)) THEN
    SELECT 1;
  ELSE
    UPDATE tbl_WARoleMaster SET sRoleName = p_v2, nCategoryId = p_n3, bStatusId = CAST(p_v4 AS INT), sACL = p_v5,
      sEnteredBy = p_v6, dtModifiedOn = NOW() WHERE nRoleId = CAST(p_v1 AS INT);
    SELECT 0;
  END IF;
END //

CREATE PROCEDURE stp_WAGetDisplayStatus(IN p_sRoleName VARCHAR(100), IN p_sProductCode VARCHAR(20))
BEGIN
  SELECT d.nDisplayStatus
  FROM tbl_WARoleDisplayStatus d JOIN tbl_WARoleMaster r ON r.nRoleId = d.nRoleId
  WHERE r.sRoleName = p_sRoleName AND d.sProductCode = p_sProductCode;
END //

-- The products for which the role has a display status.
CREATE PROCEDURE stp_WAGetDisplayStatusCount(IN p_sRoleName VARCHAR(100))
BEGIN
  SELECT d.sProductCode, d.nDisplayStatus
  FROM tbl_WARoleDisplayStatus d JOIN tbl_WARoleMaster r ON r.nRoleId = d.nRoleId
  WHERE r.sRoleName = p_sRoleName;
END //

-- p_sXML: <ECipher><Rule Id="1" Name="..." Value="..."/>...</ECipher>; each rule is saved, and the
-- change note is logged when given. '&' is written '&amp;'.
CREATE PROCEDURE stp_WAUpdateECipher(IN p_sXML TEXT, IN p_sValChange VARCHAR(1000), IN p_sEnteredBy VARCHAR(50))
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT CAST(ExtractValue(p_sXML, 'count(/ECipher/Rule)') AS INT);
  WHILE i <= n DO
    INSERT INTO tbl_WAECipherRules (nRuleId, sRuleName, sRuleValue, sModifiedBy)
    VALUES (CAST(ExtractValue(p_sXML, CONCAT('/ECipher/Rule[', i, ']/@Id')) AS INT),
            REPLACE(ExtractValue(p_sXML, CONCAT('/ECipher/Rule[', i, ']/@Name')), '&amp;', '&'),
            REPLACE(ExtractValue(p_sXML, CONCAT('/ECipher/Rule[', i, ']/@Value')), '&amp;', '&'), p_sEnteredBy)
    ON DUPLICATE KEY UPDATE sRuleName = VALUES(sRuleName), sRuleValue = VALUES(sRuleValue),
      sModifiedBy = p_sEnteredBy, dtModifiedOn = NOW();
    SET i = i + 1;
  END WHILE;
  IF IFNULL(p_sValChange, '') <> '' THEN
    INSERT INTO tbl_WAECipherChangeLog (sValChange, sEnteredBy) VALUES (p_sValChange, p_sEnteredBy);
  END IF;
END //

CREATE PROCEDURE stp_WAGetECipher()
BEGIN
  SELECT nRuleId, sRuleName, sRuleValue, sModifiedBy, dtModifiedOn FROM tbl_WAECipherRules ORDER BY nRuleId;
END //

CREATE PROCEDURE stp_WAUpdateECipherDetails(IN p_sFlag VARCHAR(5))
BEGIN
  UPDATE tbl_WAECipherDetails SET sECipherFlag = p_sFlag, dtModifiedOn = NOW();
END //

-- The flag, then the change log, newest first.
CREATE PROCEDURE stp_WAGetECipherDetails()
BEGIN
  SELECT sECipherFlag, dtModifiedOn FROM tbl_WAECipherDetails;
  SELECT sValChange, sEnteredBy, dtModifiedOn FROM tbl_WAECipherChangeLog ORDER BY nId DESC;
END //

-- Dates as dd/mm/yyyy or yyyy-mm-dd, both ends inclusive. The login user and group name the
-- admin asking; every admin sees every log.
CREATE PROCEDURE stp_GetECipherLogs(IN p_sUserId VARCHAR(50), IN p_sUniqueId VARCHAR(100), IN p_sFromDate VARCHAR(20),
  IN p_sToDate VARCHAR(20), IN p_sLoginUserId VARCHAR(50), IN p_sLoginGrpId VARCHAR(50))
BEGIN
  DECLARE v_dtFrom DATE DEFAULT fn_WAToDate(p_sFromDate);
  DECLARE v_dtTo DATE DEFAULT fn_WAToDate(p_sToDate);
  SELECT nLogId, sUserId, sGroupId, sUniqueId, sLogText, dtLogDate
  FROM tbl_WAECipherLogs
  WHERE (IFNULL(p_sUserId, '') = '' OR sUserId = p_sUserId)
    AND (IFNULL(p_sUniqueId, '') = '' OR sUniqueId = p_sUniqueId)
    AND (v_dtFrom IS NULL OR dtLogDate >= v_dtFrom)
    AND (v_dtTo IS NULL OR dtLogDate < v_dtTo + INTERVAL 1 DAY)
  ORDER BY dtLogDate DESC, nLogId DESC;
END //

DELIMITER ;
