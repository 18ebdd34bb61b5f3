-- The front office's user sync (UserDataFetcher): the migration control row a manager sync
-- starts, and the updates of one migrated user's additional data and password (tbl_WAODINUsers,
-- MigrateODINUsers.sql).
CREATE TABLE tbl_WAUserMigrationControl (
  sTransactionId VARCHAR(100) NOT NULL PRIMARY KEY,
  sManagerIP VARCHAR(50) NOT NULL,
  nStatus INT NOT NULL,                  -- 1 asked of the scheduler; the scheduler moves it on
  dtEnteredOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Mode A adds the run's row; any other mode sets the status of the run's row.
CREATE PROCEDURE stp_WAInsertUpdateMigrationControl(IN p_sTransactionId VARCHAR(100), IN p_sManagerIP VARCHAR(50),
  IN p_nStatus INT, IN p_cMode VARCHAR(1))
BEGIN
  IF p_cMode = 'A' THEN
    INSERT INTO tbl_WAUserMigrationControl (sTransactionId, sManagerIP, nStatus) VALUES (p_sTransactionId, p_sManagerIP, p_nStatus);
  ELSE
    UPDATE tbl_WAUserMigrationControl SET nStatus = p_nStatus, dtModifiedOn = NOW()
    WHERE sTransactionId = p_sTransactionId AND sManagerIP = p_sManagerIP;
  END IF;
END //

-- Sets the DOB, third address line and (packed) mobile of the manager's user; answers the number
-- of users found (0: no such user of that manager).
CREATE PROCEDURE stp_WAUserAdditionalDataUpdate(IN p_sUserId VARCHAR(50), IN p_sManagerIP VARCHAR(50), IN p_sDOB VARCHAR(20),
  IN p_sAddress3 VARCHAR(200), IN p_sMobile VARBINARY(1000))
BEGIN
  DECLARE nFound INT;
  SELECT COUNT(*) INTO nFound FROM tbl_WAODINUsers WHERE sUserId = p_sUserId AND sManagerIP = p_sManagerIP;
  UPDATE tbl_WAODINUsers SET sDOB = p_sDOB, sAddress3 = p_sAddress3, sMobile = p_sMobile
  WHERE sUserId = p_sUserId AND sManagerIP = p_sManagerIP;
  SELECT nFound AS nResult;
END //

-- Sets the user's front-office password (its bytes); answers the number of users found (0: no such
-- user in that group).
CREATE PROCEDURE stp_WAUserPasswordUpdate(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sODINPassword VARBINARY(1000))
BEGIN
  DECLARE nFound INT;
  SELECT COUNT(*) INTO nFound FROM tbl_WAODINUsers WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
  UPDATE tbl_WAODINUsers SET sODINPassword = p_sODINPassword WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
  SELECT nFound AS nResult;
END //

DELIMITER ;
