-- Research recommendations and the client orders placed on them (Recommendation.cs reads them;
-- the recommendation desk writes them). A modified recommendation gets a new id under the same
-- master id. Orders move from tbl_MURecoOrders to tbl_MURecoOrdersHistory at day end.
CREATE TABLE tbl_MURecoMaster (
  sRecoId VARCHAR(50) NOT NULL PRIMARY KEY,
  sMasterRecoId VARCHAR(50) NOT NULL,
  sScripName VARCHAR(100) NOT NULL,
  sBuySell VARCHAR(5) NOT NULL,
  nPrice DECIMAL(18,4) NOT NULL DEFAULT 0,
  nQuantity INT NOT NULL DEFAULT 0,
  sStatus VARCHAR(20) NOT NULL DEFAULT 'OPEN',
  sCreatedBy VARCHAR(50) NULL,
  dtCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_MURecoOrders (
  nOrderId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sRecoId VARCHAR(50) NOT NULL,
  sClientId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NULL,
  nQuantity INT NOT NULL,
  nTradedQty INT NOT NULL DEFAULT 0,
  nPrice DECIMAL(18,4) NOT NULL DEFAULT 0,
  sOrderStatus VARCHAR(20) NOT NULL,
  dtOrderTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_MURecoOrdersHistory LIKE tbl_MURecoOrders;

DELIMITER //

-- Every version of the recommendation: all ids that share its master id, oldest first.
CREATE PROCEDURE stp_MUGetRecoHistory(IN p_sRecoId VARCHAR(50))
BEGIN
  SELECT r.sRecoId, r.sMasterRecoId, r.sScripName, r.sBuySell, r.nPrice, r.nQuantity, r.sStatus, r.sCreatedBy, r.dtCreatedOn
  FROM tbl_MURecoMaster r
  WHERE r.sMasterRecoId = (SELECT sMasterRecoId FROM tbl_MURecoMaster WHERE sRecoId = p_sRecoId)
  ORDER BY r.dtCreatedOn, r.sRecoId;
END //

CREATE PROCEDURE stp_MUGetRecoOrdersData(IN p_sRecoId VARCHAR(50))
BEGIN
  SELECT nOrderId, sRecoId, sClientId, sGroupId, nQuantity, nTradedQty, nPrice, sOrderStatus, dtOrderTime
  FROM tbl_MURecoOrders WHERE sRecoId = p_sRecoId ORDER BY dtOrderTime, nOrderId;
END //

CREATE PROCEDURE stp_MUGetRecoOrdersDataFromHistory(IN p_sRecoId VARCHAR(50))
BEGIN
  SELECT nOrderId, sRecoId, sClientId, sGroupId, nQuantity, nTradedQty, nPrice, sOrderStatus, dtOrderTime
  FROM tbl_MURecoOrdersHistory WHERE sRecoId = p_sRecoId ORDER BY dtOrderTime, nOrderId;
END //

-- Per version of the master recommendation: quantity ordered and traded over live and history
-- orders, and whether it ran fully (FULL), in part (PARTIAL) or not at all (NONE).
CREATE PROCEDURE stp_MUGetRecoPartialData(IN p_sMasterRecoId VARCHAR(50))
BEGIN
  SELECT r.sRecoId, IFNULL(SUM(o.nQuantity), 0) AS nOrderedQty, IFNULL(SUM(o.nTradedQty), 0) AS nTradedQty,
    CASE WHEN IFNULL(SUM(o.nTradedQty), 0) = 0 THEN 'NONE'
         WHEN SUM(o.nTradedQty) < SUM(o.nQuantity) THEN 'PARTIAL' ELSE 'FULL' END AS sExecution
  FROM tbl_MURecoMaster r
    LEFT JOIN (SELECT sRecoId, nQuantity, nTradedQty FROM tbl_MURecoOrders
               UNION ALL SELECT sRecoId, nQuantity, nTradedQty FROM tbl_MURecoOrdersHistory) o ON o.sRecoId = r.sRecoId
  WHERE r.sMasterRecoId = p_sMasterRecoId
  GROUP BY r.sRecoId
  ORDER BY r.sRecoId;
END //

DELIMITER ;
