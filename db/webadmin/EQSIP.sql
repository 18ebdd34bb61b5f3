-- Equity SIP installment run (EQSIP.cs): the non-business days, and the procedures that load and
-- update the SIP orders (tbl_WAEQSIPOrders), record each installment (tbl_WAEQSIPInstallments)
-- and read the managers' export paths (tbl_WAEQSIPManagerPath), tables of EQSIPMaster.sql.
-- Prices are kept in paise.
CREATE TABLE tbl_WAEQSIPNonBusinessDays (
  dtNonBusinessDate DATE NOT NULL PRIMARY KEY,
  sDescription VARCHAR(100) NULL
);

DELIMITER //

-- Mode 1: the installments due (dates given as yyyy-MM-dd, dd MMM yyyy or MM/dd/yyyy; none
-- given: due up to today) of every order not completed, then the managers' export paths.
-- Mode 2: the orders priced and accepted today, with the price and quantity stored for them.
CREATE PROCEDURE stp_WAEQSIPGetOrderDetails(IN p_sFromDate VARCHAR(30), IN p_sToDate VARCHAR(30), IN p_nSchedulerId INT, IN p_nMode INT)
BEGIN
  DECLARE dtFrom DATE DEFAULT NULL;
  DECLARE dtTo DATE DEFAULT CURDATE();
  IF NULLIF(TRIM(p_sFromDate), '') IS NOT NULL THEN
    SET dtFrom = COALESCE(STR_TO_DATE(p_sFromDate, '%Y-%m-%d'), STR_TO_DATE(p_sFromDate, '%d %b %Y'), STR_TO_DATE(p_sFromDate, '%m/%d/%Y'));
  END IF;
  IF NULLIF(TRIM(p_sToDate), '') IS NOT NULL THEN
    SET dtTo = COALESCE(STR_TO_DATE(p_sToDate, '%Y-%m-%d'), STR_TO_DATE(p_sToDate, '%d %b %Y'), STR_TO_DATE(p_sToDate, '%m/%d/%Y'));
  END IF;

  IF p_nMode = 2 THEN
    SELECT o.sSIPId, o.sLoginUserId, o.sLoginGroupId, o.nTransactionType, o.sSymbol, o.sSeries, o.sManagerIP, o.nMarketId,
           o.nToken, i.nOrderPrice, i.nOriginalQuantity
    FROM tbl_WAEQSIPInstallments i
    JOIN tbl_WAEQSIPOrders o ON o.sSIPId = i.sSIPId
    WHERE i.nInstallmentId IN (SELECT MAX(nInstallmentId) FROM tbl_WAEQSIPInstallments
                               WHERE nRequest = 1 AND DATE(dtCreatedOn) = CURDATE()
                                 AND (dtFrom IS NULL OR dtInstallmentDate BETWEEN dtFrom AND dtTo)
                               GROUP BY sSIPId)
    ORDER BY o.sSIPId;
  ELSE
    SELECT sSIPId, sLoginUserId, sLoginGroupId, nTransactionType, sSymbol, sSeries, sManagerIP, nMarketId,
           nCapPrice, nDayId, nWeekId, dtInstallmentDate, dtActualInstallmentDate, nFrequencyTypeId,
           nInvestedBy, nInvestedVal, nNoOfInstallments, nRemainingInstallments, nStatusId, sBasketName,
           nToken, nSpecificDate, nMonthlyOpt, sCreatedByProduct, sAccountNo, bODINUser, bLoginThruODIN
    FROM tbl_WAEQSIPOrders
    WHERE nStatusId <> 3
      AND (dtInstallmentDate IS NULL OR (dtInstallmentDate <= dtTo AND (dtFrom IS NULL OR dtInstallmentDate >= dtFrom)))
    ORDER BY sSIPId;
  END IF;

  SELECT sManagerIP, sMappedManagerIP, sEQSIPCOMFilePath, sEQSIPNSEFilePath, sEQSIPBSEFilePath,
         sEQSIPMSEFilePath, sEQSIPMSMQPath
  FROM tbl_WAEQSIPManagerPath
  ORDER BY sMappedManagerIP;
