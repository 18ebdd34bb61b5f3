-- Message categories (top level: the products the messages belong to) and the message-config
-- parameters under them (MessageSelection).
CREATE TABLE tbl_WAMessageCategory (
  nCategoryId INT NOT NULL PRIMARY KEY,
  nParentId INT NOT NULL DEFAULT 0,
  sCategoryName VARCHAR(100) NOT NULL
);

INSERT INTO tbl_WAMessageCategory (nCategoryId, nParentId, sCategoryName) VALUES
  (1, 0, 'Web Trading'), (2, 0, 'Mobile Trading'),
  (11, 1, 'Order Alerts'), (12, 1, 'Login Alerts'), (21, 2, 'Order Alerts');

CREATE TABLE tbl_WAMessageConfig (
  sParamName VARCHAR(100) NOT NULL PRIMARY KEY,
  sParamValue VARCHAR(1000) NULL,
  nProductId INT NOT NULL,
  nCategoryId INT NOT NULL,
  sDescription VARCHAR(200) NULL
);

INSERT INTO tbl_WAMessageConfig (sParamName, sParamValue, nProductId, nCategoryId, sDescription) VALUES
  ('WEB_ORDER_CONFIRM_SMS', 'Y', 1, 11, 'Send an SMS when an order is confirmed'),
  ('WEB_ORDER_REJECT_MAIL', 'N', 1, 11, 'Mail the client when an order is rejected'),
  ('WEB_LOGIN_ALERT_MAIL', 'N', 1, 12, 'Mail the client on every login'),
  ('MOB_ORDER_CONFIRM_PUSH', 'Y', 2, 21, 'Push a notice when an order is confirmed');

DELIMITER //
CREATE PROCEDURE stp_WAGetParentMessageCategory()
BEGIN
  SELECT nCategoryId, sCategoryName FROM tbl_WAMessageCategory WHERE nParentId = 0 ORDER BY nCategoryId;
END //

CREATE PROCEDURE stp_WAGetMessageCategory(IN p_nParentId INT)
BEGIN
  SELECT nCategoryId, sCategoryName FROM tbl_WAMessageCategory WHERE nParentId = p_nParentId ORDER BY nCategoryId;
END //

CREATE PROCEDURE stp_WAGetMessageConfig(IN p_nProductId INT, IN p_nCategoryId INT)
BEGIN
  SELECT sParamName, sParamValue, sDescription FROM tbl_WAMessageConfig
  WHERE nProductId = p_nProductId AND nCategoryId = p_nCategoryId ORDER BY sParamName;
END //

-- Sets one parameter and returns its row as saved (no row when there is no such parameter).
CREATE PROCEDURE stp_WAUpdateMsgConfig(IN p_sParamName VARCHAR(100), IN p_sParamValue VARCHAR(1000))
BEGIN
  UPDATE tbl_WAMessageConfig SET sParamValue = p_sParamValue WHERE sParamName = p_sParamName;
  SELECT sParamName, sParamValue, nProductId, nCategoryId FROM tbl_WAMessageConfig WHERE sParamName = p_sParamName;
END //
DELIMITER ;
