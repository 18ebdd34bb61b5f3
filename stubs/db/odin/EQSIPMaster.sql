-- Stand-in for the trading host's ODIN database: the scrip master look-ups the equity SIP pages
-- call (EQSIPMaster.GetScripSymbolsForEQSIP, IsValidScrip), over tbl_ScripMaster of
-- ScripMaster.sql.
DELIMITER //

-- Tradeable, unexpired scrips of a segment (NULL or 0 all) and instrument (empty all) whose symbol
-- or token starts with the filter or whose description holds it. Seventeen columns in this order:
-- the caller copies 0-8, 10-13, 15 and 16 by ordinal. The master keeps no update time, so
-- p_nLastUpdateTime filters nothing.
CREATE PROCEDURE stp_ODINGetScripMasterRevampForEQSIP(IN p_nMarketSegmentId INT, IN p_sInstrumentName VARCHAR(20),
  IN p_sSymbolFilter VARCHAR(50), IN p_nLastUpdateTime INT)
BEGIN
  SELECT s.nMarketSegmentId, s.nToken, s.sSymbol, s.sSeries, s.sInstrumentName,
    IF(s.nExpiryDate = 0, '', UPPER(DATE_FORMAT(DATE_ADD('1980-01-01', INTERVAL s.nExpiryDate SECOND), '%d%b%Y'))) AS sExpiryDate,
    s.nStrikePrice, s.sOptionType, IFNULL(s.sSecurityDesc, '') AS sSecurityDesc, s.nRegularLot, s.nPriceTick, s.sISINCode,
    s.nPriceBdAttribute, s.nTradeable, s.nExpiryDate, s.sGlobalNormalFlag, s.nAssetToken
  FROM tbl_ScripMaster s
  WHERE (IFNULL(p_nMarketSegmentId, 0) = 0 OR s.nMarketSegmentId = p_nMarketSegmentId)
    AND (IFNULL(p_sInstrumentName, '') = '' OR s.sInstrumentName = p_sInstrumentName)
    AND (IFNULL(p_sSymbolFilter, '') = '' OR s.sSymbol LIKE CONCAT(p_sSymbolFilter, '%')
      OR CAST(s.nToken AS CHAR) LIKE CONCAT(p_sSymbolFilter, '%') OR s.sSecurityDesc LIKE CONCAT('%', p_sSymbolFilter, '%'))
    AND s.nTradeable = 1
    AND (s.nExpiryDate = 0 OR DATE(DATE_ADD('1980-01-01', INTERVAL s.nExpiryDate SECOND)) >= CURDATE())
  ORDER BY s.sSymbol, s.nMarketSegmentId;
END //

-- '1' when the segment (mapped id) holds the scrip code (token) under that symbol, else '0'.
CREATE PROCEDURE stp_IsValidScrip(IN p_sSegmentId VARCHAR(20), IN p_sCode VARCHAR(20), IN p_sSymbol VARCHAR(50))
BEGIN
  SELECT IF(EXISTS (SELECT 1 FROM tbl_ScripMaster WHERE CAST(nMarketSegmentId AS CHAR) = TRIM(p_sSegmentId)
    AND CAST(nToken AS CHAR) = TRIM(p_sCode) AND sSymbol = p_sSymbol), '1', '0') AS sResult;
END //

DELIMITER ;
