-- Requests to the cache service that failed, written by RestClientHelper when the caller asks
-- for it (so they can be sent again).
CREATE TABLE tbl_WAFailedCacheRequest (
  nId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sMethod VARCHAR(10) NOT NULL,
  sUrl VARCHAR(1000) NOT NULL,
  sRequestBody LONGTEXT NULL,
  sError TEXT NULL,
  dtFailedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //
CREATE PROCEDURE stp_WAInsertFailedCacheRequest(IN p_sMethod VARCHAR(10), IN p_sUrl VARCHAR(1000), IN p_sRequestBody LONGTEXT, IN p_sError TEXT)
BEGIN
  INSERT INTO tbl_WAFailedCacheRequest (sMethod, sUrl, sRequestBody, sError) VALUES (p_sMethod, p_sUrl, p_sRequestBody, p_sError);
END //
DELIMITER ;
