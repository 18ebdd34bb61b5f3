-- Promotional offers shown in the mobile app (AdminBL.AppsOffers).
CREATE TABLE tbl_RALLETIXOffers (
  nOfferId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sOfferName VARCHAR(200) NOT NULL,
  sImgSrc VARCHAR(500) NULL,
  sImgLink VARCHAR(500) NULL,
  nDispPref INT NOT NULL DEFAULT 0,
  nStatus INT NOT NULL DEFAULT 1,
  dtModifiedOn DATETIME NOT NULL DEFAULT NOW()
);

DELIMITER //
-- Adds an offer and returns its id.
CREATE PROCEDURE stp_RALLETIXAddNewOffer(IN p_sOfferName VARCHAR(200), IN p_sImgSrc VARCHAR(500), IN p_sImgLink VARCHAR(500),
  IN p_nDispPref INT, IN p_nStatus INT)
BEGIN
  INSERT INTO tbl_RALLETIXOffers (sOfferName, sImgSrc, sImgLink, nDispPref, nStatus)
  VALUES (p_sOfferName, p_sImgSrc, p_sImgLink, IFNULL(p_nDispPref, 0), IFNULL(p_nStatus, 1));
  SELECT CAST(LAST_INSERT_ID() AS INT) AS nOfferId;
END //

CREATE PROCEDURE stp_RALLETIXGetOfferDetails()
BEGIN
  SELECT nOfferId, sOfferName, sImgSrc, sImgLink, nDispPref, nStatus FROM tbl_RALLETIXOffers ORDER BY nDispPref, nOfferId;
END //

-- Updates the offers listed in the XML: p_sNodePath is the path of the offer elements, e.g.
-- Offers/Offer for <Offers><Offer nOfferId=".." sOfferName=".." sImgSrc=".." sImgLink=".." nDispPref=".." nStatus=".."/></Offers>.
-- An attribute left out keeps its value. Returns the number of offers updated.
CREATE PROCEDURE stp_RALLETIXSaveOfferDetails(IN p_sNodePath VARCHAR(200), IN p_sXml MEDIUMTEXT)
BEGIN
  DECLARE v_nCount INT DEFAULT IFNULL(ExtractValue(p_sXml, CONCAT('count(/', p_sNodePath, ')')), 0);
  DECLARE v_nIndex INT DEFAULT 1;
  DECLARE v_nUpdated INT DEFAULT 0;
  DECLARE v_sNode VARCHAR(300);
  WHILE v_nIndex <= v_nCount DO
    SET v_sNode = CONCAT('/', p_sNodePath, '[', v_nIndex, ']/@');
    UPDATE tbl_RALLETIXOffers
    SET sOfferName = IFNULL(NULLIF(fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT(v_sNode, 'sOfferName'))), ''), sOfferName),
        sImgSrc = IFNULL(NULLIF(fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT(v_sNode, 'sImgSrc'))), ''), sImgSrc),
        sImgLink = IFNULL(NULLIF(fn_WAXmlDecode(ExtractValue(p_sXml, CONCAT(v_sNode, 'sImgLink'))), ''), sImgLink),
        nDispPref = IFNULL(NULLIF(ExtractValue(p_sXml, CONCAT(v_sNode, 'nDispPref')), ''), nDispPref),
        nStatus = IFNULL(NULLIF(ExtractValue(p_sXml, CONCAT(v_sNode, 'nStatus')), ''), nStatus),
        dtModifiedOn = NOW()
    WHERE nOfferId = ExtractValue(p_sXml, CONCAT(v_sNode, 'nOfferId'));
    SET v_nUpdated = v_nUpdated + ROW_COUNT();
    SET v_nIndex = v_nIndex + 1;
  END WHILE;
  SELECT v_nUpdated AS nUpdated;
END //

-- Deletes an offer; returns the number of offers deleted (0 or 1).
CREATE PROCEDURE stp_RALLETIXDeleteOffer(IN p_nOfferId INT)
BEGIN
  DECLARE v_nDeleted INT;
  DELETE FROM tbl_RALLETIXOffers WHERE nOfferId = p_nOfferId;
  SET v_nDeleted = ROW_COUNT();
  SELECT v_nDeleted AS nDeleted;
END //
DELIMITER ;
