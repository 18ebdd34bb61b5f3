/*
 * Reads appSettings through four internal helpers that the sibling config classes also call: raw
 * text, an int, a yes/no flag, and a comma list turned into a look-up. Each property is set from
 * its key when the type is first used, and its public setter lets a caller override the value for
 * the rest of the process. A missing key never throws; depending on the helper it gives null, 0,
 * false or an empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The settings shared by the admin classes: each member is the appSettings key of the same
    /// name in the calling program's config file, read once.
    /// </summary>
    public static class GenericConfigManager
    {
        internal static string GetSetting(string strKey)
        {
            // ConfigurationManager.AppSettings returns null for a key that is absent.
            return ConfigurationManager.AppSettings[strKey];
        }

        internal static int GetIntSetting(string strKey)
        {
            int nValue;
            // Missing or non-integer text falls back to 0, e.g. "25" gives 25 while "25.0" gives
            // 0, so an unset key can't be told from an explicit 0.
            return int.TryParse(GetSetting(strKey), out nValue) ? nValue : 0;
        }

        internal static bool GetBoolSetting(string strKey)
        {
            string strValue = GetSetting(strKey);
            // True only for "true" or "ON" in any case, or an uppercase "Y"; "y", "yes", "1" and a
            // missing key all give false.
            return strValue != null && (strValue.Equals("true", StringComparison.OrdinalIgnoreCase) || strValue.Equals("ON", StringComparison.OrdinalIgnoreCase) || strValue == "Y");
        }

        /// <summary>
        /// A comma-separated version list as a look-up by version.
        /// </summary>
        internal static Dictionary<string, string> GetListSetting(string strKey)
        {
            // Entries are trimmed before Distinct, so "10.1, 10.1" yields one key; without
            // Distinct, ToDictionary would throw on the repeat. A missing key splits an empty
            // string and gives an empty dictionary.
            return (GetSetting(strKey) ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Distinct().ToDictionary(s => s, s => s);
        }

        public static string WEBADMIN_CONN_STRING { get; set; } = GetSetting("WEBADMIN_CONN_STRING");
        public static string PG_CONN_STRING { get; set; } = GetSetting("PG_CONN_STRING");
        public static string ODIN_CONN_STRING { get; set; } = GetSetting("ODIN_CONN_STRING");
        public static string ODINFEED_CONN_STRING { get; set; } = GetSetting("ODINFEED_CONN_STRING");
        public static string ODINCONFIG_CONN_STRING { get; set; } = GetSetting("ODINCONFIG_CONN_STRING");
        public static string OCPROFILEDB_CONN_STRING { get; set; } = GetSetting("OCPROFILEDB_CONN_STRING");
        /// <summary>
        /// Read through GetBoolSetting, so an absent key means false.
        /// </summary>
        public static bool EXCEPTION_STACKTRACE_STATUS { get; set; } = GetBoolSetting("EXCEPTION_STACKTRACE_STATUS");
        public static string ERROR_LOG_PATH { get; set; } = GetSetting("ERROR_LOG_PATH");
        public static string PRODUCTS_ALLOWED_STRING { get; set; } = GetSetting("PRODUCTS_ALLOWED_STRING");
        public static string SINGLEINTERFACE_ACTIVE_STATUS { get; set; } = GetSetting("SINGLEINTERFACE_ACTIVE_STATUS");
        public static string DEFAULT_PROFILE_LOOKREQ_TYPE { get; set; } = GetSetting("DEFAULT_PROFILE_LOOKREQ_TYPE");
        public static string SMTP_SERVER_IPADDR { get; set; } = GetSetting("SMTP_SERVER_IPADDR");
        public static int SMTP_SERVER_PORT { get; set; } = GetIntSetting("SMTP_SERVER_PORT");
        public static string SMTP_SSL_FLAG { get; set; } = GetSetting("SMTP_SSL_FLAG");
        public static string SMTP_DELIVERY_IIS_STATUS { get; set; } = GetSetting("SMTP_DELIVERY_IIS_STATUS");
        public static string SMTP_SERVER_USENAME { get; set; } = GetSetting("SMTP_SERVER_USENAME");
        public static string SMTP_SERVER_PASSWORD { get; set; } = GetSetting("SMTP_SERVER_PASSWORD");
        public static string SMTP_RESETPASSMAIL_FROM { get; set; } = GetSetting("SMTP_RESETPASSMAIL_FROM");
        public static bool IS_SSO_ENABLED { get; set; } = GetBoolSetting("IS_SSO_ENABLED");
        public static bool IS_SSO_UPDATE_FROM_WEBADMIN { get; set; } = GetBoolSetting("IS_SSO_UPDATE_FROM_WEBADMIN");
        public static string SSO_HOST_IP_ADDRESS { get; set; } = GetSetting("SSO_HOST_IP_ADDRESS");
        /// <summary>
        /// Each version string is both key and value, so the dictionary serves as a set of
        /// versions.
        /// </summary>
        public static Dictionary<string, string> MANAGER_VERSION_10XPLUS_LIST { get; set; } = GetListSetting("MANAGER_VERSION_10XPLUS_LIST");
        public static Dictionary<string, string> MANAGER_VERSION_INTEGRATED_10X_LIST { get; set; } = GetListSetting("MANAGER_VERSION_INTEGRATED_10X_LIST");
        public static Dictionary<string, string> MANAGER_VERSION_10XPLUS_SSO_LIST { get; set; } = GetListSetting("MANAGER_VERSION_10XPLUS_SSO_LIST");

        /// <summary>
        /// A licensed parameter's value. No licence ships with this library and none is made, so
        /// every key answers unlicensed ("N").
        /// </summary>
        public static string GetConfigParamValueFromLicenseAndDB(string strKey)
        {
            return "N";
        }

        public static string PASSWORD_ENCRYPTION_KEY { get; set; } = GetSetting("PASSWORD_ENCRYPTION_KEY");
    }
}
