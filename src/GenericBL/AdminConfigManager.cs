/*
 * Holds the admin connection, scheduler folder, mail and template settings, each read by
 * GenericConfigManager.GetSetting when the class is first touched. A key missing from appSettings
 * leaves its property null, and the public setters let any caller replace a value for every later
 * reader.
 */
namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Admin scheduler and mail settings; appSettings keys of the same name.
    /// </summary>
    public static class AdminConfigManager
    {
        public static string WebAdmin_WAConnection { get; set; } = GenericConfigManager.GetSetting("WebAdmin_WAConnection");
        public static string WA_SCHEDULER_ROOT_FOLDER { get; set; } = GenericConfigManager.GetSetting("WA_SCHEDULER_ROOT_FOLDER");
        public static string WA_SCHEDULER_TO_MAILADDR { get; set; } = GenericConfigManager.GetSetting("WA_SCHEDULER_TO_MAILADDR");
        public static string WA_SCHEDULER_MAIL_SUBJECT { get; set; } = GenericConfigManager.GetSetting("WA_SCHEDULER_MAIL_SUBJECT");
        public static string WA_SENDMAIL_CLIENTLOGO_PATH { get; set; } = GenericConfigManager.GetSetting("WA_SENDMAIL_CLIENTLOGO_PATH");
        public static string WA_SENDMAIL_TEMPLATEFILE_PATH { get; set; } = GenericConfigManager.GetSetting("WA_SENDMAIL_TEMPLATEFILE_PATH");
    }
}
