-- Single sign-on links to partner sites, with the encodings and menu types they may use
-- (AdminBL.SSOLinks).
CREATE TABLE tbl_WASSOEncodeTypes (
  sEncodeType VARCHAR(20) NOT NULL PRIMARY KEY
);

CREATE TABLE tbl_WASSOMenuTypes (
  sMenuType VARCHAR(20) NOT NULL PRIMARY KEY
);

INSERT INTO tbl_WASSOEncodeTypes VALUES ('NONE'), ('BASE64'), ('AES');
INSERT INTO tbl_WASSOMenuTypes VALUES ('WEB'), ('MOBILE');

CREATE TABLE tbl_WASSODetails (
  nSSOId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sSSOName VARCHAR(100) NOT NULL UNIQUE,
  sSSOUrl VARCHAR(500) NOT NULL,
  sEncodeType VARCHAR(20) NOT NULL,
  sMenuType VARCHAR(20) NOT NULL,
  cStatus CHAR(1) NOT NULL DEFAULT 'A',
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW()
);

DELIMITER //
CREATE PROCEDURE stp_GetSSODetails()
BEGIN
  SELECT nSSOId, sSSOName, sSSOUrl, sEncodeType, sMenuType, cStatus FROM tbl_WASSODetails ORDER BY nSSOId;
END //

CREATE PROCEDURE stp_GetSSOEncodesAndMenuTypes()
BEGIN
  SELECT sEncodeType FROM tbl_WASSOEncodeTypes ORDER BY sEncodeType;
  SELECT sMenuType FROM tbl_WASSOMenuTypes ORDER BY sMenuType;
END //

-- p_sParams is "id|name|url|encode type|menu type|status"; id 0 adds a link, another id updates
-- it. Returns 1 saved; 0 when the name belongs to another link, the id, encode type or menu type
-- is unknown, or a field is missing.
CREATE PROCEDURE stp_InsertUpdateSSODetails(IN p_sParams VARCHAR(2000))
BEGIN
  DECLARE v_nResult INT DEFAULT 0;
  DECLARE v_nId INT DEFAULT CAST(SUBSTRING_INDEX(p_sParams, '|', 1) AS INT);
  DECLARE v_sName VARCHAR(100) DEFAULT SUBSTRING_INDEX(SUBSTRING_INDEX(p_sParams, '|', 2), '|', -1);
  DECLARE v_sUrl VARCHAR(500) DEFAULT SUBSTRING_INDEX(SUBSTRING_INDEX(p_sParams, '|', 3), '|', -1);
  DECLARE v_sEncode VARCHAR(20) DEFAULT SUBSTRING_INDEX(SUBSTRING_INDEX(p_sParams, '|', 4), '|', -1);
  DECLARE v_sMenuType VARCHAR(20) DEFAULT SUBSTRING_INDEX(SUBSTRING_INDEX(p_sParams, '|', 5), '|', -1);
  DECLARE v_cStatus VARCHAR(5) DEFAULT SUBSTRING_INDEX(SUBSTRING_INDEX(p_sParams, '|', 6), '|', -1);
  IF LENGTH(p_sParams) - LENGTH(REPLACE(p_sParams, '|', '')) = 5 AND v_sName <> '' AND v_sUrl <> ''
     AND EXISTS (SELECT 1 FROM tbl_WASSOEncodeTypes WHERE sEncodeType = v_sEncode)
     AND EXISTS (SELECT 1 FROM tbl_WASSOMenuTypes WHERE sMenuType = v_sMenuType)
     AND NOT EXISTS (SELECT 1 FROM tbl_WASSODetails WHERE sSSOName = v_sName AND nSSOId <> v_nId) THEN
    IF v_nId = 0 THEN
      INSERT INTO tbl_WASSODetails (sSSOName, sSSOUrl, sEncodeType, sMenuType, cStatus) VALUES (v_sName, v_sUrl, v_sEncode, v_sMenuType, v_cStatus);
      SET v_nResult = 1;
    ELSEIF EXISTS (SELECT 1 FROM tbl_WASSODetails WHERE nSSOId = v_nId) THEN
      UPDATE tbl_WASSODetails SET sSSOName = v_sName, sSSOUrl = v_sUrl, sEncodeType = v_sEncode, sMenuType = v_sMenuType,
        cStatus = v_cStatus, dtModifiedOn = NOW() WHERE nSSOId = v_nId;
      SET v_nResult = 1;
    END IF;
  END IF;
  SELECT v_nResult AS nResult;
END //
DELIMITER ;
