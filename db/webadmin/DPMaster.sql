-- DP master, DP banks, the mapping of clients' beneficiary ids to DPs per exchange, and the user
-- list the mapping page looks clients up in (DPMaster.cs). Modes: A add, E edit.
CREATE TABLE tbl_WADPBankMaster (
  sDPBankId VARCHAR(20) NOT NULL PRIMARY KEY,
  sDPBankName VARCHAR(100) NOT NULL
);

INSERT INTO tbl_WADPBankMaster (sDPBankId, sDPBankName) VALUES
  ('NSDL', 'National Securities Depository Limited'), ('CDSL', 'Central Depository Services Limited');

CREATE TABLE tbl_WADPMaster (
  sDPId VARCHAR(20) NOT NULL PRIMARY KEY,
  sDPName VARCHAR(100) NOT NULL,
  sDPType VARCHAR(20) NULL,
  nStatus INT NOT NULL DEFAULT 1,
  sGroupIds VARCHAR(500) NULL,
  sDPBankId VARCHAR(20) NULL,
  nPlazaMode INT NOT NULL DEFAULT 0,
  sEnteredBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- A client's beneficiary (BO) id at a DP, per exchange; one mapping per client and exchange is the default.
CREATE TABLE tbl_WADPClientMapping (
  sClientBenefId VARCHAR(20) NOT NULL,
  nExchange INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sDPId VARCHAR(20) NOT NULL,
  bDefault TINYINT(1) NOT NULL DEFAULT 0,
  nStatus INT NOT NULL DEFAULT 1,
  sEnteredBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sClientBenefId, nExchange)
);

DELIMITER //

-- Status filter: 0 all, 1 active, 2 inactive. p_sBenId keeps the DPs a matching beneficiary id is mapped to.
CREATE PROCEDURE stp_WAGetDPList(IN p_sDPId VARCHAR(20), IN p_sDPName VARCHAR(100), IN p_sBenId VARCHAR(20), IN p_nStatus INT,
  IN p_sLoginId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nPlazaMode INT, IN p_sDPType VARCHAR(20), IN p_sDPBankId VARCHAR(20))
BEGIN
  SELECT d.sDPId, d.sDPName, d.sDPType, d.nStatus, d.sGroupIds, d.sDPBankId, b.sDPBankName, d.sEnteredBy
  FROM tbl_WADPMaster d LEFT JOIN tbl_WADPBankMaster b ON b.sDPBankId = d.sDPBankId
  WHERE (IFNULL(p_sDPId, '') = '' OR d.sDPId LIKE CONCAT('%', p_sDPId, '%'))
    AND (IFNULL(p_sDPName, '') = '' OR d.sDPName LIKE CONCAT('%', p_sDPName, '%'))
    AND (IFNULL(p_sBenId, '') = '' OR EXISTS (SELECT 1 FROM tbl_WADPClientMapping m
         WHERE m.sDPId = d.sDPId AND m.sClientBenefId LIKE CONCAT('%', p_sBenId, '%')))
    AND (IFNULL(p_nStatus, 0) = 0 OR d.nStatus = IF(p_nStatus = 1, 1, 0))
    AND (IFNULL(p_sGroupId, '') = '' OR FIND_IN_SET(p_sGroupId, d.sGroupIds) > 0)
    AND d.nPlazaMode = IFNULL(p_nPlazaMode, 0)
    AND (IFNULL(p_sDPType, '') = '' OR d.sDPType = p_sDPType)
    AND (IFNULL(p_sDPBankId, '') = '' OR d.sDPBankId = p_sDPBankId)
  ORDER BY d.sDPId;
END //

-- The caller reads the row count: an add of an existing id runs no INSERT or UPDATE, which reads as -1.
CREATE PROCEDURE stp_WASaveDPDetails(IN p_sDPId VARCHAR(20), IN p_sDPName VARCHAR(100), IN p_sDPType VARCHAR(20), IN p_sStatus VARCHAR(5),
  IN p_sGroupIds VARCHAR(500), IN p_sEnteredBy VARCHAR(50), IN p_nPlazaMode INT, IN p_sMode VARCHAR(5), IN p_sDPBankId VARCHAR(20))
BEGIN
  DECLARE v_sDPId VARCHAR(20) DEFAULT UPPER(TRIM(p_sDPId));
  IF p_sMode = 'A' AND EXISTS (SELECT 1 FROM tbl_WADPMaster WHERE sDPId = v_sDPId) THEN
    SELECT -1 AS nResult;
  ELSEIF p_sMode = 'A' THEN
    INSERT INTO tbl_WADPMaster (sDPId, sDPName, sDPType, nStatus, sGroupIds, sDPBankId, nPlazaMode, sEnteredBy)
    VALUES (v_sDPId, p_sDPName, p_sDPType, IFNULL(p_sStatus, 1), p_sGroupIds, p_sDPBankId, IFNULL(p_nPlazaMode, 0), p_sEnteredBy);
  ELSE
    UPDATE tbl_WADPMaster SET sDPName = p_sDPName, sDPType = p_sDPType, nStatus = IFNULL(p_sStatus, 1), sGroupIds = p_sGroupIds,
      sDPBankId = p_sDPBankId, sEnteredBy = p_sEnteredBy, dtModifiedOn = NOW()
    WHERE sDPId = v_sDPId;
  END IF;
END //

CREATE PROCEDURE stp_WAGetDPDetails(IN p_sDPId VARCHAR(20), IN p_nPlazaMode INT)
BEGIN
  SELECT d.sDPId, d.sDPName, d.sDPType, d.nStatus, d.sGroupIds, d.sDPBankId, b.sDPBankName, d.sEnteredBy
  FROM tbl_WADPMaster d LEFT JOIN tbl_WADPBankMaster b ON b.sDPBankId = d.sDPBankId
  WHERE d.sDPId = p_sDPId AND d.nPlazaMode = IFNULL(p_nPlazaMode, 0);
