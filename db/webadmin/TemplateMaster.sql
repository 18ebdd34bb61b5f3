-- What the connection-template page reads from the admin database (TemplateMaster.cs): the news
-- categories mapped to a group, and the master of the additional settings a template carries in
-- its JSONData (key, label, default).
CREATE TABLE tbl_MUNewsCategoryGroupMapping (
  nCategoryId INT NOT NULL,
  sGroupId VARCHAR(50) NOT NULL,
  PRIMARY KEY (sGroupId, nCategoryId)
);

CREATE TABLE tbl_WASITAddnConfigMaster (
  nConfigId INT NOT NULL PRIMARY KEY,
  sConfigKey VARCHAR(100) NOT NULL UNIQUE,
  sDisplayName VARCHAR(200) NOT NULL,
  sDefaultValue VARCHAR(500) NULL
);
INSERT INTO tbl_WASITAddnConfigMaster (nConfigId, sConfigKey, sDisplayName, sDefaultValue) VALUES
  (1, 'ManagerInstanceId', 'Manager instance id', ''),
  (2, 'OMSRedisMasterEndpoint', 'OMS cache master endpoint', ''),
  (3, 'OMSRedisSlaveEndpoint', 'OMS cache replica endpoint', ''),
  (4, 'OMSRedisPassword', 'OMS cache password', ''),
  (5, 'OMSRedisDBName', 'OMS cache database', '0'),
  (6, 'OMSAdminTopic', 'OMS admin topic', ''),
  (7, 'RMSQSRedisMasterEndpoint', 'RMS cache master endpoint', ''),
  (8, 'RMSQSRedisSlaveEndpoint', 'RMS cache replica endpoint', ''),
  (9, 'RMSQSRedisPassword', 'RMS cache password', ''),
  (10, 'RMSQSRedisDBName', 'RMS cache database', '0'),
  (11, 'RMSQSTopic', 'RMS topic', ''),
  (12, 'UserSessionSyncTopic', 'User session sync topic', ''),
  (13, 'OCType', 'OC type', '');

DELIMITER //

CREATE PROCEDURE stp_MUGetNewsCatBasedOnGroupId(IN p_sGroupId VARCHAR(50))
BEGIN
  SELECT nCategoryId FROM tbl_MUNewsCategoryGroupMapping WHERE sGroupId = p_sGroupId ORDER BY nCategoryId;
END //

CREATE PROCEDURE stp_WAGetSITAddnConfigMaster()
BEGIN
  SELECT nConfigId, sConfigKey, sDisplayName, sDefaultValue FROM tbl_WASITAddnConfigMaster ORDER BY nConfigId;
END //

DELIMITER ;
