-- Stand-in for the trading host's feed database (odinfeed): the touchline of each scrip, as the
-- EQSIP run reads it. Prices in paise; pDPR is the day's price band "low-high" in rupees.
CREATE TABLE tbl_MarketWatch (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nBestFiveBuyPrice1 INT NULL,
  nBestFiveSellPrice1 INT NULL,
  nLastTradedPrice INT NULL,
  nClose INT NULL,
  pDPR VARCHAR(50) NULL,
  nDecimalLocator INT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
);

DELIMITER //

-- The touchline of every scrip named in <ScripDetails><Sequence SegmentId=".." Token=".."/></ScripDetails>.
CREATE PROCEDURE stp_GetMarketWatchDetailsRevamp(IN p_sXml LONGTEXT)
BEGIN
  DECLARE nTotal INT DEFAULT ExtractValue(p_sXml, 'count(/ScripDetails/Sequence)');
  DECLARE i INT DEFAULT 1;
  DROP TEMPORARY TABLE IF EXISTS tmp_MWScrips;
  CREATE TEMPORARY TABLE tmp_MWScrips (nMarketSegmentId INT, nToken INT);
  WHILE i <= nTotal DO
    INSERT INTO tmp_MWScrips VALUES (ExtractValue(p_sXml, CONCAT('/ScripDetails/Sequence[', i, ']/@SegmentId')),
                                     ExtractValue(p_sXml, CONCAT('/ScripDetails/Sequence[', i, ']/@Token')));
    SET i = i + 1;
  END WHILE;
  SELECT m.nToken, m.nMarketSegmentId, m.nBestFiveBuyPrice1, m.nBestFiveSellPrice1, m.nLastTradedPrice, m.nClose,
         m.pDPR, m.nDecimalLocator
  FROM tbl_MarketWatch m
  JOIN (SELECT DISTINCT nMarketSegmentId, nToken FROM tmp_MWScrips) s
    ON s.nMarketSegmentId = m.nMarketSegmentId AND s.nToken = m.nToken;
  DROP TEMPORARY TABLE tmp_MWScrips;
END //

DELIMITER ;
