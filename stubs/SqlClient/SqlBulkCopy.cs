// Stand-in for System.Data.SqlClient.SqlBulkCopy, SqlBulkCopyColumnMapping and
// SqlBulkCopyOptions talking to SQL Server: the members this library calls, over MySqlConnector
// against MariaDB. WriteToServer reads the destination table's columns from
// information_schema.COLUMNS, maps the source columns onto them by the mappings given (by ordinal
// or by name; with none, source column n goes to destination column n) and writes the rows with
// multi-row INSERTs of at most BatchSize rows, each committed on its own. As in SQL Server, a
// value mapped onto an identity (AUTO_INCREMENT) column is ignored unless KeepIdentity is given,
// a null takes the column's default unless KeepNulls is given, and a string headed for a date or
// bit column is converted on the client.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using MySqlConnector;

namespace System.Data.SqlClient
{
    [Flags]
    internal enum SqlBulkCopyOptions
    {
        Default = 0,
        KeepIdentity = 1,
        /// <summary>
        /// CheckConstraints is never read in this stub, so the database's own checks always run;
        /// SqlBulkCopy skips check and foreign key constraints unless this flag is given.
        /// </summary>
        CheckConstraints = 2,
        KeepNulls = 8
    }

    internal sealed class SqlBulkCopyColumnMapping
    {
        public SqlBulkCopyColumnMapping(int sourceColumnOrdinal, int destinationOrdinal)
        {
            SourceOrdinal = sourceColumnOrdinal;
            DestinationOrdinal = destinationOrdinal;
        }

        public SqlBulkCopyColumnMapping(string sourceColumn, string destinationColumn)
        {
            SourceColumn = sourceColumn;
            DestinationColumn = destinationColumn;
            SourceOrdinal = DestinationOrdinal = -1;
        }

        public string SourceColumn { get; }
        public int SourceOrdinal { get; }
        public string DestinationColumn { get; }
        public int DestinationOrdinal { get; }
    }

    internal sealed class SqlBulkCopyColumnMappingCollection : Collection<SqlBulkCopyColumnMapping>
    {
        public SqlBulkCopyColumnMapping Add(string sourceColumn, string destinationColumn)
        {
            SqlBulkCopyColumnMapping mapping = new SqlBulkCopyColumnMapping(sourceColumn, destinationColumn);
            Add(mapping);
            return mapping;
        }
    }

    internal sealed class SqlBulkCopy : IDisposable
    {
        private const int MaxRowsPerInsert = 1000;
        private readonly string strConnectionString;
        private readonly SqlConnection objConnection;
        private readonly SqlBulkCopyOptions enumOptions;

        public SqlBulkCopy(string connectionString) : this(connectionString, SqlBulkCopyOptions.Default)
        {
        }

        public SqlBulkCopy(string connectionString, SqlBulkCopyOptions copyOptions)
        {
            strConnectionString = connectionString;
            enumOptions = copyOptions;
        }

        /// <summary>Writes over the caller's connection, which must be open at WriteToServer.</summary>
        public SqlBulkCopy(SqlConnection connection)
        {
            objConnection = connection;
        }

        public string DestinationTableName { get; set; }
        public SqlBulkCopyColumnMappingCollection ColumnMappings { get; } = new SqlBulkCopyColumnMappingCollection();
        /// <summary>Rows per batch; 0 sends them all as one batch.</summary>
        public int BatchSize { get; set; }
        /// <summary>Seconds per batch; 0 waits with no limit.</summary>
        public int BulkCopyTimeout { get; set; } = 30;

        public void WriteToServer(DataTable table)
        {
            MySqlConnection conn;
            if (objConnection == null)
            {
                conn = new MySqlConnection(DatabaseConnectionString.ToMySql(strConnectionString));
                conn.Open();
            }
            else
            {
                if (objConnection.State != ConnectionState.Open)
                    throw new InvalidOperationException("WriteToServer requires an open and available Connection.");
                conn = objConnection.MySqlConnection;
            }
            try
            {
                // Only the last part of a dotted name is kept and looked up in the connection's
                // current database, so a schema or database prefix is ignored, unlike SqlBulkCopy,
                // which resolves the full name.
                string strTable = DestinationTableName.Split('.').Last().Trim('[', ']', '`');
                List<DestinationColumn> lstColumns = ReadColumns(conn, strTable);
                if (lstColumns.Count == 0)
                    throw new InvalidOperationException("Cannot access destination table '" + DestinationTableName + "'.");
                List<KeyValuePair<int, DestinationColumn>> lstPairs = MapColumns(table, lstColumns);
                DataRow[] arrRows = table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToArray();
                int nBatch = BatchSize > 0 ? BatchSize : arrRows.Length;
                for (int nStart = 0; nStart < arrRows.Length; nStart += nBatch)
                {
                    DataRow[] arrBatch = arrRows.Skip(nStart).Take(nBatch).ToArray();
                    // Each batch is cut further into INSERT statements of at most MaxRowsPerInsert
                    // rows, e.g. BatchSize 2500 sends 1000, 1000 and 500, whereas SqlBulkCopy
                    // sends a batch through one bulk-load operation.
                    for (int nChunk = 0; nChunk < arrBatch.Length; nChunk += MaxRowsPerInsert)
                        Insert(conn, strTable, lstPairs, arrBatch.Skip(nChunk).Take(MaxRowsPerInsert));
                }
            }
            finally
            {
                if (objConnection == null)
                    conn.Dispose();
            }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }

