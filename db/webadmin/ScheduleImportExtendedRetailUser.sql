-- Users (UserBL User: admins such as the built-in CHIEF, and retail users saved by the extended
-- retail user upload that ScheduleImportExtendedRetailUser runs), the special PANs and the admins'
-- branch mappings (UserBL AdminUser), and the master cache (GenericBL AdminMaster).
CREATE TABLE tbl_WAUserMaster (
  nUserUniqueId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL UNIQUE,
  sGroupId VARCHAR(50) NOT NULL,
  cUserType CHAR(1) NOT NULL,            -- A admin, R retail
  sUserName VARCHAR(100) NOT NULL,
  sEmail VARCHAR(200) NULL,
  sMobile VARCHAR(20) NULL,
  sPANNo VARCHAR(10) NULL,
  sProductsAllowed VARCHAR(20) NOT NULL, -- one '1' or '0' per product position
  sPassword VARCHAR(500) NULL,           -- GenericMethods.EncryptPassword
  cPwdSent CHAR(1) NOT NULL DEFAULT 'N', -- Y once the password was mailed
  sEnteredBy VARCHAR(50) NULL,
  nEnteredByUniqueId INT NULL,
  dtEnteredOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The head-office admin the scheduled imports run as.
INSERT INTO tbl_WAUserMaster (sUserId, sGroupId, cUserType, sUserName, sProductsAllowed)
VALUES ('CHIEF', 'HO', 'A', 'Chief administrator', '111');

-- PANs several users may share; sGroupId '' for every group.
CREATE TABLE tbl_WASpecialPAN (
  sPANNo VARCHAR(10) NOT NULL,
  sGroupId VARCHAR(50) NOT NULL DEFAULT '',
  PRIMARY KEY (sPANNo, sGroupId)
);

-- The branches an admin may add users in; an admin with none (head office) may use every branch.
CREATE TABLE tbl_WAAdminBranchMapping (
  sUserId VARCHAR(50) NOT NULL,
  sBranchId VARCHAR(20) NOT NULL,
  PRIMARY KEY (sUserId, sBranchId)
);

DELIMITER //

-- An empty or NULL group id matches any group.
CREATE PROCEDURE stp_WAGetUserDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT nUserUniqueId, sUserId, sGroupId, cUserType, sUserName, sEmail, sMobile, sPANNo, sProductsAllowed
  FROM tbl_WAUserMaster
  WHERE sUserId = p_sUserId AND (IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId);
END //

CREATE PROCEDURE stp_WAGetSpecialPANs(IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT DISTINCT sPANNo FROM tbl_WASpecialPAN WHERE sGroupId = '' OR sGroupId = IFNULL(p_sGroupId, '');
END //

-- The active branches the admin of that group is mapped to.
CREATE PROCEDURE stp_WAGetAdminMappedBranches(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT b.sBranchId, b.sBranchName
  FROM tbl_WAAdminBranchMapping m
    JOIN tbl_WAUserMaster u ON u.sUserId = m.sUserId
    JOIN tbl_WABranchMaster b ON b.sBranchId = m.sBranchId
  WHERE m.sUserId = p_sUserId AND (IFNULL(p_sGroupId, '') = '' OR u.sGroupId = p_sGroupId) AND b.bStatus = 1
  ORDER BY b.sBranchId;
END //

-- Master 14: the active branches. Other types give an empty set.
CREATE PROCEDURE stp_WAGetMasterCache(IN p_nMasterType INT)
BEGIN
  SELECT sBranchId, sBranchName FROM tbl_WABranchMaster WHERE bStatus = 1 AND p_nMasterType = 14 ORDER BY sBranchId;
END //

-- Returns 1 added, 2 updated, 3 the user id exists and may not be updated (no update asked, or
-- not a retail user of that group), 4 the PAN (not special) belongs to another user. The password
-- is stored for a new user only. With p_bMapBranch the user is mapped to the branch.
CREATE PROCEDURE stp_WASaveExtendedRetailUser(IN p_sUserId VARCHAR(50), IN p_sUserName VARCHAR(100), IN p_sGroupId VARCHAR(50),
  IN p_sEmail VARCHAR(200), IN p_sMobile VARCHAR(20), IN p_sPANNo VARCHAR(10), IN p_bSpecialPAN TINYINT(1),
  IN p_sBranchId VARCHAR(20), IN p_bMapBranch TINYINT(1), IN p_sProductsAllowed VARCHAR(20), IN p_sPassword VARCHAR(500),
  IN p_bUpdateExisting TINYINT(1), IN p_sEnteredBy VARCHAR(50), IN p_nEnteredByUniqueId INT)
proc: BEGIN
  DECLARE v_bExists INT DEFAULT (SELECT COUNT(*) FROM tbl_WAUserMaster WHERE sUserId = p_sUserId);
  IF v_bExists > 0 AND (IFNULL(p_bUpdateExisting, 0) = 0 OR NOT EXISTS (SELECT 1 FROM tbl_WAUserMaster
      WHERE sUserId = p_sUserId AND cUserType = 'R' AND sGroupId = p_sGroupId)) THEN
    SELECT 3 AS nResult; LEAVE proc;
  END IF;
  IF IFNULL(p_bSpecialPAN, 0) = 0 AND EXISTS (SELECT 1 FROM tbl_WAUserMaster WHERE sPANNo = p_sPANNo AND sUserId <> p_sUserId) THEN
    SELECT 4 AS nResult; LEAVE proc;
  END IF;
  IF v_bExists = 0 THEN
    INSERT INTO tbl_WAUserMaster (sUserId, sGroupId, cUserType, sUserName, sEmail, sMobile, sPANNo, sProductsAllowed, sPassword,
      sEnteredBy, nEnteredByUniqueId)
    VALUES (p_sUserId, p_sGroupId, 'R', p_sUserName, p_sEmail, NULLIF(p_sMobile, ''), p_sPANNo, p_sProductsAllowed, p_sPassword,
      p_sEnteredBy, p_nEnteredByUniqueId);
  ELSE
    UPDATE tbl_WAUserMaster SET sUserName = p_sUserName, sEmail = p_sEmail, sMobile = NULLIF(p_sMobile, ''), sPANNo = p_sPANNo,
      sProductsAllowed = p_sProductsAllowed, sEnteredBy = p_sEnteredBy, nEnteredByUniqueId = p_nEnteredByUniqueId, dtModifiedOn = NOW()
    WHERE sUserId = p_sUserId;
  END IF;
  IF IFNULL(p_bMapBranch, 0) = 1 THEN
    INSERT INTO tbl_WAClientBranchMapping (sUserId, sBranchId) VALUES (p_sUserId, p_sBranchId)
    ON DUPLICATE KEY UPDATE sBranchId = p_sBranchId, dtModifiedOn = NOW();
  END IF;
  SELECT IF(v_bExists = 0, 1, 2) AS nResult;
END //

CREATE PROCEDURE stp_WASetUserPasswordSent(IN p_sUserId VARCHAR(50))
BEGIN
  UPDATE tbl_WAUserMaster SET cPwdSent = 'Y' WHERE sUserId = p_sUserId;
END //

DELIMITER ;
