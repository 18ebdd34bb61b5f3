-- Menus and their submenus per application identifier (web or mobile layout). MobileMenuSettings
-- and OrganiseWebMenus both read and reorganise them through this procedure pair.
CREATE TABLE tbl_WAMenus (
  nMenuId INT NOT NULL PRIMARY KEY,
  sIdentifier VARCHAR(20) NOT NULL,
  sMenuName VARCHAR(100) NOT NULL,
  nDisplayOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE tbl_WASubMenus (
  nSubMenuId INT NOT NULL PRIMARY KEY,
  nMenuId INT NOT NULL,
  sSubMenuName VARCHAR(100) NOT NULL,
  nDisplayOrder INT NOT NULL DEFAULT 0
);

INSERT INTO tbl_WAMenus (nMenuId, sIdentifier, sMenuName, nDisplayOrder) VALUES
  (1, 'WEB', 'Orders', 1), (2, 'WEB', 'Reports', 2), (3, 'MOBILE', 'Trade', 1), (4, 'MOBILE', 'Account', 2);

INSERT INTO tbl_WASubMenus (nSubMenuId, nMenuId, sSubMenuName, nDisplayOrder) VALUES
  (101, 1, 'Order Book', 1), (102, 1, 'Trade Book', 2), (103, 2, 'Ledger', 1), (104, 2, 'Holdings', 2),
  (301, 3, 'Buy', 1), (302, 3, 'Sell', 2), (401, 4, 'Profile', 1);

DELIMITER //
-- The identifier's menus, then their submenus.
CREATE PROCEDURE stp_GetMenusSubmenus(IN p_sIdentifier VARCHAR(20))
BEGIN
  SELECT nMenuId, sMenuName, nDisplayOrder FROM tbl_WAMenus WHERE sIdentifier = p_sIdentifier ORDER BY nDisplayOrder;
  SELECT s.nSubMenuId, s.nMenuId, s.sSubMenuName, s.nDisplayOrder
  FROM tbl_WASubMenus s JOIN tbl_WAMenus m ON m.nMenuId = s.nMenuId
  WHERE m.sIdentifier = p_sIdentifier ORDER BY s.nMenuId, s.nDisplayOrder;
END //

-- Gives the source menu the submenus listed for it and the target menu those listed for it
-- (comma-separated submenu ids, in display order), so submenus move between the two menus.
-- Like the SQL Server original it runs with NOCOUNT on: the caller gets -1, not a row count.
CREATE PROCEDURE stp_SetMenusSubmenus(IN p_nSourceMenu INT, IN p_sSourceSubMenus VARCHAR(2000), IN p_nTargetMenu INT,
  IN p_sTargetSubMenus VARCHAR(2000))
BEGIN
  DECLARE v_sList VARCHAR(2000);
  DECLARE v_nMenu INT;
  DECLARE v_nPass INT DEFAULT 1;
  DECLARE v_nOrder INT;
  SET @NOCOUNT = 1;
  WHILE v_nPass <= 2 DO
    SET v_sList = IF(v_nPass = 1, p_sSourceSubMenus, p_sTargetSubMenus);
    SET v_nMenu = IF(v_nPass = 1, p_nSourceMenu, p_nTargetMenu);
    SET v_nOrder = 1;
    WHILE v_nMenu IS NOT NULL AND IFNULL(v_sList, '') <> '' DO
      UPDATE tbl_WASubMenus SET nMenuId = v_nMenu, nDisplayOrder = v_nOrder
      WHERE nSubMenuId = TRIM(SUBSTRING_INDEX(v_sList, ',', 1));
      SET v_sList = IF(LOCATE(',', v_sList) > 0, SUBSTRING(v_sList, LOCATE(',', v_sList) + 1), '');
      SET v_nOrder = v_nOrder + 1;
    END WHILE;
    SET v_nPass = v_nPass + 1;
  END WHILE;
END //
DELIMITER ;
