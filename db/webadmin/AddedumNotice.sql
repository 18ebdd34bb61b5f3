-- Addendum notices shown to clients, the clients a notice is meant for, and each client's answer
-- (AddedumNotice.cs). Notice status 'A' active, 'I' inactive. Dates as dd/mm/yyyy or yyyy-mm-dd.
CREATE TABLE tbl_NoticeMaster (
  nNoticeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sNoticeTitle VARCHAR(200) NOT NULL,
  sNoticeDescription TEXT NULL,
  dtFromDate DATE NULL,
  dtToDate DATE NULL,
  sStatus VARCHAR(5) NOT NULL DEFAULT 'A',
  nActionOnReject INT NOT NULL DEFAULT 0,
  nShowCheckBox INT NOT NULL DEFAULT 0,
  sCheckBoxLabel VARCHAR(200) NULL,
  sLogOffMessage VARCHAR(500) NULL,
  nShowToAllClients INT NOT NULL DEFAULT 1,
  sEnteredBy VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The clients of a notice that is not shown to all clients.
CREATE TABLE tbl_NoticeClientMapping (
  nNoticeId INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NOT NULL,
  PRIMARY KEY (nNoticeId, sUserId, sGroupId)
);

-- A client's answer: 'A' accepted, 'R' rejected.
CREATE TABLE tbl_NoticeStatus (
  nNoticeId INT NOT NULL,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NOT NULL,
  sAction VARCHAR(5) NOT NULL,
  dtActionOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (nNoticeId, sUserId, sGroupId)
);

DELIMITER //

-- Modes 'A' add and 'E' edit save the notice: nothing comes back on success, 'WA310' when
-- another notice has the title, 'WA4' when the notice to edit is missing. Any other mode reads
-- (GetNoticeMaster sends 8 values): notice id 0 lists all, status '' any.
CREATE PROCEDURE stp_NoticeMaster(IN p_sMode VARCHAR(5), IN p_sDescription TEXT, IN p_sTitle VARCHAR(200),
  IN p_sFromDate VARCHAR(20), IN p_sToDate VARCHAR(20), IN p_sEnteredBy VARCHAR(50), IN p_nNoticeId INT,
  IN p_sStatus VARCHAR(5), IN p_nActionOnReject INT, IN p_nShowCheckBox INT, IN p_sCheckBoxLabel VARCHAR(200),
  IN p_sLogOffMessage VARCHAR(500), IN p_nShowToAllClients INT)
proc: BEGIN
  DECLARE v_dtFrom DATE DEFAULT fn_WAToDate(p_sFromDate);
  DECLARE v_dtTo DATE DEFAULT fn_WAToDate(p_sToDate);
  IF p_sMode NOT IN ('A', 'E') THEN
    SELECT nNoticeId, sNoticeTitle, sNoticeDescription, DATE_FORMAT(dtFromDate, '%d/%m/%Y') AS sFromDate,
      DATE_FORMAT(dtToDate, '%d/%m/%Y') AS sToDate, sStatus, nActionOnReject, nShowCheckBox, sCheckBoxLabel,
      sLogOffMessage, nShowToAllClients, sEnteredBy, dtModifiedOn
    FROM tbl_NoticeMaster
    WHERE (IFNULL(p_nNoticeId, 0) = 0 OR nNoticeId = p_nNoticeId)
      AND (IFNULL(p_sStatus, '') = '' OR sStatus = p_sStatus)
    ORDER BY nNoticeId DESC;
    LEAVE proc;
  END IF;
  IF EXISTS (SELECT 1 FROM tbl_NoticeMaster WHERE sNoticeTitle = TRIM(p_sTitle)
      AND (p_sMode = 'A' OR nNoticeId <> p_nNoticeId)) THEN
    SELECT 'WA310'; LEAVE proc;
  END IF;
  IF p_sMode = 'A' THEN
    INSERT INTO tbl_NoticeMaster (sNoticeTitle, sNoticeDescription, dtFromDate, dtToDate, sStatus, nActionOnReject,
      nShowCheckBox, sCheckBoxLabel, sLogOffMessage, nShowToAllClients, sEnteredBy)
    VALUES (TRIM(p_sTitle), p_sDescription, v_dtFrom, v_dtTo, IFNULL(p_sStatus, 'A'), IFNULL(p_nActionOnReject, 0),
      IFNULL(p_nShowCheckBox, 0), p_sCheckBoxLabel, p_sLogOffMessage, IFNULL(p_nShowToAllClients, 1), p_sEnteredBy);
  ELSEIF NOT EXISTS (SELECT 1 FROM tbl_NoticeMaster WHERE nNoticeId = p_nNoticeId) THEN
    SELECT 'WA4';
  ELSE
    UPDATE tbl_NoticeMaster SET sNoticeTitle = TRIM(p_sTitle), sNoticeDescription = p_sDescription, dtFromDate = v_dtFrom,
      dtToDate = v_dtTo, sStatus = IFNULL(p_sStatus, sStatus), nActionOnReject = IFNULL(p_nActionOnReject, 0),
      nShowCheckBox = IFNULL(p_nShowCheckBox, 0), sCheckBoxLabel = p_sCheckBoxLabel, sLogOffMessage = p_sLogOffMessage,
      nShowToAllClients = IFNULL(p_nShowToAllClients, 1), sEnteredBy = p_sEnteredBy, dtModifiedOn = NOW()
    WHERE nNoticeId = p_nNoticeId;
  END IF;
END //

-- Modes 'A' accept and 'R' reject record the client's answer to the notice: nothing comes back
-- on success, 'WA4' when the notice is missing. Any other mode lists the notices the client has
-- still to answer: active, today within their dates, meant for all clients or for this one.
CREATE PROCEDURE stp_NoticeStatus(IN p_sMode VARCHAR(5), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nNoticeId INT)
proc: BEGIN
  IF p_sMode IN ('A', 'R') THEN
    IF NOT EXISTS (SELECT 1 FROM tbl_NoticeMaster WHERE nNoticeId = p_nNoticeId) THEN
      SELECT 'WA4'; LEAVE proc;
    END IF;
    INSERT INTO tbl_NoticeStatus (nNoticeId, sUserId, sGroupId, sAction) VALUES (p_nNoticeId, p_sUserId, p_sGroupId, p_sMode)
      ON DUPLICATE KEY UPDATE sAction = p_sMode, dtActionOn = NOW();
    LEAVE proc;
  END IF;
  SELECT n.nNoticeId, n.sNoticeTitle, n.sNoticeDescription, n.nActionOnReject, n.nShowCheckBox, n.sCheckBoxLabel, n.sLogOffMessage
  FROM tbl_NoticeMaster n
  WHERE n.sStatus = 'A'
    AND (n.dtFromDate IS NULL OR n.dtFromDate <= CURDATE()) AND (n.dtToDate IS NULL OR n.dtToDate >= CURDATE())
    AND (n.nShowToAllClients = 1 OR EXISTS (SELECT 1 FROM tbl_NoticeClientMapping m
         WHERE m.nNoticeId = n.nNoticeId AND m.sUserId = p_sUserId AND m.sGroupId = p_sGroupId))
    AND NOT EXISTS (SELECT 1 FROM tbl_NoticeStatus s
         WHERE s.nNoticeId = n.nNoticeId AND s.sUserId = p_sUserId AND s.sGroupId = p_sGroupId)
  ORDER BY n.nNoticeId;
END //

-- The notices the client has accepted.
CREATE PROCEDURE stp_GetAccepetdNoticeStatus(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT s.nNoticeId, n.sNoticeTitle, s.dtActionOn
  FROM tbl_NoticeStatus s JOIN tbl_NoticeMaster n ON n.nNoticeId = s.nNoticeId
  WHERE s.sUserId = p_sUserId AND s.sGroupId = p_sGroupId AND s.sAction = 'A'
  ORDER BY s.nNoticeId;
END //

-- Every answer the client has given.
CREATE PROCEDURE stp_GetNoticeAcceptanceDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT s.nNoticeId, n.sNoticeTitle, n.sNoticeDescription, s.sAction,
    IF(s.sAction = 'A', 'Accepted', 'Rejected') AS sActionText, s.dtActionOn
  FROM tbl_NoticeStatus s JOIN tbl_NoticeMaster n ON n.nNoticeId = s.nNoticeId
  WHERE s.sUserId = p_sUserId AND s.sGroupId = p_sGroupId
  ORDER BY s.dtActionOn DESC;
END //

-- Report of the answers to a notice (0 all notices). Status -1 any, 1 accepted, 0 rejected.
-- Type 2 lists the mapped clients who have not answered instead. A non-admin sees its own group
-- only; an admin sees the selected group ('' all). Answers are not kept per product, so the
-- product is not a filter.
CREATE PROCEDURE stp_GetIndividualNoticeDetails(IN p_nNoticeId INT, IN p_nStatus INT, IN p_nProduct INT,
  IN p_sFromDate VARCHAR(20), IN p_sToDate VARCHAR(20), IN p_sClientId VARCHAR(50), IN p_sGroupId VARCHAR(50),
  IN p_sSelGroupId VARCHAR(50), IN p_bAdmin TINYINT, IN p_nType INT)
BEGIN
  DECLARE v_dtFrom DATE DEFAULT fn_WAToDate(p_sFromDate);
  DECLARE v_dtTo DATE DEFAULT fn_WAToDate(p_sToDate);
  DECLARE v_sGroup VARCHAR(50) DEFAULT IF(p_bAdmin, IFNULL(p_sSelGroupId, ''), IFNULL(p_sGroupId, ''));
  IF p_nType = 2 THEN
    SELECT m.nNoticeId, n.sNoticeTitle, m.sUserId, m.sGroupId
    FROM tbl_NoticeClientMapping m JOIN tbl_NoticeMaster n ON n.nNoticeId = m.nNoticeId
    WHERE (IFNULL(p_nNoticeId, 0) = 0 OR m.nNoticeId = p_nNoticeId)
      AND (IFNULL(p_sClientId, '') = '' OR m.sUserId = p_sClientId)
      AND (v_sGroup = '' OR m.sGroupId = v_sGroup)
      AND NOT EXISTS (SELECT 1 FROM tbl_NoticeStatus s WHERE s.nNoticeId = m.nNoticeId AND s.sUserId = m.sUserId AND s.sGroupId = m.sGroupId)
    ORDER BY m.nNoticeId, m.sUserId;
  ELSE
    SELECT s.nNoticeId, n.sNoticeTitle, s.sUserId, s.sGroupId, s.sAction,
      IF(s.sAction = 'A', 'Accepted', 'Rejected') AS sActionText, s.dtActionOn
    FROM tbl_NoticeStatus s JOIN tbl_NoticeMaster n ON n.nNoticeId = s.nNoticeId
    WHERE (IFNULL(p_nNoticeId, 0) = 0 OR s.nNoticeId = p_nNoticeId)
      AND (IFNULL(p_nStatus, -1) = -1 OR s.sAction = IF(p_nStatus = 1, 'A', 'R'))
      AND (v_dtFrom IS NULL OR s.dtActionOn >= v_dtFrom)
      AND (v_dtTo IS NULL OR s.dtActionOn < v_dtTo + INTERVAL 1 DAY)
      AND (IFNULL(p_sClientId, '') = '' OR s.sUserId = p_sClientId)
      AND (v_sGroup = '' OR s.sGroupId = v_sGroup)
    ORDER BY s.dtActionOn DESC;
  END IF;
END //

CREATE PROCEDURE stp_WAGetNoticeClientMapping(IN p_nNoticeId INT)
BEGIN
  SELECT nNoticeId, sUserId, sGroupId FROM tbl_NoticeClientMapping WHERE nNoticeId = p_nNoticeId ORDER BY sUserId;
END //

DELIMITER ;
