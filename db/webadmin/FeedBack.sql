-- Customer feedback sent from the front ends, with an optional screenshot (FeedBack.cs reads it).
-- Type 1 feedback, 2 complaint, 3 suggestion. Email status 'Y' answered by mail, 'N' not yet.
CREATE TABLE tbl_WAFeedBackCategory (
  nCategoryId INT NOT NULL PRIMARY KEY,
  sCategoryName VARCHAR(100) NOT NULL
);
INSERT INTO tbl_WAFeedBackCategory VALUES (1, 'Trading'), (2, 'Funds'), (3, 'Reports'), (4, 'Other');

CREATE TABLE tbl_WAFeedBack (
  sReferenceId VARCHAR(50) NOT NULL PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NULL,
  sFirstName VARCHAR(100) NULL,
  sLastName VARCHAR(100) NULL,
  nCategoryId INT NOT NULL,
  nType INT NOT NULL DEFAULT 1,
  sFeedBack TEXT NULL,
  sEmailId VARCHAR(200) NULL,
  sEmailStatus VARCHAR(5) NOT NULL DEFAULT 'N',
  sImageName VARCHAR(200) NULL,
  bImage LONGBLOB NULL,
  dtCreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Filters: '' (or NULL, type 0) means any; names match from the start; category is the id;
-- dates dd/mm/yyyy or yyyy-mm-dd, inclusive. The login user and group name the admin asking.
CREATE PROCEDURE stp_WAGetFeedbackData(IN p_sLoginUserId VARCHAR(50), IN p_sLoginGroupId VARCHAR(50),
  IN p_sReferenceId VARCHAR(50), IN p_sFirstName VARCHAR(100), IN p_sLastName VARCHAR(100), IN p_sCategory VARCHAR(20),
  IN p_sGroupId VARCHAR(50), IN p_sUserId VARCHAR(50), IN p_sEmailStatus VARCHAR(5), IN p_sFromDate VARCHAR(20),
  IN p_sToDate VARCHAR(20), IN p_nType INT)
BEGIN
  DECLARE v_dtFrom DATE DEFAULT fn_WAToDate(p_sFromDate);
  DECLARE v_dtTo DATE DEFAULT fn_WAToDate(p_sToDate);
  SELECT f.sReferenceId, f.sUserId, f.sGroupId, f.sFirstName, f.sLastName, f.nCategoryId, c.sCategoryName, f.nType,
    f.sFeedBack, f.sEmailId, f.sEmailStatus, f.sImageName, (f.bImage IS NOT NULL) AS bHasImage, f.dtCreatedOn
  FROM tbl_WAFeedBack f LEFT JOIN tbl_WAFeedBackCategory c ON c.nCategoryId = f.nCategoryId
  WHERE (IFNULL(p_sReferenceId, '') = '' OR f.sReferenceId = p_sReferenceId)
    AND (IFNULL(p_sFirstName, '') = '' OR f.sFirstName LIKE CONCAT(p_sFirstName, '%'))
    AND (IFNULL(p_sLastName, '') = '' OR f.sLastName LIKE CONCAT(p_sLastName, '%'))
    AND (IFNULL(p_sCategory, '') IN ('', '0') OR f.nCategoryId = p_sCategory)
    AND (IFNULL(p_sGroupId, '') = '' OR f.sGroupId = p_sGroupId)
    AND (IFNULL(p_sUserId, '') = '' OR f.sUserId = p_sUserId)
    AND (IFNULL(p_sEmailStatus, '') = '' OR f.sEmailStatus = p_sEmailStatus)
    AND (v_dtFrom IS NULL OR f.dtCreatedOn >= v_dtFrom)
    AND (v_dtTo IS NULL OR f.dtCreatedOn < v_dtTo + INTERVAL 1 DAY)
    AND (IFNULL(p_nType, 0) = 0 OR f.nType = p_nType)
  ORDER BY f.dtCreatedOn DESC, f.sReferenceId;
END //

CREATE PROCEDURE stp_WAGetFeedBackCategories()
BEGIN
  SELECT nCategoryId, sCategoryName FROM tbl_WAFeedBackCategory ORDER BY nCategoryId;
END //

CREATE PROCEDURE stp_WAGetFeedBackImage(IN p_sReferenceId VARCHAR(50))
BEGIN
  SELECT sReferenceId, sImageName, bImage FROM tbl_WAFeedBack WHERE sReferenceId = p_sReferenceId AND bImage IS NOT NULL;
END //

DELIMITER ;
