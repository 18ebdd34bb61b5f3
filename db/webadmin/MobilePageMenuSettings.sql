-- The menus shown on each mobile-app page, kept as one concatenated list (MobilePageMenuSettings).
CREATE TABLE tbl_WAMobilePageMenus (
  sPage VARCHAR(50) NOT NULL PRIMARY KEY,
  sMenuNames VARCHAR(2000) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW()
);

INSERT INTO tbl_WAMobilePageMenus (sPage, sMenuNames) VALUES
  ('Home', 'Watchlist,Orders,Funds'), ('Orders', 'Order Book,Trade Book'), ('Funds', 'Add Funds,Withdraw');

DELIMITER //
CREATE PROCEDURE stp_GetMobilePageMenuDetails()
BEGIN
  SELECT sPage, sMenuNames, dtModifiedOn FROM tbl_WAMobilePageMenus ORDER BY sPage;
END //

-- Sets the menu list of an existing page: 1 row when saved, 0 for a page the app does not have.
CREATE PROCEDURE stp_SetMobilePageMenuDetails(IN p_sPage VARCHAR(50), IN p_sConcatMenuNames VARCHAR(2000))
BEGIN
  UPDATE tbl_WAMobilePageMenus SET sMenuNames = p_sConcatMenuNames, dtModifiedOn = NOW() WHERE sPage = p_sPage;
END //
DELIMITER ;
