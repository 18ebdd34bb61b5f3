-- Migration templates (UserMigrationTemplate.cs, MigrationTemplate.cs): how users are migrated
-- (overwrite, password, contact and mapping flags, the general settings template given to them),
-- for which managers and which front-office categories.
CREATE TABLE tbl_WAUserMigrationTemplateMaster (
  nTemplateId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sTemplateName VARCHAR(100) NOT NULL UNIQUE,
  sEmailLogTo VARCHAR(500) NULL,
  bOverwriteManagerIP TINYINT(1) NOT NULL DEFAULT 0,
  bOverwriteMemberId TINYINT(1) NOT NULL DEFAULT 0,
  bSendPassword TINYINT(1) NOT NULL DEFAULT 0,
  bGeneratePTN TINYINT(1) NOT NULL DEFAULT 0,
  bManagerShiftSendPassword TINYINT(1) NOT NULL DEFAULT 0,
  bPAN TINYINT(1) NOT NULL DEFAULT 0,
  bMobile TINYINT(1) NOT NULL DEFAULT 0,
  bMail TINYINT(1) NOT NULL DEFAULT 0,
  nGenSetTemplateId INT NOT NULL DEFAULT 0,
  bGroupSync TINYINT(1) NOT NULL DEFAULT 0,
  bMigrateMapping TINYINT(1) NOT NULL DEFAULT 0,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WAUserMigrationTemplateManager (
  nTemplateId INT NOT NULL,
  sManagerIP VARCHAR(50) NOT NULL,
  PRIMARY KEY (nTemplateId, sManagerIP)
);

CREATE TABLE tbl_WAUserMigrationTemplateCategory (
  nTemplateId INT NOT NULL,
  nCategoryId INT NOT NULL,
  PRIMARY KEY (nTemplateId, nCategoryId)
);

DELIMITER //
-- One template (T0), its managers (T1) and categories (T2); every template for id 0.
CREATE PROCEDURE stp_WAViewUserMigrationTemplateMaster(IN p_nTemplateId INT)
BEGIN
  SELECT nTemplateId, sTemplateName, sEmailLogTo, bOverwriteManagerIP, bOverwriteMemberId, bSendPassword, bGeneratePTN,
    bManagerShiftSendPassword, bPAN, bMobile, bMail, nGenSetTemplateId, bGroupSync, bMigrateMapping, sModifiedBy, dtModifiedOn
  FROM tbl_WAUserMigrationTemplateMaster WHERE IFNULL(p_nTemplateId, 0) = 0 OR nTemplateId = p_nTemplateId ORDER BY sTemplateName;
  SELECT nTemplateId, sManagerIP FROM tbl_WAUserMigrationTemplateManager
  WHERE IFNULL(p_nTemplateId, 0) = 0 OR nTemplateId = p_nTemplateId ORDER BY nTemplateId, sManagerIP;
  SELECT nTemplateId, nCategoryId FROM tbl_WAUserMigrationTemplateCategory
  WHERE IFNULL(p_nTemplateId, 0) = 0 OR nTemplateId = p_nTemplateId ORDER BY nTemplateId, nCategoryId;
END //

-- Adds the template (id 0) or edits it, with its managers and categories (comma lists): 0 saved,
-- 3 the name belongs to another template, 1 no template with that id.
CREATE PROCEDURE stp_WAUpdateUserMigrationTemplateMaster(IN p_nTemplateId INT, IN p_sTemplateName VARCHAR(100),
  IN p_sEmailLogTo VARCHAR(500), IN p_bOverwriteManagerIP TINYINT(1), IN p_bOverwriteMemberId TINYINT(1),
  IN p_bSendPassword TINYINT(1), IN p_bGeneratePTN TINYINT(1), IN p_bManagerShiftSendPassword TINYINT(1), IN p_bPAN TINYINT(1),
  IN p_bMobile TINYINT(1), IN p_bMail TINYINT(1), IN p_nGenSetTemplateId INT, IN p_bGroupSync TINYINT(1),
  IN p_sModifiedBy VARCHAR(50), IN p_sManagerIPs VARCHAR(2000), IN p_sCategories VARCHAR(1000), IN p_bMigrateMapping TINYINT(1))
BEGIN
  DECLARE nId INT DEFAULT IFNULL(p_nTemplateId, 0);
  DECLARE sList VARCHAR(2000);
  DECLARE sItem VARCHAR(50);
  IF EXISTS (SELECT 1 FROM tbl_WAUserMigrationTemplateMaster WHERE sTemplateName = TRIM(p_sTemplateName) AND nTemplateId <> nId) THEN
    SELECT 3 AS nResult;
  ELSEIF nId <> 0 AND NOT EXISTS (SELECT 1 FROM tbl_WAUserMigrationTemplateMaster WHERE nTemplateId = nId) THEN
    SELECT 1 AS nResult;
  ELSE
    IF nId = 0 THEN
      INSERT INTO tbl_WAUserMigrationTemplateMaster (sTemplateName) VALUES (TRIM(p_sTemplateName));
      SET nId = LAST_INSERT_ID();
    END IF;
    UPDATE tbl_WAUserMigrationTemplateMaster SET sTemplateName = TRIM(p_sTemplateName), sEmailLogTo = p_sEmailLogTo,
      bOverwriteManagerIP = IFNULL(p_bOverwriteManagerIP, 0), bOverwriteMemberId = IFNULL(p_bOverwriteMemberId, 0),
      bSendPassword = IFNULL(p_bSendPassword, 0), bGeneratePTN = IFNULL(p_bGeneratePTN, 0),
      bManagerShiftSendPassword = IFNULL(p_bManagerShiftSendPassword, 0), bPAN = IFNULL(p_bPAN, 0), bMobile = IFNULL(p_bMobile, 0),
      bMail = IFNULL(p_bMail, 0), nGenSetTemplateId = IFNULL(p_nGenSetTemplateId, 0), bGroupSync = IFNULL(p_bGroupSync, 0),
      bMigrateMapping = IFNULL(p_bMigrateMapping, 0), sModifiedBy = p_sModifiedBy, dtModifiedOn = NOW()
    WHERE nTemplateId = nId;
    DELETE FROM tbl_WAUserMigrationTemplateManager WHERE nTemplateId = nId;
    SET sList = REPLACE(IFNULL(p_sManagerIPs, ''), ' ', '');
    WHILE sList <> '' DO
      SET sItem = SUBSTRING_INDEX(sList, ',', 1);
      SET sList = IF(LOCATE(',', sList) > 0, SUBSTRING(sList, LOCATE(',', sList) + 1), '');
      IF sItem <> '' THEN INSERT IGNORE INTO tbl_WAUserMigrationTemplateManager VALUES (nId, sItem); END IF;
    END WHILE;
    DELETE FROM tbl_WAUserMigrationTemplateCategory WHERE nTemplateId = nId;
    SET sList = REPLACE(IFNULL(p_sCategories, ''), ' ', '');
    WHILE sList <> '' DO
      SET sItem = SUBSTRING_INDEX(sList, ',', 1);
      SET sList = IF(LOCATE(',', sList) > 0, SUBSTRING(sList, LOCATE(',', sList) + 1), '');
      IF sItem <> '' THEN INSERT IGNORE INTO tbl_WAUserMigrationTemplateCategory VALUES (nId, CAST(sItem AS SIGNED)); END IF;
    END WHILE;
    SELECT 0 AS nResult;
  END IF;
END //

-- 0 deleted, 2 a migration schedule uses it, 1 no such template.
CREATE PROCEDURE stp_WADeleteUserMigrationTemplateMaster(IN p_nTemplateId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAScheduleMigrateUserMaster WHERE nMigTemplateId = p_nTemplateId) THEN
    SELECT 2 AS nResult;
  ELSEIF NOT EXISTS (SELECT 1 FROM tbl_WAUserMigrationTemplateMaster WHERE nTemplateId = p_nTemplateId) THEN
    SELECT 1 AS nResult;
  ELSE
    DELETE FROM tbl_WAUserMigrationTemplateManager WHERE nTemplateId = p_nTemplateId;
    DELETE FROM tbl_WAUserMigrationTemplateCategory WHERE nTemplateId = p_nTemplateId;
    DELETE FROM tbl_WAUserMigrationTemplateMaster WHERE nTemplateId = p_nTemplateId;
    SELECT 0 AS nResult;
  END IF;
END //

-- The template of that name (the one the front office's user sync migrates with): the template
-- row (T0), its managers (T1) and categories (T2).
CREATE PROCEDURE stp_WAUserDataMigrationTemplateDetails(IN p_sTemplateName VARCHAR(100))
BEGIN
  DECLARE nId INT;
  SELECT nTemplateId INTO nId FROM tbl_WAUserMigrationTemplateMaster WHERE sTemplateName = p_sTemplateName;
  SELECT nTemplateId, sTemplateName, nGenSetTemplateId, sEmailLogTo, bOverwriteManagerIP, bOverwriteMemberId, bSendPassword,
    bGeneratePTN, bManagerShiftSendPassword, bPAN, bMobile, bMail, bGroupSync, bMigrateMapping
  FROM tbl_WAUserMigrationTemplateMaster WHERE nTemplateId = nId;
  SELECT sManagerIP FROM tbl_WAUserMigrationTemplateManager WHERE nTemplateId = nId ORDER BY sManagerIP;
  SELECT nCategoryId FROM tbl_WAUserMigrationTemplateCategory WHERE nTemplateId = nId ORDER BY nCategoryId;
END //
DELIMITER ;
