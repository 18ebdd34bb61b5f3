using System.IO;
using System.IO.Compression;
using System.Text;

namespace FT.Crypto
{
    /// <summary>
    /// The front office's data protection as the admin reads it.
    /// </summary>
    public static class FTCrypto
    {
        /// <summary>
        /// Text the front office keeps compressed (passwords, contact data): a zlib stream (RFC 1950:
        /// a two-byte header, the deflated UTF-8 bytes, an Adler-32 of them). Throws
        /// InvalidDataException when the data is not in that form or its checksum is wrong.
        /// </summary>
        public static string UnCompressDataXceedZip(byte[] arrData)
        {
            if (arrData == null || arrData.Length < 6 || (arrData[0] & 0x0F) != 8 || ((arrData[0] << 8) | arrData[1]) % 31 != 0)
                throw new InvalidDataException("The data is not a zlib stream.");
            byte[] arrPlain;
            using (MemoryStream objInput = new MemoryStream(arrData, 2, arrData.Length - 6))
            using (DeflateStream objInflate = new DeflateStream(objInput, CompressionMode.Decompress))
            using (MemoryStream objOutput = new MemoryStream())
            {
                objInflate.CopyTo(objOutput);
                arrPlain = objOutput.ToArray();
            }
            uint a = 1, b = 0;
            foreach (byte c in arrPlain)
            {
                a = (a + c) % 65521;
                b = (b + a) % 65521;
            }
            int n = arrData.Length - 4;
            uint nStored = (uint)(arrData[n] << 24 | arrData[n + 1] << 16 | arrData[n + 2] << 8 | arrData[n + 3]);
            if (nStored != ((b << 16) | a))
                throw new InvalidDataException("The zlib checksum does not match.");
            return Encoding.UTF8.GetString(arrPlain);
        }
    }
}
