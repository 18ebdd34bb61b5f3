using System;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Shared helpers: field checks, password protection, compression, CSV and mail.
    /// </summary>
    public static class GenericMethods
    {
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
