-- Migration of front-office (ODIN) users into the admin database (MigrateODINUsers.cs): the
-- staging tables the bulk copies fill (their column order is the one the copies map by ordinal),
-- the migrated users, each manager's last migration per category, its migration state, and the
-- errors of each run. Managers and their databases are tbl_WAOdinManagerSettings (ManagerSettings.sql).

-- Users read from the front office, one row per user and run, until a migration takes them.
CREATE TABLE tbl_WABulkMigratedODINUsers (
  nId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sRemarks VARCHAR(500) NULL,            -- what the migration did with the row
  cOperation CHAR(1) NULL,               -- A added, E edited, D deleted in the front office
  cMigrationStatus CHAR(1) NULL,         -- S migrated, F failed
  sDealerCode VARCHAR(50) NULL,
  sGroupCode VARCHAR(50) NULL,
  sUserId VARCHAR(50) NULL,
  sGroupId VARCHAR(50) NULL,
  sPassword VARCHAR(500) NULL,
  sODINPassword VARBINARY(1000) NULL,    -- TripleDES bytes (GenericMethods.ConvertODINPwdToBytes)
  sODINCategoryId VARCHAR(20) NULL,
  sStatus VARCHAR(20) NULL,
  sName VARCHAR(200) NULL,
  sAddress1 VARCHAR(200) NULL,
  sAddress2 VARCHAR(200) NULL,
  sAddress3 VARCHAR(200) NULL,
  sCity VARCHAR(100) NULL,
  sPin VARCHAR(20) NULL,
  sFaxNo VARCHAR(50) NULL,
  nPasswordSendMode INT NULL,
  sManagerId VARCHAR(50) NULL,           -- the manager's IP
  bProcessed TINYINT(1) NOT NULL DEFAULT 0,
  sEnteredBy VARCHAR(50) NULL,
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  sPanCard VARCHAR(20) NULL,
  sTelephoneNo VARBINARY(1000) NULL,     -- GenericMethods.Compress
  sMobile VARBINARY(1000) NULL,
  sEmail VARBINARY(1000) NULL,
  sDOB VARCHAR(20) NULL,
  sTransactionId VARCHAR(100) NULL,
  nPOA INT NULL,
  sState VARCHAR(100) NULL,
  sBranchId VARCHAR(50) NULL
);

