// Stand-in for System.Data.SqlClient.SqlCommand, SqlParameter, SqlParameterCollection and
// SqlDataAdapter talking to SQL Server: the members this library calls, over MySqlConnector
// against MariaDB. The T-SQL text the library writes is turned into MariaDB's: `Exec proc @a, 'x'`
// becomes `CALL proc(@a, 'x')` with NULL for the trailing parameters the text leaves out (the
// procedure's parameters are read from information_schema.PARAMETERS), `(NOLOCK)` table hints
// and a `dbo.` prefix are dropped.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MySqlConnector;

namespace System.Data.SqlClient
{
    internal sealed class SqlCommand : IDisposable
    {
        public SqlCommand()
        {
            Parameters = new SqlParameterCollection();
            CommandType = CommandType.Text;
            CommandTimeout = 30;
        }

        public SqlCommand(string cmdText, SqlConnection connection) : this()
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public SqlTransaction Transaction { get; set; }
        /// <summary>Seconds; 0 waits with no limit.</summary>
        public int CommandTimeout { get; set; }
        public CommandType CommandType { get; set; }
        public SqlParameterCollection Parameters { get; }

        public int ExecuteNonQuery()
        {
            using (MySqlCommand cmd = CreateMySqlCommand("ExecuteNonQuery"))
                return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (MySqlCommand cmd = CreateMySqlCommand("ExecuteScalar"))
                return cmd.ExecuteScalar();
        }

        public void Dispose()
        {
        }

        /// <summary>The MariaDB command for this one, on the connection's open MySqlConnection.</summary>
        internal MySqlCommand CreateMySqlCommand(string strCaller)
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException(strCaller + " requires an open and available Connection.");
            MySqlCommand cmd = new MySqlCommand
            {
                Connection = Connection.MySqlConnection,
                Transaction = Transaction?.MySqlTransaction,
                CommandTimeout = CommandTimeout
            };
            foreach (SqlParameter param in Parameters)
                cmd.Parameters.AddWithValue(param.ParameterName, Database.ToDbValue(param.Value));
            string strText = CommandText ?? string.Empty;
            if (CommandType == CommandType.StoredProcedure)
            {
                List<string> lstNames = new List<string>();
                foreach (SqlParameter param in Parameters)
                    lstNames.Add(param.ParameterName.StartsWith("@") ? param.ParameterName : "@" + param.ParameterName);
                strText = "EXEC " + strText + " " + string.Join(", ", lstNames);
            }
            cmd.CommandText = TSql.ToMariaDb(strText, cmd);
            return cmd;
        }
    }

    internal sealed class SqlParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    internal sealed class SqlParameterCollection : List<SqlParameter>
    {
        public new SqlParameter Add(SqlParameter value)
        {
            base.Add(value);
            return value;
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlParameter(parameterName, value));
        }
    }

    internal sealed class SqlDataAdapter : IDisposable
    {
        private readonly SqlCommand objSelectCommand;

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            objSelectCommand = selectCommand;
        }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            objSelectCommand = new SqlCommand(selectCommandText, selectConnection);
        }

        /// <summary>
        /// Adds a table per result set (Table, Table1 ...). A closed connection is opened for the
        /// fill and closed again, as SqlDataAdapter does.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            return Fill(adapter => adapter.Fill(dataSet));
        }

        /// <summary>Fills the table from the first result set.</summary>
        public int Fill(DataTable dataTable)
        {
            return Fill(adapter => adapter.Fill(dataTable));
        }

        private int Fill(Func<MySqlDataAdapter, int> fnFill)
        {
            SqlConnection conn = objSelectCommand.Connection;
            bool bOpened = conn != null && conn.State == ConnectionState.Closed;
            if (bOpened)
                conn.Open();
            try
            {
                using (MySqlCommand cmd = objSelectCommand.CreateMySqlCommand("Fill"))
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                    return fnFill(adapter);
            }
            finally
            {
                if (bOpened)
                    conn.Close();
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Turns the T-SQL forms the library writes into MariaDB's.</summary>
    internal static class TSql
    {
        private static readonly ConcurrentDictionary<string, int> dictProcParameterCount = new ConcurrentDictionary<string, int>();
        private static readonly Regex rxNoLock = new Regex(@"\s*(\bWITH\s*)?\(\s*NOLOCK\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex rxDbo = new Regex(@"(\[dbo\]|\bdbo)\.", RegexOptions.IgnoreCase);
        private static readonly Regex rxExec = new Regex(@"^\s*EXEC(UTE)?\s+\[?([\w$#]+)\]?(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// The MariaDB text for strText; cmd is the command it will run on (connection and
        /// transaction set), used to read a called procedure's parameter count.
        /// </summary>
        public static string ToMariaDb(string strText, MySqlCommand cmd)
        {
            string strSql = rxDbo.Replace(rxNoLock.Replace(strText, string.Empty), string.Empty);
            Match match = rxExec.Match(strSql);
            if (!match.Success)
                return strSql;
            string strProc = match.Groups[2].Value;
            List<string> lstArgs = SplitArguments(match.Groups[3].Value);
            int nParams = ProcParameterCount(strProc, cmd);
            while (lstArgs.Count < nParams)
                lstArgs.Add("NULL");
            return "CALL `" + strProc + "`(" + string.Join(", ", lstArgs) + ")";
        }

        /// <summary>Splits an argument list at the commas outside quoted strings.</summary>
        private static List<string> SplitArguments(string strArgs)
        {
            List<string> lstArgs = new List<string>();
            if (strArgs.Trim().Length == 0)
                return lstArgs;
            StringBuilder sbArg = new StringBuilder();
            bool bInQuote = false;
            foreach (char ch in strArgs)
            {
                if (ch == '\'')
                    bInQuote = !bInQuote;
                if (ch == ',' && !bInQuote)
                {
                    lstArgs.Add(sbArg.ToString().Trim());
                    sbArg.Clear();
                }
                else
                    sbArg.Append(ch);
            }
            lstArgs.Add(sbArg.ToString().Trim());
            return lstArgs;
        }

        private static int ProcParameterCount(string strProc, MySqlCommand cmd)
        {
            string strKey = cmd.Connection.Database + "|" + strProc.ToLowerInvariant();
            return dictProcParameterCount.GetOrAdd(strKey, key =>
            {
                using (MySqlCommand cmdCount = new MySqlCommand("SELECT COUNT(*) FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0", cmd.Connection, cmd.Transaction))
                {
                    cmdCount.Parameters.AddWithValue("@name", strProc);
                    return Convert.ToInt32(cmdCount.ExecuteScalar());
                }
            });
        }
    }
}
