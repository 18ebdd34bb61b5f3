using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Shared helpers for dates, market segments, scrip descriptions and stored passwords.
    /// </summary>
    public static class CommonMethods
    {
        /// <summary>
        /// Decrypts a manager's stored database password: Base64, DES with an all-zero key and IV,
        /// UTF-8. A value that cannot be decrypted gives "" (the runtime refuses the all-zero key as
        /// a weak DES key, so every stored password gives "").
        /// </summary>
        public static string DecryptPassword(string strEncryptedPassword)
        {
            try
            {
                byte[] bytKey = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
                byte[] bytIV = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
                byte[] bytIn = Convert.FromBase64String(strEncryptedPassword);
                using (DESCryptoServiceProvider objDES = new DESCryptoServiceProvider())
                using (MemoryStream objStream = new MemoryStream())
                {
                    using (CryptoStream objCrypto = new CryptoStream(objStream, objDES.CreateDecryptor(bytKey, bytIV), CryptoStreamMode.Write))
                    {
                        objCrypto.Write(bytIn, 0, bytIn.Length);
                        objCrypto.FlushFinalBlock();
                    }
                    return Encoding.UTF8.GetString(objStream.ToArray());
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The OM settings row's manager database password, decrypted as DecryptPassword does (the
        /// same stored form).
        /// </summary>
        public static string Decrypting(string sDatatoDecrypt)
        {
            return DecryptPassword(sDatatoDecrypt);
        }

        /// <summary>
        /// The host's mapped segment id for each of the pages' (normal) segment ids, with the
        /// exchange and segment names (the same pairs as the trading host's segment table).
        /// </summary>
        private static readonly int[,] arrSegmentMap = { { 1, 1 }, { 2, 2 }, { 13, 4 }, { 3, 8 }, { 4, 16 }, { 5, 32 }, { 7, 64 }, { 15, 512 }, { 16, 1024 }, { 17, 2048 } };
        private static readonly string[] arrSegmentNames = { "NSE CM", "NSE FO", "NSE CDS", "BSE CM", "BSE FO", "MCX FO", "NCDEX FO", "MSE CM", "MSE FO", "MSE CDS" };

        /// <summary>
        /// An expiry held as seconds since 1 Jan 1980 as text, e.g. 0 gives "01Jan1980".
        /// </summary>
        public static string ConvertToDate(double dSeconds)
        {
            return new DateTime(1980, 1, 1).AddSeconds(dSeconds).ToString("ddMMMyyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The normal segment id of a mapped one; an id with no pair comes back as it is.
        /// </summary>
        public static int ConvertFromMappedSegmentIdToNormal(int nMappedSegmentId)
        {
            for (int i = 0; i < arrSegmentMap.GetLength(0); i++)
                if (arrSegmentMap[i, 1] == nMappedSegmentId)
                    return arrSegmentMap[i, 0];
            return nMappedSegmentId;
        }

        /// <summary>
        /// The mapped segment id of a normal one, as text; an id with no pair comes back as it is.
        /// </summary>
        public static string ConvertToMappedSegmentId(string strSegmentId)
        {
            int nSegmentId;
            if (int.TryParse(strSegmentId, out nSegmentId))
                for (int i = 0; i < arrSegmentMap.GetLength(0); i++)
                    if (arrSegmentMap[i, 0] == nSegmentId)
                        return arrSegmentMap[i, 1].ToString();
            return strSegmentId;
        }

        /// <summary>
        /// The scrip's description: symbol, series, expiry, then strike and option type for an
        /// option, e.g. "NIFTY 27MAR2025 22000 CE" or "RELIANCE EQ".
        /// </summary>
        public static string FormatScripDesc(LORVETRO.AdminBL.Scrip objScrip)
        {
            return FormatScripDesc(objScrip, objScrip.ExpiryDate);
        }

        /// <summary>
        /// The market watch form of the description: the expiry with a two-digit year, e.g.
        /// "NIFTY 27MAR25 22000 CE".
        /// </summary>
        public static string FormatScripDescForMW(LORVETRO.AdminBL.Scrip objScrip)
        {
            DateTime dtExpiry;
            string strExpiry = objScrip.ExpiryDate;
            if (DateTime.TryParseExact(strExpiry, "ddMMMyyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtExpiry))
                strExpiry = dtExpiry.ToString("ddMMMyy", System.Globalization.CultureInfo.InvariantCulture).ToUpper();
            return FormatScripDesc(objScrip, strExpiry);
        }

        private static string FormatScripDesc(LORVETRO.AdminBL.Scrip objScrip, string strExpiry)
        {
            System.Collections.Generic.List<string> lstParts = new System.Collections.Generic.List<string> { objScrip.Symbol, objScrip.Series, strExpiry };
            if (!string.IsNullOrEmpty(objScrip.OptionType))
            {
                lstParts.Add(objScrip.StrikePrice);
                lstParts.Add(objScrip.OptionType);
            }
            return string.Join(" ", lstParts.FindAll(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// The exchange of a normal segment id ("NSE"), or with the segment ("NSE FO") when
        /// bWithSegment is set; empty for an unknown id.
        /// </summary>
        public static string GetExchangeName(int nSegmentId, bool bWithSegment)
        {
            for (int i = 0; i < arrSegmentMap.GetLength(0); i++)
                if (arrSegmentMap[i, 0] == nSegmentId)
                    return bWithSegment ? arrSegmentNames[i] : arrSegmentNames[i].Split(' ')[0];
            return string.Empty;
        }
    }
}
