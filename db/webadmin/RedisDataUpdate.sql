-- What RedisDataUpdate pushes to the cache service (tables in ColumnPreference.sql and
-- MsgConfigSettings.sql).
DELIMITER //
-- Mode 1: one result set per column profile (all profiles, or the one given) with its columns.
-- Mode 2: one row per profile with its default layout.
CREATE PROCEDURE stp_WAGetColumnTemplatesForRedis(IN p_nMode INT, IN p_nColumnProfileId INT)
BEGIN
  DECLARE nId INT;
  DECLARE bDone INT DEFAULT 0;
  DECLARE curProfiles CURSOR FOR
    SELECT nColumnProfileId FROM tbl_WAColumnProfile
    WHERE p_nColumnProfileId IS NULL OR nColumnProfileId = p_nColumnProfileId ORDER BY nColumnProfileId;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET bDone = 1;
  IF p_nMode = 1 THEN
    OPEN curProfiles;
    profiles: LOOP
      FETCH curProfiles INTO nId;
      IF bDone = 1 THEN LEAVE profiles; END IF;
      SELECT sColumnId, sColumnName, sDisplayName, cIsDefault, nColumnWidth, nColumnProfileId
      FROM tbl_WAColumnMaster WHERE nColumnProfileId = nId ORDER BY nSequence, sColumnId;
    END LOOP;
    CLOSE curProfiles;
  ELSE
    SELECT nColumnProfileId, sDefaultColumns AS sColumnPreference FROM tbl_WAColumnProfile
    WHERE p_nColumnProfileId IS NULL OR nColumnProfileId = p_nColumnProfileId ORDER BY nColumnProfileId;
  END IF;
END //
DELIMITER ;
