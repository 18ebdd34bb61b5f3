-- Two-factor authentication administration (SecondLevelAuthentication.cs): the token vendors and
-- the state of their authentication servers, the imported hardware/soft tokens, each user's
-- token and 2FA state, the PTN type in force, and the security questions with their settings.
CREATE TABLE tbl_WA2FAVendor (
  sVendorId VARCHAR(20) NOT NULL PRIMARY KEY,
  sVendorName VARCHAR(100) NOT NULL,
  sServerState VARCHAR(20) NOT NULL DEFAULT 'UP'
);

INSERT INTO tbl_WA2FAVendor (sVendorId, sVendorName, sServerState) VALUES
  ('HWT', 'Hardware token server', 'UP'), ('SWT', 'Soft token server', 'UP');

CREATE TABLE tbl_WA2FAToken (
  sTokenId VARCHAR(50) NOT NULL PRIMARY KEY,
  sVendorId VARCHAR(20) NOT NULL,
  sSeed VARCHAR(200) NULL,
  sTokenState VARCHAR(20) NOT NULL DEFAULT 'NEW',
  dtImportedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- A user's 2FA state: the token given, whether 2FA is on at login and at transactions, failed
-- attempts. The rows come with the users; this class updates them.
CREATE TABLE tbl_WAUserTokenDetails (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sGroupId VARCHAR(50) NOT NULL,
  sTokenId VARCHAR(50) NULL,
  sVendorId VARCHAR(20) NULL,
  sAuthStatus VARCHAR(20) NULL,
  nLoginAttempts INT NOT NULL DEFAULT 0,
  nTokenState INT NOT NULL DEFAULT 0,
  nLoginLevelStatus INT NOT NULL DEFAULT 0,
  nTxnLevelStatus INT NOT NULL DEFAULT 0,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- PTN (the second-level personal number) types; the one with cSelected 'Y' is in force.
CREATE TABLE tbl_WAPTNType (
  nPTNTypeId INT NOT NULL PRIMARY KEY,
  sPTNTypeName VARCHAR(100) NOT NULL,
  cSelected CHAR(1) NOT NULL DEFAULT 'N'
);

INSERT INTO tbl_WAPTNType (nPTNTypeId, sPTNTypeName, cSelected) VALUES
  (1, 'Numeric PTN', 'Y'), (2, 'Alphanumeric PTN', 'N'), (3, 'Token PTN', 'N');

CREATE TABLE tbl_WATwoFAQuestions (
  nQuestionId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sQuestionText VARCHAR(500) NOT NULL,
  cStatus VARCHAR(5) NOT NULL DEFAULT 'A',
  sCreatedUser VARCHAR(50) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The answers users gave (written at the users' sign-in); a question answered by anyone is in use.
CREATE TABLE tbl_WAUserTwoFAAnswers (
  sUserId VARCHAR(50) NOT NULL,
  nQuestionId INT NOT NULL,
  sAnswer VARCHAR(500) NOT NULL,
  PRIMARY KEY (sUserId, nQuestionId)
);

-- One row: how many questions a user sets, how many are asked at a challenge, the disclaimer.
CREATE TABLE tbl_WATwoFAQASettings (
  nQuestionsToSet INT NOT NULL,
  nQuestionsForChallenge INT NOT NULL,
  sDisclaimer VARCHAR(2000) NULL
);

INSERT INTO tbl_WATwoFAQASettings (nQuestionsToSet, nQuestionsForChallenge, sDisclaimer) VALUES (3, 2, '');

DELIMITER //
-- One user (p_sUserId, within p_sGroupId when given), or with p_sViewAll 'Y' every user (of the group when given).
CREATE PROCEDURE stp_GetUserTokenDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sViewAll VARCHAR(5))
BEGIN
  SELECT u.sUserId, u.sGroupId, u.sTokenId, u.sVendorId, v.sVendorName, t.sTokenState, u.sAuthStatus, u.nLoginAttempts,
    u.nTokenState, u.nLoginLevelStatus, u.nTxnLevelStatus, u.dtModifiedOn
  FROM tbl_WAUserTokenDetails u
  LEFT JOIN tbl_WA2FAVendor v ON v.sVendorId = u.sVendorId
  LEFT JOIN tbl_WA2FAToken t ON t.sTokenId = u.sTokenId
  WHERE (IFNULL(p_sGroupId, '') = '' OR u.sGroupId = p_sGroupId)
    AND (IFNULL(p_sViewAll, 'N') = 'Y' OR u.sUserId = p_sUserId)
  ORDER BY u.sUserId;
END //

CREATE PROCEDURE stp_GetVendorList()
BEGIN
  SELECT sVendorId, sVendorName, sServerState FROM tbl_WA2FAVendor ORDER BY sVendorId;
END //

CREATE PROCEDURE stp_UpdateServerState(IN p_sVendorId VARCHAR(20), IN p_sNewState VARCHAR(20))
BEGIN
  UPDATE tbl_WA2FAVendor SET sServerState = p_sNewState WHERE sVendorId = p_sVendorId;
END //

-- One user's token and 2FA state; with p_sUpdateAll 'Y' the 2FA state of every user (of the
-- group when given), each keeping its token.
CREATE PROCEDURE stp_UpdateUserTokenDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sTokenId VARCHAR(50),
  IN p_sVendorId VARCHAR(20), IN p_sAuthStatus VARCHAR(20), IN p_nLoginAttempts INT, IN p_nTokenState INT,
  IN p_nLoginLevelStatus INT, IN p_nTxnLevelStatus INT, IN p_sUpdateAll VARCHAR(5))
BEGIN
  IF IFNULL(p_sUpdateAll, 'N') = 'Y' THEN
    UPDATE tbl_WAUserTokenDetails SET sAuthStatus = p_sAuthStatus, nLoginAttempts = IFNULL(p_nLoginAttempts, 0),
      nTokenState = IFNULL(p_nTokenState, 0), nLoginLevelStatus = IFNULL(p_nLoginLevelStatus, 0),
      nTxnLevelStatus = IFNULL(p_nTxnLevelStatus, 0), dtModifiedOn = NOW()
    WHERE IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId;
  ELSE
    UPDATE tbl_WAUserTokenDetails SET sTokenId = p_sTokenId, sVendorId = p_sVendorId, sAuthStatus = p_sAuthStatus,
      nLoginAttempts = IFNULL(p_nLoginAttempts, 0), nTokenState = IFNULL(p_nTokenState, 0),
      nLoginLevelStatus = IFNULL(p_nLoginLevelStatus, 0), nTxnLevelStatus = IFNULL(p_nTxnLevelStatus, 0), dtModifiedOn = NOW()
    WHERE sUserId = p_sUserId AND (IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId);
  END IF;
END //

-- Sets a token's state and returns the token (no row for an unknown token).
CREATE PROCEDURE stp_UpdateTokenState(IN p_sTokenId VARCHAR(50), IN p_sNewState VARCHAR(20))
BEGIN
  UPDATE tbl_WA2FAToken SET sTokenState = p_sNewState WHERE sTokenId = p_sTokenId;
  SELECT sTokenId, sVendorId, sTokenState FROM tbl_WA2FAToken WHERE sTokenId = p_sTokenId;
END //

-- Imports the tokens of <Tokens><Token TokenId="" VendorId="" Seed=""/>...</Tokens>: new tokens of
-- a known vendor are added; the others are skipped. Returns the counts.
CREATE PROCEDURE stp_ImportTokenDetails(IN p_sConfigDetails LONGTEXT)
BEGIN
  DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sConfigDetails, 'count(/Tokens/Token)'), 0);
  DECLARE v_nIndex INT DEFAULT 1;
  DECLARE v_nImported INT DEFAULT 0;
  DECLARE v_sPath VARCHAR(50);
  DECLARE v_sTokenId VARCHAR(50);
  DECLARE v_sVendorId VARCHAR(20);
  WHILE v_nIndex <= v_nCount DO
    SET v_sPath = CONCAT('/Tokens/Token[', v_nIndex, ']/@');
    SET v_sTokenId = TRIM(ExtractValue(p_sConfigDetails, CONCAT(v_sPath, 'TokenId')));
    SET v_sVendorId = TRIM(ExtractValue(p_sConfigDetails, CONCAT(v_sPath, 'VendorId')));
    IF v_sTokenId <> '' AND EXISTS (SELECT 1 FROM tbl_WA2FAVendor WHERE sVendorId = v_sVendorId)
        AND NOT EXISTS (SELECT 1 FROM tbl_WA2FAToken WHERE sTokenId = v_sTokenId) THEN
      INSERT INTO tbl_WA2FAToken (sTokenId, sVendorId, sSeed) VALUES (v_sTokenId, v_sVendorId, ExtractValue(p_sConfigDetails, CONCAT(v_sPath, 'Seed')));
      SET v_nImported = v_nImported + 1;
    END IF;
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
  SELECT v_nImported AS nImported, v_nCount - v_nImported AS nSkipped;
