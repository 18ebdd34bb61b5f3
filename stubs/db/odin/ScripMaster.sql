-- Stand-in for the trading host's ODIN database: its scrip (contract) master, the market segments
-- and the day's banned securities, with the look-ups the admin pages call (Scrip.cs,
-- UploadIndex.GetScripDetails, DefaultProfileScripsExpiry). Other classes read tbl_ScripMaster too.
-- Segment ids here are the host's mapped ids (NSE cash 1, BSE cash 8, MSE cash 512 ...); expiry
-- dates are seconds since 1 Jan 1980 (0: none); a strike of -1 means none.
CREATE TABLE tbl_ODINMarketSegment (
  nSegmentId INT NOT NULL PRIMARY KEY,
  nMarketSegmentId INT NOT NULL UNIQUE,
  sExchange VARCHAR(10) NOT NULL,
  sSegment VARCHAR(10) NOT NULL
);

INSERT INTO tbl_ODINMarketSegment (nSegmentId, nMarketSegmentId, sExchange, sSegment) VALUES
  (1, 1, 'NSE', 'CM'), (2, 2, 'NSE', 'FO'), (13, 4, 'NSE', 'CDS'),
  (3, 8, 'BSE', 'CM'), (4, 16, 'BSE', 'FO'),
  (5, 32, 'MCX', 'FO'), (7, 64, 'NCDEX', 'FO'),
  (15, 512, 'MSE', 'CM'), (16, 1024, 'MSE', 'FO'), (17, 2048, 'MSE', 'CDS');

CREATE TABLE tbl_ScripMaster (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sSeries VARCHAR(10) NOT NULL DEFAULT '',
  sInstrumentName VARCHAR(20) NOT NULL DEFAULT '',
  nInstrumentType INT NOT NULL DEFAULT 0,
  nExpiryDate INT NOT NULL DEFAULT 0,
  nStrikePrice DOUBLE NOT NULL DEFAULT -1,
  sOptionType VARCHAR(5) NOT NULL DEFAULT '',
  nRegularLot INT NOT NULL DEFAULT 1,
  nPriceTick INT NOT NULL DEFAULT 5,
  nPriceBdAttribute INT NOT NULL DEFAULT 100,
  sISINCode VARCHAR(20) NULL,
  nFIIFlag INT NOT NULL DEFAULT 0,
  sGlobalNormalFlag VARCHAR(5) NOT NULL DEFAULT '0',
  sSecurityDesc VARCHAR(100) NULL,
  nOldToken INT NOT NULL DEFAULT 0,
  nAssetToken INT NOT NULL DEFAULT 0,
  nSPOS INT NOT NULL DEFAULT 0,
  nSPOSType INT NOT NULL DEFAULT 0,
  nTradeable TINYINT NOT NULL DEFAULT 1,
  PRIMARY KEY (nMarketSegmentId, nToken),
  KEY ix_ScripMaster_Symbol (sSymbol)
);

CREATE TABLE tbl_ODINBannedSecurity (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
);

DELIMITER //

-- Scrip look-up. p_nSegmentId is the page's (normal) segment id, 0 or less for all; "0" or an empty
-- value leaves a filter out. p_cGlobalOnly 'Y' keeps global scrips only; p_nTradeable 1 keeps
-- tradeable scrips only; p_nFromiWin 1 also matches the symbol text inside the security
-- description; p_nTypeFlag 1 includes contracts that have expired.
CREATE PROCEDURE stp_SymbolLookUpforNetNet(IN p_nSegmentId INT, IN p_sInstrumentName VARCHAR(20), IN p_sToken VARCHAR(20),
  IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(10), IN p_sExpiryDate VARCHAR(20), IN p_sStrikePrice VARCHAR(20),
  IN p_sOptionType VARCHAR(5), IN p_cGlobalOnly VARCHAR(1), IN p_sSecurityDesc VARCHAR(100),
  IN p_nTradeable INT, IN p_nFromiWin INT, IN p_nTypeFlag INT)
