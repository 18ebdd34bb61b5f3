-- Log of the default profile scrip pushes to the OC profile databases (ScripMasterDetails.cs).
CREATE TABLE tbl_DefaultProfileScripsLog (
  nLogId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sEnteredBy VARCHAR(50) NULL,
  sTemplateId VARCHAR(50) NULL,
  sServerIp VARCHAR(100) NULL,
  sDbName VARCHAR(100) NULL,
  sStatus VARCHAR(20) NULL,
  sErrMsg VARCHAR(1000) NULL,
  dtLoggedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

CREATE PROCEDURE stp_InsertDefaultProfileScripsLog(IN p_sEnteredBy VARCHAR(50), IN p_sTemplateId VARCHAR(50), IN p_sServerIp VARCHAR(100),
  IN p_sDbName VARCHAR(100), IN p_sStatus VARCHAR(20), IN p_sErrMsg VARCHAR(1000))
BEGIN
  INSERT INTO tbl_DefaultProfileScripsLog (sEnteredBy, sTemplateId, sServerIp, sDbName, sStatus, sErrMsg)
  VALUES (p_sEnteredBy, p_sTemplateId, p_sServerIp, p_sDbName, p_sStatus, p_sErrMsg);
END //

DELIMITER ;