        private sealed class DestinationColumn
        {
            public string Name;
            public string DataType;
            public bool IsIdentity;
        }

        private static List<DestinationColumn> ReadColumns(MySqlConnection conn, string strTable)
        {
            List<DestinationColumn> lstColumns = new List<DestinationColumn>();
            using (MySqlCommand cmd = new MySqlCommand("SELECT COLUMN_NAME, DATA_TYPE, EXTRA FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table ORDER BY ORDINAL_POSITION", conn))
            {
                cmd.Parameters.AddWithValue("@table", strTable);
                using (MySqlDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        lstColumns.Add(new DestinationColumn
                        {
                            Name = reader.GetString(0),
                            DataType = reader.GetString(1).ToLowerInvariant(),
                            IsIdentity = reader.GetString(2).IndexOf("auto_increment", StringComparison.OrdinalIgnoreCase) >= 0
                        });
            }
            return lstColumns;
        }

        /// <summary>Source ordinal and destination column of each mapping.</summary>
        private List<KeyValuePair<int, DestinationColumn>> MapColumns(DataTable table, List<DestinationColumn> lstColumns)
        {
            List<KeyValuePair<int, int>> lstOrdinals = new List<KeyValuePair<int, int>>();
            if (ColumnMappings.Count == 0)
                for (int i = 0; i < table.Columns.Count; i++)
                    lstOrdinals.Add(new KeyValuePair<int, int>(i, i));
            foreach (SqlBulkCopyColumnMapping mapping in ColumnMappings)
            {
                int nSource = mapping.SourceColumn != null ? table.Columns.IndexOf(mapping.SourceColumn) : mapping.SourceOrdinal;
                int nDestination = mapping.DestinationColumn != null
                    ? lstColumns.FindIndex(c => c.Name.Equals(mapping.DestinationColumn.Trim('[', ']'), StringComparison.OrdinalIgnoreCase))
                    : mapping.DestinationOrdinal;
                lstOrdinals.Add(new KeyValuePair<int, int>(nSource, nDestination));
            }
            List<KeyValuePair<int, DestinationColumn>> lstPairs = new List<KeyValuePair<int, DestinationColumn>>();
            foreach (KeyValuePair<int, int> pair in lstOrdinals)
            {
                if (pair.Key < 0 || pair.Key >= table.Columns.Count || pair.Value < 0 || pair.Value >= lstColumns.Count)
                    throw new InvalidOperationException("The given ColumnMapping does not match up with any column in the source or destination.");
                if (!lstColumns[pair.Value].IsIdentity || (enumOptions & SqlBulkCopyOptions.KeepIdentity) != 0)
                    lstPairs.Add(new KeyValuePair<int, DestinationColumn>(pair.Key, lstColumns[pair.Value]));
            }
            return lstPairs;
        }

        private void Insert(MySqlConnection conn, string strTable, List<KeyValuePair<int, DestinationColumn>> lstPairs, IEnumerable<DataRow> rows)
        {
            using (MySqlCommand cmd = new MySqlCommand { Connection = conn, CommandTimeout = BulkCopyTimeout })
            {
                StringBuilder sbSql = new StringBuilder("INSERT INTO `" + strTable + "` (");
                sbSql.Append(string.Join(", ", lstPairs.Select(p => "`" + p.Value.Name + "`"))).Append(") VALUES ");
                int nParam = 0;
                bool bFirstRow = true;
                foreach (DataRow row in rows)
                {
                    sbSql.Append(bFirstRow ? "(" : ", (");
                    bFirstRow = false;
                    for (int i = 0; i < lstPairs.Count; i++)
                    {
                        if (i > 0)
                            sbSql.Append(", ");
                        object objValue = row[lstPairs[i].Key];
                        if (objValue == null || objValue == DBNull.Value)
                        {
                            sbSql.Append((enumOptions & SqlBulkCopyOptions.KeepNulls) != 0 ? "NULL" : "DEFAULT");
                            continue;
                        }
                        string strName = "@b" + nParam++;
                        sbSql.Append(strName);
                        cmd.Parameters.AddWithValue(strName, ConvertValue(Database.ToDbValue(objValue), lstPairs[i].Value));
                    }
                    sbSql.Append(")");
                }
                if (bFirstRow)
                    return;
                cmd.CommandText = sbSql.ToString();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>A string headed for a date or bit column is converted as SQL Server would.</summary>
        private static object ConvertValue(object objValue, DestinationColumn column)
        {
            string strValue = objValue as string;
            if (strValue == null)
                return objValue;
            try
            {
                switch (column.DataType)
                {
                    case "date":
                    case "datetime":
                    case "timestamp":
                        return DateTime.Parse(strValue, CultureInfo.InvariantCulture);
                    case "bit":
                    case "tinyint":
                        bool bValue;
                        return bool.TryParse(strValue, out bValue) ? (object)(bValue ? 1 : 0) : strValue;
                    default:
                        return strValue;
                }
            }
            catch (FormatException ex)
            {
                throw new InvalidOperationException("The given value of type String from the data source cannot be converted to type " + column.DataType + " of the specified target column " + column.Name + ".", ex);
            }
        }
    }
}