BEGIN
  DECLARE v_nMarketSegmentId INT DEFAULT (SELECT nMarketSegmentId FROM tbl_ODINMarketSegment WHERE nSegmentId = p_nSegmentId);
  SELECT s.sSymbol, s.sSeries, s.nExpiryDate, s.nMarketSegmentId, s.sOptionType, s.nStrikePrice, s.nToken, s.nRegularLot,
    s.nPriceTick, s.nPriceBdAttribute, s.sInstrumentName, s.sGlobalNormalFlag, s.sISINCode AS ISINCode, s.nFIIFlag,
    s.nSPOS AS SPOS, s.nSPOSType AS SPOSTYPE, s.nAssetToken, s.sSecurityDesc, s.nOldToken, s.nInstrumentType,
    s.nExpiryDate AS ExpiryDate
  FROM tbl_ScripMaster s
  WHERE (IFNULL(p_nSegmentId, 0) <= 0 OR s.nMarketSegmentId = v_nMarketSegmentId)
    AND (IFNULL(p_sInstrumentName, '') = '' OR s.sInstrumentName = p_sInstrumentName)
    AND (IFNULL(p_sToken, '') IN ('', '0') OR s.nToken = p_sToken)
    AND (IFNULL(p_sSymbol, '') = '' OR s.sSymbol LIKE CONCAT(p_sSymbol, '%')
      OR (IFNULL(p_nFromiWin, 0) = 1 AND s.sSecurityDesc LIKE CONCAT('%', p_sSymbol, '%')))
    AND (IFNULL(p_sSeries, '') = '' OR s.sSeries = p_sSeries)
    AND (IFNULL(p_sExpiryDate, '') IN ('', '0')
      OR UPPER(DATE_FORMAT(DATE_ADD('1980-01-01', INTERVAL s.nExpiryDate SECOND), '%d%b%Y')) = UPPER(p_sExpiryDate))
    AND (IFNULL(p_sStrikePrice, '') IN ('', '0') OR s.nStrikePrice = CAST(p_sStrikePrice AS DOUBLE))
    AND (IFNULL(p_sOptionType, '') = '' OR s.sOptionType = p_sOptionType)
    AND (IFNULL(p_cGlobalOnly, 'N') <> 'Y' OR s.sGlobalNormalFlag = '1')
    AND (IFNULL(p_sSecurityDesc, '') = '' OR s.sSecurityDesc LIKE CONCAT('%', p_sSecurityDesc, '%'))
    AND (IFNULL(p_nTradeable, 0) = 0 OR s.nTradeable = 1)
    AND (IFNULL(p_nTypeFlag, 0) = 1 OR s.nExpiryDate = 0
      OR DATE(DATE_ADD('1980-01-01', INTERVAL s.nExpiryDate SECOND)) >= CURDATE())
  ORDER BY s.sSymbol, s.sSeries, s.nExpiryDate, s.nStrikePrice, s.sOptionType;
END //

-- The bulk order page's look-up: the same filters, tradeable contracts that have not expired.
CREATE PROCEDURE stp_SymbolLookUpForBulkOrder(IN p_nSegmentId INT, IN p_sInstrumentName VARCHAR(20), IN p_sToken VARCHAR(20),
  IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(10), IN p_sExpiryDate VARCHAR(20), IN p_sStrikePrice VARCHAR(20),
  IN p_sOptionType VARCHAR(5), IN p_cGlobalOnly VARCHAR(1), IN p_sSecurityDesc VARCHAR(100))
BEGIN
  CALL stp_SymbolLookUpforNetNet(p_nSegmentId, p_sInstrumentName, p_sToken, p_sSymbol, p_sSeries, p_sExpiryDate,
    p_sStrikePrice, p_sOptionType, p_cGlobalOnly, p_sSecurityDesc, 1, 0, 0);
END //

-- The scrips of one segment (normal id) for the equity SIP group-wise pick list.
CREATE PROCEDURE stp_SymbolLookUpforEQSIP(IN p_nSegmentId INT, IN p_sInstrumentName VARCHAR(20))
BEGIN
  SELECT s.sSymbol, s.sSeries, s.nToken, s.nMarketSegmentId, s.sInstrumentName, s.sSecurityDesc, s.sISINCode
  FROM tbl_ScripMaster s JOIN tbl_ODINMarketSegment m ON m.nMarketSegmentId = s.nMarketSegmentId
  WHERE m.nSegmentId = p_nSegmentId AND s.nTradeable = 1
    AND (IFNULL(p_sInstrumentName, '') = '' OR s.sInstrumentName = p_sInstrumentName)
  ORDER BY s.sSymbol, s.sSeries;
END //

-- Contracts of a symbol in a segment (normal id); a NULL expiry or strike matches every one.
CREATE PROCEDURE stp_GetContractInfo(IN p_nSegmentId INT, IN p_sSymbol VARCHAR(50), IN p_sExpiryDate VARCHAR(20),
  IN p_sInstrumentName VARCHAR(20), IN p_nStrikePrice DOUBLE, IN p_sOptionType VARCHAR(5))
