-- The mobile app's menus: order and whether each is shown (AdminBL.NetNetMenuSettings).
CREATE TABLE tbl_WAMobileAppMenus (
  nMenuId INT NOT NULL PRIMARY KEY,
  sMenuCode VARCHAR(50) NOT NULL,
  sMenuName VARCHAR(100) NOT NULL,
  nDisplayOrder INT NOT NULL DEFAULT 0,
  nStatus INT NOT NULL DEFAULT 1
);

INSERT INTO tbl_WAMobileAppMenus (nMenuId, sMenuCode, sMenuName, nDisplayOrder, nStatus) VALUES
  (1, 'WATCHLIST', 'Watchlist', 1, 1), (2, 'ORDERS', 'Orders', 2, 1), (3, 'GUEST_LOGIN', 'Guest Login', 3, 0),
  (4, 'BRANCH_LOCATOR', 'Branch Locator', 4, 0), (5, 'ALERTS', 'Alerts', 5, 0), (6, 'NEWS', 'News', 6, 0);

DELIMITER //
CREATE PROCEDURE stp_WAGetMobileMenuDetails()
BEGIN
  SELECT nMenuId, sMenuCode, sMenuName, nDisplayOrder, nStatus FROM tbl_WAMobileAppMenus ORDER BY nDisplayOrder, nMenuId;
END //

-- Updates the menus listed in the XML: p_sNodePath is the path of the menu elements, e.g.
-- Menus/Menu for <Menus><Menu nMenuId=".." sMenuName=".." nDisplayOrder=".." nStatus=".."/></Menus>.
-- An attribute left out keeps its value. Returns the number of menus updated.
CREATE PROCEDURE stp_WASaveAppMenuDetails(IN p_sNodePath VARCHAR(200), IN p_sXml MEDIUMTEXT)
BEGIN
  DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sXml, CONCAT('count(/', p_sNodePath, ')')), 0);
  DECLARE v_nIndex INT DEFAULT 1;
  DECLARE v_nUpdated INT DEFAULT 0;
  DECLARE v_sNode VARCHAR(300);
  WHILE v_nIndex <= v_nCount DO
    SET v_sNode = CONCAT('/', p_sNodePath, '[', v_nIndex, ']/@');
    UPDATE tbl_WAMobileAppMenus
    SET sMenuName = IFNULL(NULLIF(fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT(v_sNode, 'sMenuName'))), ''), sMenuName),
        nDisplayOrder = IFNULL(NULLIF(ExtractValue(p_sXml, CONCAT(v_sNode, 'nDisplayOrder')), ''), nDisplayOrder),
        nStatus = IFNULL(NULLIF(ExtractValue(p_sXml, CONCAT(v_sNode, 'nStatus')), ''), nStatus)
    WHERE nMenuId = ExtractValue(p_sXml, CONCAT(v_sNode, 'nMenuId'));
    SET v_nUpdated = v_nUpdated + ROW_COUNT();
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
  SELECT v_nUpdated AS nUpdated;
END //
DELIMITER ;
