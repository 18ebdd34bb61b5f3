-- Stand-in for a trading-system manager's own database (odin), which a manager's settings row in
-- webadmin points at: the manager's version and the chart periodicities it serves
-- (PeriodicityPreference.cs).
-- The manager's own login, odinmgr, with an empty password: the password PeriodicityPreference
-- decrypts from the settings row is always "" (its all-zero DES key is refused as weak).
CREATE USER IF NOT EXISTS 'odinmgr'@'localhost';
CREATE USER IF NOT EXISTS 'odinmgr'@'127.0.0.1';
GRANT SELECT, EXECUTE ON odin.* TO 'odinmgr'@'localhost';
GRANT SELECT, EXECUTE ON odin.* TO 'odinmgr'@'127.0.0.1';
CREATE TABLE tbl_ManagerVersion (
  sManagerVersion VARCHAR(20) NOT NULL
);

INSERT INTO tbl_ManagerVersion (sManagerVersion) VALUES ('10.0.0.7');

-- A periodicity: its name, bar length (nInterval units of cUnit: M minute, H hour, D day,
-- W week, N month) and id; only those with cActive 'Y' are served.
CREATE TABLE tbl_DynamicPeriodicity (
  nPeriodicityId INT NOT NULL PRIMARY KEY,
  sPeriodicityName VARCHAR(50) NOT NULL,
  nInterval INT NOT NULL,
  cUnit CHAR(1) NOT NULL,
  cActive CHAR(1) NOT NULL DEFAULT 'Y'
);

INSERT INTO tbl_DynamicPeriodicity (nPeriodicityId, sPeriodicityName, nInterval, cUnit, cActive) VALUES
  (1, '1 Minute', 1, 'M', 'Y'), (2, '5 Minutes', 5, 'M', 'Y'), (3, '15 Minutes', 15, 'M', 'Y'), (4, '30 Minutes', 30, 'M', 'Y'),
  (5, '1 Hour', 1, 'H', 'Y'), (6, 'Daily', 1, 'D', 'Y'), (7, 'Weekly', 1, 'W', 'Y'), (8, 'Monthly', 1, 'N', 'Y'),
  (9, '2 Minutes', 2, 'M', 'N');

DELIMITER //
CREATE PROCEDURE stp_GetUserManagerVersion()
BEGIN
  SELECT sManagerVersion FROM tbl_ManagerVersion LIMIT 1;
END //

-- Column 0 is the name and column 3 the id, as the caller reads them.
CREATE PROCEDURE stp_GetDynamicPeriodicities()
BEGIN
  SELECT sPeriodicityName, nInterval, cUnit, nPeriodicityId FROM tbl_DynamicPeriodicity WHERE cActive = 'Y' ORDER BY nPeriodicityId;
END //
DELIMITER ;
