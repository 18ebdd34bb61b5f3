using System;
using System.IO;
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
    }
}