END //

CREATE PROCEDURE stp_WAGetDPBankName()
BEGIN
  SELECT sDPBankId, sDPBankName FROM tbl_WADPBankMaster ORDER BY sDPBankName;
END //

-- The active beneficiary-id mappings of one exchange, filtered by DP id, DP name and beneficiary id.
CREATE PROCEDURE stp_GetDPListExchangeWise(IN p_nExchange INT, IN p_sDPId VARCHAR(20), IN p_sDPNameLike VARCHAR(100),
  IN p_sClientBenefIdLike VARCHAR(20))
BEGIN
  SELECT m.sDPId, d.sDPName, m.sClientBenefId, m.sUserId, m.nExchange, m.bDefault
  FROM tbl_WADPClientMapping m JOIN tbl_WADPMaster d ON d.sDPId = m.sDPId
  WHERE m.nExchange = p_nExchange AND m.nStatus = 1
    AND (IFNULL(p_sDPId, '') = '' OR m.sDPId = p_sDPId)
    AND (IFNULL(p_sDPNameLike, '') = '' OR UPPER(d.sDPName) LIKE CONCAT('%', p_sDPNameLike, '%'))
    AND (IFNULL(p_sClientBenefIdLike, '') = '' OR m.sClientBenefId LIKE CONCAT('%', p_sClientBenefIdLike, '%'))
  ORDER BY m.sDPId, m.sClientBenefId;
END //

-- The users of tbl_WAUserMaster (ScheduleImportExtendedRetailUser.sql); it keeps no status, so every
-- user is active (nStatus 1) in any mode. Empty filters match all.
CREATE PROCEDURE stp_GetUserList(IN p_sMode VARCHAR(5), IN p_sUserIdLike VARCHAR(50), IN p_sUserName VARCHAR(100),
  IN p_sGroupId VARCHAR(50), IN p_sEmailId VARCHAR(100), IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sUserId, sUserName, sGroupId, sEmail AS sEmailId, 1 AS nStatus FROM tbl_WAUserMaster
  WHERE (IFNULL(p_sUserIdLike, '') = '' OR sUserId LIKE CONCAT('%', p_sUserIdLike, '%'))
    AND (IFNULL(p_sUserName, '') = '' OR sUserName LIKE CONCAT('%', p_sUserName, '%'))
    AND (IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId)
    AND (IFNULL(p_sEmailId, '') = '' OR sEmail = p_sEmailId)
    AND (IFNULL(p_sUserId, '') = '' OR sUserId = p_sUserId)
  ORDER BY sUserId;
END //

-- Returns 300 inactivated, 200 the id is used in an EDIS or pledge request (kept active),
-- 0 no active mapping for that id and exchange.
CREATE PROCEDURE stp_InactiveDPClientBeneficiaryId(IN p_sClientBenefId VARCHAR(20), IN p_sEnteredBy VARCHAR(50), IN p_nExchange INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tbl_WADPClientMapping WHERE sClientBenefId = p_sClientBenefId AND nExchange = p_nExchange AND nStatus = 1) THEN
    SELECT 0 AS nResult;
  ELSEIF EXISTS (SELECT 1 FROM tbl_WAEDISRequest WHERE sClientBenefId = p_sClientBenefId)
      OR EXISTS (SELECT 1 FROM tbl_WAPledgeRequest WHERE sClientBenefId = p_sClientBenefId) THEN
    SELECT 200 AS nResult;
  ELSE
    UPDATE tbl_WADPClientMapping SET nStatus = 0, bDefault = 0, sEnteredBy = p_sEnteredBy, dtModifiedOn = NOW()
    WHERE sClientBenefId = p_sClientBenefId AND nExchange = p_nExchange;
    SELECT 300 AS nResult;
  END IF;
END //

CREATE PROCEDURE stp_GetClientDPDetails()
BEGIN
  SELECT m.sUserId, m.nExchange, m.sDPId, d.sDPName, m.sClientBenefId, m.bDefault
  FROM tbl_WADPClientMapping m JOIN tbl_WADPMaster d ON d.sDPId = m.sDPId
  WHERE m.nStatus = 1
  ORDER BY m.sUserId, m.nExchange, m.sDPId;
END //

-- One row per client and exchange with active mappings (only the given client's, on the given
-- exchange, when they are given): Return is 0 when exactly one of them is the default, and it is
-- at the given default DP when one is given; -1 otherwise.
CREATE PROCEDURE stp_GetClientDefaultDPDetails(IN p_sUserId VARCHAR(50), IN p_nExchange INT, IN p_sDefaultDP VARCHAR(20))
BEGIN
  SELECT sUserId, nExchange, MAX(IF(bDefault = 1, sDPId, NULL)) AS sDefaultDPId, SUM(bDefault) AS nDefaultCount,
    IF(SUM(bDefault) = 1 AND (IFNULL(p_sDefaultDP, '') = '' OR MAX(IF(bDefault = 1, sDPId, NULL)) = p_sDefaultDP), 0, -1) AS `Return`
  FROM tbl_WADPClientMapping WHERE nStatus = 1
    AND (IFNULL(p_sUserId, '') = '' OR sUserId = p_sUserId) AND (p_nExchange IS NULL OR nExchange = p_nExchange)
  GROUP BY sUserId, nExchange
  ORDER BY sUserId, nExchange;
END //

DELIMITER ;
