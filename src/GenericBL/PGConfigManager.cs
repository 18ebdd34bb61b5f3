/*
 * Holds the payment gateway, queue and request-id settings, each read as raw text by
 * GenericConfigManager.GetSetting when the class is first used and replaceable through its setter.
 */
namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Payment gateway and OMS queue settings; appSettings keys of the same name.
    /// </summary>
    public static class PGConfigManager
    {
        /// <summary>
        /// None of these is parsed. A flag such as PG_LIMITS_FLAG keeps whatever text the config
        /// holds, and a missing key gives null rather than a default, so readers must handle null
        /// themselves.
        /// </summary>
        public static string PG_MSMQ_PATH { get; set; } = GenericConfigManager.GetSetting("PG_MSMQ_PATH");
        public static string PG_MSG_CODE { get; set; } = GenericConfigManager.GetSetting("PG_MSG_CODE");
        public static string PG_LIMITS_FLAG { get; set; } = GenericConfigManager.GetSetting("PG_LIMITS_FLAG");
        public static string PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN { get; set; } = GenericConfigManager.GetSetting("PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN");
        public static string PG_MELVAZO_AUTO_FUNDHOLD { get; set; } = GenericConfigManager.GetSetting("PG_MELVAZO_AUTO_FUNDHOLD");
        public static string PG_BOB_WRITE_QUEUEPATH { get; set; } = GenericConfigManager.GetSetting("PG_BOB_WRITE_QUEUEPATH");
        public static string PG_BOB_BALANCE_INQUIRY_REQUEST_ID { get; set; } = GenericConfigManager.GetSetting("PG_BOB_BALANCE_INQUIRY_REQUEST_ID");
        public static string PG_BOB_FUND_HOLD_REQUEST_ID { get; set; } = GenericConfigManager.GetSetting("PG_BOB_FUND_HOLD_REQUEST_ID");
        public static string PG_BOB_FUND_RELEASE_REQUEST_ID { get; set; } = GenericConfigManager.GetSetting("PG_BOB_FUND_RELEASE_REQUEST_ID");
    }
}
