-- Branch master and the client-to-branch mapping (Branch.cs). Modes: A add, E edit.
CREATE TABLE tbl_WABranchMaster (
  sBranchId VARCHAR(20) NOT NULL PRIMARY KEY,
  sBranchName VARCHAR(100) NOT NULL,
  nGroupAdminId INT NULL,
  bStatus TINYINT(1) NOT NULL DEFAULT 1,
  sNSEExchange VARCHAR(20) NULL,
  sBSEExchange VARCHAR(20) NULL,
  sHOAllowed VARCHAR(5) NULL,
  sAddress VARCHAR(500) NULL,
  sCity VARCHAR(100) NULL,
  sPinCode VARCHAR(20) NULL,
  sContactNo VARCHAR(50) NULL,
  sLongitude VARCHAR(30) NULL,
  sLatitude VARCHAR(30) NULL,
  sCategory VARCHAR(50) NULL,
  sContactPerson VARCHAR(100) NULL,
  sRemark VARCHAR(500) NULL,
  nIsPhoenix INT NOT NULL DEFAULT 0,
  sLastModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The branch each client (login id) belongs to.
CREATE TABLE tbl_WAClientBranchMapping (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sBranchId VARCHAR(20) NOT NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Adds or updates the branches of an XML document
-- <Branches><Branch BranchCode="" BranchName="" NSEExchange="" BSEExchange="" HOAllowed=""
-- BranchAdd="" ContactPerson="" ContactNo="" Status="1|0" LastModifiedBy=""/>...</Branches>.
-- The last statement is the upsert, so the caller's row count is the rows it touched.
CREATE PROCEDURE stp_WAInsertUpdateBranchDetails(IN p_sXml LONGTEXT)
BEGIN
  DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sXml, 'count(/Branches/Branch)'), 0);
  DECLARE v_nIndex INT DEFAULT 1;
  DECLARE v_sPath VARCHAR(50);
  DROP TEMPORARY TABLE IF EXISTS tmp_WABranch;
  CREATE TEMPORARY TABLE tmp_WABranch (
    sBranchId VARCHAR(20), sBranchName VARCHAR(100), sNSEExchange VARCHAR(20), sBSEExchange VARCHAR(20),
    sHOAllowed VARCHAR(5), sAddress VARCHAR(500), sContactPerson VARCHAR(100), sContactNo VARCHAR(50),
    bStatus TINYINT(1), sLastModifiedBy VARCHAR(50));
  WHILE v_nIndex <= v_nCount DO
    SET v_sPath = CONCAT('/Branches/Branch[', v_nIndex, ']/@');
    INSERT INTO tmp_WABranch VALUES (
      UPPER(TRIM(ExtractValue(p_sXml, CONCAT(v_sPath, 'BranchCode')))), ExtractValue(p_sXml, CONCAT(v_sPath, 'BranchName')),
      ExtractValue(p_sXml, CONCAT(v_sPath, 'NSEExchange')), ExtractValue(p_sXml, CONCAT(v_sPath, 'BSEExchange')),
      ExtractValue(p_sXml, CONCAT(v_sPath, 'HOAllowed')), ExtractValue(p_sXml, CONCAT(v_sPath, 'BranchAdd')),
      ExtractValue(p_sXml, CONCAT(v_sPath, 'ContactPerson')), ExtractValue(p_sXml, CONCAT(v_sPath, 'ContactNo')),
      IF(ExtractValue(p_sXml, CONCAT(v_sPath, 'Status')) IN ('0', 'false', 'False', 'I'), 0, 1),
      ExtractValue(p_sXml, CONCAT(v_sPath, 'LastModifiedBy')));
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
  INSERT INTO tbl_WABranchMaster (sBranchId, sBranchName, sNSEExchange, sBSEExchange, sHOAllowed, sAddress, sContactPerson,
    sContactNo, bStatus, sLastModifiedBy)
  SELECT sBranchId, sBranchName, sNSEExchange, sBSEExchange, sHOAllowed, sAddress, sContactPerson, sContactNo, bStatus, sLastModifiedBy
  FROM tmp_WABranch WHERE sBranchId <> ''
  ON DUPLICATE KEY UPDATE sBranchName = VALUES(sBranchName), sNSEExchange = VALUES(sNSEExchange), sBSEExchange = VALUES(sBSEExchange),
    sHOAllowed = VALUES(sHOAllowed), sAddress = VALUES(sAddress), sContactPerson = VALUES(sContactPerson),
    sContactNo = VALUES(sContactNo), bStatus = VALUES(bStatus), sLastModifiedBy = VALUES(sLastModifiedBy), dtModifiedOn = NOW();
END //

-- Returns 1 saved, 2 branch id exists (add), 0 no such branch (edit).
CREATE PROCEDURE stp_WASaveBranchDetails(IN p_sBranchId VARCHAR(20), IN p_sBranchName VARCHAR(100), IN p_nGroupAdminId INT,
  IN p_bStatus TINYINT(1), IN p_sMode VARCHAR(5), IN p_sAddress VARCHAR(500), IN p_sCity VARCHAR(100), IN p_sPinCode VARCHAR(20),
  IN p_sContactNo VARCHAR(50), IN p_sLongitude VARCHAR(30), IN p_sLatitude VARCHAR(30), IN p_sCategory VARCHAR(50),
  IN p_sContactPerson VARCHAR(100), IN p_sRemark VARCHAR(500), IN p_nIsPhoenix INT)
