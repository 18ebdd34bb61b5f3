-- Migration schedules (ScheduleUserMigration.cs): when a migration template runs - once at the
-- start time, daily at the start time, or every poll interval between the start and end times
-- (HH:mm). Active schedules may not overlap, and a template has one schedule.
CREATE TABLE tbl_WAScheduleModeMaster (
  nScheduleMode INT NOT NULL PRIMARY KEY,
  cModeCode CHAR(1) NOT NULL,
  sScheduleModeName VARCHAR(50) NOT NULL
);

INSERT INTO tbl_WAScheduleModeMaster (nScheduleMode, cModeCode, sScheduleModeName) VALUES
  (1, 'O', 'Once'), (2, 'D', 'Daily'), (3, 'P', 'Polling');

CREATE TABLE tbl_WAScheduleMigrateUserMaster (
  nScheduleId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sScheduleName VARCHAR(100) NOT NULL,
  nMigTemplateId INT NOT NULL,
  nScheduleMode INT NOT NULL,
  sPollIntervalTime VARCHAR(10) NULL,
  sStartTime VARCHAR(10) NOT NULL,
  sEndTime VARCHAR(10) NULL,
  bStatus TINYINT(1) NOT NULL DEFAULT 1,
  sModifiedBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //
-- The schedule (every schedule for id 0; only active ones when asked) with its template and mode
-- (T0), then '2' when there is none, else '0' (T1).
CREATE PROCEDURE stp_WAViewScheduleMigrateUserMaster(IN p_nScheduleId INT, IN p_bActive TINYINT(1))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_Schedules;
  CREATE TEMPORARY TABLE tmp_Schedules AS
    SELECT s.nScheduleId, s.sScheduleName, s.nMigTemplateId, t.sTemplateName, s.nScheduleMode, m.sScheduleModeName,
      s.sPollIntervalTime, s.sStartTime, s.sEndTime, s.bStatus, s.sModifiedBy, s.dtModifiedOn
    FROM tbl_WAScheduleMigrateUserMaster s
      LEFT JOIN tbl_WAUserMigrationTemplateMaster t ON t.nTemplateId = s.nMigTemplateId
      LEFT JOIN tbl_WAScheduleModeMaster m ON m.nScheduleMode = s.nScheduleMode
    WHERE (IFNULL(p_nScheduleId, 0) = 0 OR s.nScheduleId = p_nScheduleId) AND (IFNULL(p_bActive, 0) = 0 OR s.bStatus = 1)
    ORDER BY s.sStartTime, s.nScheduleId;
  SELECT * FROM tmp_Schedules;
  SELECT IF(COUNT(*) = 0, '2', '0') AS sResult FROM tmp_Schedules;
  DROP TEMPORARY TABLE tmp_Schedules;
END //

CREATE PROCEDURE stp_WAViewScheduleModeMaster()
BEGIN
  SELECT nScheduleMode, cModeCode, sScheduleModeName FROM tbl_WAScheduleModeMaster ORDER BY nScheduleMode;
END //

-- Adds the schedule (id 0) or edits it. T0: the code and a character: 0 saved; 1 no such schedule
-- or template, or a blank name or start; 2 the template already has another schedule (its mode
-- code follows); 3 an active schedule's time window overlaps this one's (Once and Daily runs take
-- the start minute, Polling runs start to end).
CREATE PROCEDURE stp_WAUpdateScheduleMigrateUserMaster(IN p_nScheduleId INT, IN p_sScheduleName VARCHAR(100), IN p_nMigTemplateId INT,
  IN p_nScheduleMode INT, IN p_sPollIntervalTime VARCHAR(10), IN p_sStartTime VARCHAR(10), IN p_sEndTime VARCHAR(10),
  IN p_sModifiedBy VARCHAR(50), IN p_bStatus TINYINT(1))
BEGIN
  DECLARE nId INT DEFAULT IFNULL(p_nScheduleId, 0);
  DECLARE tStart TIME DEFAULT CAST(p_sStartTime AS TIME);
  DECLARE tEnd TIME DEFAULT IF(p_nScheduleMode = 3 AND IFNULL(p_sEndTime, '') <> '', CAST(p_sEndTime AS TIME), CAST(p_sStartTime AS TIME));
  DECLARE cMode CHAR(1);
  SELECT m.cModeCode INTO cMode FROM tbl_WAScheduleMigrateUserMaster s JOIN tbl_WAScheduleModeMaster m ON m.nScheduleMode = s.nScheduleMode
  WHERE s.nMigTemplateId = p_nMigTemplateId AND s.nScheduleId <> nId LIMIT 1;
  IF IFNULL(TRIM(p_sScheduleName), '') = '' OR tStart IS NULL
     OR NOT EXISTS (SELECT 1 FROM tbl_WAUserMigrationTemplateMaster WHERE nTemplateId = p_nMigTemplateId)
     OR NOT EXISTS (SELECT 1 FROM tbl_WAScheduleModeMaster WHERE nScheduleMode = p_nScheduleMode)
     OR (nId <> 0 AND NOT EXISTS (SELECT 1 FROM tbl_WAScheduleMigrateUserMaster WHERE nScheduleId = nId)) THEN
    SELECT 1 AS nResult, '' AS cDetail;
  ELSEIF cMode IS NOT NULL THEN
    SELECT 2 AS nResult, cMode AS cDetail;
  ELSEIF IFNULL(p_bStatus, 0) = 1 AND EXISTS (SELECT 1 FROM tbl_WAScheduleMigrateUserMaster s
      WHERE s.bStatus = 1 AND s.nScheduleId <> nId
        AND CAST(s.sStartTime AS TIME) <= tEnd
        AND IF(s.nScheduleMode = 3 AND IFNULL(s.sEndTime, '') <> '', CAST(s.sEndTime AS TIME), CAST(s.sStartTime AS TIME)) >= tStart) THEN
    SELECT 3 AS nResult, '' AS cDetail;
  ELSE
    IF nId = 0 THEN
      INSERT INTO tbl_WAScheduleMigrateUserMaster (sScheduleName, nMigTemplateId, nScheduleMode, sPollIntervalTime, sStartTime,
        sEndTime, bStatus, sModifiedBy)
      VALUES (TRIM(p_sScheduleName), p_nMigTemplateId, p_nScheduleMode, p_sPollIntervalTime, p_sStartTime, p_sEndTime,
        IFNULL(p_bStatus, 0), p_sModifiedBy);
    ELSE
      UPDATE tbl_WAScheduleMigrateUserMaster SET sScheduleName = TRIM(p_sScheduleName), nMigTemplateId = p_nMigTemplateId,
        nScheduleMode = p_nScheduleMode, sPollIntervalTime = p_sPollIntervalTime, sStartTime = p_sStartTime, sEndTime = p_sEndTime,
        bStatus = IFNULL(p_bStatus, 0), sModifiedBy = p_sModifiedBy, dtModifiedOn = NOW()
      WHERE nScheduleId = nId;
    END IF;
    SELECT 0 AS nResult, '' AS cDetail;
  END IF;
END //

-- 0 deleted, 1 no such schedule.
CREATE PROCEDURE stp_WADeleteScheduleMigrateUserMaster(IN p_nScheduleId INT)
BEGIN
  DELETE FROM tbl_WAScheduleMigrateUserMaster WHERE nScheduleId = p_nScheduleId;
  SELECT IF(ROW_COUNT() > 0, 0, 1) AS nResult;
END //

-- The number of active schedules.
CREATE PROCEDURE stp_WAGetCountOfSchedules()
BEGIN
  SELECT COUNT(*) AS nCount FROM tbl_WAScheduleMigrateUserMaster WHERE bStatus = 1;
END //
DELIMITER ;