BEGIN
  SELECT s.nToken, s.nMarketSegmentId, s.sSymbol, s.sSeries, s.sInstrumentName,
    UPPER(DATE_FORMAT(DATE_ADD('1980-01-01', INTERVAL s.nExpiryDate SECOND), '%d%b%Y')) AS sExpiryDate, s.nExpiryDate,
    s.nStrikePrice, s.sOptionType, s.nRegularLot, s.nPriceTick, s.nPriceBdAttribute, s.sISINCode, s.sSecurityDesc
  FROM tbl_ScripMaster s JOIN tbl_ODINMarketSegment m ON m.nMarketSegmentId = s.nMarketSegmentId
  WHERE m.nSegmentId = p_nSegmentId AND s.sSymbol = p_sSymbol
    AND (IFNULL(p_sInstrumentName, '') = '' OR s.sInstrumentName = p_sInstrumentName)
    AND (IFNULL(p_sOptionType, '') = '' OR s.sOptionType = p_sOptionType)
    AND (p_sExpiryDate IS NULL OR UPPER(DATE_FORMAT(DATE_ADD('1980-01-01', INTERVAL s.nExpiryDate SECOND), '%d%b%Y')) = UPPER(p_sExpiryDate))
    AND (p_nStrikePrice IS NULL OR s.nStrikePrice = p_nStrikePrice)
    AND (s.nExpiryDate = 0 OR DATE(DATE_ADD('1980-01-01', INTERVAL s.nExpiryDate SECOND)) >= CURDATE())
  ORDER BY s.nExpiryDate, s.nStrikePrice, s.sOptionType;
END //

-- One security by mapped segment id and token, with its ban flag for the day.
CREATE PROCEDURE stp_GetSecurityInfo(IN p_nMarketSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT s.nMarketSegmentId, s.nToken, s.sSymbol, s.sSeries, s.sInstrumentName,
    UPPER(DATE_FORMAT(DATE_ADD('1980-01-01', INTERVAL s.nExpiryDate SECOND), '%d%b%Y')) AS sExpiryDate,
    s.nStrikePrice, s.sOptionType, s.nRegularLot, s.nPriceTick, s.nPriceBdAttribute, s.sISINCode, s.sSecurityDesc,
    s.nFIIFlag, IF(b.nToken IS NULL, 0, 1) AS nBanned
  FROM tbl_ScripMaster s
    LEFT JOIN tbl_ODINBannedSecurity b ON b.nMarketSegmentId = s.nMarketSegmentId AND b.nToken = s.nToken
  WHERE s.nMarketSegmentId = p_nMarketSegmentId AND s.nToken = p_nToken;
END //

-- 1 when the security is in the day's ban list, else 0.
CREATE PROCEDURE stp_ODINCheckBannedSecurity(IN p_nMarketSegmentId INT, IN p_nToken INT)
BEGIN
  DECLARE v_nBanned INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM tbl_ODINBannedSecurity WHERE nMarketSegmentId = p_nMarketSegmentId AND nToken = p_nToken) THEN
    SET v_nBanned = 1;
  END IF;
  SELECT v_nBanned AS nBanned;
END //

-- The order manager's reads of the scrip master (the callers pass the connection string).
-- Pre-open: 1 when the scrip's SPOS flag is 12.
CREATE PROCEDURE stp_GetMCXSXPreOpenStatus(IN p_sMarketSegmentId VARCHAR(20), IN p_sToken VARCHAR(20))
BEGIN
  DECLARE v_nPreOpen INT DEFAULT 0;
  IF EXISTS (SELECT 1 FROM tbl_ScripMaster WHERE nMarketSegmentId = p_sMarketSegmentId AND nToken = p_sToken AND nSPOS = 12) THEN
    SET v_nPreOpen = 1;
  END IF;
  SELECT v_nPreOpen AS nPreOpen;
END //

-- The running expiries of a symbol's futures and options in a segment (mapped id).
CREATE PROCEDURE stp_GetScripExpiryForFutNOpt(IN p_sMarketSegmentId VARCHAR(20), IN p_sSymbol VARCHAR(50))
BEGIN
  SELECT DISTINCT nExpiryDate, UPPER(DATE_FORMAT(DATE_ADD('1980-01-01', INTERVAL nExpiryDate SECOND), '%d%b%Y')) AS sExpiryDate
  FROM tbl_ScripMaster
  WHERE nMarketSegmentId = p_sMarketSegmentId AND sSymbol = p_sSymbol AND nExpiryDate > 0
    AND DATE(DATE_ADD('1980-01-01', INTERVAL nExpiryDate SECOND)) >= CURDATE()
  ORDER BY nExpiryDate;
END //

-- The symbols with running futures or options in a segment (mapped id).
CREATE PROCEDURE stp_GetScripSymbolsForFutNOpt(IN p_sMarketSegmentId VARCHAR(20))
BEGIN
  SELECT DISTINCT sSymbol FROM tbl_ScripMaster
  WHERE nMarketSegmentId = p_sMarketSegmentId AND nExpiryDate > 0
    AND DATE(DATE_ADD('1980-01-01', INTERVAL nExpiryDate SECOND)) >= CURDATE()
  ORDER BY sSymbol;
END //