END //

-- Records every installment of the <EQSIPList><SIP .../></EQSIPList> batch; the accepted ones
-- (nRequest 1) also move their order on: status, remaining count, next date, price and quantity.
-- The order's dtActualInstallmentDate, the reference EQSIP.cs computes the following date from,
-- becomes the next installment's date before it is moved off a non-business day; the processed
-- date goes to the installment row.
-- Returns the number of orders updated.
CREATE PROCEDURE stp_WAEQSIPUpdateOrdersAddInstallmentsMaintainLogs(IN p_sXml LONGTEXT)
BEGIN
  DECLARE nRowsEffected INT DEFAULT 0;
  DECLARE nTotal INT DEFAULT 0;
  DECLARE i INT DEFAULT 1;
  DECLARE sAt VARCHAR(40);
  DECLARE vSIPId VARCHAR(50);
  DECLARE sNext VARCHAR(20);
  DECLARE sThis VARCHAR(20);
  SET nTotal = ExtractValue(p_sXml, 'count(/EQSIPList/SIP)');
  WHILE i <= nTotal DO
    SET sAt = CONCAT('/EQSIPList/SIP[', i, ']/@');
    SET vSIPId = ExtractValue(p_sXml, CONCAT(sAt, 'sSIPId'));
    SET sNext = ExtractValue(p_sXml, CONCAT(sAt, 'dtInstallmentDate'));
    SET sThis = ExtractValue(p_sXml, CONCAT(sAt, 'dtActualInstallmentDate'));
    INSERT INTO tbl_WAEQSIPInstallments (sSIPId, nInstallmentNo, dtInstallmentDate, nOrderPrice, nOriginalQuantity, nRequest,
        sRemarks, nStatusId, sExportMode, nOdinSentStatus, sCreatedBy)
    VALUES (vSIPId, ExtractValue(p_sXml, CONCAT(sAt, 'nInstallmentNo')), IF(sThis = '', NULL, STR_TO_DATE(sThis, '%d %b %Y')),
        ExtractValue(p_sXml, CONCAT(sAt, 'nOrderPrice')), ExtractValue(p_sXml, CONCAT(sAt, 'nOriginalQuantity')),
        ExtractValue(p_sXml, CONCAT(sAt, 'nRequest')), ExtractValue(p_sXml, CONCAT(sAt, 'sRemarks')),
        ExtractValue(p_sXml, CONCAT(sAt, 'nStatusId')), ExtractValue(p_sXml, CONCAT(sAt, 'sExportmode')),
        ExtractValue(p_sXml, CONCAT(sAt, 'nOdinSentStatus')), ExtractValue(p_sXml, CONCAT(sAt, 'sCreatedBy')));
    IF ExtractValue(p_sXml, CONCAT(sAt, 'nRequest')) = '1' THEN
      UPDATE tbl_WAEQSIPOrders
      SET nStatusId = ExtractValue(p_sXml, CONCAT(sAt, 'nStatusId')),
          nRemainingInstallments = ExtractValue(p_sXml, CONCAT(sAt, 'nRemainingInstallments')),
          nOrderPrice = ExtractValue(p_sXml, CONCAT(sAt, 'nOrderPrice')),
          nOriginalQuantity = ExtractValue(p_sXml, CONCAT(sAt, 'nOriginalQuantity')),
          dtActualInstallmentDate = IF(sNext = '', dtActualInstallmentDate, fn_WAEQSIPNextInstallmentDate(
            COALESCE(dtActualInstallmentDate, STR_TO_DATE(sThis, '%d %b %Y')), nFrequencyTypeId, nDayId,
            IF(nMonthlyOpt = 2, nWeekId, nSpecificDate), nMonthlyOpt)),
          dtInstallmentDate = IF(sNext = '', NULL, STR_TO_DATE(sNext, '%m/%d/%Y')),
          sModifiedBy = ExtractValue(p_sXml, CONCAT(sAt, 'sModifiedBy')),
          dtModifiedOn = NOW()
      WHERE sSIPId = vSIPId;
      SET nRowsEffected = nRowsEffected + ROW_COUNT();
    END IF;
    SET i = i + 1;
  END WHILE;
  SELECT nRowsEffected;
