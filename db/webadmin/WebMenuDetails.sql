-- Trading and web menu layouts as XML, one document per node path and device (WebMenuDetails).
CREATE TABLE tbl_WAWebMenuDetails (
  sNodePath VARCHAR(200) NOT NULL PRIMARY KEY,
  sDeviceIdentifier VARCHAR(20) NOT NULL,
  sMenuXML MEDIUMTEXT NOT NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW()
);

INSERT INTO tbl_WAWebMenuDetails (sNodePath, sDeviceIdentifier, sMenuXML) VALUES
  ('TradingMenu/Web', 'WEB', '<TradingMenu><Menu Name="Orders"/><Menu Name="Reports"/></TradingMenu>'),
  ('TradingMenu/Mobile', 'MOBILE', '<TradingMenu><Menu Name="Trade"/></TradingMenu>');

DELIMITER //
CREATE PROCEDURE stp_GetTradingMenuDetails(IN p_sDeviceIdentifier VARCHAR(20))
BEGIN
  SELECT sNodePath, sDeviceIdentifier, sMenuXML FROM tbl_WAWebMenuDetails WHERE sDeviceIdentifier = p_sDeviceIdentifier ORDER BY sNodePath;
END //

-- Replaces the XML at a node path: '0' saved, '1' no such node path, '2' the XML is not well formed.
CREATE PROCEDURE stp_SetWebMenuDetails(IN p_sNodePath VARCHAR(200), IN p_sXml MEDIUMTEXT)
BEGIN
  IF IFNULL(ExtractValue(p_sXml, 'count(/*)'), 0) <> 1 THEN
    SELECT '2' AS sResult;
  ELSEIF NOT EXISTS (SELECT 1 FROM tbl_WAWebMenuDetails WHERE sNodePath = p_sNodePath) THEN
    SELECT '1' AS sResult;
  ELSE
    UPDATE tbl_WAWebMenuDetails SET sMenuXML = p_sXml, dtModifiedOn = NOW() WHERE sNodePath = p_sNodePath;
    SELECT '0' AS sResult;
  END IF;
END //
DELIMITER ;