-- The scrips named in an index sheet, for the ISIN mapping of the index upload (mapped segment
-- ids). MCX (32) and NCDEX (64) sheets name symbols: their running futures come back, expiry first.
-- NSE (1) sheets name ISIN codes: symbol, series, ISIN, token. Other exchanges name scrip codes
-- (tokens): symbol, series, ISIN, token, segment, instrument.
CREATE PROCEDURE stp_PHOENIXGetScripInfo(IN p_nMarketSegmentId INT, IN p_sScripIds TEXT)
BEGIN
  DECLARE v_sList TEXT DEFAULT REPLACE(IFNULL(p_sScripIds, ''), ' ', '');
  IF p_nMarketSegmentId IN (32, 64) THEN
    SELECT nExpiryDate, sSymbol, sSeries, sISINCode, nToken, nMarketSegmentId, sInstrumentName FROM tbl_ScripMaster
    WHERE nMarketSegmentId = p_nMarketSegmentId AND FIND_IN_SET(sSymbol, v_sList) > 0 AND nExpiryDate > 0
      AND sOptionType NOT IN ('CE', 'PE', 'CA') AND DATE(DATE_ADD('1980-01-01', INTERVAL nExpiryDate SECOND)) >= CURDATE()
    ORDER BY sSymbol, nExpiryDate;
  ELSEIF p_nMarketSegmentId = 1 THEN
    SELECT sSymbol, sSeries, sISINCode, nToken FROM tbl_ScripMaster
    WHERE nMarketSegmentId = p_nMarketSegmentId AND FIND_IN_SET(sISINCode, v_sList) > 0 ORDER BY sSymbol;
  ELSE
    SELECT sSymbol, sSeries, sISINCode, nToken, nMarketSegmentId, sInstrumentName FROM tbl_ScripMaster
    WHERE nMarketSegmentId = p_nMarketSegmentId AND FIND_IN_SET(nToken, v_sList) > 0 ORDER BY sSymbol;
  END IF;
END //

-- For each expired contract in the XML (<ScripDetails><Scrip MSID AToken INSTNAME STKPRICE
-- OPTTYPE/>...</ScripDetails>, mapped segment ids), the running contract of the same underlying,
-- instrument, strike and option type with the nearest expiry.
CREATE PROCEDURE stp_ODINGetLatestExpiryScripDetails_latest(IN p_sXml LONGTEXT)
BEGIN
  DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sXml, 'count(/ScripDetails/Scrip)'), 0);
  DECLARE i INT DEFAULT 1;
  DROP TEMPORARY TABLE IF EXISTS tmp_ODINExpiredScrips;
  CREATE TEMPORARY TABLE tmp_ODINExpiredScrips (nMarketSegmentId INT, nAssetToken INT, sInstrumentName VARCHAR(20),
    nStrikePrice DOUBLE, sOptionType VARCHAR(5));
  WHILE i <= v_nCount DO
    INSERT INTO tmp_ODINExpiredScrips VALUES (
      ExtractValue(p_sXml, CONCAT('/ScripDetails/Scrip[', i, ']/@MSID')),
      ExtractValue(p_sXml, CONCAT('/ScripDetails/Scrip[', i, ']/@AToken')),
      ExtractValue(p_sXml, CONCAT('/ScripDetails/Scrip[', i, ']/@INSTNAME')),
      ExtractValue(p_sXml, CONCAT('/ScripDetails/Scrip[', i, ']/@STKPRICE')),
      ExtractValue(p_sXml, CONCAT('/ScripDetails/Scrip[', i, ']/@OPTTYPE')));
    SET i = i + 1;
  END WHILE;
  SELECT DISTINCT s.nMarketSegmentId, s.nToken, s.sSymbol, s.sSeries, s.nExpiryDate, s.nStrikePrice, s.sOptionType,
    s.sInstrumentName, s.nInstrumentType, s.nRegularLot, s.nPriceTick, s.nPriceBdAttribute, s.nOldToken, s.sISINCode,
    s.nAssetToken
  FROM tmp_ODINExpiredScrips t
    JOIN tbl_ScripMaster s ON s.nMarketSegmentId = t.nMarketSegmentId AND s.nAssetToken = t.nAssetToken
      AND s.sInstrumentName = t.sInstrumentName AND s.nStrikePrice = t.nStrikePrice AND s.sOptionType = t.sOptionType
  WHERE s.nExpiryDate = (SELECT MIN(s2.nExpiryDate) FROM tbl_ScripMaster s2
    WHERE s2.nMarketSegmentId = s.nMarketSegmentId AND s2.nAssetToken = s.nAssetToken AND s2.sInstrumentName = s.sInstrumentName
      AND s2.nStrikePrice = s.nStrikePrice AND s2.sOptionType = s.sOptionType
      AND DATE(DATE_ADD('1980-01-01', INTERVAL s2.nExpiryDate SECOND)) >= CURDATE());
  DROP TEMPORARY TABLE tmp_ODINExpiredScrips;
END //

DELIMITER ;
