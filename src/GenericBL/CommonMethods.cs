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
        /// Decrypts a trading-system manager's database password as it is stored in the OM
        /// settings row: Base64 of DES (CBC) under an all-zero key and IV, read as UTF-8. Anything
        /// that does not decrypt gives "".
        /// </summary>
        public static string Decrypting(string sDatatoDecrypt)
        {
            try
            {
                byte[] bytKey = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
                byte[] bytIV = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
                byte[] bytIn = Convert.FromBase64String(sDatatoDecrypt);
                using (DESCryptoServiceProvider objDES = new DESCryptoServiceProvider())
                using (ICryptoTransform objDecryptor = objDES.CreateDecryptor(bytKey, bytIV))
                using (MemoryStream objMemoryStream = new MemoryStream())
                {
                    CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, objDecryptor, CryptoStreamMode.Write);
                    objCryptoStream.Write(bytIn, 0, bytIn.Length);
                    objCryptoStream.FlushFinalBlock();
                    return Encoding.UTF8.GetString(objMemoryStream.ToArray());
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
