-- Bank master, bank templates, IPO ASBA bank-to-city mappings and bank-to-product account
-- mappings (BankMaster.cs). Modes: A add, E edit, D delete.
CREATE TABLE tbl_WABankMaster (
  sBankId VARCHAR(20) NOT NULL PRIMARY KEY,
  sBankName VARCHAR(100) NOT NULL,
  sBankMappCode VARCHAR(50) NULL,
  nStatus INT NOT NULL DEFAULT 1,
  sNSEASBACode VARCHAR(20) NULL,
  sBSEASBACode VARCHAR(20) NULL,
  sGroupIds VARCHAR(500) NULL,
  nPlazaMode INT NOT NULL DEFAULT 0,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WABankTemplate (
  sTemplateId VARCHAR(50) NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  PRIMARY KEY (sTemplateId, sBankId)
);

CREATE TABLE tbl_IPOASBACityMaster (
  sCityCode VARCHAR(20) NOT NULL PRIMARY KEY,
  sCityName VARCHAR(100) NOT NULL
);

INSERT INTO tbl_IPOASBACityMaster (sCityCode, sCityName) VALUES
  ('MUM', 'Mumbai'), ('DEL', 'Delhi'), ('CHE', 'Chennai'), ('KOL', 'Kolkata'), ('AHM', 'Ahmedabad');

CREATE TABLE tbl_IPOASBALocationBankMapping (
  sBankId VARCHAR(20) NOT NULL,
  sCityCode VARCHAR(20) NOT NULL,
  sStatus VARCHAR(5) NOT NULL,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sBankId, sCityCode)
);

CREATE TABLE tbl_WABankProductMapping (
  nMappingId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sProductType VARCHAR(20) NOT NULL,
  sBankAccNo VARCHAR(50) NOT NULL,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Status filter: 0 all, 1 active, 2 inactive.
CREATE PROCEDURE stp_WAGetBankList(IN p_sBankId VARCHAR(20), IN p_sBankName VARCHAR(100), IN p_nStatus INT,
  IN p_sLoginId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nPlazaMode INT)
BEGIN
  SELECT sBankId, sBankName, sBankMappCode, nStatus, sNSEASBACode, sBSEASBACode, sGroupIds
  FROM tbl_WABankMaster
  WHERE (IFNULL(p_sBankId, '') = '' OR sBankId LIKE CONCAT('%', p_sBankId, '%'))
    AND (IFNULL(p_sBankName, '') = '' OR sBankName LIKE CONCAT('%', p_sBankName, '%'))
    AND (IFNULL(p_nStatus, 0) = 0 OR nStatus = IF(p_nStatus = 1, 1, 0))
    AND (IFNULL(p_sGroupId, '') = '' OR FIND_IN_SET(p_sGroupId, sGroupIds) > 0)
    AND nPlazaMode = IFNULL(p_nPlazaMode, 0)
  ORDER BY sBankId;
END //

-- Returns 1 saved, 2 bank id exists, 3 mapping code used by another bank, 4 NSE or BSE ASBA
-- code used by another bank, 0 nothing to edit.
CREATE PROCEDURE stp_WASaveBankDetails(IN p_sBankId VARCHAR(20), IN p_sBankName VARCHAR(100), IN p_sBankMappCode VARCHAR(50),
  IN p_sStatus VARCHAR(5), IN p_sNSEASBACode VARCHAR(20), IN p_sBSEASBACode VARCHAR(20), IN p_sGroupIds VARCHAR(500),
  IN p_nPlazaMode INT, IN p_sMode VARCHAR(5))
proc: BEGIN
  DECLARE v_sBankId VARCHAR(20) DEFAULT UPPER(TRIM(p_sBankId));
  IF p_sMode = 'A' AND EXISTS (SELECT 1 FROM tbl_WABankMaster WHERE sBankId = v_sBankId) THEN
    SELECT 2 AS nResult; LEAVE proc;
  END IF;
  IF p_sMode <> 'A' AND NOT EXISTS (SELECT 1 FROM tbl_WABankMaster WHERE sBankId = v_sBankId) THEN
    SELECT 0 AS nResult; LEAVE proc;
  END IF;
  IF IFNULL(p_sBankMappCode, '') <> '' AND EXISTS (SELECT 1 FROM tbl_WABankMaster
      WHERE sBankMappCode = p_sBankMappCode AND sBankId <> v_sBankId) THEN
    SELECT 3 AS nResult; LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM tbl_WABankMaster WHERE sBankId <> v_sBankId
      AND ((IFNULL(p_sNSEASBACode, '') <> '' AND sNSEASBACode = p_sNSEASBACode)
        OR (IFNULL(p_sBSEASBACode, '') <> '' AND sBSEASBACode = p_sBSEASBACode))) THEN
    SELECT 4 AS nResult; LEAVE proc;
  END IF;
  IF p_sMode = 'A' THEN
    INSERT INTO tbl_WABankMaster (sBankId, sBankName, sBankMappCode, nStatus, sNSEASBACode, sBSEASBACode, sGroupIds, nPlazaMode)
    VALUES (v_sBankId, p_sBankName, p_sBankMappCode, IFNULL(p_sStatus, 1), p_sNSEASBACode, p_sBSEASBACode, p_sGroupIds, IFNULL(p_nPlazaMode, 0));
  ELSE
    UPDATE tbl_WABankMaster SET sBankName = p_sBankName, sBankMappCode = p_sBankMappCode, nStatus = IFNULL(p_sStatus, 1),
      sNSEASBACode = p_sNSEASBACode, sBSEASBACode = p_sBSEASBACode, sGroupIds = p_sGroupIds, dtModifiedOn = NOW()
    WHERE sBankId = v_sBankId;
  END IF;
  SELECT 1 AS nResult;
