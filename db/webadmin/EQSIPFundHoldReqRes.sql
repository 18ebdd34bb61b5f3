-- Auto fund hold (EQSIPFundHoldReqRes.cs): the active managers' settings, read from
-- ManagerSettings.sql's table.
DELIMITER //
-- The managers that are the active one of their pair, with how to reach their databases; sStatus
-- is '0' for a manager in use (status Y), '1' otherwise, as the caller reads it.
CREATE PROCEDURE stp_WAGetActiveOMSettings()
BEGIN
  SELECT sManagerIP, sMappedManagerIP, sVersion, IF(sStatus = 'Y', '0', '1') AS sStatus, sDBIP, sDBName, sDBLoginId, sDBPassword
  FROM tbl_WAOdinManagerSettings
  WHERE UPPER(IFNULL(sMode, '')) = 'ACTIVE'
  ORDER BY sManagerIP;
END //
DELIMITER ;
