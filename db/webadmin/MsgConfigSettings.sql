-- Message master: the text of each message code (MsgManager.GetMsgCodeValue reads it;
-- MsgConfigSettings lists and saves it).
-- Product 19 (the trading terminal) keeps the captions of its market watch columns as messages:
-- the code is the column id, and saving them (save type "SV") also renames the columns in the
-- column master, which MsgConfigSettings then pushes to the cache service (profile 5). The
-- product master is in AdminMenu.sql.

-- The columns a front end can show, per column profile (ColumnPreference lists them; product 19's
-- message save renames them; RedisDataUpdate pushes them to the cache service).
CREATE TABLE tbl_WAColumnMaster (
  nColumnProfileId INT NOT NULL,
  sColumnId VARCHAR(20) NOT NULL,
  sColumnName VARCHAR(50) NOT NULL,
  sDisplayName VARCHAR(100) NOT NULL,
  cIsDefault CHAR(1) NOT NULL DEFAULT 'N',
  nColumnWidth INT NOT NULL DEFAULT 80,
  nSequence INT NOT NULL DEFAULT 0,
  PRIMARY KEY (nColumnProfileId, sColumnId)
);

INSERT INTO tbl_WAColumnMaster (nColumnProfileId, sColumnId, sColumnName, sDisplayName, cIsDefault, nColumnWidth, nSequence) VALUES
  (5, 'SV_SYMBOL', 'Symbol', 'Symbol', 'Y', 120, 1),
  (5, 'SV_LTP', 'LastTradedPrice', 'LTP', 'Y', 80, 2),
  (5, 'SV_CHG', 'NetChange', 'Change', 'N', 70, 3),
  (5, 'SV_VOL', 'Volume', 'Volume', 'N', 90, 4),
  (5, 'SV_BID', 'BestBuyPrice', 'Bid', 'N', 80, 5),
  (5, 'SV_ASK', 'BestSellPrice', 'Ask', 'N', 80, 6);

CREATE TABLE tbl_WAMsgMaster (
  nProductId INT NOT NULL DEFAULT 0,
  sMsgCode VARCHAR(20) NOT NULL PRIMARY KEY,
  sMsgText VARCHAR(500) NOT NULL
);

