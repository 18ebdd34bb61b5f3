using System;
using System.Collections.Concurrent;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Master data the admin jobs check rows against, read from the admin database and kept per
    /// master type for the life of the process.
    /// </summary>
    public static class AdminMaster
    {
        private static readonly ConcurrentDictionary<int, DataSet> dictMasterCache = new ConcurrentDictionary<int, DataSet>();

        /// <summary>
        /// Reads the master of the given type afresh with stp_WAGetMasterCache (14: the active
        /// branches, sBranchId and sBranchName), keeps it in the cache and returns it. A failed
        /// read is logged, gives null and leaves the cache as it was.
        /// </summary>
        public static DataSet CreateMasterCache(int nMasterType)
        {
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsMaster = objDB.ExecuteDataSet("stp_WAGetMasterCache", nMasterType);
                dictMasterCache[nMasterType] = dsMaster;
                return dsMaster;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("AdminMaster.cs", "CreateMasterCache", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                return null;
            }
        }

        /// <summary>
        /// The cached master of the given type, read first if it is not cached yet.
        /// </summary>
        public static DataSet GetMasterCache(int nMasterType)
        {
            DataSet dsMaster;
            return dictMasterCache.TryGetValue(nMasterType, out dsMaster) ? dsMaster : CreateMasterCache(nMasterType);
        }
    }
}
