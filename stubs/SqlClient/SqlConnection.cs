// Stand-in for System.Data.SqlClient.SqlConnection and SqlTransaction talking to SQL Server: the
// members this library calls, over MySqlConnector against MariaDB. The SQL Server style
// connection string is turned into a MySqlConnector one by the EnterpriseLibrary stand-in's
// DatabaseConnectionString. Internal, so it takes precedence over System.Data's classes here.
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MySqlConnector;

namespace System.Data.SqlClient
{
    internal sealed class SqlConnection : IDisposable
    {
        private string strConnectionString = string.Empty;

        public SqlConnection()
        {
        }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>The open MariaDB connection, null until Open.</summary>
        internal MySqlConnection MySqlConnection { get; private set; }

        public string ConnectionString
        {
            get { return strConnectionString; }
            set
            {
                if (State != ConnectionState.Closed)
                    throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
                strConnectionString = value ?? string.Empty;
            }
        }

        public ConnectionState State
        {
            get { return MySqlConnection == null ? ConnectionState.Closed : MySqlConnection.State; }
        }

        public void Open()
        {
            if (State != ConnectionState.Closed)
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            MySqlConnection?.Dispose();
            MySqlConnection = new MySqlConnection(DatabaseConnectionString.ToMySql(strConnectionString));
            MySqlConnection.Open();
        }

        /// <summary>Closes the connection; a transaction still pending is rolled back.</summary>
        public void Close()
        {
            MySqlConnection?.Close();
        }

        public void Dispose()
        {
            MySqlConnection?.Dispose();
            MySqlConnection = null;
        }

        public SqlTransaction BeginTransaction()
        {
            if (State != ConnectionState.Open)
                throw new InvalidOperationException("BeginTransaction requires an open and available Connection. The connection's current state is closed.");
            return new SqlTransaction(MySqlConnection.BeginTransaction());
        }
    }

    internal sealed class SqlTransaction
    {
        internal SqlTransaction(MySqlTransaction objTransaction)
        {
            MySqlTransaction = objTransaction;
        }

        internal MySqlTransaction MySqlTransaction { get; }

        public void Commit()
        {
            MySqlTransaction.Commit();
        }

        public void Rollback()
        {
            MySqlTransaction.Rollback();
        }
    }
}
