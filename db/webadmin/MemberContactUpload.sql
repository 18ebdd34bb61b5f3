-- Contact numbers (relationship manager, branch, customer care, tech support) shown to a group's
-- members or to one member (MemberContactUpload.cs). An empty user id means the whole group.
CREATE TABLE tbl_WAMemberContactDetails (
  sGroupId VARCHAR(50) NOT NULL,
  sUserId VARCHAR(50) NOT NULL DEFAULT '',
  sRMNumber VARCHAR(20) NULL,
  sBranchNumber VARCHAR(20) NULL,
  sCCNumber VARCHAR(20) NULL,
  sTechSupportNumber VARCHAR(20) NULL,
  dtModifiedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sGroupId, sUserId)
);

DELIMITER //

-- Saves the rows of <MemberContactDetail><ContactDetail USERID GROUPID RMNUMBER BRANCHNUMBER
-- CCNUMBER TECHSUPPORTNUMBER ERRORFLAG ERRORMESSAGE/>...</MemberContactDetail> that carry
-- ERRORFLAG N (added or replaced) and returns every row with its status and message (entities
-- in the message decoded).
CREATE PROCEDURE stp_WAInsertMemberContactDetails(IN p_sXml LONGTEXT)
BEGIN
  DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sXml, 'count(/MemberContactDetail/ContactDetail)'), 0);
  DECLARE i INT DEFAULT 1;
  DECLARE v_sPath VARCHAR(100);
  DROP TEMPORARY TABLE IF EXISTS tmp_WAMemberContacts;
  CREATE TEMPORARY TABLE tmp_WAMemberContacts (nRow INT, sUserId VARCHAR(50), sGroupId VARCHAR(50), sRMNumber VARCHAR(50),
    sBranchNumber VARCHAR(50), sCCNumber VARCHAR(50), sTechSupportNumber VARCHAR(50), sErrorFlag VARCHAR(1), sErrorMessage VARCHAR(1000));
  WHILE i <= v_nCount DO
    SET v_sPath = CONCAT('/MemberContactDetail/ContactDetail[', i, ']/@');
    INSERT INTO tmp_WAMemberContacts VALUES (i,
      ExtractValue(p_sXml, CONCAT(v_sPath, 'USERID')), ExtractValue(p_sXml, CONCAT(v_sPath, 'GROUPID')),
      ExtractValue(p_sXml, CONCAT(v_sPath, 'RMNUMBER')), ExtractValue(p_sXml, CONCAT(v_sPath, 'BRANCHNUMBER')),
      ExtractValue(p_sXml, CONCAT(v_sPath, 'CCNUMBER')), ExtractValue(p_sXml, CONCAT(v_sPath, 'TECHSUPPORTNUMBER')),
      ExtractValue(p_sXml, CONCAT(v_sPath, 'ERRORFLAG')),
      REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(p_sXml, CONCAT(v_sPath, 'ERRORMESSAGE')),
        '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&'));
    SET i = i + 1;
  END WHILE;
  INSERT INTO tbl_WAMemberContactDetails (sGroupId, sUserId, sRMNumber, sBranchNumber, sCCNumber, sTechSupportNumber)
  SELECT sGroupId, sUserId, NULLIF(sRMNumber, ''), NULLIF(sBranchNumber, ''), NULLIF(sCCNumber, ''), NULLIF(sTechSupportNumber, '')
  FROM tmp_WAMemberContacts WHERE sErrorFlag = 'N' ORDER BY nRow
  ON DUPLICATE KEY UPDATE sRMNumber = VALUES(sRMNumber), sBranchNumber = VALUES(sBranchNumber), sCCNumber = VALUES(sCCNumber),
    sTechSupportNumber = VALUES(sTechSupportNumber), dtModifiedOn = NOW();
  SELECT sUserId, sGroupId, sRMNumber, sBranchNumber, sCCNumber, sTechSupportNumber,
    IF(sErrorFlag = 'N', 'Saved', 'Rejected') AS sStatus, sErrorMessage
  FROM tmp_WAMemberContacts ORDER BY nRow;
  DROP TEMPORARY TABLE tmp_WAMemberContacts;
END //

DELIMITER ;
