-- Connection and login settings of the trading system's managers (ManagerSettings.cs), one row
-- per manager IP; PeriodicityPreference reads them to reach each manager's database. Status is
-- the admin's switch (Y in use, N not), Mode the manager's role in its pair with the mapped
-- manager (ACTIVE or PASSIVE). The database password is kept as sent: DES-encrypted, Base64.
CREATE TABLE tbl_WAOdinManagerSettings (
  sManagerIP VARCHAR(50) NOT NULL PRIMARY KEY,
  sMappedManagerIP VARCHAR(50) NULL,
  sPort VARCHAR(10) NULL,
  sVersion VARCHAR(20) NULL,
  sStatus VARCHAR(10) NULL,
  sDBIP VARCHAR(50) NULL,
  sDBName VARCHAR(100) NULL,
  sDBLoginId VARCHAR(100) NULL,
  sDBPassword VARCHAR(500) NULL,
  sDealerId VARCHAR(50) NULL,
  sPassword VARCHAR(500) NULL,
  sNewPassword VARCHAR(500) NULL,
  sPasswordChangeFlag VARCHAR(5) NULL,
  sReconnectAttempt VARCHAR(10) NULL,
  sReconnectDelay VARCHAR(10) NULL,
  sKeepAliveDelay VARCHAR(10) NULL,
  sReadQueuePath VARCHAR(300) NULL,
  sErrorLogPath VARCHAR(300) NULL,
  sUserType VARCHAR(20) NULL,
  sLoginCode VARCHAR(50) NULL,
  sKeepAlive VARCHAR(10) NULL,
  sPGMessageCode VARCHAR(50) NULL,
  sEncryptionKey1 VARCHAR(200) NULL,
  sEncryptionKey3 VARCHAR(200) NULL,
  sOrdRespQueuePath VARCHAR(300) NULL,
  sGroupId VARCHAR(50) NULL,
  sWriteQueuePath VARCHAR(300) NULL,
  sMode VARCHAR(20) NULL,
  sAppId VARCHAR(100) NULL,
  sInstanceId VARCHAR(100) NULL,
  bSSOEnabled TINYINT(1) NOT NULL DEFAULT 0,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The manager on this machine: its database is odin, logged in as odinmgr, whose password is
-- empty (stubs/db/odin/ManagerSettings.sql). The code's DES key is all zero bytes, a weak DES
-- key that the runtime refuses, so PeriodicityPreference decrypts every stored password to "".
-- The stored value is the DES/Base64 form of "" under that key.
INSERT INTO tbl_WAOdinManagerSettings (sManagerIP, sMappedManagerIP, sPort, sVersion, sStatus, sDBIP, sDBName, sDBLoginId,
  sDBPassword, sMode) VALUES
  ('127.0.0.1', '127.0.0.1', '9090', '10.0.0.7', 'Y', '127.0.0.1', 'odin', 'odinmgr', 'fkIoInc2ZsA=', 'ACTIVE');

DELIMITER //
-- One manager, or every manager for an empty IP. sActive and sActiveStatus are the forms
-- PeriodicityPreference tests: in use, and the active one of its pair.
CREATE PROCEDURE stp_GetOdinManagerSettings(IN p_sManagerIP VARCHAR(50))
BEGIN
  SELECT sManagerIP, sMappedManagerIP, sPort, sVersion, sStatus, sDBIP, sDBName, sDBLoginId, sDBPassword, sDealerId,
    sPassword, sNewPassword, sPasswordChangeFlag, sReconnectAttempt, sReconnectDelay, sKeepAliveDelay, sReadQueuePath,
    sErrorLogPath, sUserType, sLoginCode, sKeepAlive, sPGMessageCode, sEncryptionKey1, sEncryptionKey3, sOrdRespQueuePath,
    sGroupId, sWriteQueuePath, sMode, sAppId, sInstanceId, bSSOEnabled,
    sStatus AS sActive, UPPER(sMode) AS sActiveStatus
  FROM tbl_WAOdinManagerSettings
  WHERE IFNULL(p_sManagerIP, '') = '' OR sManagerIP = p_sManagerIP
  ORDER BY sManagerIP;
END //

-- Adds the manager or updates it by its IP: '0'. '2' when another manager already has this
-- mapped manager IP (a mapped IP belongs to one pair).
CREATE PROCEDURE stp_SaveOdinManagerSettings(IN p_sManagerIP VARCHAR(50), IN p_sMappedManagerIP VARCHAR(50), IN p_sPort VARCHAR(10),
  IN p_sVersion VARCHAR(20), IN p_sStatus VARCHAR(10), IN p_sDBIP VARCHAR(50), IN p_sDBName VARCHAR(100), IN p_sDBLoginId VARCHAR(100),
  IN p_sDBPassword VARCHAR(500), IN p_sDealerId VARCHAR(50), IN p_sPassword VARCHAR(500), IN p_sNewPassword VARCHAR(500),
  IN p_sPasswordChangeFlag VARCHAR(5), IN p_sReconnectAttempt VARCHAR(10), IN p_sReconnectDelay VARCHAR(10), IN p_sKeepAliveDelay VARCHAR(10),
  IN p_sReadQueuePath VARCHAR(300), IN p_sErrorLogPath VARCHAR(300), IN p_sUserType VARCHAR(20), IN p_sLoginCode VARCHAR(50),
  IN p_sKeepAlive VARCHAR(10), IN p_sPGMessageCode VARCHAR(50), IN p_sEncryptionKey1 VARCHAR(200), IN p_sEncryptionKey3 VARCHAR(200),
  IN p_sOrdRespQueuePath VARCHAR(300), IN p_sGroupId VARCHAR(50), IN p_sWriteQueuePath VARCHAR(300), IN p_sMode VARCHAR(20),
  IN p_sAppId VARCHAR(100), IN p_sInstanceId VARCHAR(100), IN p_bSSOEnabled TINYINT(1))
BEGIN
  IF IFNULL(p_sMappedManagerIP, '') <> '' AND EXISTS (SELECT 1 FROM tbl_WAOdinManagerSettings
      WHERE sMappedManagerIP = p_sMappedManagerIP AND sManagerIP <> p_sManagerIP) THEN
    SELECT '2' AS sResult;
  ELSE
    IF EXISTS (SELECT 1 FROM tbl_WAOdinManagerSettings WHERE sManagerIP = p_sManagerIP) THEN
      UPDATE tbl_WAOdinManagerSettings SET sMappedManagerIP = p_sMappedManagerIP, sPort = p_sPort, sVersion = p_sVersion,
        sStatus = p_sStatus, sDBIP = p_sDBIP, sDBName = p_sDBName, sDBLoginId = p_sDBLoginId, sDBPassword = p_sDBPassword,
        sDealerId = p_sDealerId, sPassword = p_sPassword, sNewPassword = p_sNewPassword, sPasswordChangeFlag = p_sPasswordChangeFlag,
        sReconnectAttempt = p_sReconnectAttempt, sReconnectDelay = p_sReconnectDelay, sKeepAliveDelay = p_sKeepAliveDelay,
        sReadQueuePath = p_sReadQueuePath, sErrorLogPath = p_sErrorLogPath, sUserType = p_sUserType, sLoginCode = p_sLoginCode,
        sKeepAlive = p_sKeepAlive, sPGMessageCode = p_sPGMessageCode, sEncryptionKey1 = p_sEncryptionKey1,
        sEncryptionKey3 = p_sEncryptionKey3, sOrdRespQueuePath = p_sOrdRespQueuePath, sGroupId = p_sGroupId,
        sWriteQueuePath = p_sWriteQueuePath, sMode = p_sMode, sAppId = p_sAppId, sInstanceId = p_sInstanceId,
        bSSOEnabled = IFNULL(p_bSSOEnabled, 0), dtModifiedOn = NOW()
      WHERE sManagerIP = p_sManagerIP;
    ELSE
      INSERT INTO tbl_WAOdinManagerSettings (sManagerIP, sMappedManagerIP, sPort, sVersion, sStatus, sDBIP, sDBName, sDBLoginId,
        sDBPassword, sDealerId, sPassword, sNewPassword, sPasswordChangeFlag, sReconnectAttempt, sReconnectDelay, sKeepAliveDelay,
        sReadQueuePath, sErrorLogPath, sUserType, sLoginCode, sKeepAlive, sPGMessageCode, sEncryptionKey1, sEncryptionKey3,
        sOrdRespQueuePath, sGroupId, sWriteQueuePath, sMode, sAppId, sInstanceId, bSSOEnabled)
      VALUES (p_sManagerIP, p_sMappedManagerIP, p_sPort, p_sVersion, p_sStatus, p_sDBIP, p_sDBName, p_sDBLoginId,
        p_sDBPassword, p_sDealerId, p_sPassword, p_sNewPassword, p_sPasswordChangeFlag, p_sReconnectAttempt, p_sReconnectDelay,
        p_sKeepAliveDelay, p_sReadQueuePath, p_sErrorLogPath, p_sUserType, p_sLoginCode, p_sKeepAlive, p_sPGMessageCode,
        p_sEncryptionKey1, p_sEncryptionKey3, p_sOrdRespQueuePath, p_sGroupId, p_sWriteQueuePath, p_sMode, p_sAppId,
        p_sInstanceId, IFNULL(p_bSSOEnabled, 0));
    END IF;
    SELECT '0' AS sResult;
  END IF;
END //

CREATE PROCEDURE stp_DeleteOdinManagerSettings(IN p_sManagerIP VARCHAR(50))
BEGIN
  DELETE FROM tbl_WAOdinManagerSettings WHERE sManagerIP = p_sManagerIP;
END //
DELIMITER ;