-- Every user the front office holds in the categories read, by run.
CREATE TABLE tbl_WABulkMigratedAllODINUsers (
  nId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NULL,
  sGroupId VARCHAR(50) NULL,
  sODINCategoryId VARCHAR(20) NULL,
  sManagerIP VARCHAR(50) NULL,
  sTransactionId VARCHAR(100) NULL,
  sEnteredBy VARCHAR(50) NULL,
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The sign-in (SSO) identities read with the users; migrated into tbl_WAUserSSODetails (SSOUser.sql).
CREATE TABLE tbl_WABulkUserSSODetails (
  nId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NULL,
  sGroupId VARCHAR(50) NULL,
  sInstanceId VARCHAR(100) NULL,
  sAppId VARCHAR(100) NULL,
  cSSOEnabled CHAR(1) NULL,
  sManagerIP VARCHAR(50) NULL,
  sEnteredBy VARCHAR(50) NULL,
  dtEnteredDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  bProcessed TINYINT(1) NOT NULL DEFAULT 0,
  sEnteredMACAddress VARCHAR(50) NULL
);

-- Dealer codes and groups the front office renamed, applied to migrated users when asked.
CREATE TABLE tbl_WABulkODINUsersDealerMappingDetails (
  sNewDealerCode VARCHAR(50) NULL,
  sOldDealerCode VARCHAR(50) NULL,
  sNewGroupId VARCHAR(50) NULL,
  sOldGroupId VARCHAR(50) NULL,
  sODINCategoryId VARCHAR(20) NULL,
  sEnteredBy VARCHAR(50) NULL,
  dtEnteredDate DATETIME NULL,
  sEnteredMACAddress VARCHAR(50) NULL
);

-- The user ids picked for a selected migration, by who picked them.
CREATE TABLE tbl_WABulkMigrateSelectedODINUsers (
  nId VARCHAR(50) NOT NULL,
  sEnteredBy VARCHAR(50) NOT NULL
);

-- The front-office users the admin holds.
CREATE TABLE tbl_WAODINUsers (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sGroupId VARCHAR(50) NOT NULL,
  sManagerIP VARCHAR(50) NOT NULL,
  sODINCategoryId VARCHAR(20) NULL,
  sDealerCode VARCHAR(50) NULL,
  sGroupCode VARCHAR(50) NULL,
  sODINPassword VARBINARY(1000) NULL,
  sStatus VARCHAR(20) NULL,
  sName VARCHAR(200) NULL,
  sAddress1 VARCHAR(200) NULL,
  sAddress2 VARCHAR(200) NULL,
  sAddress3 VARCHAR(200) NULL,
  sCity VARCHAR(100) NULL,
  sPin VARCHAR(20) NULL,
  sFaxNo VARCHAR(50) NULL,
  sPanCard VARCHAR(20) NULL,
  sTelephoneNo VARBINARY(1000) NULL,
  sMobile VARBINARY(1000) NULL,
  sEmail VARBINARY(1000) NULL,
  sDOB VARCHAR(20) NULL,
  nPOA INT NULL,
  sState VARCHAR(100) NULL,
  sBranchId VARCHAR(50) NULL,
  nGenSetTemplateId INT NOT NULL DEFAULT 0,
  cGeneratePTN CHAR(1) NOT NULL DEFAULT 'N',   -- Y: a password (PTN) is to be generated
  cSendPassword CHAR(1) NOT NULL DEFAULT 'N',  -- Y: the password is to be sent to the user
  sTransactionId VARCHAR(100) NULL,
  sMigratedBy VARCHAR(50) NULL,
  dtMigratedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- When each manager's users of a category ('' for all categories) were last migrated.
CREATE TABLE tbl_WAUserMigrationLastRun (
  sManagerIP VARCHAR(50) NOT NULL,
  sCategory VARCHAR(20) NOT NULL,
  dtLastMigrationTime DATETIME NULL,
  PRIMARY KEY (sManagerIP, sCategory)
);

-- Each manager's migration state: IN PROGRESS from the read (when asked) to the migration's end.
CREATE TABLE tbl_WAUserMigrationManagerStatus (
  sManagerIP VARCHAR(50) NOT NULL PRIMARY KEY,
  sMigrationStatus VARCHAR(20) NOT NULL,
  dtStartTime DATETIME NULL,
  dtEndTime DATETIME NULL,
  nScheduleId INT NULL
);

CREATE TABLE tbl_WAUserMigrationErrorLog (
  nId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sManagerIP VARCHAR(50) NULL,
  sUserId VARCHAR(50) NULL,
  sErrorMessage VARCHAR(500) NULL,
  sTransactionId VARCHAR(100) NULL,
  dtLoggedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //
-- The manager's database (T0), its last migration per asked category (T1), the number of its
-- users the admin holds (T2). p_cUpdateManagerStatus Y marks its migration IN PROGRESS.
CREATE PROCEDURE stp_WAGetMigrationDetails(IN p_sManagerIP VARCHAR(50), IN p_cUpdateManagerStatus VARCHAR(1), IN p_sCategoryList VARCHAR(1000))
BEGIN
  IF p_cUpdateManagerStatus = 'Y' THEN
    INSERT INTO tbl_WAUserMigrationManagerStatus (sManagerIP, sMigrationStatus, dtStartTime, dtEndTime)
    VALUES (p_sManagerIP, 'IN PROGRESS', NOW(), NULL)
    ON DUPLICATE KEY UPDATE sMigrationStatus = 'IN PROGRESS', dtStartTime = NOW(), dtEndTime = NULL;
  END IF;
  SELECT sDBIP, sDBName, sDBLoginId, sDBPassword FROM tbl_WAOdinManagerSettings WHERE sManagerIP = p_sManagerIP;
  SELECT sCategory, dtLastMigrationTime FROM tbl_WAUserMigrationLastRun
  WHERE sManagerIP = p_sManagerIP AND (sCategory = '' AND IFNULL(p_sCategoryList, '') = '' OR FIND_IN_SET(sCategory, REPLACE(p_sCategoryList, ' ', '')));
  SELECT COUNT(*) AS TotalUserCount FROM tbl_WAODINUsers WHERE sManagerIP = p_sManagerIP;
END //

CREATE PROCEDURE stp_WAGetMigrationErrorLog(IN p_sManagerIP VARCHAR(50), IN p_sTransactionId VARCHAR(100))
BEGIN
  SELECT sManagerIP AS `Manager IP`, sUserId AS `User Id`, sErrorMessage AS `Error Message`, sTransactionId, dtLoggedOn
  FROM tbl_WAUserMigrationErrorLog
  WHERE (IFNULL(p_sManagerIP, '') = '' OR sManagerIP = p_sManagerIP)
    AND (IFNULL(p_sTransactionId, '') = '' OR sTransactionId = p_sTransactionId)
  ORDER BY nId;
END //

-- The managers of the list ('' all), with their migration state and the users the admin holds of
-- the listed categories ('' all).
CREATE PROCEDURE stp_WAGetManagerDetails(IN p_sManagerIPList VARCHAR(2000), IN p_sCategoryIdList VARCHAR(1000))
BEGIN
  SELECT m.sManagerIP, m.sStatus, m.sMode, IFNULL(s.sMigrationStatus, 'NOT STARTED') AS sMigrationStatus, s.dtStartTime, s.dtEndTime,
    (SELECT COUNT(*) FROM tbl_WAODINUsers u WHERE u.sManagerIP = m.sManagerIP
       AND (IFNULL(p_sCategoryIdList, '') = '' OR FIND_IN_SET(u.sODINCategoryId, REPLACE(p_sCategoryIdList, ' ', '')))) AS nUserCount
  FROM tbl_WAOdinManagerSettings m LEFT JOIN tbl_WAUserMigrationManagerStatus s ON s.sManagerIP = m.sManagerIP
  WHERE IFNULL(p_sManagerIPList, '') = '' OR FIND_IN_SET(m.sManagerIP, REPLACE(p_sManagerIPList, ' ', ''))
  ORDER BY m.sManagerIP;
END //

CREATE PROCEDURE stp_WADeleteMigratedAllODINUsers(IN p_sEnteredBy VARCHAR(50))
BEGIN
  DELETE FROM tbl_WABulkMigratedAllODINUsers WHERE sEnteredBy = p_sEnteredBy;
END //

CREATE PROCEDURE stp_WATruncateBulkMigratedUserData()
BEGIN
  TRUNCATE TABLE tbl_WABulkMigratedODINUsers;
  TRUNCATE TABLE tbl_WABulkMigratedAllODINUsers;
  TRUNCATE TABLE tbl_WABulkUserSSODetails;
  TRUNCATE TABLE tbl_WABulkODINUsersDealerMappingDetails;
END //

-- The staged users waiting for a migration by p_sEnteredBy, by manager list, category list, part
-- of the user id and front-office status ('' for any).
CREATE PROCEDURE stp_WAGetMigrateSelectedUserList(IN p_sManagerIPList VARCHAR(2000), IN p_sCategory VARCHAR(1000),
  IN p_sUserIdLike VARCHAR(50), IN p_sStatus VARCHAR(20), IN p_sEnteredBy VARCHAR(50))
BEGIN
  SELECT b.sManagerId AS sManagerIP, b.sUserId, b.sGroupId, b.sName, b.sODINCategoryId, b.sStatus, b.cOperation,
    CASE WHEN u.sUserId IS NULL THEN 'N' ELSE 'Y' END AS cExists, b.sTransactionId
  FROM tbl_WABulkMigratedODINUsers b LEFT JOIN tbl_WAODINUsers u ON u.sUserId = b.sUserId
  WHERE b.bProcessed = 0 AND b.sEnteredBy = p_sEnteredBy
    AND (IFNULL(p_sManagerIPList, '') = '' OR FIND_IN_SET(b.sManagerId, REPLACE(p_sManagerIPList, ' ', '')))
    AND (IFNULL(p_sCategory, '') = '' OR FIND_IN_SET(b.sODINCategoryId, REPLACE(p_sCategory, ' ', '')))
    AND (IFNULL(p_sUserIdLike, '') = '' OR b.sUserId LIKE CONCAT('%', p_sUserIdLike, '%'))
    AND (IFNULL(p_sStatus, '') = '' OR b.sStatus = p_sStatus)
  ORDER BY b.sManagerId, b.sUserId;
END //

CREATE PROCEDURE stp_WADeleteMigrateSelectedUserList(IN p_sEnteredBy VARCHAR(50))
BEGIN
  DELETE FROM tbl_WABulkMigrateSelectedODINUsers WHERE sEnteredBy = p_sEnteredBy;
END //

-- Migrates the users p_EnteredBy staged for the manager: every one (p_AllFlag Y) or those picked in
-- tbl_WABulkMigrateSelectedODINUsers, of the categories listed ('' all). A user held under another
-- manager or group fails unless overwriting it is asked; D removes the user. The users' sign-in
-- details follow them; with p_MigrateMapping Y the renamed dealer codes are applied. Each asked
-- category's last migration becomes the start time (or now), the manager's state COMPLETED.
-- Called with or without p_MigrationStartTime and with or without the last two: the values are
-- positional, so 17 or 19 given mean the start time was left out and the rest sit one place early.
-- T0: this run's errors (Manager IP, User Id, Error Message). T1: with p_UserDataInRedisFlag ON
-- and a single-user request the migrated users (sLoginUserId ...), else nCount (users migrated).
CREATE PROCEDURE stp_WAMigrateSelectedUsers(IN p_AllFlag VARCHAR(1), IN p_ManagerIp VARCHAR(50), IN p_Category VARCHAR(1000),
  IN p_OverWriteManagerIP VARCHAR(1), IN p_OverWriteGroupId VARCHAR(1), IN p_GeneratePTN VARCHAR(1), IN p_SendPassword VARCHAR(1),
  IN p_SendMigratedPassword VARCHAR(1), IN p_EnteredBy VARCHAR(50), IN p_TransactionId VARCHAR(100), IN p_Pan VARCHAR(1),
  IN p_Mobile VARCHAR(1), IN p_Mail VARCHAR(1), IN p_GenSettingTemplateId VARCHAR(20), IN p_GroupSync VARCHAR(1),
  IN p_MigrationStartTime VARCHAR(30), IN p_ScheduleId VARCHAR(20), IN p_MigrateMapping VARCHAR(20),
  IN p_UserDataInRedisFlag VARCHAR(10), IN p_SingleUserMigrationRequest VARCHAR(1))
BEGIN
  DECLARE dtStart DATETIME;
  DECLARE sCategories VARCHAR(1000) DEFAULT REPLACE(IFNULL(p_Category, ''), ' ', '');
  DECLARE sCat VARCHAR(20);
  IF (17 + (p_MigrateMapping IS NOT NULL) + (p_UserDataInRedisFlag IS NOT NULL) + (p_SingleUserMigrationRequest IS NOT NULL)) % 2 = 1 THEN
    SET p_SingleUserMigrationRequest = p_UserDataInRedisFlag, p_UserDataInRedisFlag = p_MigrateMapping,
        p_MigrateMapping = p_ScheduleId, p_ScheduleId = p_MigrationStartTime, p_MigrationStartTime = NULL;
  END IF;
  SET dtStart = IFNULL(STR_TO_DATE(NULLIF(p_MigrationStartTime, ''),
                         IF(p_MigrationStartTime LIKE '%/%', '%m/%d/%Y %H:%i:%s', '%Y-%m-%d %H:%i:%s')), NOW());

  DROP TEMPORARY TABLE IF EXISTS tmp_Migrate;
  CREATE TEMPORARY TABLE tmp_Migrate AS
    SELECT b.*, u.sManagerIP AS sHeldManagerIP, u.sGroupId AS sHeldGroupId, CAST(NULL AS CHAR(200)) AS sError
    FROM tbl_WABulkMigratedODINUsers b LEFT JOIN tbl_WAODINUsers u ON u.sUserId = b.sUserId
    WHERE b.bProcessed = 0 AND b.sEnteredBy = p_EnteredBy AND b.sManagerId = p_ManagerIp
      AND (sCategories = '' OR FIND_IN_SET(b.sODINCategoryId, sCategories))
      AND (p_AllFlag = 'Y' OR b.sUserId IN (SELECT nId FROM tbl_WABulkMigrateSelectedODINUsers WHERE sEnteredBy = p_EnteredBy));

  UPDATE tmp_Migrate SET sError = CASE
      WHEN IFNULL(sUserId, '') = '' OR IFNULL(sGroupId, '') = '' THEN 'User Id or Group Id is blank'
      WHEN sHeldManagerIP IS NOT NULL AND sHeldManagerIP <> p_ManagerIp AND p_OverWriteManagerIP <> 'Y'
        THEN CONCAT('User belongs to Manager IP ', sHeldManagerIP)
      WHEN sHeldGroupId IS NOT NULL AND sHeldGroupId <> sGroupId AND p_OverWriteGroupId <> 'Y'
        THEN CONCAT('User belongs to Group Id ', sHeldGroupId)
      ELSE NULL END;

  INSERT INTO tbl_WAUserMigrationErrorLog (sManagerIP, sUserId, sErrorMessage, sTransactionId)
  SELECT p_ManagerIp, sUserId, sError, p_TransactionId FROM tmp_Migrate WHERE sError IS NOT NULL;

  DELETE u FROM tbl_WAODINUsers u JOIN tmp_Migrate t ON t.sUserId = u.sUserId WHERE t.sError IS NULL AND t.cOperation = 'D';
  DELETE s FROM tbl_WAUserSSODetails s JOIN tmp_Migrate t ON t.sUserId = s.sUserId WHERE t.sError IS NULL AND t.cOperation = 'D';

  INSERT INTO tbl_WAODINUsers (sUserId, sGroupId, sManagerIP, sODINCategoryId, sDealerCode, sGroupCode, sODINPassword, sStatus,
    sName, sAddress1, sAddress2, sAddress3, sCity, sPin, sFaxNo, sPanCard, sTelephoneNo, sMobile, sEmail, sDOB, nPOA, sState,
    sBranchId, nGenSetTemplateId, cGeneratePTN, cSendPassword, sTransactionId, sMigratedBy, dtMigratedOn)
  SELECT sUserId, sGroupId, p_ManagerIp, sODINCategoryId, sDealerCode, sGroupCode, sODINPassword, sStatus, sName, sAddress1,
    sAddress2, sAddress3, sCity, sPin, sFaxNo, sPanCard, sTelephoneNo, sMobile, sEmail, sDOB, nPOA, sState, sBranchId,
    IFNULL(CAST(NULLIF(p_GenSettingTemplateId, '') AS SIGNED), 0), IFNULL(p_GeneratePTN, 'N'),
    IF(sHeldManagerIP IS NULL, IFNULL(p_SendPassword, 'N'), IFNULL(p_SendMigratedPassword, 'N')), p_TransactionId, p_EnteredBy, NOW()
  FROM tmp_Migrate t WHERE sError IS NULL AND IFNULL(cOperation, '') <> 'D'
  ON DUPLICATE KEY UPDATE sGroupId = t.sGroupId, sManagerIP = p_ManagerIp, sODINCategoryId = t.sODINCategoryId,
    sDealerCode = t.sDealerCode, sGroupCode = IF(p_GroupSync = 'Y', t.sGroupCode, tbl_WAODINUsers.sGroupCode),
    sODINPassword = t.sODINPassword, sStatus = t.sStatus, sName = t.sName, sAddress1 = t.sAddress1, sAddress2 = t.sAddress2,
    sAddress3 = t.sAddress3, sCity = t.sCity, sPin = t.sPin, sFaxNo = t.sFaxNo,
    sPanCard = IF(p_Pan = 'Y', t.sPanCard, tbl_WAODINUsers.sPanCard),
    sTelephoneNo = t.sTelephoneNo, sMobile = IF(p_Mobile = 'Y', t.sMobile, tbl_WAODINUsers.sMobile),
    sEmail = IF(p_Mail = 'Y', t.sEmail, tbl_WAODINUsers.sEmail), sDOB = t.sDOB, nPOA = t.nPOA, sState = t.sState,
    sBranchId = t.sBranchId, nGenSetTemplateId = IFNULL(CAST(NULLIF(p_GenSettingTemplateId, '') AS SIGNED), 0),
    cGeneratePTN = IFNULL(p_GeneratePTN, 'N'), cSendPassword = IFNULL(p_SendMigratedPassword, 'N'),
    sTransactionId = p_TransactionId, sMigratedBy = p_EnteredBy, dtMigratedOn = NOW();

  INSERT INTO tbl_WAUserSSODetails (sUserId, sGroupId, sAppId, sInstanceId, cSSOEnabled)
  SELECT b.sUserId, b.sGroupId, b.sAppId, b.sInstanceId, IFNULL(b.cSSOEnabled, 'N')
  FROM tbl_WABulkUserSSODetails b JOIN tmp_Migrate t ON t.sUserId = b.sUserId AND t.sError IS NULL AND IFNULL(t.cOperation, '') <> 'D'
  WHERE b.bProcessed = 0 AND b.sEnteredBy = p_EnteredBy
  ON DUPLICATE KEY UPDATE sGroupId = b.sGroupId, sAppId = b.sAppId, sInstanceId = b.sInstanceId, cSSOEnabled = IFNULL(b.cSSOEnabled, 'N');
  UPDATE tbl_WABulkUserSSODetails b JOIN tmp_Migrate t ON t.sUserId = b.sUserId SET b.bProcessed = 1
  WHERE b.sEnteredBy = p_EnteredBy;

  IF p_MigrateMapping = 'Y' THEN
    UPDATE tbl_WAODINUsers u JOIN tbl_WABulkODINUsersDealerMappingDetails m
      ON m.sOldDealerCode = u.sDealerCode AND m.sOldGroupId = u.sGroupId AND m.sEnteredBy = p_EnteredBy
    SET u.sDealerCode = m.sNewDealerCode, u.sGroupId = m.sNewGroupId
    WHERE u.sManagerIP = p_ManagerIp AND (sCategories = '' OR FIND_IN_SET(u.sODINCategoryId, sCategories));
    DELETE FROM tbl_WABulkODINUsersDealerMappingDetails WHERE sEnteredBy = p_EnteredBy;
  END IF;

  UPDATE tbl_WABulkMigratedODINUsers b JOIN tmp_Migrate t ON t.nId = b.nId
  SET b.bProcessed = 1, b.cMigrationStatus = IF(t.sError IS NULL, 'S', 'F'),
      b.sRemarks = IFNULL(t.sError, IF(t.cOperation = 'D', 'Removed', 'Migrated'));

  IF sCategories = '' THEN
    INSERT INTO tbl_WAUserMigrationLastRun (sManagerIP, sCategory, dtLastMigrationTime) VALUES (p_ManagerIp, '', dtStart)
    ON DUPLICATE KEY UPDATE dtLastMigrationTime = dtStart;
  ELSE
    WHILE sCategories <> '' DO
      SET sCat = SUBSTRING_INDEX(sCategories, ',', 1);
      SET sCategories = IF(LOCATE(',', sCategories) > 0, SUBSTRING(sCategories, LOCATE(',', sCategories) + 1), '');
      IF sCat <> '' THEN
        INSERT INTO tbl_WAUserMigrationLastRun (sManagerIP, sCategory, dtLastMigrationTime) VALUES (p_ManagerIp, sCat, dtStart)
        ON DUPLICATE KEY UPDATE dtLastMigrationTime = dtStart;
      END IF;
    END WHILE;
  END IF;
  INSERT INTO tbl_WAUserMigrationManagerStatus (sManagerIP, sMigrationStatus, dtStartTime, dtEndTime, nScheduleId)
  VALUES (p_ManagerIp, 'COMPLETED', dtStart, NOW(), CAST(NULLIF(p_ScheduleId, '') AS SIGNED))
  ON DUPLICATE KEY UPDATE sMigrationStatus = 'COMPLETED', dtEndTime = NOW(), nScheduleId = CAST(NULLIF(p_ScheduleId, '') AS SIGNED);

  SELECT sManagerIP AS `Manager IP`, sUserId AS `User Id`, sErrorMessage AS `Error Message`
  FROM tbl_WAUserMigrationErrorLog WHERE sTransactionId = p_TransactionId AND sManagerIP = p_ManagerIp ORDER BY nId;
  IF p_UserDataInRedisFlag = 'ON' AND p_SingleUserMigrationRequest = 'Y' THEN
    SELECT u.sUserId AS sLoginUserId, u.sGroupId, u.sManagerIP, u.sODINCategoryId, u.sDealerCode, u.sGroupCode, u.sStatus, u.sName,
      u.sAddress1, u.sAddress2, u.sAddress3, u.sCity, u.sPin, u.sPanCard, u.sTelephoneNo, u.sMobile, u.sEmail, u.sDOB, u.nPOA,
      u.sState, u.nGenSetTemplateId
    FROM tbl_WAODINUsers u JOIN tmp_Migrate t ON t.sUserId = u.sUserId AND t.sError IS NULL ORDER BY u.sUserId;
  ELSE
    SELECT IFNULL(SUM(sError IS NULL), 0) AS nCount, IFNULL(SUM(sError IS NOT NULL), 0) AS nFailed FROM tmp_Migrate;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmp_Migrate;
END //

-- Migrates every user p_EnteredBy staged for the manager in the categories listed ('' all): the
-- selected migration with p_AllFlag Y, the contact fields taken as the front office has them.
-- The batch read every category of the manager (staged users of other categories wait for their
-- own run), so the manager-wide last migration ('') moves to this run's start as well.
CREATE PROCEDURE stp_WAMigrateUsers(IN p_ManagerIp VARCHAR(50), IN p_Category VARCHAR(1000), IN p_OverWriteManagerIP VARCHAR(1),
  IN p_OverWriteGroupId VARCHAR(1), IN p_GeneratePTN VARCHAR(1), IN p_SendPassword VARCHAR(1), IN p_EnteredBy VARCHAR(50),
  IN p_TransactionId VARCHAR(100))
BEGIN
  DECLARE sStart VARCHAR(30) DEFAULT DATE_FORMAT(NOW(), '%Y-%m-%d %H:%i:%s');
  CALL stp_WAMigrateSelectedUsers('Y', p_ManagerIp, p_Category, p_OverWriteManagerIP, p_OverWriteGroupId, p_GeneratePTN,
    p_SendPassword, p_SendPassword, p_EnteredBy, p_TransactionId, 'Y', 'Y', 'Y', '0', 'Y', sStart, '0', 'N', NULL, NULL);
  INSERT INTO tbl_WAUserMigrationLastRun (sManagerIP, sCategory, dtLastMigrationTime) VALUES (p_ManagerIp, '', sStart)
  ON DUPLICATE KEY UPDATE dtLastMigrationTime = sStart;
END //
DELIMITER ;
