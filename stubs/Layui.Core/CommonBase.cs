// Stand-in for Layui.Core's file and database helpers (Layui.Core.Common.CommonBase).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Layui.Core.Common.CommonBase
{
    /// <summary>
    /// Runs queries on the SQLite database of the connection string.
    /// </summary>
    public class SQLiteHelper : IDisposable
    {
        private readonly SQLiteConnection _connection;

        public SQLiteHelper(string connectionString)
        {
            _connection = new SQLiteConnection(connectionString);
            _connection.Open();
        }

        public DataTable ExecuteQueryTable(string sql)
        {
            var table = new DataTable();
            using (var command = new SQLiteCommand(sql, _connection))
            using (var adapter = new SQLiteDataAdapter(command))
            {
                adapter.Fill(table);
            }
            return table;
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }

    /// <summary>
    /// Reads an INI file: [section] lines, key=value lines and ; comments.
    /// </summary>
    public class IniFileHelper
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFileHelper(string path)
        {
            Dictionary<string, string> section = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    var name = line.Substring(1, line.Length - 2).Trim();
                    if (!_sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        _sections[name] = section;
                    }
                    continue;
                }
                int equals = line.IndexOf('=');
                if (section == null || equals <= 0) continue;
                section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            if (_sections.TryGetValue(section, out var values) && values.TryGetValue(key, out var value)) return value;
            return defaultValue;
        }

        public int ReadInteger(string section, string key, int defaultValue)
        {
            return int.TryParse(ReadString(section, key, null), out var value) ? value : defaultValue;
        }
    }
}