END //

CREATE PROCEDURE stp_GetUserPTNType()
BEGIN
  SELECT nPTNTypeId, sPTNTypeName, cSelected FROM tbl_WAPTNType ORDER BY nPTNTypeId;
END //

-- Puts the given PTN type in force (an unknown id changes nothing) and returns the types.
CREATE PROCEDURE stp_UpdatePTNType(IN p_nPTNTypeId VARCHAR(10))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAPTNType WHERE nPTNTypeId = p_nPTNTypeId) THEN
    UPDATE tbl_WAPTNType SET cSelected = IF(nPTNTypeId = p_nPTNTypeId, 'Y', 'N');
  END IF;
  SELECT nPTNTypeId, sPTNTypeName, cSelected FROM tbl_WAPTNType ORDER BY nPTNTypeId;
END //

-- Saves the question settings and the questions of <TwoFAQuestions><question qId="" qText=""
-- qStatus="" createdUser=""></question>...</TwoFAQuestions>: an empty, 0 or unknown qId adds the
-- question, a known one updates it. The text comes XML-escaped (ExtractValue leaves the entities),
-- double quotes twice (&amp;quot;).
-- The settings update is the last statement, so the caller's row count is 1.
CREATE PROCEDURE stp_WASaveQADetails(IN p_nQuestionsToSet INT, IN p_nQuestionsForChallenge INT, IN p_sDisclaimer VARCHAR(2000),
  IN p_sXml LONGTEXT)
