// Stand-in for Layui.Core's application helpers (Layui.Core.AppHelper).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Threading.Tasks;

namespace Layui.Core.AppHelper
{
    public static class ConfigHelper
    {
        /// <summary>
        /// The application setting of that key, null when it is missing.
        /// </summary>
        public static string ReadValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }

    public static class GeneralToolsHelper
    {
        public static async Task<List<string>> ReadLargeFileAsync(string path)
        {
            var lines = new List<string>();
            using (var reader = new StreamReader(path))
            {
                string line;
                while ((line = await reader.ReadLineAsync()) != null) lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// The first line gives the column names; each further non-empty line is a row, split at
        /// commas.
        /// </summary>
        public static DataTable ReadCsvFile(string path)
        {
            var table = new DataTable();
            using (var reader = new StreamReader(path))
            {
                var header = reader.ReadLine();
                if (header == null) return table;
                foreach (var name in header.Split(',')) table.Columns.Add(name);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0) continue;
                    var fields = line.Split(',');
                    var row = table.NewRow();
                    for (int i = 0; i < fields.Length && i < table.Columns.Count; i++) row[i] = fields[i];
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC, as local time.
        /// </summary>
        public static DateTime ConvertUnixTimestampToDateTime(double seconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }

        public static double CalculateSecondsDifference(DateTime start, DateTime end)
        {
            return (end - start).TotalSeconds;
        }
    }
}
