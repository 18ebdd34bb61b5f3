-- Admin menus, product visibility per role, and the product master (AdminMenu; the product master
-- is also read by AppConfigSettings and MsgConfigSettings through stp_GetProductMaster).
CREATE TABLE tbl_WAProductMaster (
  nProductId INT NOT NULL PRIMARY KEY,
  sProductName VARCHAR(100) NOT NULL,
  nDisplayOrder INT NOT NULL DEFAULT 0
);

INSERT INTO tbl_WAProductMaster (nProductId, sProductName, nDisplayOrder) VALUES
  (1, 'Admin', 1), (2, 'Web Trading', 2), (3, 'Mobile Trading', 3), (19, 'Trading Terminal', 19),
  (20, 'RMS Tip', 20), (21, 'Exchange Tip', 21);

CREATE TABLE tbl_WAAdminMenu (
  nMenuId INT NOT NULL PRIMARY KEY,
  nParentMenuId INT NOT NULL DEFAULT 0,
  nProductId INT NOT NULL,
  sMenuName VARCHAR(100) NOT NULL,
  sPageUrl VARCHAR(200) NULL,
  nDisplayOrder INT NOT NULL DEFAULT 0
);

INSERT INTO tbl_WAAdminMenu (nMenuId, nParentMenuId, nProductId, sMenuName, sPageUrl, nDisplayOrder) VALUES
  (1, 0, 1, 'Masters', NULL, 1),
  (2, 1, 1, 'Bank Master', 'BankMaster.aspx', 1),
  (3, 0, 2, 'Web Settings', NULL, 2),
  (4, 3, 2, 'Web Menus', 'WebMenuDetails.aspx', 1),
  (5, 0, 20, 'RMS Tip', 'RMSTip.aspx', 20),
  (6, 0, 21, 'Exchange Tip', 'ExchangeTip.aspx', 21);

-- Which products each role sees (1 shown, 0 hidden); a product without a row is hidden.
CREATE TABLE tbl_WARoleProductDisplay (
  nRoleId INT NOT NULL,
  nProductId INT NOT NULL,
  nDisplayStatus INT NOT NULL DEFAULT 1,
  PRIMARY KEY (nRoleId, nProductId)
);

INSERT INTO tbl_WARoleProductDisplay (nRoleId, nProductId, nDisplayStatus)
  SELECT 1, nProductId, 1 FROM tbl_WAProductMaster;

DELIMITER //
-- The menus of the allowed products; p_sSeparator is the separator of the product list.
CREATE PROCEDURE stp_WAGetAdminMenus(IN p_sProducts VARCHAR(1000), IN p_sSeparator VARCHAR(5))
BEGIN
  SELECT m.nMenuId, m.nParentMenuId, m.nProductId, m.sMenuName, m.sPageUrl, m.nDisplayOrder
  FROM tbl_WAAdminMenu m
  WHERE FIND_IN_SET(m.nProductId, REPLACE(IFNULL(p_sProducts, ''), IFNULL(p_sSeparator, ','), ',')) > 0
  ORDER BY m.nProductId, m.nParentMenuId, m.nDisplayOrder;
END //

-- The role of an admin user; a NULL group means any group.
CREATE PROCEDURE stp_WAGetRole(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT sUserId, sGroupId, nRoleId FROM tbl_WAAdminUsers
  WHERE sUserId = p_sUserId AND (p_sGroupId IS NULL OR sGroupId = p_sGroupId);
END //

-- The allowed products with the role's display status.
CREATE PROCEDURE stp_WAGetProductsDisplayStatus(IN p_nRoleId INT, IN p_sProducts VARCHAR(1000))
BEGIN
  SELECT p.nProductId, p.sProductName, IFNULL(d.nDisplayStatus, 0) AS nDisplayStatus
  FROM tbl_WAProductMaster p
    LEFT JOIN tbl_WARoleProductDisplay d ON d.nProductId = p.nProductId AND d.nRoleId = p_nRoleId
  WHERE FIND_IN_SET(p.nProductId, IFNULL(p_sProducts, '')) > 0
  ORDER BY p.nDisplayOrder;
END //

-- One product and its menus.
CREATE PROCEDURE stp_WAProductAndMenuDetailsForTWS(IN p_nProductId INT)
BEGIN
  SELECT nProductId, sProductName FROM tbl_WAProductMaster WHERE nProductId = p_nProductId;
  SELECT nMenuId, nParentMenuId, sMenuName, sPageUrl, nDisplayOrder FROM tbl_WAAdminMenu
  WHERE nProductId = p_nProductId ORDER BY nParentMenuId, nDisplayOrder;
END //

CREATE PROCEDURE stp_GetProductMaster()
BEGIN
  SELECT nProductId, sProductName FROM tbl_WAProductMaster ORDER BY nDisplayOrder;
END //
DELIMITER ;
