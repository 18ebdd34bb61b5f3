/*
 * Every overload ends in the three-string WriteLog. It builds one line, "time | file | method |
 * message", and appends it to a per-day file in the configured folder, or in a temp folder when
 * none is set. Any failure, from a bad path to a locked file, is swallowed.
 */
using System;
using System.IO;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Appends lines to the day's log file in the folder that GenericConfigManager.ERROR_LOG_PATH names.
    /// </summary>
    public static class ErrorLog
    {
        private static readonly object objLock = new object();

        public static void WriteLog(string strFileName, string strMethodName, string strMessage)
        {
            try
            {
                string strFolder = GenericConfigManager.ERROR_LOG_PATH;
                if (string.IsNullOrEmpty(strFolder))
                    strFolder = Path.Combine(Path.GetTempPath(), "AdminBLLogs");
                Directory.CreateDirectory(strFolder);
                string strLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " | " + strFileName + " | " + strMethodName + " | " + strMessage + Environment.NewLine;
                // The lock keeps concurrent writers in this process from interleaving their
                // appends; it does not reach other processes.
                lock (objLock)
                {
                    File.AppendAllText(Path.Combine(strFolder, "AdminBL_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), strLine);
                }
            }
            catch
            {
                // Logging must never break the caller.
            }
        }

        public static void WriteLog(string strFileName, string strMethodName, bool bStackTrace, Exception ex)
        {
            // A null exception writes an empty message; otherwise bStackTrace chooses
            // ex.ToString(), which includes the stack trace, over ex.Message.
            WriteLog(strFileName, strMethodName, bStackTrace, ex == null ? string.Empty : (bStackTrace ? ex.ToString() : ex.Message));
        }

        public static void WriteLog(string strFileName, string strMethodName, bool bStackTrace, string strMessage)
        {
            WriteLog(strFileName, strMethodName, strMessage);
        }
    }
}
