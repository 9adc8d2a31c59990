// Stand-in du fournisseur OLE DB (Access / SQL Server Compact) : ni l'un ni l'autre n'existe sur cette machine.
// Seuls les membres qu'appellent PrilaDor.DataBase et ses sous-classes sont présents ; le travail est confié
// à SQLite (Microsoft.Data.Sqlite). La chaîne de connexion OLE DB ne sert que par son « Data Source= ».
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal SqliteConnection Sqlite;

        public OleDbConnection() { }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            // Only Data Source is read and every other key is ignored. A relative path is taken
            // from the program folder, and a missing file throws FileNotFoundException.
            Match source = Regex.Match(ConnectionString ?? "", @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            if (!source.Success)
                throw new InvalidOperationException("Data Source absent de la chaîne de connexion");
            string path = source.Groups[1].Value.Trim();
            if (!Path.IsPathRooted(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!File.Exists(path))
                throw new FileNotFoundException("Base de données introuvable : " + path, path);
            SQLitePCL.Batteries.Init();
            Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString());
            Sqlite.Open();
        }

        public void Close()
        {
            if (Sqlite != null)
                Sqlite.Dispose();
            Sqlite = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class OleDbCommand : IDisposable
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        /// <summary>
        /// CommandType and CommandTimeout are stored but never reach SQLite, so they change nothing
        /// here.
        /// </summary>
        public CommandType CommandType { get; set; }
        public int CommandTimeout { get; set; }

        private SqliteCommand Create()
        {
            SqliteCommand cmd = Connection.Sqlite.CreateCommand();
            // TOP(n) d'Access devient LIMIT n
            string text = CommandText;
            // SQL reaches SQLite almost as written: only the first TOP(n) with parentheses is cut
            // and LIMIT n appended at the very end, so 'SELECT TOP(5) * FROM T;' becomes 'SELECT
            // * FROM T LIMIT 5'.
            Match top = Regex.Match(text, @"\bTOP\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
            if (top.Success)
                text = text.Remove(top.Index, top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;
            cmd.CommandText = text;
            return cmd;
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(Create().ExecuteReader());
        }

        public object ExecuteScalar()
        {
            using (OleDbDataReader reader = ExecuteReader())
            {
                return reader.Read() ? reader[0] : null;
            }
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Create())
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public void Dispose() { }
    }

    public class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader _reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            _reader = reader;
        }

        public int FieldCount { get { return _reader.FieldCount; } }

        public string GetName(int i)
        {
            return _reader.GetName(i);
        }

        public bool Read()
        {
            return _reader.Read();
        }

        public object this[string name]
        {
            get { return this[_reader.GetOrdinal(name)]; }
        }

        // Valeurs typées comme le moteur les rend : bit -> Boolean, int -> Int32, float -> Double, texte -> String
        public object this[int i]
        {
            get
            {
                object value = _reader.GetValue(i);
                if (value == null || value is DBNull)
                    return DBNull.Value;
                string type = (_reader.GetDataTypeName(i) ?? "").ToLowerInvariant();
                if (type.StartsWith("bit"))
                    return value is string ? bool.Parse((string)value) : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
                if (type.Contains("int") || value is long)
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                if (type.Contains("float") || type.Contains("real") || type.Contains("double") || value is double)
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public void Close()
        {
            _reader.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class OleDbDataAdapter
    {
        private readonly string _query;
        private readonly string _connection;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            _query = selectCommandText;
            _connection = selectConnectionString;
        }

        public int Fill(DataTable dataTable)
        {
            using (OleDbConnection con = new OleDbConnection(_connection))
            {
                con.Open();
                OleDbCommand cmd = new OleDbCommand { Connection = con, CommandText = _query };
                using (OleDbDataReader reader = cmd.ExecuteReader())
                {
                    int rows = 0;
                    while (reader.Read())
                    {
                        // Columns come only from the first row and are typed object, so an empty
                        // result adds no columns at all, unlike the real Fill, which builds them
                        // from the schema.
                        if (rows == 0)
                            for (int i = 0; i < reader.FieldCount; i++)
                                if (!dataTable.Columns.Contains(reader.GetName(i)))
                                    dataTable.Columns.Add(reader.GetName(i), typeof(object));
                        DataRow row = dataTable.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader[i];
                        dataTable.Rows.Add(row);
                        rows++;
                    }
                    return rows;
                }
            }
        }
    }
}
