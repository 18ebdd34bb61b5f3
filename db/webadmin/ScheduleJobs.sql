-- Upload scheduler definitions (ScheduleJobs): the jobs each scheduler runs, one per upload type
-- and operation type. The scheduler that runs them is not part of this library.
CREATE TABLE tbl_WAUploadScheduledJobs (
  nSchedularId INT NOT NULL,
  sScheduleType VARCHAR(50) NOT NULL,
  nOperationType INT NOT NULL,
  sScheduleMode VARCHAR(20) NOT NULL,
  sScheduleTime VARCHAR(20) NOT NULL,
  sPrimaryEmailId VARCHAR(200) NULL,
  sAlternateEmailId VARCHAR(200) NULL,
  sSchedularStatus VARCHAR(5) NOT NULL,
  cSendPwdForNewUsers CHAR(1) NOT NULL DEFAULT 'Y',
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW(),
  PRIMARY KEY (nSchedularId, sScheduleType, nOperationType)
);

DELIMITER //
-- The jobs of one scheduler; 0 lists every scheduler's jobs.
CREATE PROCEDURE stp_WAGetUploadScheduledJobs(IN p_nSchedularId INT)
BEGIN
  SELECT nSchedularId, sScheduleType, nOperationType, sScheduleMode, sScheduleTime, sPrimaryEmailId, sAlternateEmailId,
         sSchedularStatus, cSendPwdForNewUsers
  FROM tbl_WAUploadScheduledJobs
  WHERE IFNULL(p_nSchedularId, 0) = 0 OR nSchedularId = p_nSchedularId
  ORDER BY nSchedularId, sScheduleTime;
END //

-- Mode A adds, E edits, D deletes a job. Returns 0 done; -1 the job already exists (A) or does
-- not exist (D); -2 no such job to edit; -3 another job of the scheduler already runs at that time
-- and mode (A, E); -4 the upload type already belongs to another scheduler (A).
CREATE PROCEDURE stp_WAInsertUpdateScheduleJobs(IN p_nSchedularId INT, IN p_sScheduleType VARCHAR(50), IN p_sScheduleMode VARCHAR(20),
  IN p_nOperationType INT, IN p_sScheduleTime VARCHAR(20), IN p_sMode VARCHAR(1), IN p_sPrimaryEmailId VARCHAR(200),
  IN p_sAlternateEmailId VARCHAR(200), IN p_sSchedularStatus VARCHAR(5), IN p_cSendPwdForNewUsers CHAR(1))
BEGIN
  DECLARE v_bExists INT DEFAULT (SELECT COUNT(*) FROM tbl_WAUploadScheduledJobs
    WHERE nSchedularId = p_nSchedularId AND sScheduleType = p_sScheduleType AND nOperationType = p_nOperationType);
  DECLARE v_bClash INT DEFAULT (SELECT COUNT(*) FROM tbl_WAUploadScheduledJobs
    WHERE nSchedularId = p_nSchedularId AND sScheduleTime = p_sScheduleTime AND sScheduleMode = p_sScheduleMode
      AND NOT (sScheduleType = p_sScheduleType AND nOperationType = p_nOperationType));
  IF p_sMode = 'A' THEN
    IF v_bExists > 0 THEN
      SELECT -1 AS nResult;
    ELSEIF EXISTS (SELECT 1 FROM tbl_WAUploadScheduledJobs WHERE sScheduleType = p_sScheduleType AND nSchedularId <> p_nSchedularId) THEN
      SELECT -4 AS nResult;
    ELSEIF v_bClash > 0 THEN
      SELECT -3 AS nResult;
    ELSE
      INSERT INTO tbl_WAUploadScheduledJobs (nSchedularId, sScheduleType, nOperationType, sScheduleMode, sScheduleTime,
        sPrimaryEmailId, sAlternateEmailId, sSchedularStatus, cSendPwdForNewUsers)
      VALUES (p_nSchedularId, p_sScheduleType, p_nOperationType, p_sScheduleMode, p_sScheduleTime, p_sPrimaryEmailId,
        p_sAlternateEmailId, p_sSchedularStatus, IFNULL(p_cSendPwdForNewUsers, 'Y'));
      SELECT 0 AS nResult;
    END IF;
  ELSEIF p_sMode = 'E' THEN
    IF v_bExists = 0 THEN
      SELECT -2 AS nResult;
    ELSEIF v_bClash > 0 THEN
      SELECT -3 AS nResult;
    ELSE
      UPDATE tbl_WAUploadScheduledJobs
      SET sScheduleMode = p_sScheduleMode, sScheduleTime = p_sScheduleTime, sPrimaryEmailId = p_sPrimaryEmailId,
          sAlternateEmailId = p_sAlternateEmailId, sSchedularStatus = p_sSchedularStatus,
          cSendPwdForNewUsers = IFNULL(p_cSendPwdForNewUsers, 'Y'), dtModifiedOn = NOW()
      WHERE nSchedularId = p_nSchedularId AND sScheduleType = p_sScheduleType AND nOperationType = p_nOperationType;
      SELECT 0 AS nResult;
    END IF;
  ELSEIF p_sMode = 'D' THEN
    IF v_bExists = 0 THEN
      SELECT -1 AS nResult;
    ELSE
      DELETE FROM tbl_WAUploadScheduledJobs
      WHERE nSchedularId = p_nSchedularId AND sScheduleType = p_sScheduleType AND nOperationType = p_nOperationType;
      SELECT 0 AS nResult;
    END IF;
  ELSE
    SELECT -2 AS nResult;
  END IF;
END //
DELIMITER ;
