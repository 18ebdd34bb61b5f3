/*
 * Holds the cache service, REST logging, scheduler and retry settings, read from appSettings on
 * first use. Strings stay null when their key is missing; the three counters go through
 * GetIntSetting.
 */
namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Service settings: the cache service, the scheduler API and the EQSIP run; appSettings keys of the same name.
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// SyncUserPassword appends a route name straight onto this URL, so the value must end with
        /// its own separator.
        /// </summary>
        public static string CACHE_SERVICE_URL { get; set; } = GenericConfigManager.GetSetting("CACHE_SERVICE_URL");
        public static string USER_DATA_IN_REDIS_FLAG { get; set; } = GenericConfigManager.GetSetting("USER_DATA_IN_REDIS_FLAG");
        /// <summary>
        /// SyncUserPassword logs only when this is exactly "ON", case included.
        /// </summary>
        public static string NETNETADMIN_REST_API_LOGGING { get; set; } = GenericConfigManager.GetSetting("NETNETADMIN_REST_API_LOGGING");
        public static string NETNETADMIN_SCHEDULER_API_URL { get; set; } = GenericConfigManager.GetSetting("NETNETADMIN_SCHEDULER_API_URL");
        /// <summary>
        /// A missing or non-numeric value gives 0, e.g. "3" gives 3 and "three" gives 0.
        /// </summary>
        public static int EQSIP_MKTPRICE_FROM_DB_ATTEMPTS { get; set; } = GenericConfigManager.GetIntSetting("EQSIP_MKTPRICE_FROM_DB_ATTEMPTS");
        public static int EQSIP_MKTPRICE_FROM_DB_ATTEMPTS_INTERVAL { get; set; } = GenericConfigManager.GetIntSetting("EQSIP_MKTPRICE_FROM_DB_ATTEMPTS_INTERVAL");
        public static int PG_FUNDTRANSFER_LOOPS { get; set; } = GenericConfigManager.GetIntSetting("PG_FUNDTRANSFER_LOOPS");
        public static string XPLAZA_ACTIVE_STATUS { get; set; } = GenericConfigManager.GetSetting("XPLAZA_ACTIVE_STATUS");
    }
}
