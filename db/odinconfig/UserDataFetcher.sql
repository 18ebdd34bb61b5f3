-- The connection template a dealer (user) is given: its own copy's template in tbl_UserTemplate
-- (TemplateMaster.sql), for UserDataFetcher.UserTemplateDetails when the cache service has none.
DELIMITER //

CREATE PROCEDURE stp_WAGetTemplateIdByDealerId(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT sTemplateId FROM tbl_UserTemplate WHERE sUserId = p_sUserId AND IFNULL(sTemplateId, '') <> '';
END //

DELIMITER ;
