-- Outgoing communication settings per SMS provider and product: gateway, modem port, SMTP,
-- printer and proxy (SMSSetting). nDefault = 1 marks the product's active provider.
CREATE TABLE tbl_WASMSAPIMaster (
  sSMSAPI VARCHAR(50) NOT NULL PRIMARY KEY,
  sDescription VARCHAR(200) NULL
);

INSERT INTO tbl_WASMSAPIMaster (sSMSAPI, sDescription) VALUES
  ('HTTPAPI', 'SMS gateway over HTTP'), ('GSMMODEM', 'GSM modem on a COM port'), ('CDMA', 'CDMA modem');

CREATE TABLE tbl_WACommSettings (
  sSMSAPI VARCHAR(50) NOT NULL,
  nProductId INT NOT NULL,
  sAPIUrl VARCHAR(500) NULL, sContentType VARCHAR(100) NULL, sLogin VARCHAR(100) NULL, sGroupId VARCHAR(50) NULL,
  sPassword VARCHAR(500) NULL, sSender VARCHAR(50) NULL, sMethod VARCHAR(10) NULL, sClientId VARCHAR(50) NULL,
  sOperator VARCHAR(50) NULL, nCreditBalance INT NULL, sQueuePath VARCHAR(200) NULL, sCOMPort VARCHAR(20) NULL,
  sBitsPSec VARCHAR(20) NULL, sParity VARCHAR(20) NULL, sDelay VARCHAR(20) NULL, sDataBits VARCHAR(20) NULL,
  sSmtpHost VARCHAR(100) NULL, sSmtpPort VARCHAR(10) NULL, sSmtpUid VARCHAR(100) NULL, sSmtpPwd VARCHAR(200) NULL,
  sSmtpSSL VARCHAR(5) NULL, sSmtpIIS VARCHAR(5) NULL, sPrinter VARCHAR(100) NULL, sCDMAHeader VARCHAR(100) NULL,
  nDefault INT NOT NULL DEFAULT 0, cProxyEnabled CHAR(1) NULL, sProxyIP VARCHAR(50) NULL, sProxyPort VARCHAR(10) NULL,
  sProxyUserId VARCHAR(100) NULL, sProxyPassword VARCHAR(200) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW(),
  PRIMARY KEY (sSMSAPI, nProductId)
);

DELIMITER //
CREATE PROCEDURE stp_WAGetCommDetails(IN p_sSMSAPI VARCHAR(50), IN p_nProductId INT)
BEGIN
  SELECT * FROM tbl_WACommSettings WHERE sSMSAPI = p_sSMSAPI AND nProductId = p_nProductId;
END //

CREATE PROCEDURE stp_WAGetSMSAPIName()
BEGIN
  SELECT sSMSAPI, sDescription FROM tbl_WASMSAPIMaster ORDER BY sSMSAPI;
END //

CREATE PROCEDURE stp_WAGetDefaultSMSAPI(IN p_nProductId INT)
BEGIN
  SELECT sSMSAPI FROM tbl_WACommSettings WHERE nProductId = p_nProductId AND nDefault = 1;
END //

-- Makes the provider the active one of every product that has settings for it (rows changed;
-- 0 when no product has settings for it).
CREATE PROCEDURE stp_WASMSAPIChange(IN p_sSMSAPI VARCHAR(50))
BEGIN
  UPDATE tbl_WACommSettings c
  SET c.nDefault = IF(c.sSMSAPI = p_sSMSAPI, 1, 0)
  WHERE c.nProductId IN (SELECT nProductId FROM (SELECT nProductId FROM tbl_WACommSettings WHERE sSMSAPI = p_sSMSAPI) AS p);
END //

-- Adds or replaces the settings of one provider and product (1 or more rows); an unknown
-- provider saves nothing (0 rows). A default provider clears the product's other defaults.
CREATE PROCEDURE stp_WASaveCommSettings(IN p_sAPIUrl VARCHAR(500), IN p_sContentType VARCHAR(100), IN p_sLogin VARCHAR(100),
  IN p_sGroupId VARCHAR(50), IN p_sPassword VARCHAR(500), IN p_sSender VARCHAR(50), IN p_sMethod VARCHAR(10),
  IN p_sClientId VARCHAR(50), IN p_sOperator VARCHAR(50), IN p_nCreditBalance INT, IN p_sQueuePath VARCHAR(200),
  IN p_sCOMPort VARCHAR(20), IN p_sBitsPSec VARCHAR(20), IN p_sParity VARCHAR(20), IN p_sDelay VARCHAR(20),
  IN p_sDataBits VARCHAR(20), IN p_sSmtpHost VARCHAR(100), IN p_sSmtpPort VARCHAR(10), IN p_sSmtpUid VARCHAR(100),
  IN p_sSmtpPwd VARCHAR(200), IN p_sSmtpSSL VARCHAR(5), IN p_sSmtpIIS VARCHAR(5), IN p_sPrinter VARCHAR(100),
  IN p_sSMSAPI VARCHAR(50), IN p_sCDMAHeader VARCHAR(100), IN p_nDefault INT, IN p_nProductId INT,
  IN p_cProxyEnabled CHAR(1), IN p_sProxyIP VARCHAR(50), IN p_sProxyPort VARCHAR(10), IN p_sProxyUserId VARCHAR(100),
  IN p_sProxyPassword VARCHAR(200))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WASMSAPIMaster WHERE sSMSAPI = p_sSMSAPI) THEN
    IF p_nDefault = 1 THEN
      UPDATE tbl_WACommSettings SET nDefault = 0 WHERE nProductId = p_nProductId AND sSMSAPI <> p_sSMSAPI;
    END IF;
    REPLACE INTO tbl_WACommSettings (sSMSAPI, nProductId, sAPIUrl, sContentType, sLogin, sGroupId, sPassword, sSender, sMethod,
      sClientId, sOperator, nCreditBalance, sQueuePath, sCOMPort, sBitsPSec, sParity, sDelay, sDataBits, sSmtpHost, sSmtpPort,
      sSmtpUid, sSmtpPwd, sSmtpSSL, sSmtpIIS, sPrinter, sCDMAHeader, nDefault, cProxyEnabled, sProxyIP, sProxyPort,
      sProxyUserId, sProxyPassword)
    VALUES (p_sSMSAPI, p_nProductId, p_sAPIUrl, p_sContentType, p_sLogin, p_sGroupId, p_sPassword, p_sSender, p_sMethod,
      p_sClientId, p_sOperator, p_nCreditBalance, p_sQueuePath, p_sCOMPort, p_sBitsPSec, p_sParity, p_sDelay, p_sDataBits,
      p_sSmtpHost, p_sSmtpPort, p_sSmtpUid, p_sSmtpPwd, p_sSmtpSSL, p_sSmtpIIS, p_sPrinter, p_sCDMAHeader, IFNULL(p_nDefault, 0),
      p_cProxyEnabled, p_sProxyIP, p_sProxyPort, p_sProxyUserId, p_sProxyPassword);
  END IF;
END //
DELIMITER ;