INSERT INTO tbl_WAMsgMaster (nProductId, sMsgCode, sMsgText) VALUES
  (0, 'IPO13', 'Error while exporting the file'),
  (0, 'MF7', 'Record saved successfully'),
  (0, 'MF40', 'Record saved successfully'),
  (0, 'MF43', 'Record updated successfully'),
  (0, 'MF58', 'Record already exists'),
  (0, 'MF80', 'Record already exists'),
  (0, 'WA1', 'Error while deleting the record'),
  (0, 'WA2', 'Record deleted successfully'),
  (0, 'WA3', 'Record saved successfully'),
  (0, 'WA4', 'Error while saving the record'),
  (0, 'WA5', 'An error occurred, please try again'),
  (0, 'WA6', 'Message WA6'),
  (0, 'WA7', 'Message WA7'),
  (0, 'WA8', 'Client Beneficiary ID Inactivation Success'),
  (0, 'WA9', 'Client Beneficiary ID Inactivation Fail Used In Transaction'),
  (0, 'WA10', 'Error Inactivation'),
  (0, 'WA11', 'Client Beneficiary ID Exists'),
  (0, 'WA12', 'DP Id Exists'),
  (0, 'WA13', 'DP Name Invalid'),
  (0, 'WA14', 'DP Type Invalid'),
  (0, 'WA15', 'DP Id Information Not Available'),
  (0, 'WA16', 'DP Id Information Not Available For Exchange'),
  (0, 'WA17', 'Select Exchange'),
  (0, 'WA18', 'Select DP Type'),
  (0, 'WA19', 'Message WA19'),
  (0, 'WA20', 'Message WA20'),
  (0, 'WA21', 'Message WA21'),
  (0, 'WA23', 'Record already exists'),
  (0, 'WA24', 'Agent Code Exists'),
  (0, 'WA25', 'IPO DUP'),
  (0, 'WA26', 'Inactivation Fail Used In Transaction'),
  (0, 'WA28', 'Inactivation Success'),
  (0, 'WA29', 'Error Code BSE'),
  (0, 'WA30', 'Error Code NSE'),
  (0, 'WA34', 'Name already exists'),
  (0, 'WA41', 'Parent Group Exists'),
  (0, 'WA42', 'Duplicate Trans Currency'),
  (0, 'WA43', 'To Date In Correct'),
  (0, 'WA44', 'Bank Exists'),
  (0, 'WA45', 'Limit Exists'),
  (0, 'WA46', 'Cheque Exists'),
  (0, 'WA47', 'Cheque Add Error'),
  (0, 'WA48', 'PWD Prefer Success'),
  (0, 'WA49', 'PWD Prefer Error'),
  (0, 'WA50', 'Client Beneficiary Id User Mapped Error'),
  (0, 'WA51', 'Client Beneficiary Id Mapped Error'),
  (0, 'WA52', 'Default DP Error'),
  (0, 'WA66', 'Client Name Unavailable Client Id Error'),
  (0, 'WA67', 'Client Id Invalid Error'),
  (0, 'WA95', 'Cheque In Favour Updation Error'),
  (0, 'WA96', 'App No Range Add Error'),
  (0, 'WA97', 'IPO Code Exists'),
  (0, 'WA98', 'Record already exists'),
  (0, 'WA113', 'User Id Not Exists'),
  (0, 'WA114', 'Broker Code Not Exists'),
  (0, 'WA115', 'Not A Broker Error'),
  (0, 'WA116', 'Sub Broker Code Not Exists'),
  (0, 'WA117', 'Not A Sub Broker Error'),
  (0, 'WA118', 'Sub Broker Not Mapped To Broker Error'),
  (0, 'WA176', 'DP Details Not Found Error'),
  (0, 'WA177', 'Active DP Not Found Error'),
  (0, 'WA178', 'All Fields Blank Error'),
  (0, 'WA179', 'User Id Blank Error'),
  (0, 'WA180', 'User Id Special Chars Error'),
  (0, 'WA181', 'Broker Code Blank Error'),
  (0, 'WA182', 'Broker Code Special Chars Error'),
  (0, 'WA183', 'Sub Broker Code Special Chars Error'),
  (0, 'WA184', 'Products Allowed Error'),
  (0, 'WA185', 'Products Allowed Success'),
  (0, 'WA197', 'Client Custodian Map Error'),
  (0, 'WA198', 'Client Custodian Map Success'),
  (0, 'WA200', 'Web Menu XML Error'),
  (0, 'WA201', 'Client Beneficiary Id Other User Mapped Error'),
  (0, 'WA202', 'Client Beneficiary Id Exists Other DP Error'),
  (0, 'WA203', 'Record Exists First Holder Error'),
  (0, 'WA204', 'DP Type Blank Error'),
  (0, 'WA205', 'DP Type Invalid Error'),
  (0, 'WA206', 'DP Type Mention Error'),
  (0, 'WA207', 'DP Id Blank Error'),
  (0, 'WA208', 'DP Id Length Error'),
  (0, 'WA209', 'DP Id NSDL Error'),
  (0, 'WA210', 'DP Id Invalid Error'),
  (0, 'WA211', 'DP Id CDSL Error'),
  (0, 'WA212', 'DP Name Blank Error'),
  (0, 'WA213', 'DP Name Invalid Error'),
  (0, 'WA214', 'Exchange Blank Error'),
  (0, 'WA215', 'Exchange Invalid Error'),
  (0, 'WA216', 'Client Beneficiary ID Blank Error'),
  (0, 'WA217', 'Client Beneficiary ID Special Characters Error'),
  (0, 'WA218', 'Client Beneficiary ID Not Numeric Error'),
  (0, 'WA219', 'Client Beneficiary ID NSDL Length Error'),
  (0, 'WA220', 'Client Beneficiary ID CDSL Length Error'),
  (0, 'WA221', 'Client Id Blank Error'),
  (0, 'WA222', 'Client Id Special Characters Error'),
  (0, 'WA223', '1st Holder Name Blank Error'),
  (0, 'WA224', '1st Holder Name Is Numeric Error'),
  (0, 'WA225', '1st Holder Name Invalid Error'),
  (0, 'WA226', '1st Holder PAN Blank Error'),
  (0, 'WA227', '1st Holder PAN Length Error'),
  (0, 'WA228', '1st Holder PAN Invalid Error'),
  (0, 'WA229', '1st Holder PAN Not Alpha Numeric Error'),
  (0, 'WA230', '1st Holder DOB Blank Error'),
  (0, 'WA231', '1st Holder DOB Format Error'),
  (0, 'WA232', '1st Holder DOB Greater Than Current Date Error'),
  (0, 'WA233', 'Guardian Details Message'),
  (0, 'WA234', 'Guardian Name Blank Error'),
  (0, 'WA235', 'Guardian Name Is Numeric Error'),
  (0, 'WA236', 'Guardian Name Invalid Error'),
  (0, 'WA237', 'Guardian PAN Blank Error'),
  (0, 'WA238', 'Guardian PAN Length Error'),
  (0, 'WA239', 'Guardian PAN Invalid Error'),
  (0, 'WA240', 'Guardian PAN Not Alpha Numeric Error'),
  (0, 'WA241', 'Guardian DOB Blank Error'),
  (0, 'WA242', 'Guardian DOB Format Error'),
  (0, 'WA243', 'Guardian DOB Greater Than Current Date Error'),
  (0, 'WA244', 'Guardian DOB Is Minor Error'),
  (0, 'WA245', '2nd Holder Name Blank Error'),
  (0, 'WA246', '2nd Holder Name Is Numeric Error'),
  (0, 'WA247', '2nd Holder Name Invalid Error'),
  (0, 'WA248', '2nd Holder PAN Blank Error'),
  (0, 'WA249', '2nd Holder PAN Length Error'),
  (0, 'WA250', '2nd Holder PAN Invalid Error'),
  (0, 'WA251', '2nd Holder PAN Not Alpha Numeric Error'),
  (0, 'WA252', '2nd Holder DOB Blank Error'),
  (0, 'WA253', '2nd Holder DOB Format Error'),
  (0, 'WA254', '2nd Holder DOB Greater Than Current Date Error'),
  (0, 'WA255', '3rd Holder Name Blank Error'),
  (0, 'WA256', '3rd Holder Name Is Numeric Error'),
  (0, 'WA257', '3rd Holder Name Invalid Error'),
  (0, 'WA258', '3rd Holder PAN Blank Error'),
  (0, 'WA259', '3rd Holder PAN Length Error'),
  (0, 'WA260', '3rd Holder PAN Invalid Error'),
  (0, 'WA261', '3rd Holder PAN Not Alpha Numeric Error'),
  (0, 'WA262', '3rd Holder DOB Blank Error'),
  (0, 'WA263', '3rd Holder DOB Format Error'),
  (0, 'WA264', '3rd Holder DOB Greater Than Current Date Error'),
  (0, 'WA265', 'PAN No Same 1st And 2nd Error'),
  (0, 'WA266', 'PAN No Same 1st And 3rd Error'),
  (0, 'WA267', 'PAN No Same 2nd And 3rd Error'),
  (0, 'WA268', 'Status Blank Error'),
  (0, 'WA269', 'Invalid Status Error'),
  (0, 'WA270', 'Default DP Invalid Values Error'),
  (0, 'WA271', 'Default DP Exists Error'),
  (0, 'WA272', 'IPO Bank Mapping Success'),
  (0, 'WA273', 'IPO Bank Mapping Exists Error'),
  (0, 'WA274', 'Release Mapping Error'),
  (0, 'WA275', 'Release Mapping Success'),
  (0, 'WA276', 'Custodian Id Not Mapped With Client Message'),
  (0, 'WA279', 'Token details updated'),
  (0, 'WA284', 'Record For IPO Exists'),
  (0, 'WA285', 'Mapping Error'),
  (0, 'WA286', 'UPLOAD DOWNLOAD LOG'),
  (0, 'WA310', 'Notice already exists'),
  (0, 'WA321', 'Record is in use and cannot be changed'),
  (0, 'WA349', 'Record already exists'),
  (0, 'WA350', 'Record is in use and cannot be deleted'),
  (0, 'WA353', 'Schedule overlaps an existing schedule'),
  (0, 'WA356', 'Record already exists for *'),
  (0, 'WA372', 'Record saved successfully'),
  (0, 'WA1007', 'Client quantity cannot be greater than member quantity'),
  (0, 'WA1008', 'Symbol is blank'),
  (0, 'WA1009', 'Symbol must be alphanumeric'),
  (0, 'WA1010', 'Client quantity is blank'),
  (0, 'WA1011', 'Client quantity must be numeric'),
  (0, 'WA1012', 'Client quantity must be between 1 and 999999999'),
  (0, 'WA1013', 'Member quantity is blank'),
  (0, 'WA1014', 'Member quantity must be numeric'),
  (0, 'WA1015', 'Member quantity must be between 1 and 999999999'),
  (0, 'WAMF287', 'Record already exists'),
  (0, 'WAMF415', 'Record already exists'),
  (19, 'SV_SYMBOL', 'Symbol'),
  (19, 'SV_LTP', 'LTP'),
  (19, 'SV_CHG', 'Change'),
  (19, 'SV_VOL', 'Volume'),
  (19, 'SV_BID', 'Bid'),
  (19, 'SV_ASK', 'Ask');

