-- Stand-in for the trading host's OC profile database: the special pre-open session (SPOS) flags
-- of its scrips, read by Scrip.GetMCXSXSPOSStatus and GetMSXSPOS_PREOPENStatus (mapped segment ids).
CREATE TABLE tbl_OCScripSPOS (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nTokenSPOS TINYINT NOT NULL DEFAULT 0,
  nSPOSFlag INT NOT NULL DEFAULT 0,
  nPOSFlag INT NOT NULL DEFAULT 0,
  PRIMARY KEY (nMarketSegmentId, nToken)
);

DELIMITER //

-- Without a mode: 3 when the POS and SPOS flags are both 12, 2 when the SPOS flag is 12, 1 when
-- the token's SPOS is switched on, else 0. Mode 1: the SPOS flag itself.
CREATE PROCEDURE stp_GetMCXSXSPOSStatus(IN p_nMarketSegmentId INT, IN p_nToken INT, IN p_nMode INT)
BEGIN
  DECLARE v_nStatus INT DEFAULT 0;
  IF IFNULL(p_nMode, 0) = 1 THEN
    SELECT nSPOSFlag INTO v_nStatus FROM tbl_OCScripSPOS WHERE nMarketSegmentId = p_nMarketSegmentId AND nToken = p_nToken;
  ELSE
    SELECT CASE WHEN nPOSFlag = 12 AND nSPOSFlag = 12 THEN 3 WHEN nSPOSFlag = 12 THEN 2 WHEN nTokenSPOS = 1 THEN 1 ELSE 0 END
    INTO v_nStatus FROM tbl_OCScripSPOS WHERE nMarketSegmentId = p_nMarketSegmentId AND nToken = p_nToken;
  END IF;
  SELECT v_nStatus AS nStatus;
END //

DELIMITER ;
