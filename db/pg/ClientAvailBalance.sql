-- Client available balance (ClientAvailBalance.cs), computed from the fund requests that
-- ChequePayment.sql's tables hold: allocations to a product and withdrawals transferred into it
-- (from another product) add, withdrawals from it subtract.
DELIMITER //

CREATE PROCEDURE stp_PGGetAvBalanceAll(IN p_nProductId INT)
BEGIN
  SELECT sUserId AS sClientId, p_nProductId AS nProductId, SUM(nIn) AS nAllocatedAmount, SUM(nOut) AS nWithdrawnAmount,
    SUM(nIn) - SUM(nOut) AS nAvailableBalance
  FROM (
    SELECT sUserId, nAmount AS nIn, 0 AS nOut FROM tbl_PGFundAllocationRequest WHERE nProductId = p_nProductId
    UNION ALL
    SELECT sUserId, nAmount, 0 FROM tbl_PGFundWithdrawalRequest WHERE nToProductId = p_nProductId AND nFromProductId <> p_nProductId
    UNION ALL
    SELECT sUserId, 0, nAmount FROM tbl_PGFundWithdrawalRequest WHERE nFromProductId = p_nProductId
  ) t
  GROUP BY sUserId ORDER BY sUserId;
END //

-- Mode 'S': the one client's row (zero when it has no requests).
CREATE PROCEDURE stp_PGGetAvailableBalance(IN p_nProductId INT, IN p_sClientId VARCHAR(50), IN p_sMode VARCHAR(5))
BEGIN
  SELECT TRIM(p_sClientId) AS sClientId, p_nProductId AS nProductId, IFNULL(SUM(nIn), 0) AS nAllocatedAmount,
    IFNULL(SUM(nOut), 0) AS nWithdrawnAmount, IFNULL(SUM(nIn) - SUM(nOut), 0) AS nAvailableBalance
  FROM (
    SELECT nAmount AS nIn, 0 AS nOut FROM tbl_PGFundAllocationRequest WHERE nProductId = p_nProductId AND sUserId = TRIM(p_sClientId)
    UNION ALL
    SELECT nAmount, 0 FROM tbl_PGFundWithdrawalRequest
    WHERE nToProductId = p_nProductId AND nFromProductId <> p_nProductId AND sUserId = TRIM(p_sClientId)
    UNION ALL
    SELECT 0, nAmount FROM tbl_PGFundWithdrawalRequest WHERE nFromProductId = p_nProductId AND sUserId = TRIM(p_sClientId)
  ) t;
END //

DELIMITER ;
