-- Column profiles and the default column layout of each (ColumnPreference). The columns a
-- profile offers are in tbl_WAColumnMaster (MsgConfigSettings.sql). sDefaultColumns holds the
-- layout's column ids, comma-joined, in display order.
CREATE TABLE tbl_WAColumnProfile (
  nColumnProfileId INT NOT NULL PRIMARY KEY,
  sProfileName VARCHAR(100) NOT NULL,
  sDefaultColumns VARCHAR(2000) NOT NULL DEFAULT ''
);

INSERT INTO tbl_WAColumnProfile (nColumnProfileId, sProfileName, sDefaultColumns) VALUES
  (5, 'Market Watch', 'SV_SYMBOL,SV_LTP,SV_CHG,SV_VOL');

DELIMITER //
-- The profile's layout, then its columns in the layout (in layout order), then the others.
CREATE PROCEDURE stp_WAGetDefaultColumnProfileDetails(IN p_nColumnProfileId INT)
BEGIN
  DECLARE sColumns VARCHAR(2000);
  SET sColumns = (SELECT sDefaultColumns FROM tbl_WAColumnProfile WHERE nColumnProfileId = p_nColumnProfileId);
  SELECT sDefaultColumns FROM tbl_WAColumnProfile WHERE nColumnProfileId = p_nColumnProfileId;
  SELECT sColumnId, sColumnName, sDisplayName, cIsDefault, nColumnWidth FROM tbl_WAColumnMaster
  WHERE nColumnProfileId = p_nColumnProfileId AND FIND_IN_SET(sColumnId, IFNULL(sColumns, '')) > 0
  ORDER BY FIND_IN_SET(sColumnId, sColumns);
  SELECT sColumnId, sColumnName, sDisplayName, cIsDefault, nColumnWidth FROM tbl_WAColumnMaster
  WHERE nColumnProfileId = p_nColumnProfileId AND FIND_IN_SET(sColumnId, IFNULL(sColumns, '')) = 0
  ORDER BY nSequence, sColumnId;
END //

-- Saves the layout; returns the number of profiles saved (0: no such profile).
CREATE PROCEDURE stp_WAUpdateDefaultColumnProfileDetails(IN p_nColumnProfileId INT, IN p_sAssignedColumns VARCHAR(2000))
BEGIN
  UPDATE tbl_WAColumnProfile SET sDefaultColumns = IFNULL(p_sAssignedColumns, '') WHERE nColumnProfileId = p_nColumnProfileId;
  SELECT COUNT(*) AS nRows FROM tbl_WAColumnProfile WHERE nColumnProfileId = p_nColumnProfileId;
END //
DELIMITER ;
