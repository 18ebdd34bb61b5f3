using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Text;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Shared helpers: field checks, password protection, compression, CSV and mail.
    /// </summary>
    public static class GenericMethods
    {
        /// <summary>
        /// Encrypts a password for storage: AES-256 (CBC) under the SHA-256 of the
        /// PASSWORD_ENCRYPTION_KEY setting, a fresh IV in front, as Base64. Null or empty stays as it is.
        /// </summary>
        public static string EncryptPassword(string strPassword)
        {
            if (string.IsNullOrEmpty(strPassword))
                return strPassword;
            using (Aes objAes = CreatePasswordAes())
            {
                objAes.GenerateIV();
                using (MemoryStream objStream = new MemoryStream())
                {
                    objStream.Write(objAes.IV, 0, objAes.IV.Length);
                    using (CryptoStream objCrypto = new CryptoStream(objStream, objAes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] arrPlain = Encoding.UTF8.GetBytes(strPassword);
                        objCrypto.Write(arrPlain, 0, arrPlain.Length);
                    }
                    return Convert.ToBase64String(objStream.ToArray());
                }
            }
        }

        /// <summary>
        /// Reverses EncryptPassword with the same PASSWORD_ENCRYPTION_KEY setting.
        /// </summary>
        public static string DecryptPassword(string strEncryptedPassword)
        {
            if (string.IsNullOrEmpty(strEncryptedPassword))
                return strEncryptedPassword;
            byte[] arrData = Convert.FromBase64String(strEncryptedPassword);
            using (Aes objAes = CreatePasswordAes())
            {
                byte[] arrIV = new byte[objAes.BlockSize / 8];
                Array.Copy(arrData, arrIV, arrIV.Length);
                objAes.IV = arrIV;
                using (ICryptoTransform objDecryptor = objAes.CreateDecryptor())
                {
                    byte[] arrPlain = objDecryptor.TransformFinalBlock(arrData, arrIV.Length, arrData.Length - arrIV.Length);
                    return Encoding.UTF8.GetString(arrPlain);
                }
            }
        }

        private static Aes CreatePasswordAes()
        {
            string strKey = GenericConfigManager.PASSWORD_ENCRYPTION_KEY;
            if (string.IsNullOrEmpty(strKey))
                throw new InvalidOperationException("The PASSWORD_ENCRYPTION_KEY setting is missing.");
            Aes objAes = Aes.Create();
            using (SHA256 objSha = SHA256.Create())
                objAes.Key = objSha.ComputeHash(Encoding.UTF8.GetBytes(strKey));
            objAes.Mode = CipherMode.CBC;
            objAes.Padding = PaddingMode.PKCS7;
            return objAes;
        }

        /// <summary>
        /// Splits one CSV line on commas outside double quotes. A quoted field loses its quotes and
        /// a doubled quote inside it stands for one quote.
        /// </summary>
        public static string[] SplitCsv(string strLine)
        {
            List<string> lstFields = new List<string>();
            StringBuilder sbField = new StringBuilder();
            bool bInQuotes = false;
            for (int i = 0; i < strLine.Length; i++)
            {
                char c = strLine[i];
                if (c == '"')
                {
                    if (bInQuotes && i + 1 < strLine.Length && strLine[i + 1] == '"')
                    {
                        sbField.Append('"');
                        i++;
                    }
                    else
                    {
                        bInQuotes = !bInQuotes;
                    }
                }
                else if (c == ',' && !bInQuotes)
                {
                    lstFields.Add(sbField.ToString());
                    sbField.Clear();
                }
                else
                {
                    sbField.Append(c);
                }
            }
            lstFields.Add(sbField.ToString());
            return lstFields.ToArray();
        }

        /// <summary>
        /// A value as one CSV field: null and DBNull give "", a value holding a comma, a quote or
        /// a line break is quoted with its quotes doubled.
        /// </summary>
        public static string GetWriteableValue(object objValue)
        {
            if (objValue == null || objValue == DBNull.Value)
                return string.Empty;
            string strValue = Convert.ToString(objValue);
            if (strValue.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                return "\"" + strValue.Replace("\"", "\"\"") + "\"";
            return strValue;
        }

        /// <summary>
        /// The scheduler's result mail: the template file with #JobName#, #JobDate#, #JobTime#,
        /// #TotalRecords#, #SuccessRecords#, #FailedRecords# and #UploadName# filled in. A relative
        /// path is taken from the program's folder. An unreadable template is logged and gives an
        /// empty body.
        /// </summary>
        public static StringBuilder MailBody(string strTemplatePath, string strJobName, string strJobDate, string strJobTime,
                                             int nTotalRecords, int nSuccessRecords, int nFailedRecords, string strUploadName)
        {
            StringBuilder sbBody = new StringBuilder();
            try
            {
                sbBody.Append(File.ReadAllText(GetProgramPath(strTemplatePath)));
                sbBody.Replace("#JobName#", strJobName).Replace("#JobDate#", strJobDate).Replace("#JobTime#", strJobTime)
                      .Replace("#TotalRecords#", nTotalRecords.ToString()).Replace("#SuccessRecords#", nSuccessRecords.ToString())
                      .Replace("#FailedRecords#", nFailedRecords.ToString()).Replace("#UploadName#", strUploadName);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("GenericMethods.cs", "MailBody", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return sbBody;
        }

        /// <summary>
        /// Sends one mail through the SMTP server the SMTP_* settings name. The files in
        /// lstAttachments that exist are attached; an HTML body gets the logo file (if it exists)
        /// inline under strImageContentId, which replaces #ImageContentId# in the body
        /// (&lt;img src="cid:#ImageContentId#"&gt;). Gives false, after logging, when the mail could
        /// not be sent.
        /// </summary>
        public static bool SendMailToUser(string strFrom, List<string> lstTo, List<string> lstCc, string strSubject, string strBody,
                                          List<string> lstAttachments, bool bIsHtml, string strFromDisplayName, string strLogoPath, string strImageContentId)
        {
            try
            {
                using (MailMessage objMail = new MailMessage())
                using (SmtpClient objSmtp = new SmtpClient(GenericConfigManager.SMTP_SERVER_IPADDR, GenericConfigManager.SMTP_SERVER_PORT))
                {
                    objMail.From = string.IsNullOrEmpty(strFromDisplayName) ? new MailAddress(strFrom) : new MailAddress(strFrom, strFromDisplayName);
                    foreach (string strTo in lstTo ?? new List<string>()) objMail.To.Add(strTo);
                    foreach (string strCc in lstCc ?? new List<string>()) objMail.CC.Add(strCc);
                    objMail.Subject = strSubject;
                    strBody = (strBody ?? string.Empty).Replace("#ImageContentId#", strImageContentId ?? string.Empty);
                    objMail.Body = strBody;
                    objMail.IsBodyHtml = bIsHtml;

                    string strLogo = string.IsNullOrEmpty(strLogoPath) ? string.Empty : GetProgramPath(strLogoPath);
                    if (bIsHtml && strLogo != string.Empty && File.Exists(strLogo) && !string.IsNullOrEmpty(strImageContentId))
                    {
                        AlternateView objView = AlternateView.CreateAlternateViewFromString(strBody, null, MediaTypeNames.Text.Html);
                        LinkedResource objLogo = new LinkedResource(strLogo, "image/" + Path.GetExtension(strLogo).TrimStart('.').ToLowerInvariant());
                        objLogo.ContentId = strImageContentId;
                        objView.LinkedResources.Add(objLogo);
                        objMail.AlternateViews.Add(objView);
                    }
                    foreach (string strFile in lstAttachments ?? new List<string>())
                        if (File.Exists(strFile)) objMail.Attachments.Add(new Attachment(strFile));

                    if (GenericConfigManager.SMTP_DELIVERY_IIS_STATUS == "Y")
                        objSmtp.DeliveryMethod = SmtpDeliveryMethod.PickupDirectoryFromIis;
                    objSmtp.EnableSsl = GenericConfigManager.SMTP_SSL_FLAG == "Y";
                    if (!string.IsNullOrEmpty(GenericConfigManager.SMTP_SERVER_USENAME))
                        objSmtp.Credentials = new NetworkCredential(GenericConfigManager.SMTP_SERVER_USENAME, GenericConfigManager.SMTP_SERVER_PASSWORD);
                    objSmtp.Send(objMail);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("GenericMethods.cs", "SendMailToUser", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return false;
            }
        }

        private static string GetProgramPath(string strPath)
        {
            return Path.IsPathRooted(strPath) ? strPath : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strPath);
        }

        /// <summary>
        /// Compresses text the way the admin database and the cache service keep contact data:
        /// the UTF-8 bytes in GZip form. Null compresses as empty text.
        /// </summary>
        public static byte[] Compress(string strData)
        {
            byte[] arrPlain = Encoding.UTF8.GetBytes(strData ?? string.Empty);
            using (MemoryStream objStream = new MemoryStream())
            {
                using (GZipStream objZip = new GZipStream(objStream, CompressionMode.Compress))
                    objZip.Write(arrPlain, 0, arrPlain.Length);
                return objStream.ToArray();
            }
        }

        /// <summary>
        /// Turns contact data in the front office's compressed form (FTCrypto.UnCompressDataXceedZip)
        /// into the admin's (Compress).
        /// </summary>
        public static byte[] ConvertDataFormat(byte[] arrData)
        {
            return Compress(FT.Crypto.FTCrypto.UnCompressDataXceedZip(arrData));
        }

        /// <summary>
        /// Encrypts a front-office password the way the admin keeps it: TripleDES (ECB, PKCS7) under
        /// the MD5 of the PASSWORD_ENCRYPTION_KEY setting, as Base64.
        /// </summary>
        public static string EncryptPasswordToTDES(string strPassword)
        {
            using (TripleDES objTDES = TripleDES.Create())
            using (MD5 objMD5 = MD5.Create())
            {
                string strKey = GenericConfigManager.PASSWORD_ENCRYPTION_KEY;
                if (string.IsNullOrEmpty(strKey))
                    throw new InvalidOperationException("The PASSWORD_ENCRYPTION_KEY setting is missing.");
                objTDES.Key = objMD5.ComputeHash(Encoding.UTF8.GetBytes(strKey));
                objTDES.Mode = CipherMode.ECB;
                objTDES.Padding = PaddingMode.PKCS7;
                byte[] arrPlain = Encoding.UTF8.GetBytes(strPassword ?? string.Empty);
                using (ICryptoTransform objEncryptor = objTDES.CreateEncryptor())
                    return Convert.ToBase64String(objEncryptor.TransformFinalBlock(arrPlain, 0, arrPlain.Length));
            }
        }

        /// <summary>
        /// A front-office password as the bytes the admin database keeps (EncryptPasswordToTDES).
        /// </summary>
        public static byte[] ConvertODINPwdToBytes(string strPassword)
        {
            return Convert.FromBase64String(EncryptPasswordToTDES(strPassword));
        }

        /// <summary>
        /// True when the text is one or more digits.
        /// </summary>
        public static bool IsNumeric(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && System.Text.RegularExpressions.Regex.IsMatch(strValue, "^[0-9]+$");
        }

        /// <summary>
        /// True when the text is one or more letters and digits only.
        /// </summary>
        public static bool IsAlphaAndNumeric(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && System.Text.RegularExpressions.Regex.IsMatch(strValue, "^[A-Za-z0-9]+$");
        }

        /// <summary>
        /// True for a phone number of 10 to 15 digits, optionally after a leading '+'.
        /// </summary>
        public static bool IsValidMobile(string strNumber)
        {
            return !string.IsNullOrEmpty(strNumber) && System.Text.RegularExpressions.Regex.IsMatch(strNumber, @"^\+?[0-9]{10,15}$");
        }
    }
}
