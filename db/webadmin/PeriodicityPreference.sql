-- The default order of the chart periodicities per manager version (PeriodicityPreference.cs):
-- the periodicity ids, pipe separated ("3|1|7"). The periodicities themselves come from each
-- manager's database (stp_GetDynamicPeriodicities).
CREATE TABLE tbl_WADefaultPeriodicitySequence (
  sManagerVersion VARCHAR(20) NOT NULL PRIMARY KEY,
  sPeriodicitySequence VARCHAR(2000) NOT NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //
CREATE PROCEDURE stp_GetDefaultPeriodicitySequence(IN p_sManagerVersion VARCHAR(20))
BEGIN
  SELECT sPeriodicitySequence FROM tbl_WADefaultPeriodicitySequence WHERE sManagerVersion = p_sManagerVersion;
END //

CREATE PROCEDURE stp_SaveDefaultPeriodicitySequence(IN p_sManagerVersion VARCHAR(20), IN p_sSequence VARCHAR(2000))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WADefaultPeriodicitySequence WHERE sManagerVersion = p_sManagerVersion) THEN
    UPDATE tbl_WADefaultPeriodicitySequence SET sPeriodicitySequence = IFNULL(p_sSequence, ''), dtModifiedOn = NOW()
    WHERE sManagerVersion = p_sManagerVersion;
  ELSE
    INSERT INTO tbl_WADefaultPeriodicitySequence (sManagerVersion, sPeriodicitySequence) VALUES (p_sManagerVersion, IFNULL(p_sSequence, ''));
  END IF;
END //
DELIMITER ;
