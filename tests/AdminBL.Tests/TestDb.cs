using System;
using System.Data;
using MySqlConnector;

namespace AdminBL.Tests
{
    /// <summary>
    /// Parameterized SQL for the tests' own rows and checks (rows no job of the library makes):
    /// the values bind to @p0, @p1 ... in order.
    /// </summary>
    internal static class TestDb
    {
        private static T Run<T>(string strConn, string strSql, object[] arrValues, Func<MySqlCommand, T> fnRun)
        {
            using (MySqlConnection conn = new MySqlConnection(strConn))
            using (MySqlCommand cmd = new MySqlCommand(strSql, conn))
            {
                for (int i = 0; i < arrValues.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, arrValues[i]);
                conn.Open();
                return fnRun(cmd);
            }
        }

        internal static void Execute(string strConn, string strSql, params object[] arrValues)
        {
            Run(strConn, strSql, arrValues, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>The first column of the first row; null when there is no row.</summary>
        internal static object Scalar(string strConn, string strSql, params object[] arrValues)
        {
            return Run(strConn, strSql, arrValues, cmd => cmd.ExecuteScalar());
        }

        internal static DataTable Table(string strConn, string strSql, params object[] arrValues)
        {
            return Run(strConn, strSql, arrValues, cmd =>
            {
                DataTable dt = new DataTable();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                    dt.Load(reader);
                return dt;
            });
        }
    }
}
