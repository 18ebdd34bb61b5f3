-- The admin inbox: mails clients send from the front ends under a subject (sub-category), and
-- the admins' replies (Inbox.cs). Read and reply status are 0/1.
CREATE TABLE tbl_WASubCategoryMaster (
  nSubCategoryId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sSubCategoryName VARCHAR(100) NOT NULL UNIQUE
);

CREATE TABLE tbl_WAAdminMail (
  nID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nParentId INT NULL,
  sClientId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NULL,
  sClientName VARCHAR(200) NULL,
  sAdminUserId VARCHAR(50) NULL,
  sAdminGroupId VARCHAR(50) NULL,
  sAdminName VARCHAR(200) NULL,
  nSubCategoryId INT NULL,
  sRefNo VARCHAR(50) NULL,
  sContent TEXT NULL,
  nReadStatus TINYINT NOT NULL DEFAULT 0,
  nReplyStatus TINYINT NOT NULL DEFAULT 0,
  sDirection VARCHAR(1) NOT NULL DEFAULT 'C',
  dtSentDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

CREATE PROCEDURE stp_WAGetSubCatogeryMasterDetails()
BEGIN
  SELECT nSubCategoryId, sSubCategoryName FROM tbl_WASubCategoryMaster ORDER BY sSubCategoryName;
END //

-- Id '' or 0 inserts (returns 1), another id renames (returns 0); 2 when another subject has the
-- name, 3 when the id is unknown.
CREATE PROCEDURE stp_WAInsertSubCatogeryDetails(IN p_sSubCategoryId VARCHAR(20), IN p_sSubCategoryName VARCHAR(100))
proc: BEGIN
  DECLARE v_nId INT DEFAULT IFNULL(CAST(NULLIF(TRIM(p_sSubCategoryId), '') AS INT), 0);
  IF EXISTS (SELECT 1 FROM tbl_WASubCategoryMaster WHERE sSubCategoryName = TRIM(p_sSubCategoryName) AND nSubCategoryId <> v_nId) THEN
    SELECT 2; LEAVE proc;
  END IF;
  IF v_nId = 0 THEN
    INSERT INTO tbl_WASubCategoryMaster (sSubCategoryName) VALUES (TRIM(p_sSubCategoryName));
    SELECT 1; LEAVE proc;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM tbl_WASubCategoryMaster WHERE nSubCategoryId = v_nId) THEN
    SELECT 3; LEAVE proc;
  END IF;
  UPDATE tbl_WASubCategoryMaster SET sSubCategoryName = TRIM(p_sSubCategoryName) WHERE nSubCategoryId = v_nId;
  SELECT 0;
END //

-- Each subject with the number of client mails under it and how many are unread.
CREATE PROCEDURE stp_WAGetSubjectDetails()
BEGIN
  SELECT s.nSubCategoryId, s.sSubCategoryName, COUNT(m.nID) AS nTotalMails,
    IFNULL(SUM(m.nReadStatus = 0 AND m.nReplyStatus = 0), 0) AS nUnreadMails
  FROM tbl_WASubCategoryMaster s LEFT JOIN tbl_WAAdminMail m ON m.nSubCategoryId = s.nSubCategoryId AND m.sDirection = 'C'
  GROUP BY s.nSubCategoryId, s.sSubCategoryName
  ORDER BY s.sSubCategoryName;
END //

-- Client mails, newest first. Id > 0 gives that mail and marks it read. Filters ('' any): client,
-- client group, flag 'U' unread / 'R' replied / 'N' not replied, dates dd/mm/yyyy or yyyy-mm-dd
-- (inclusive), subject id. The group and member id name the admin asking.
CREATE PROCEDURE stp_WAGetAdminMailDetails(IN p_nId INT, IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(50),
  IN p_sFlag VARCHAR(5), IN p_sMemberId VARCHAR(50), IN p_sClientGroupId VARCHAR(50), IN p_sFromDate VARCHAR(20),
  IN p_sToDate VARCHAR(20), IN p_sSubCategoryId VARCHAR(20))
BEGIN
  DECLARE v_dtFrom DATE DEFAULT fn_WAToDate(p_sFromDate);
  DECLARE v_dtTo DATE DEFAULT fn_WAToDate(p_sToDate);
  SELECT m.nID, s.sSubCategoryName, m.sClientId, m.sGroupId, m.sClientName, m.dtSentDate, m.nReadStatus, m.nReplyStatus,
    m.sContent, m.sRefNo, m.nSubCategoryId, m.sAdminName
  FROM tbl_WAAdminMail m LEFT JOIN tbl_WASubCategoryMaster s ON s.nSubCategoryId = m.nSubCategoryId
  WHERE m.sDirection = 'C'
    AND (IFNULL(p_nId, 0) <= 0 OR m.nID = p_nId)
    AND (IFNULL(p_sClientId, '') = '' OR m.sClientId = p_sClientId)
    AND (IFNULL(p_sClientGroupId, '') = '' OR m.sGroupId = p_sClientGroupId)
    AND (IFNULL(p_sFlag, '') NOT IN ('U', 'R', 'N')
         OR (p_sFlag = 'U' AND m.nReadStatus = 0 AND m.nReplyStatus = 0)
         OR (p_sFlag = 'R' AND m.nReplyStatus = 1) OR (p_sFlag = 'N' AND m.nReplyStatus = 0))
    AND (v_dtFrom IS NULL OR m.dtSentDate >= v_dtFrom)
    AND (v_dtTo IS NULL OR m.dtSentDate < v_dtTo + INTERVAL 1 DAY)
    AND (IFNULL(p_sSubCategoryId, '') IN ('', '0') OR m.nSubCategoryId = p_sSubCategoryId)
  ORDER BY m.dtSentDate DESC, m.nID DESC;
  IF IFNULL(p_nId, 0) > 0 THEN
    UPDATE tbl_WAAdminMail SET nReadStatus = 1 WHERE nID = p_nId;
  END IF;
END //

-- An admin's mail to a client; with the id of a client mail it is the reply to it, which is then
-- marked read and replied. Returns the new mail's id.
CREATE PROCEDURE stp_WAInsertAdminMail(IN p_nID INT, IN p_sAdminUserId VARCHAR(50), IN p_sAdminGroupId VARCHAR(50),
  IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sClientName VARCHAR(200), IN p_sAdminName VARCHAR(200),
  IN p_sSubCategoryId VARCHAR(20), IN p_sRefNo VARCHAR(50), IN p_nReadStatus INT, IN p_nReplyStatus INT, IN p_sContent TEXT)
BEGIN
  INSERT INTO tbl_WAAdminMail (nParentId, sClientId, sGroupId, sClientName, sAdminUserId, sAdminGroupId, sAdminName,
    nSubCategoryId, sRefNo, sContent, nReadStatus, nReplyStatus, sDirection)
  VALUES (NULLIF(p_nID, 0), p_sClientId, p_sGroupId, p_sClientName, p_sAdminUserId, p_sAdminGroupId, p_sAdminName,
    CAST(NULLIF(p_sSubCategoryId, '') AS INT), p_sRefNo, p_sContent, IFNULL(p_nReadStatus, 0), IFNULL(p_nReplyStatus, 0), 'A');
  UPDATE tbl_WAAdminMail SET nReadStatus = 1, nReplyStatus = 1 WHERE nID = p_nID AND sDirection = 'C';
  SELECT LAST_INSERT_ID() AS nID;
END //

DELIMITER ;
