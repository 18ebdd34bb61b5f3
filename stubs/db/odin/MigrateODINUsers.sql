-- Stand-in for the front-office users a trading-system manager's database (odin) hands over to
-- the admin's migration (MigrateODINUsers.cs): its users, their sign-in (SSO) details, the dealer
-- codes it renamed, and stp_ODINGetUserDetailsCategoryWise. Passwords are kept compressed, a zlib
-- stream of the UTF-8 text (what FTCrypto.UnCompressDataXceedZip reads); telephone, mobile and
-- e-mail as plain text, so Col171 to Col173 come back empty.
CREATE TABLE tbl_ODINUsers (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sGroupId VARCHAR(50) NOT NULL,
  sDealerCode VARCHAR(50) NULL,
  sGroupCode VARCHAR(50) NULL,
  sODINPassword VARBINARY(500) NULL,
  sODINCategoryId VARCHAR(20) NOT NULL,
  cOperation CHAR(1) NOT NULL DEFAULT 'A',   -- A added, E edited, D deleted in the front office
  sStatus VARCHAR(20) NOT NULL DEFAULT 'ACTIVE',
  sName VARCHAR(200) NULL,
  sAddress1 VARCHAR(200) NULL,
  sAddress2 VARCHAR(200) NULL,
  sAddress3 VARCHAR(200) NULL,
  sCity VARCHAR(100) NULL,
  sPin VARCHAR(20) NULL,
  sTelephoneNo VARCHAR(50) NULL,
  sMobile VARCHAR(50) NULL,
  sFaxNo VARCHAR(50) NULL,
  sEmail VARCHAR(200) NULL,
  sPanCard VARCHAR(20) NULL,
  sDOB VARCHAR(20) NULL,
  nPOA INT NOT NULL DEFAULT 0,
  sState VARCHAR(100) NULL,
  sBranchId VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

INSERT INTO tbl_ODINUsers (sUserId, sGroupId, sDealerCode, sGroupCode, sODINPassword, sODINCategoryId, sName, sAddress1, sCity,
  sPin, sTelephoneNo, sMobile, sEmail, sPanCard, sDOB, nPOA, sState, sBranchId, dtModifiedOn) VALUES
  ('L901A', 'GRP1', 'D901', 'G901', X'789C0B482C2E76B034304C04000F2F02D3', '901', 'Asha Rao', '1 Hill Road', 'Pune', '411001', '0201234501', '9800000901', 'Asha.Rao@Example.com', 'ABCDE0901A', '01/01/1980', 1, 'MH', 'B1', '2026-01-01'),
  ('L901B', 'GRP1', 'D901', 'G901', X'789C0B482C2E76B034304C02000F3002D4', '901', 'Bala Iyer', '2 Hill Road', 'Pune', '411001', NULL, '9800000902', NULL, 'ABCDE0901B', '02/02/1981', 0, 'MH', 'B1', '2026-01-01'),
  ('L902A', 'GRP2', 'D902', 'G902', X'789C0B482C2E76B034304A04000F3102D4', '902', 'Chitra Sen', '3 Lake Road', 'Kolkata', '700001', '0331234502', '9800000903', 'Chitra.Sen@Example.com', 'ABCDE0902A', '03/03/1982', 0, 'WB', 'B2', '2026-01-01'),
  ('L902B', 'GRP2', 'D902', 'G902', X'789C0B482C2E76B034304A02000F3202D5', '902', 'Dev Shah', '4 Lake Road', 'Kolkata', '700001', NULL, '9800000904', 'dev@example.com', 'ABCDE0902B', '04/04/1983', 0, 'WB', 'B2', '2026-01-01'),
  ('L902C', 'GRP2', 'D902X', 'G902', X'789C0B482C2E76B034304A06000F3302D6', '902', 'Esha Jain', '5 Lake Road', 'Kolkata', '700001', NULL, NULL, 'esha@example.com', 'ABCDE0902C', '05/05/1984', 0, 'WB', 'B2', '2026-01-01'),
  ('L903A', 'GRP3', 'D903', 'G903', X'789C0B482C2E76B034304E04000F3302D5', '903', 'Farid Khan', '6 Sea Road', 'Mumbai', '400001', NULL, '9800000906', 'farid@example.com', 'ABCDE0903A', '06/06/1985', 0, 'MH', 'B3', '2026-01-01'),
  ('L904A', 'GRP4', 'D904', 'G904', X'789C0B482C2E76B034304904000F3502D6', '904', 'Gita Das', '7 Sea Road', 'Mumbai', '400001', NULL, '9800000907', 'gita@example.com', 'ABCDE0904A', '07/07/1986', 0, 'MH', 'B4', '2026-01-01');

-- The sign-in (SSO) identity of front-office users.
CREATE TABLE tbl_ODINUserSSO (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sAppId VARCHAR(100) NOT NULL,
  sInstanceId VARCHAR(100) NOT NULL,
  cSSOEnabled CHAR(1) NOT NULL DEFAULT 'Y'
);

INSERT INTO tbl_ODINUserSSO (sUserId, sAppId, sInstanceId, cSSOEnabled) VALUES ('L902A', 'APP1', 'INST1', 'Y');

-- Dealer codes and groups the front office renamed.
CREATE TABLE tbl_ODINDealerMapping (
  sNewDealerCode VARCHAR(50) NOT NULL,
  sOldDealerCode VARCHAR(50) NOT NULL,
  sNewGroupId VARCHAR(50) NOT NULL,
  sOldGroupId VARCHAR(50) NOT NULL,
  sODINCategoryId VARCHAR(20) NOT NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

INSERT INTO tbl_ODINDealerMapping (sNewDealerCode, sOldDealerCode, sNewGroupId, sOldGroupId, sODINCategoryId, dtModifiedOn)
VALUES ('D902N', 'D902X', 'GRP2', 'GRP2', '902', '2026-01-01');

-- 1 when the front office keeps passwords TripleDES-encrypted already (it does not).
CREATE TABLE tbl_ODINSettings (
  bPasswordInTDS TINYINT(1) NOT NULL
);
INSERT INTO tbl_ODINSettings (bPasswordInTDS) VALUES (0);

DELIMITER //
-- The users of the categories the XML names (<LMD><LM CID='901' LMT='MM/dd/yyyy HH:mm:ss'/>...</LMD>;
-- an empty CID is every category) changed since that category's last migration (an empty LMT, or
-- a TotalUserCount of 0 - the admin holds none of this manager's users yet - is every user).
-- p_MigrateMapping given (Y/N): the current layout, 32 columns with the contact columns in
-- Col171-Col173 at 25-27, then every user of those categories, their SSO details, the dealer
-- renames (when Y) and the password form. Not given: the older 24-column layout only.
CREATE PROCEDURE stp_ODINGetUserDetailsCategoryWise(IN p_ManagerIp VARCHAR(50), IN p_TotalUserCount VARCHAR(20),
  IN p_LastMigrationDetails TEXT, IN p_EnteredBy VARCHAR(50), IN p_MigrateMapping VARCHAR(1))
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT IFNULL(CAST(ExtractValue(IFNULL(p_LastMigrationDetails, ''), 'count(/LMD/LM)') AS UNSIGNED), 0);
  DECLARE bAll TINYINT DEFAULT IFNULL(TRIM(p_TotalUserCount), '0') IN ('', '0');
  DROP TEMPORARY TABLE IF EXISTS tmp_LM;
  CREATE TEMPORARY TABLE tmp_LM (sCID VARCHAR(20), dtLMT DATETIME NULL);
  WHILE i <= n DO
    INSERT INTO tmp_LM VALUES (ExtractValue(p_LastMigrationDetails, CONCAT('/LMD/LM[', i, ']/@CID')),
      STR_TO_DATE(NULLIF(ExtractValue(p_LastMigrationDetails, CONCAT('/LMD/LM[', i, ']/@LMT')), ''), '%m/%d/%Y %H:%i:%s'));
    SET i = i + 1;
  END WHILE;
  DROP TEMPORARY TABLE IF EXISTS tmp_Users;
  CREATE TEMPORARY TABLE tmp_Users AS
    SELECT DISTINCT u.* FROM tbl_ODINUsers u JOIN tmp_LM l ON (l.sCID = '' OR l.sCID = u.sODINCategoryId)
    WHERE bAll = 1 OR l.dtLMT IS NULL OR u.dtModifiedOn > l.dtLMT;

  IF p_MigrateMapping IS NULL THEN
    SELECT cOperation, sDealerCode, sGroupCode, sUserId, sGroupId, '' AS sPassword, sODINPassword, sODINCategoryId, sStatus,
      sName, sAddress1, sAddress2, sAddress3, sCity, sPin, sFaxNo, 0 AS nPasswordSendMode, p_ManagerIp AS sManagerId,
      0 AS bProcessed, p_EnteredBy AS sEnteredBy, NOW() AS dtEnteredDate, sPanCard, sTelephoneNo, sMobile
    FROM tmp_Users ORDER BY sUserId;
  ELSE
    SELECT cOperation, sDealerCode, sGroupCode, sUserId, sGroupId, '' AS sPassword, sODINPassword, sODINCategoryId, sStatus,
      sName, sAddress1, sAddress2, sAddress3, sCity, sPin, sTelephoneNo, sMobile, sFaxNo, sEmail, 0 AS nPasswordSendMode,
      p_ManagerIp AS sManagerId, 0 AS bProcessed, p_EnteredBy AS sEnteredBy, NOW() AS dtEnteredDate, sPanCard,
      CAST(NULL AS CHAR) AS Col171, CAST(NULL AS CHAR) AS Col172, CAST(NULL AS CHAR) AS Col173, sDOB, nPOA, sState, sBranchId
    FROM tmp_Users ORDER BY sUserId;
  END IF;

  SELECT DISTINCT u.sUserId, u.sGroupId, u.sODINCategoryId, p_ManagerIp AS sManagerIP, p_EnteredBy AS sEnteredBy, NOW() AS dtEnteredDate
  FROM tbl_ODINUsers u JOIN tmp_LM l ON (l.sCID = '' OR l.sCID = u.sODINCategoryId) ORDER BY u.sUserId;

  IF p_MigrateMapping IS NOT NULL THEN
    SELECT s.sUserId, u.sGroupId, s.sAppId, s.sInstanceId, s.cSSOEnabled, p_ManagerIp AS sManagerIP, p_EnteredBy AS sEnteredBy,
      NOW() AS dtEnteredDate, '' AS sEnteredMACAddress
    FROM tbl_ODINUserSSO s JOIN tmp_Users u ON u.sUserId = s.sUserId;

    SELECT DISTINCT m.sNewDealerCode, m.sOldDealerCode, m.sNewGroupId, m.sOldGroupId, m.sODINCategoryId, p_EnteredBy AS sEnteredBy,
      NOW() AS dtEnteredDate, '' AS sEnteredMACAddress
    FROM tbl_ODINDealerMapping m JOIN tmp_LM l ON (l.sCID = '' OR l.sCID = m.sODINCategoryId)
    WHERE p_MigrateMapping = 'Y' AND (bAll = 1 OR l.dtLMT IS NULL OR m.dtModifiedOn > l.dtLMT);

    SELECT bPasswordInTDS FROM tbl_ODINSettings LIMIT 1;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmp_LM;
  DROP TEMPORARY TABLE IF EXISTS tmp_Users;
END //
DELIMITER ;
