/*
 * Converts text to and from a Base64-style form using its own 65-symbol table. CompressDataJZLib
 * treats each group of three characters as 8-bit values and writes four 6-bit symbols for it.
 * UnCompressDataJZLib removes up to two trailing '=' characters and rebuilds up to three
 * characters from each group of four symbols. Both directions look symbols up in the same table
 * through mimeencode and mimedecode, so the table's order decides the output.
 */
using System;
using System.Web;

namespace LORVETRO.AdminBL
{
    public class jZlib
    {
        //private static of characters
        private static string Base64Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789=+/";

        //private encode function
        private static string mimeencode(int intIn)
        {
            string strOut = "";
            // A negative index yields an empty string, so a -1 symbol adds nothing to the output.
            if (intIn >= 0) { strOut = Base64Chars.Substring(intIn, 1); }
            else { strOut = ""; }
            return strOut;
        }

        //private decode function	
        private static int mimedecode(string strIn)
        {
            int intOut;
            if (strIn.Length == 0)
            {
                intOut = -1;
            }
            else
            {
                // IndexOf returns -1 for a character not in the table, the same value the caller
                // uses for a missing symbol.
                intOut = Base64Chars.IndexOf(strIn);
            }
            return intOut;
        }

        //compress function		
        public static string CompressDataJZLib(string strIn)
        {
            string strOut = "";
            int intOne, intTwo, intThree, intFour, intFive, intSix;

            // A group missing its second or third character uses 0 in its place, and every group
            // writes four symbols. Example: "A" (65) gives the values 16, 16, 0 and 0, which is
            // "QQAA".
            for (int count = 0; count < strIn.Length; count += 3)
            {
                intOne = Convert.ToChar(strIn.Substring(count, 1));
                if (count + 1 < strIn.Length) intTwo = Convert.ToChar(strIn.Substring(count + 1, 1)); else intTwo = 0;
                if (count + 2 < strIn.Length) intThree = Convert.ToChar(strIn.Substring(count + 2, 1)); else intThree = 0;

                // Character codes up to 255 keep each of the four values within 0 to 63. Larger
                // codes can push an index past the table and make Substring throw.
                intFour = intOne / 4;
                intFive = ((intOne & 3) * 16) + intTwo / 16;
                if (strIn.Length >= (count + 1))
                {
                    intSix = ((intTwo & 15) * 4) + intThree / 64;
                }
                else
                {
                    intSix = -1;
                }
                int intSeven;
                if (strIn.Length >= (count + 2)) intSeven = (intThree & 63); else intSeven = -1;

                strOut = strOut
                    + mimeencode(intFour)
                    + mimeencode(intFive)
                    + mimeencode(intSix)
                    + mimeencode(intSeven);
            }
            return strOut;
        }

        //Uncompress function
        public static string UnCompressDataJZLib(string strIn)
        {

            int intFour = -1;
            int intThree = -1;
            int intTwo = -1;
            int intOne = -1;

            string strTempOut = "";
            // '=' is itself a table symbol, so up to two trailing ones are removed before decoding
            // rather than being read as values.
            if (strIn.EndsWith("=="))
                strIn = strIn.Remove(strIn.Length - 2);
            else if (strIn.EndsWith("="))
                strIn = strIn.Remove(strIn.Length - 1);

            for (int count = 0; count < strIn.Length; count += 4)
            {
                intOne = intTwo = intThree = intFour = -1;
                intOne = mimedecode(strIn.Substring(count, 1));
                if (count + 1 < strIn.Length) intTwo = mimedecode(strIn.Substring(count + 1, 1));
                if (count + 2 < strIn.Length) intThree = mimedecode(strIn.Substring(count + 2, 1));
                if (count + 3 < strIn.Length) intFour = mimedecode(strIn.Substring(count + 3, 1));
                // Each output character needs the symbol after it, so a group of n symbols gives
                // n-1 characters, and & 255 keeps only the low byte. Example: "QQAA" gives 65,
                // then (16*16)&255 = 0, then 0, which is "A" followed by two NUL characters.
                if (intTwo >= 0)
                {
                    strTempOut += Convert.ToChar((((intOne * 4) + (intTwo / 16)) & 255)).ToString();
                }
                if (intThree >= 0)
                {
                    strTempOut += Convert.ToChar((((intTwo * 16) + (intThree / 4)) & 255)).ToString();
                }
                if (intFour >= 0)
                {
                    strTempOut += Convert.ToChar((((intThree * 64) + intFour) & 255)).ToString();
                }
            }
            return strTempOut;
        }
    }
}
