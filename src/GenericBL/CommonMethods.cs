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
    }
}