END //

-- The installment date after dtDate, not moved off non-business days: daily +1 day, weekly +7,
-- fortnightly +14, monthly on the specific date of the next month (the month's last day when
-- shorter) or, for monthly option 2, on the n-th (p_nSpecificDate carries the week) p_nDayId
-- weekday (0 Sunday) of the next month.
CREATE FUNCTION fn_WAEQSIPNextInstallmentDate(dtDate DATE, p_nFrequencyTypeId INT, p_nDayId INT,
    p_nSpecificDate INT, p_nMonthlyOpt INT) RETURNS DATE DETERMINISTIC
BEGIN
  DECLARE dtFirst DATE;
  DECLARE dtNext DATE;
  DECLARE i INT DEFAULT 1;
  SET dtFirst = DATE_FORMAT(dtDate + INTERVAL 1 MONTH, '%Y-%m-01');
  IF p_nFrequencyTypeId = 1 THEN
    SET dtNext = dtDate + INTERVAL 1 DAY;
  ELSEIF p_nFrequencyTypeId = 2 THEN
    SET dtNext = dtDate + INTERVAL 7 DAY;
  ELSEIF p_nFrequencyTypeId = 3 THEN
    SET dtNext = dtDate + INTERVAL 14 DAY;
  ELSEIF p_nMonthlyOpt = 2 THEN
    SET dtNext = dtFirst + INTERVAL MOD(COALESCE(p_nDayId, 0) + 1 - DAYOFWEEK(dtFirst) + 7, 7) DAY;
    WHILE i < COALESCE(p_nSpecificDate, 1) AND MONTH(dtNext + INTERVAL 7 DAY) = MONTH(dtFirst) DO
      SET dtNext = dtNext + INTERVAL 7 DAY;
      SET i = i + 1;
    END WHILE;
  ELSE
    SET dtNext = LEAST(dtFirst + INTERVAL (IF(COALESCE(p_nSpecificDate, 0) > 0, p_nSpecificDate, DAY(dtDate)) - 1) DAY, LAST_DAY(dtFirst));
  END IF;
  RETURN dtNext;
END //

-- The next installment date after p_sDate (dd-MM-yyyy) by fn_WAEQSIPNextInstallmentDate;
-- p_nHolidayExport 1 moves it forward off non-business days. Returns dd-MM-yyyy text.
CREATE PROCEDURE stp_WAEQSIPInstallmentDate(IN p_sDate VARCHAR(20), IN p_nFrequencyTypeId INT, IN p_nDayId INT,
    IN p_nSpecificDate INT, IN p_nMonthlyOpt INT, IN p_nHolidayExport INT, IN p_sSIPId VARCHAR(50))
BEGIN
  DECLARE dtNext DATE DEFAULT fn_WAEQSIPNextInstallmentDate(STR_TO_DATE(p_sDate, '%d-%m-%Y'), p_nFrequencyTypeId, p_nDayId,
    p_nSpecificDate, p_nMonthlyOpt);
  IF p_nHolidayExport = 1 THEN
    WHILE EXISTS (SELECT 1 FROM tbl_WAEQSIPNonBusinessDays WHERE dtNonBusinessDate = dtNext) DO
      SET dtNext = dtNext + INTERVAL 1 DAY;
    END WHILE;
  END IF;
  SELECT DATE_FORMAT(dtNext, '%d-%m-%Y') AS sInstallmentDate;
END //

CREATE PROCEDURE stp_WAEQSIPGetNonBusinessDays()
BEGIN
  SELECT dtNonBusinessDate, sDescription FROM tbl_WAEQSIPNonBusinessDays ORDER BY dtNonBusinessDate;
END //

DELIMITER ;