END //

CREATE PROCEDURE stp_WAGetBankDetails(IN p_sBankId VARCHAR(20), IN p_nPlazaMode INT)
BEGIN
  SELECT sBankId, sBankName, sBankMappCode, nStatus, sNSEASBACode, sBSEASBACode, sGroupIds
  FROM tbl_WABankMaster WHERE sBankId = p_sBankId AND nPlazaMode = IFNULL(p_nPlazaMode, 0);
END //

CREATE PROCEDURE stp_GetBankTemplates()
BEGIN
  SELECT sTemplateId, COUNT(*) AS nBankCount FROM tbl_WABankTemplate GROUP BY sTemplateId ORDER BY sTemplateId;
END //

CREATE PROCEDURE stp_GetBankTemplateId(IN p_sTemplateId VARCHAR(50))
BEGIN
  SELECT t.sTemplateId, b.sBankId, b.sBankName
  FROM tbl_WABankTemplate t JOIN tbl_WABankMaster b ON b.sBankId = t.sBankId
  WHERE t.sTemplateId = p_sTemplateId ORDER BY b.sBankId;
END //

CREATE PROCEDURE stp_DeleteTemplate(IN p_sTemplateId VARCHAR(50))
BEGIN
  DELETE FROM tbl_WABankTemplate WHERE sTemplateId = p_sTemplateId;
  SELECT ROW_COUNT() AS nDeleted;
END //

-- Adds the comma-separated bank ids to the template; mode E replaces the template's banks.
CREATE PROCEDURE stp_InsertBankTemplate(IN p_sTemplateId VARCHAR(50), IN p_sBankIds VARCHAR(2000), IN p_sMode VARCHAR(5))
BEGIN
  DECLARE v_sRest VARCHAR(2000) DEFAULT CONCAT(IFNULL(p_sBankIds, ''), ',');
  DECLARE v_sBankId VARCHAR(20);
  IF p_sMode = 'E' THEN
    DELETE FROM tbl_WABankTemplate WHERE sTemplateId = p_sTemplateId;
  END IF;
  WHILE LOCATE(',', v_sRest) > 0 DO
    SET v_sBankId = TRIM(SUBSTRING_INDEX(v_sRest, ',', 1));
    SET v_sRest = SUBSTRING(v_sRest, LOCATE(',', v_sRest) + 1);
    IF v_sBankId <> '' THEN
      INSERT IGNORE INTO tbl_WABankTemplate (sTemplateId, sBankId) VALUES (p_sTemplateId, v_sBankId);
    END IF;
  END WHILE;
  SELECT sTemplateId, sBankId FROM tbl_WABankTemplate WHERE sTemplateId = p_sTemplateId;
END //

CREATE PROCEDURE stp_GetBankDetails(IN p_nBankId INT)
BEGIN
  SELECT sBankId, sBankName, sBankMappCode FROM tbl_WABankMaster WHERE nStatus = 1 ORDER BY sBankName;
END //

CREATE PROCEDURE stp_IPOASBAGetBankDetails()
BEGIN
  SELECT sBankId, sBankName, sNSEASBACode, sBSEASBACode FROM tbl_WABankMaster
  WHERE nStatus = 1 AND (IFNULL(sNSEASBACode, '') <> '' OR IFNULL(sBSEASBACode, '') <> '') ORDER BY sBankName;
END //

CREATE PROCEDURE stp_IPOASBAGetCityDetails()
BEGIN
  SELECT sCityCode, sCityName FROM tbl_IPOASBACityMaster ORDER BY sCityName;
END //

