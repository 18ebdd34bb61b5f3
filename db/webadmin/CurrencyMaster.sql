-- Currency master (CurrencyMaster.cs). Modes: A add, E edit.
CREATE TABLE tbl_WACurrencyMaster (
  sCurrencyCode VARCHAR(10) NOT NULL PRIMARY KEY,
  sCurrencyName VARCHAR(100) NOT NULL UNIQUE,
  nConversionRate DECIMAL(18,6) NULL,
  nStatus INT NOT NULL DEFAULT 1,
  dtAsOnDate DATE NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Status filter: 0 all, 1 active, 2 inactive.
CREATE PROCEDURE stp_WAGetCurrencyList(IN p_sCurrencyCode VARCHAR(10), IN p_sCurrencyName VARCHAR(100), IN p_nStatus INT)
BEGIN
  SELECT sCurrencyCode, sCurrencyName, nConversionRate, nStatus, DATE_FORMAT(dtAsOnDate, '%d/%m/%Y') AS sAsOnDate
  FROM tbl_WACurrencyMaster
  WHERE (IFNULL(p_sCurrencyCode, '') = '' OR sCurrencyCode = UPPER(TRIM(p_sCurrencyCode)))
    AND (IFNULL(p_sCurrencyName, '') = '' OR sCurrencyName LIKE CONCAT('%', p_sCurrencyName, '%'))
    AND (IFNULL(p_nStatus, 0) = 0 OR nStatus = IF(p_nStatus = 1, 1, 0))
  ORDER BY sCurrencyCode;
END //

-- Returns 1 saved, 2 code exists (add), 4 name used by another currency, 0 no such currency (edit).
-- The as-on date is dd/MM/yyyy or yyyy-MM-dd.
CREATE PROCEDURE stp_WASaveCurrencyDetails(IN p_sCurrencyCode VARCHAR(10), IN p_sCurrencyName VARCHAR(100), IN p_sConversionRate VARCHAR(30),
  IN p_sStatus VARCHAR(5), IN p_sAsOnDate VARCHAR(30), IN p_sMode VARCHAR(5))
BEGIN
  DECLARE v_sCode VARCHAR(10) DEFAULT UPPER(TRIM(p_sCurrencyCode));
  DECLARE v_dtAsOn DATE DEFAULT IF(p_sAsOnDate LIKE '%/%', STR_TO_DATE(p_sAsOnDate, '%d/%m/%Y'), STR_TO_DATE(NULLIF(p_sAsOnDate, ''), '%Y-%m-%d'));
  DECLARE v_nExists INT DEFAULT (SELECT COUNT(*) FROM tbl_WACurrencyMaster WHERE sCurrencyCode = v_sCode);
  IF p_sMode = 'A' AND v_nExists > 0 THEN
    SELECT 2 AS nResult;
  ELSEIF EXISTS (SELECT 1 FROM tbl_WACurrencyMaster WHERE sCurrencyName = TRIM(p_sCurrencyName) AND sCurrencyCode <> v_sCode) THEN
    SELECT 4 AS nResult;
  ELSEIF p_sMode = 'A' THEN
    INSERT INTO tbl_WACurrencyMaster (sCurrencyCode, sCurrencyName, nConversionRate, nStatus, dtAsOnDate)
    VALUES (v_sCode, TRIM(p_sCurrencyName), p_sConversionRate, IFNULL(p_sStatus, 1), v_dtAsOn);
    SELECT 1 AS nResult;
  ELSEIF v_nExists = 0 THEN
    SELECT 0 AS nResult;
  ELSE
    UPDATE tbl_WACurrencyMaster SET sCurrencyName = TRIM(p_sCurrencyName), nConversionRate = p_sConversionRate,
      nStatus = IFNULL(p_sStatus, 1), dtAsOnDate = v_dtAsOn, dtModifiedOn = NOW()
    WHERE sCurrencyCode = v_sCode;
    SELECT 1 AS nResult;
  END IF;
END //

DELIMITER ;