BEGIN
  DECLARE v_sBranchId VARCHAR(20) DEFAULT UPPER(TRIM(p_sBranchId));
  DECLARE v_nExists INT DEFAULT (SELECT COUNT(*) FROM tbl_WABranchMaster WHERE sBranchId = v_sBranchId);
  IF p_sMode = 'A' AND v_nExists > 0 THEN
    SELECT 2 AS nResult;
  ELSEIF p_sMode = 'A' THEN
    INSERT INTO tbl_WABranchMaster (sBranchId, sBranchName, nGroupAdminId, bStatus, sAddress, sCity, sPinCode, sContactNo,
      sLongitude, sLatitude, sCategory, sContactPerson, sRemark, nIsPhoenix)
    VALUES (v_sBranchId, p_sBranchName, p_nGroupAdminId, IFNULL(p_bStatus, 1), p_sAddress, p_sCity, p_sPinCode, p_sContactNo,
      p_sLongitude, p_sLatitude, p_sCategory, p_sContactPerson, p_sRemark, IFNULL(p_nIsPhoenix, 0));
    SELECT 1 AS nResult;
  ELSEIF v_nExists = 0 THEN
    SELECT 0 AS nResult;
  ELSE
    UPDATE tbl_WABranchMaster SET sBranchName = p_sBranchName, nGroupAdminId = p_nGroupAdminId, bStatus = IFNULL(p_bStatus, 1),
      sAddress = p_sAddress, sCity = p_sCity, sPinCode = p_sPinCode, sContactNo = p_sContactNo, sLongitude = p_sLongitude,
      sLatitude = p_sLatitude, sCategory = p_sCategory, sContactPerson = p_sContactPerson, sRemark = p_sRemark,
      nIsPhoenix = IFNULL(p_nIsPhoenix, 0), dtModifiedOn = NOW()
    WHERE sBranchId = v_sBranchId;
    SELECT 1 AS nResult;
  END IF;
END //

-- Status filter: 0 all, 1 active, 2 inactive. p_nWAUserId names the admin asking; it filters nothing.
CREATE PROCEDURE stp_WAGetBranchDetails(IN p_sBranchId VARCHAR(20), IN p_sBranchNameLike VARCHAR(100), IN p_sGroupAdmin VARCHAR(20),
  IN p_nStatus INT, IN p_nWAUserId INT, IN p_nIsPhoenix INT)
BEGIN
  SELECT b.sBranchId, b.sBranchName, b.nGroupAdminId, b.bStatus, b.sNSEExchange, b.sBSEExchange, b.sHOAllowed, b.sAddress, b.sCity,
    b.sPinCode, b.sContactNo, b.sLongitude, b.sLatitude, b.sCategory, b.sContactPerson, b.sRemark, b.nIsPhoenix,
    (SELECT COUNT(*) FROM tbl_WAClientBranchMapping m WHERE m.sBranchId = b.sBranchId) AS nClientCount
  FROM tbl_WABranchMaster b
  WHERE (IFNULL(p_sBranchId, '') = '' OR b.sBranchId = UPPER(TRIM(p_sBranchId)))
    AND (IFNULL(p_sBranchNameLike, '') = '' OR b.sBranchName LIKE CONCAT('%', p_sBranchNameLike, '%'))
    AND (IFNULL(p_sGroupAdmin, '') IN ('', '0') OR b.nGroupAdminId = p_sGroupAdmin)
    AND (IFNULL(p_nStatus, 0) = 0 OR b.bStatus = IF(p_nStatus = 1, 1, 0))
    AND b.nIsPhoenix = IFNULL(p_nIsPhoenix, 0)
  ORDER BY b.sBranchId;
END //

-- '1' when clients are mapped to the branch (they must be moved before it goes inactive), else '0'.
CREATE PROCEDURE stp_ValidateBranchMapping(IN p_sBranchId VARCHAR(20))
BEGIN
  SELECT IF(EXISTS (SELECT 1 FROM tbl_WAClientBranchMapping WHERE sBranchId = UPPER(TRIM(p_sBranchId))), '1', '0') AS sResult;
END //

-- Moves the clients of branch p_sBranchIdOld to the active branch p_sBranchId: '1' done, '0' when
-- the new branch is missing or inactive.
CREATE PROCEDURE stp_MapBranchToActive(IN p_sBranchId VARCHAR(20), IN p_sBranchIdOld VARCHAR(20))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WABranchMaster WHERE sBranchId = UPPER(TRIM(p_sBranchId)) AND bStatus = 1) THEN
    UPDATE tbl_WAClientBranchMapping SET sBranchId = UPPER(TRIM(p_sBranchId)), dtModifiedOn = NOW()
    WHERE sBranchId = UPPER(TRIM(p_sBranchIdOld));
    SELECT '1' AS sResult;
  ELSE
    SELECT '0' AS sResult;
  END IF;
END //

DELIMITER ;