CREATE PROCEDURE stp_IPOASBAGetLocationBankMapping(IN p_sBankId VARCHAR(20), IN p_sCityCode VARCHAR(20), IN p_sStatus VARCHAR(5))
BEGIN
  SELECT m.sBankId, b.sBankName, m.sCityCode, c.sCityName, m.sStatus, m.sModifiedBy
  FROM tbl_IPOASBALocationBankMapping m
    JOIN tbl_WABankMaster b ON b.sBankId = m.sBankId
    JOIN tbl_IPOASBACityMaster c ON c.sCityCode = m.sCityCode
  WHERE (IFNULL(p_sBankId, '') = '' OR m.sBankId = p_sBankId)
    AND (IFNULL(p_sCityCode, '') = '' OR m.sCityCode = p_sCityCode)
    AND (IFNULL(p_sStatus, '') = '' OR m.sStatus = p_sStatus)
  ORDER BY b.sBankName, c.sCityName;
END //

-- Returns 1 added, 2 updated, 3 no such mapping to update, 0 the mapping already exists.
CREATE PROCEDURE stp_IPOASBAGetLocationBankUpdate(IN p_sMode VARCHAR(5), IN p_sBankId VARCHAR(20), IN p_sCityCode VARCHAR(20),
  IN p_sStatus VARCHAR(5), IN p_sUserId VARCHAR(50))
BEGIN
  DECLARE v_bExists INT DEFAULT (SELECT COUNT(*) FROM tbl_IPOASBALocationBankMapping WHERE sBankId = p_sBankId AND sCityCode = p_sCityCode);
  IF p_sMode = 'A' THEN
    IF v_bExists > 0 THEN
      SELECT 0 AS nResult;
    ELSE
      INSERT INTO tbl_IPOASBALocationBankMapping (sBankId, sCityCode, sStatus, sModifiedBy) VALUES (p_sBankId, p_sCityCode, p_sStatus, p_sUserId);
      SELECT 1 AS nResult;
    END IF;
  ELSEIF v_bExists = 0 THEN
    SELECT 3 AS nResult;
  ELSE
    UPDATE tbl_IPOASBALocationBankMapping SET sStatus = p_sStatus, sModifiedBy = p_sUserId, dtModifiedOn = NOW()
    WHERE sBankId = p_sBankId AND sCityCode = p_sCityCode;
    SELECT 2 AS nResult;
  END IF;
END //

CREATE PROCEDURE stp_IPOASBAGetLocationBankEdit(IN p_sBankId VARCHAR(20), IN p_sCityCode VARCHAR(20))
BEGIN
  SELECT sBankId, sCityCode, sStatus FROM tbl_IPOASBALocationBankMapping WHERE sBankId = p_sBankId AND sCityCode = p_sCityCode;
END //

CREATE PROCEDURE stp_WALoadBankProductMapping(IN p_sProductType VARCHAR(20), IN p_sBankAccNo VARCHAR(50), IN p_sMappingId VARCHAR(20))
BEGIN
  SELECT nMappingId, sProductType, sBankAccNo, sModifiedBy, dtModifiedOn FROM tbl_WABankProductMapping
  WHERE (IFNULL(p_sProductType, '') = '' OR sProductType = p_sProductType)
    AND (IFNULL(p_sBankAccNo, '') = '' OR sBankAccNo = p_sBankAccNo)
    AND (IFNULL(p_sMappingId, '') IN ('', '0') OR nMappingId = p_sMappingId)
  ORDER BY nMappingId;
END //

-- Returns 1 added, 2 the product already maps this account, 3 updated, 4 deleted.
CREATE PROCEDURE stp_WAAddUpdateBankProductMapping(IN p_sProductType VARCHAR(20), IN p_sBankAccNo VARCHAR(50), IN p_sLoginId VARCHAR(50),
  IN p_sMode VARCHAR(5), IN p_nMappingId INT)
BEGIN
  IF p_sMode = 'D' THEN
    DELETE FROM tbl_WABankProductMapping WHERE nMappingId = p_nMappingId;
    SELECT 4 AS nResult;
  ELSEIF EXISTS (SELECT 1 FROM tbl_WABankProductMapping WHERE sProductType = p_sProductType AND sBankAccNo = p_sBankAccNo
      AND (p_sMode = 'A' OR nMappingId <> p_nMappingId)) THEN
    SELECT 2 AS nResult;
  ELSEIF p_sMode = 'A' THEN
    INSERT INTO tbl_WABankProductMapping (sProductType, sBankAccNo, sModifiedBy) VALUES (p_sProductType, p_sBankAccNo, p_sLoginId);
    SELECT 1 AS nResult;
  ELSE
    UPDATE tbl_WABankProductMapping SET sProductType = p_sProductType, sBankAccNo = p_sBankAccNo, sModifiedBy = p_sLoginId, dtModifiedOn = NOW()
    WHERE nMappingId = p_nMappingId;
    SELECT 3 AS nResult;
  END IF;
END //

DELIMITER ;
