-- Each user's sign-in (SSO) identity: the application and instance the SSO server knows the user
-- under, and whether the user signs in through SSO (LORVETRO.UserBL.Redis.SSOUser reads it).
CREATE TABLE tbl_WAUserSSODetails (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sGroupId VARCHAR(50) NULL,
  sAppId VARCHAR(100) NULL,
  sInstanceId VARCHAR(100) NULL,
  cSSOEnabled CHAR(1) NOT NULL DEFAULT 'N'
);

DELIMITER //
CREATE PROCEDURE stp_WAGetUserSSODetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT sUserId, sGroupId, sAppId, sInstanceId, cSSOEnabled FROM tbl_WAUserSSODetails
  WHERE sUserId = p_sUserId AND (IFNULL(p_sGroupId, '') = '' OR sGroupId = p_sGroupId);
END //
DELIMITER ;
