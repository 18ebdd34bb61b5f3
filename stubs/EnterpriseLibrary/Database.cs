// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.Database over MySqlConnector, for
// MariaDB standing in for SQL Server. A stored procedure's values are bound by position to the
// parameters that information_schema.PARAMETERS lists for it; trailing values a caller leaves
// out go as NULL. ExecuteNonQuery on a procedure in which no INSERT, UPDATE or DELETE ran gives
// -1, as SQL Server does; one that runs SET @NOCOUNT = 1 gives -1 whatever it wrote, as
// SET NOCOUNT ON does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private static readonly ConcurrentDictionary<string, string[]> dictProcParameters = new ConcurrentDictionary<string, string[]>();

        public Database(string strConnection)
        {
            ConnectionString = DatabaseConnectionString.ToMySql(strConnection);
        }

        public string ConnectionString { get; }

        public DataSet ExecuteDataSet(string strProcName, params object[] arrValues)
        {
            return ExecuteDataSet(GetStoredProcCommand(strProcName, arrValues));
        }

        public DataSet ExecuteDataSet(CommandType commandType, string strCommandText)
        {
            return ExecuteDataSet(CreateCommand(commandType, strCommandText));
        }

        public DataSet ExecuteDataSet(DbCommand objCommand)
        {
            return Run(objCommand, cmd =>
            {
                DataSet ds = new DataSet();
                using (MySqlDataAdapter adapter = new MySqlDataAdapter((MySqlCommand)cmd))
                    adapter.Fill(ds);
                return ds;
            });
        }

        public int ExecuteNonQuery(string strProcName, params object[] arrValues)
        {
            return ExecuteNonQuery(GetStoredProcCommand(strProcName, arrValues));
        }

        public int ExecuteNonQuery(CommandType commandType, string strCommandText)
        {
            return ExecuteNonQuery(CreateCommand(commandType, strCommandText));
        }

        public int ExecuteNonQuery(DbCommand objCommand)
        {
            return Run(objCommand, cmd =>
            {
                if (!cmd.CommandText.StartsWith("CALL ", StringComparison.Ordinal))
                    return cmd.ExecuteNonQuery();
                // SQL Server answers -1 for a procedure in which no INSERT, UPDATE or DELETE ran;
                // MariaDB reports 0 for such a CALL, so the session's write counters tell.
                long nWrites = Convert.ToInt64(ReadWriteCounters(cmd.Connection)[1]);
                int nRows = cmd.ExecuteNonQuery();
                // A procedure says SET NOCOUNT ON with SET @NOCOUNT = 1: -1 whatever it wrote.
                object[] arrAfter = ReadWriteCounters(cmd.Connection);
                if (Convert.ToString(arrAfter[0]) == "1")
                    return -1;
                return Convert.ToInt64(arrAfter[1]) == nWrites ? -1 : nRows;
            });
        }

        /// <summary>
        /// The session's @NOCOUNT and the sum of its INSERT, UPDATE, DELETE and REPLACE counters.
        /// Each call runs on a connection of its own, so @NOCOUNT starts unset.
        /// </summary>
        private static object[] ReadWriteCounters(DbConnection conn)
        {
            using (MySqlCommand cmd = new MySqlCommand("SELECT @NOCOUNT, SUM(VARIABLE_VALUE) FROM information_schema.SESSION_STATUS WHERE VARIABLE_NAME IN "
                + "('COM_INSERT', 'COM_INSERT_SELECT', 'COM_UPDATE', 'COM_UPDATE_MULTI', 'COM_DELETE', 'COM_DELETE_MULTI', 'COM_REPLACE', 'COM_REPLACE_SELECT')",
                (MySqlConnection)conn))
            using (MySqlDataReader reader = cmd.ExecuteReader())
            {
                reader.Read();
                return new[] { reader.GetValue(0), reader.GetValue(1) };
            }
        }

        public object ExecuteScalar(string strProcName, params object[] arrValues)
        {
            return ExecuteScalar(GetStoredProcCommand(strProcName, arrValues));
        }

        public object ExecuteScalar(CommandType commandType, string strCommandText)
        {
            return ExecuteScalar(CreateCommand(commandType, strCommandText));
        }

        public object ExecuteScalar(DbCommand objCommand)
        {
            return Run(objCommand, cmd => cmd.ExecuteScalar());
        }

        public DbCommand GetStoredProcCommand(string strProcName, params object[] arrValues)
        {
            if (arrValues == null)
                arrValues = new object[] { null };
            string[] arrNames = GetProcParameters(strProcName);
            // Only surplus values throw here, and as ArgumentException. Enterprise Library throws
            // InvalidOperationException whenever the number of values differs from the number of
            // discovered parameters, including when there are too few.
            if (arrValues.Length > arrNames.Length)
                throw new ArgumentException("Procedure " + strProcName + " has too many arguments specified.");
            MySqlCommand cmd = new MySqlCommand();
            List<string> lstPlaceholders = new List<string>();
            for (int i = 0; i < arrNames.Length; i++)
            {
                string strName = "@p" + i;
                lstPlaceholders.Add(strName);
                cmd.Parameters.AddWithValue(strName, ToDbValue(i < arrValues.Length ? arrValues[i] : null));
            }
            cmd.CommandText = "CALL `" + ProcName(strProcName) + "`(" + string.Join(", ", lstPlaceholders) + ")";
            return cmd;
        }

        public DbCommand GetSqlStringCommand(string strQuery)
        {
            return CreateCommand(CommandType.Text, strQuery);
        }

        public void AddInParameter(DbCommand objCommand, string strName, DbType dbType, object objValue)
        {
            MySqlParameter param = new MySqlParameter(strName, ToDbValue(objValue));
            param.DbType = dbType;
            objCommand.Parameters.Add(param);
        }

        private static DbCommand CreateCommand(CommandType commandType, string strCommandText)
        {
            if (commandType == CommandType.StoredProcedure)
                return new MySqlCommand("CALL `" + ProcName(strCommandText) + "`()");
            return new MySqlCommand(strCommandText);
        }

        private T Run<T>(DbCommand objCommand, Func<DbCommand, T> fnRun)
        {
            using (MySqlConnection conn = new MySqlConnection(ConnectionString))
            {
                conn.Open();
                objCommand.Connection = conn;
                try
                {
                    return fnRun(objCommand);
                }
                finally
                {
                    objCommand.Connection = null;
                }
            }
        }

        private static string ProcName(string strProcName)
        {
            string strName = strProcName.Trim();
            if (strName.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase))
                strName = strName.Substring(4);
            return strName.Trim('[', ']');
        }

        private string[] GetProcParameters(string strProcName)
        {
            string strName = ProcName(strProcName);
            using (MySqlConnection conn = new MySqlConnection(ConnectionString))
            {
                string strKey = conn.Database + "|" + strName.ToLowerInvariant();
                return dictProcParameters.GetOrAdd(strKey, key =>
                {
                    conn.Open();
                    using (MySqlCommand cmd = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION", conn))
                    {
                        cmd.Parameters.AddWithValue("@name", strName);
                        List<string> lstNames = new List<string>();
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                            while (reader.Read())
                                lstNames.Add(reader.GetString(0));
                        return lstNames.ToArray();
                    }
                });
            }
        }

        internal static object ToDbValue(object objValue)
        {
            if (objValue == null)
                return DBNull.Value;
            if (objValue is char)
                return objValue.ToString();
            if (objValue is Enum)
                return Convert.ChangeType(objValue, Enum.GetUnderlyingType(objValue.GetType()));
            return objValue;
        }
    }

    /// <summary>
    /// Turns a SQL Server style connection string into one MySqlConnector takes: the keys it
    /// knows are kept, the others (Integrated Security, Persist Security Info ...) are left out.
    /// </summary>
    internal static class DatabaseConnectionString
    {
        public static string ToMySql(string strConnection)
        {
            DbConnectionStringBuilder source = new DbConnectionStringBuilder { ConnectionString = strConnection ?? string.Empty };
            MySqlConnectionStringBuilder target = new MySqlConnectionStringBuilder();
            foreach (string strKey in source.Keys)
            {
                string strValue = Convert.ToString(source[strKey]);
                if (strKey.Equals("server", StringComparison.OrdinalIgnoreCase) || strKey.Equals("data source", StringComparison.OrdinalIgnoreCase))
                {
                    // SQL Server names a port after a comma and an instance after a backslash.
                    string[] arrParts = strValue.Split(',');
                    target.Server = arrParts[0].Split('\\')[0];
                    if (arrParts.Length > 1) target.Port = uint.Parse(arrParts[1].Trim());
                }
                else
                {
                    try { target[strKey] = strValue; }
                    catch (ArgumentException) { }
                }
            }
            target.AllowUserVariables = true;
            return target.ConnectionString;
        }
    }
}
