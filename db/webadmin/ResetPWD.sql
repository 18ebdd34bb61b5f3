-- Admin users with their (encrypted) passwords and roles, and the default password given on a
-- reset (ResetPWD resets passwords; AdminMenu reads the roles).
CREATE TABLE tbl_WAAdminUsers (
  sUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sGroupId VARCHAR(50) NOT NULL,
  sFName VARCHAR(100) NULL,
  sLName VARCHAR(100) NULL,
  sEmail VARCHAR(200) NULL,
  sPassword VARCHAR(500) NULL,
  nRoleId INT NOT NULL DEFAULT 1,
  cPwdReset CHAR(1) NOT NULL DEFAULT 'N',
  sLastModifiedBy VARCHAR(50) NULL,
  dtLastModifiedOn DATETIME NOT NULL DEFAULT NOW()
);

-- One row: the default password, encrypted with GenericMethods.EncryptPassword ('' for none).
CREATE TABLE tbl_WADefaultPassword (
  sPassword VARCHAR(500) NOT NULL
);

INSERT INTO tbl_WADefaultPassword (sPassword) VALUES ('');

DELIMITER //
CREATE PROCEDURE stp_GetUserDetailsforResetPwd(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sUserId, sGroupId, sFName, sLName, sEmail FROM tbl_WAAdminUsers WHERE sUserId = p_sUserId;
END //

-- Sets the new encrypted password and marks it as reset: '1' done, '0' no such user.
CREATE PROCEDURE stp_ResetPassword(IN p_sUserId VARCHAR(50), IN p_sNewPassword VARCHAR(500), IN p_sLastModifiedBy VARCHAR(50),
  IN p_sRemarks VARCHAR(200))
BEGIN
  IF EXISTS (SELECT 1 FROM tbl_WAAdminUsers WHERE sUserId = p_sUserId) THEN
    UPDATE tbl_WAAdminUsers SET sPassword = p_sNewPassword, cPwdReset = 'Y', sLastModifiedBy = p_sLastModifiedBy, dtLastModifiedOn = NOW()
    WHERE sUserId = p_sUserId;
    SELECT '1' AS sResult;
  ELSE
    SELECT '0' AS sResult;
  END IF;
END //

CREATE PROCEDURE stp_GetDefaultPassword()
BEGIN
  SELECT sPassword FROM tbl_WADefaultPassword LIMIT 1;
END //
DELIMITER ;