DELIMITER //
CREATE PROCEDURE stp_WAGetMsgCodeValue(IN p_sMsgCode VARCHAR(20))
BEGIN
  SELECT sMsgText FROM tbl_WAMsgMaster WHERE sMsgCode = p_sMsgCode;
END //

-- Every product with the number of messages it has.
CREATE PROCEDURE stp_GetProductDetails()
BEGIN
  SELECT p.nProductId, p.sProductName, p.nDisplayOrder, COUNT(m.sMsgCode) AS nMsgCount
  FROM tbl_WAProductMaster p LEFT JOIN tbl_WAMsgMaster m ON m.nProductId = p.nProductId
  GROUP BY p.nProductId, p.sProductName, p.nDisplayOrder
  ORDER BY p.nDisplayOrder;
END //

-- The messages of one product.
CREATE PROCEDURE stp_WAGetMsgMaster(IN p_sProduct VARCHAR(10))
BEGIN
  SELECT nProductId, sMsgCode, sMsgText FROM tbl_WAMsgMaster
  WHERE CAST(nProductId AS CHAR) = TRIM(p_sProduct)
  ORDER BY sMsgCode;
END //

-- Saves message texts: <MsgMaster><Msg sMsgCode="WA3" sMsgText="..."/>...</MsgMaster>. Every code
-- must exist and every text be given, else nothing is saved. Type "SV" also renames the columns
-- whose id is the code. Returns nothing on success, else one row with the reason.
CREATE PROCEDURE stp_WAUpdateMsgMaster(IN p_sXml LONGTEXT, IN p_sType VARCHAR(10))
BEGIN
  DECLARE nCount INT DEFAULT IFNULL(ExtractValue(p_sXml, 'count(/MsgMaster/Msg)'), 0);
  DECLARE i INT DEFAULT 1;
  DECLARE sCode VARCHAR(20);
  DECLARE sText VARCHAR(500);
  DECLARE sError VARCHAR(200) DEFAULT NULL;
  IF nCount = 0 THEN
    SET sError = 'No message to save';
  END IF;
  WHILE sError IS NULL AND i <= nCount DO
    SET sCode = ExtractValue(p_sXml, CONCAT('/MsgMaster/Msg[', i, ']/@sMsgCode'));
    SET sText = ExtractValue(p_sXml, CONCAT('/MsgMaster/Msg[', i, ']/@sMsgText'));
    IF NOT EXISTS (SELECT 1 FROM tbl_WAMsgMaster WHERE sMsgCode = sCode) THEN
      SET sError = CONCAT('Message code ', sCode, ' not found');
    ELSEIF TRIM(sText) = '' THEN
      SET sError = CONCAT('Message text of ', sCode, ' is blank');
    END IF;
    SET i = i + 1;
  END WHILE;
  IF sError IS NOT NULL THEN
    SELECT sError;
  ELSE
    SET i = 1;
    WHILE i <= nCount DO
      SET sCode = ExtractValue(p_sXml, CONCAT('/MsgMaster/Msg[', i, ']/@sMsgCode'));
      -- ExtractValue leaves entities as they are.
      SET sText = REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(p_sXml, CONCAT('/MsgMaster/Msg[', i, ']/@sMsgText')),
        '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&');
      UPDATE tbl_WAMsgMaster SET sMsgText = sText WHERE sMsgCode = sCode;
      IF p_sType = 'SV' THEN
        UPDATE tbl_WAColumnMaster SET sDisplayName = sText WHERE sColumnId = sCode;
      END IF;
      SET i = i + 1;
    END WHILE;
  END IF;
END //
DELIMITER ;
