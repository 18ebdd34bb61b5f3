-- Brokerage and statutory charges per exchange, segment, series, product and transaction type
-- (RegulatoryMaster.cs).
CREATE TABLE tbl_WABrokerageStatutoryCharges (
  nExchange INT NOT NULL,
  nSegment INT NOT NULL,
  sSeries VARCHAR(20) NOT NULL,
  sProduct VARCHAR(20) NOT NULL,
  nTransType INT NOT NULL,
  sCharges VARCHAR(50) NOT NULL,
  nPercentFlag INT NOT NULL DEFAULT 0,
  nChargePercent DOUBLE NOT NULL DEFAULT 0,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nExchange, nSegment, sSeries, sProduct, nTransType, sCharges)
);

DELIMITER //

CREATE PROCEDURE stp_LoadBrokerageAndStatutoryCharges()
BEGIN
  SELECT nExchange, nSegment, sSeries, sProduct, nTransType, sCharges, nPercentFlag, nChargePercent
  FROM tbl_WABrokerageStatutoryCharges
  ORDER BY nExchange, nSegment, sSeries, sProduct, nTransType, sCharges;
END //

-- Action 2 deletes the charge (no row back when there was none); any other action adds it or, when
-- it exists, updates it. Returns 0 added, 1 updated, 2 deleted.
CREATE PROCEDURE stp_AddUpdateDeleteBrokerageAndStatutoryCharges(IN p_nExchange INT, IN p_nSegment INT, IN p_sSeries VARCHAR(20),
  IN p_sProduct VARCHAR(20), IN p_nTransType INT, IN p_sCharges VARCHAR(50), IN p_nPercentFlag INT, IN p_nChargePercent DOUBLE,
  IN p_nAction INT)
BEGIN
  IF p_nAction = 2 THEN
    DELETE FROM tbl_WABrokerageStatutoryCharges WHERE nExchange = p_nExchange AND nSegment = p_nSegment AND sSeries = p_sSeries
      AND sProduct = p_sProduct AND nTransType = p_nTransType AND sCharges = p_sCharges;
    SELECT 2 AS nResult FROM DUAL WHERE ROW_COUNT() > 0;
  ELSEIF EXISTS (SELECT 1 FROM tbl_WABrokerageStatutoryCharges WHERE nExchange = p_nExchange AND nSegment = p_nSegment
      AND sSeries = p_sSeries AND sProduct = p_sProduct AND nTransType = p_nTransType AND sCharges = p_sCharges) THEN
    UPDATE tbl_WABrokerageStatutoryCharges SET nPercentFlag = p_nPercentFlag, nChargePercent = p_nChargePercent, dtModifiedOn = NOW()
    WHERE nExchange = p_nExchange AND nSegment = p_nSegment AND sSeries = p_sSeries AND sProduct = p_sProduct
      AND nTransType = p_nTransType AND sCharges = p_sCharges;
    SELECT 1 AS nResult;
  ELSE
    INSERT INTO tbl_WABrokerageStatutoryCharges (nExchange, nSegment, sSeries, sProduct, nTransType, sCharges, nPercentFlag, nChargePercent)
    VALUES (p_nExchange, p_nSegment, p_sSeries, p_sProduct, p_nTransType, p_sCharges, p_nPercentFlag, p_nChargePercent);
    SELECT 0 AS nResult;
  END IF;
END //

DELIMITER ;
