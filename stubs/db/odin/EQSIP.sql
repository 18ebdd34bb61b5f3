-- Stand-in for the trading host's ODIN database: the price tick (paise) and regular lot of each
-- scrip, from the scrip master of ScripMaster.sql, as the EQSIP run reads them.
DELIMITER //

-- Price tick and regular lot of every scrip named in <ScripDetails><Sequence SegmentId=".." Token=".."/></ScripDetails>.
CREATE PROCEDURE stp_ODINEQSIPGetPriceTick(IN p_sXml LONGTEXT)
BEGIN
  DECLARE nTotal INT DEFAULT ExtractValue(p_sXml, 'count(/ScripDetails/Sequence)');
  DECLARE i INT DEFAULT 1;
  DROP TEMPORARY TABLE IF EXISTS tmp_PTScrips;
  CREATE TEMPORARY TABLE tmp_PTScrips (nMarketSegmentId INT, nToken INT);
  WHILE i <= nTotal DO
    INSERT INTO tmp_PTScrips VALUES (ExtractValue(p_sXml, CONCAT('/ScripDetails/Sequence[', i, ']/@SegmentId')),
                                     ExtractValue(p_sXml, CONCAT('/ScripDetails/Sequence[', i, ']/@Token')));
    SET i = i + 1;
  END WHILE;
  SELECT p.nToken, p.nMarketSegmentId, p.nPriceTick, p.nRegularLot
  FROM tbl_ScripMaster p
  JOIN (SELECT DISTINCT nMarketSegmentId, nToken FROM tmp_PTScrips) s
    ON s.nMarketSegmentId = p.nMarketSegmentId AND s.nToken = p.nToken;
  DROP TEMPORARY TABLE tmp_PTScrips;
END //

DELIMITER ;