BEGIN
  DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sXml, 'count(/TwoFAQuestions/question)'), 0);
  DECLARE v_nIndex INT DEFAULT 1;
  DECLARE v_sPath VARCHAR(60);
  DECLARE v_sId VARCHAR(20);
  DECLARE v_sText VARCHAR(500);
  DECLARE v_sStatus VARCHAR(5);
  DECLARE v_sUser VARCHAR(50);
  WHILE v_nIndex <= v_nCount DO
    SET v_sPath = CONCAT('/TwoFAQuestions/question[', v_nIndex, ']/@');
    SET v_sId = TRIM(ExtractValue(p_sXml, CONCAT(v_sPath, 'qId')));
    SET v_sText = REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(p_sXml, CONCAT(v_sPath, 'qText')),
      '&lt;', '<'), '&gt;', '>'), '&amp;', '&'), '&quot;', '"');
    SET v_sStatus = ExtractValue(p_sXml, CONCAT(v_sPath, 'qStatus'));
    SET v_sUser = ExtractValue(p_sXml, CONCAT(v_sPath, 'createdUser'));
    IF v_sId REGEXP '^[0-9]+$' AND EXISTS (SELECT 1 FROM tbl_WATwoFAQuestions WHERE nQuestionId = v_sId) THEN
      UPDATE tbl_WATwoFAQuestions SET sQuestionText = v_sText, cStatus = v_sStatus, dtModifiedOn = NOW() WHERE nQuestionId = v_sId;
    ELSE
      INSERT INTO tbl_WATwoFAQuestions (sQuestionText, cStatus, sCreatedUser) VALUES (v_sText, v_sStatus, v_sUser);
    END IF;
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
  UPDATE tbl_WATwoFAQASettings SET nQuestionsToSet = p_nQuestionsToSet, nQuestionsForChallenge = p_nQuestionsForChallenge,
    sDisclaimer = p_sDisclaimer;
END //

-- Column 0 the id, 1 the text, 2 the status: the rows saveQASettings takes back.
CREATE PROCEDURE stp_WAMasterGetTwoFAQuestions()
BEGIN
  SELECT nQuestionId, sQuestionText, cStatus, sCreatedUser FROM tbl_WATwoFAQuestions ORDER BY nQuestionId;
END //

-- 1 when some user answered the question (it is in use), else 0.
CREATE PROCEDURE stp_WAMasterCheckUsedTwoFAQuestion(IN p_nQuestionId INT)
BEGIN
  SELECT IF(EXISTS (SELECT 1 FROM tbl_WAUserTwoFAAnswers WHERE nQuestionId = p_nQuestionId), 1, 0) AS nUsed;
END //

CREATE PROCEDURE stp_WASaveQASettings(IN p_nQuestionsToSet INT, IN p_nQuestionsForChallenge INT, IN p_sDisclaimer VARCHAR(2000))
BEGIN
  UPDATE tbl_WATwoFAQASettings SET nQuestionsToSet = p_nQuestionsToSet, nQuestionsForChallenge = p_nQuestionsForChallenge,
    sDisclaimer = p_sDisclaimer;
END //

CREATE PROCEDURE stp_WAGetQASettings()
BEGIN
  SELECT nQuestionsToSet, nQuestionsForChallenge, sDisclaimer FROM tbl_WATwoFAQASettings;
END //
DELIMITER ;
