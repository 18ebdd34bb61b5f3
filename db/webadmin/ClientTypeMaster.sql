-- Client type master and the clients mapped to each client type (ClientTypeMaster.cs).
-- Modes: A add, E edit.
CREATE TABLE tbl_WAClientTypeMaster (
  sClientTypeCode VARCHAR(20) NOT NULL PRIMARY KEY,
  sClientType VARCHAR(100) NOT NULL UNIQUE,
  nStatus INT NOT NULL DEFAULT 1,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_WAClientTypeMapping (
  sLoginUserId VARCHAR(50) NOT NULL,
  sLoginGroupId VARCHAR(50) NOT NULL,
  sClientTypeCode VARCHAR(20) NOT NULL,
  PRIMARY KEY (sLoginUserId, sLoginGroupId)
);

DELIMITER //

-- Status filter: 0 all, 1 active, 2 inactive.
CREATE PROCEDURE stp_WAGetClientTypeList(IN p_sClientType VARCHAR(100), IN p_nStatus INT)
BEGIN
  SELECT t.sClientTypeCode, t.sClientType, t.nStatus,
    (SELECT COUNT(*) FROM tbl_WAClientTypeMapping m WHERE m.sClientTypeCode = t.sClientTypeCode) AS nClientCount
  FROM tbl_WAClientTypeMaster t
  WHERE (IFNULL(p_sClientType, '') = '' OR t.sClientType LIKE CONCAT('%', p_sClientType, '%'))
    AND (IFNULL(p_nStatus, 0) = 0 OR t.nStatus = IF(p_nStatus = 1, 1, 0))
  ORDER BY t.sClientTypeCode;
END //

-- The clients mapped to the client types that match; p_sMode is the page's mode and filters nothing.
CREATE PROCEDURE stp_WAGetClientDetails(IN p_sClientTypeCode VARCHAR(20), IN p_sClientType VARCHAR(100), IN p_nStatus INT, IN p_sMode VARCHAR(5))
BEGIN
  SELECT m.sLoginGroupId, m.sLoginUserId, m.sClientTypeCode, t.sClientType, t.nStatus
  FROM tbl_WAClientTypeMapping m JOIN tbl_WAClientTypeMaster t ON t.sClientTypeCode = m.sClientTypeCode
  WHERE (IFNULL(p_sClientTypeCode, '') = '' OR m.sClientTypeCode = UPPER(TRIM(p_sClientTypeCode)))
    AND (IFNULL(p_sClientType, '') = '' OR t.sClientType LIKE CONCAT('%', p_sClientType, '%'))
    AND (IFNULL(p_nStatus, 0) = 0 OR t.nStatus = IF(p_nStatus = 1, 1, 0))
  ORDER BY m.sLoginGroupId, m.sLoginUserId;
END //

CREATE PROCEDURE stp_WAGetClientTypeDetails(IN p_sClientTypeCode VARCHAR(20))
BEGIN
  SELECT sClientTypeCode, sClientType, nStatus FROM tbl_WAClientTypeMaster WHERE sClientTypeCode = p_sClientTypeCode;
END //

-- Returns 1 saved, 2 client type name used by another code, 3 code exists (add), 4 clients are
-- mapped so the type cannot be made inactive, 0 no such code (edit).
CREATE PROCEDURE stp_WASaveClientTypeDetails(IN p_sClientTypeCode VARCHAR(20), IN p_sClientType VARCHAR(100), IN p_sStatus VARCHAR(5),
  IN p_sMode VARCHAR(5))
BEGIN
  DECLARE v_sCode VARCHAR(20) DEFAULT TRIM(p_sClientTypeCode);
  DECLARE v_nExists INT DEFAULT (SELECT COUNT(*) FROM tbl_WAClientTypeMaster WHERE sClientTypeCode = v_sCode);
  IF p_sMode = 'A' AND v_nExists > 0 THEN
    SELECT 3 AS nResult;
  ELSEIF EXISTS (SELECT 1 FROM tbl_WAClientTypeMaster WHERE sClientType = TRIM(p_sClientType) AND sClientTypeCode <> v_sCode) THEN
    SELECT 2 AS nResult;
  ELSEIF p_sMode = 'A' THEN
    INSERT INTO tbl_WAClientTypeMaster (sClientTypeCode, sClientType, nStatus) VALUES (v_sCode, TRIM(p_sClientType), IFNULL(p_sStatus, 1));
    SELECT 1 AS nResult;
  ELSEIF v_nExists = 0 THEN
    SELECT 0 AS nResult;
  ELSEIF IFNULL(p_sStatus, 1) = 0 AND EXISTS (SELECT 1 FROM tbl_WAClientTypeMapping WHERE sClientTypeCode = v_sCode) THEN
    SELECT 4 AS nResult;
  ELSE
    UPDATE tbl_WAClientTypeMaster SET sClientType = TRIM(p_sClientType), nStatus = IFNULL(p_sStatus, 1), dtModifiedOn = NOW()
    WHERE sClientTypeCode = v_sCode;
    SELECT 1 AS nResult;
  END IF;
END //

DELIMITER ;
