// Stand-in for Windows Installer's package database (Microsoft.Deployment.WindowsInstaller): reads tables through msitools' msiinfo.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum DatabaseOpenMode
    {
        ReadOnly
    }

    public class Database : IDisposable
    {
        readonly string filePath;

        public Database(string filePath, DatabaseOpenMode mode)
        {
            // msitools take the file's own path: a Windows path's backslashes become separators.
            this.filePath = filePath.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }

        public View OpenView(string sqlFormat)
        {
            return new View(filePath, sqlFormat);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Supports the one query shape the callers use: SELECT column FROM table [WHERE column = 'value'].
    /// </summary>
    public class View : IDisposable
    {
        static readonly Regex Query = new Regex(
            @"^\s*SELECT\s+`?(\w+)`?\s+FROM\s+`?(\w+)`?(?:\s+WHERE\s+`?(\w+)`?\s*=\s*'([^']*)')?\s*$", RegexOptions.IgnoreCase);

        readonly string filePath;
        readonly Match query;
        readonly Queue<Record> rows = new Queue<Record>();

        internal View(string filePath, string sql)
        {
            this.filePath = filePath;
            query = Query.Match(sql);
            if (!query.Success)
            {
                throw new NotSupportedException("Unsupported query: " + sql);
            }
        }

        public void Dispose()
        {
        }

        public void Execute()
        {
            rows.Clear();
            string[] lines = ExportTable(query.Groups[2].Value).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // msiinfo prints the column names, the column types and the table name before the rows.
            List<string> columns = new List<string>(lines[0].Split('\t'));
            int selected = IndexOf(columns, query.Groups[1].Value);
            int where = query.Groups[3].Success ? IndexOf(columns, query.Groups[3].Value) : -1;
            for (int i = 3; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split('\t');
                if (where < 0 || fields[where] == query.Groups[4].Value)
                {
                    rows.Enqueue(new Record(fields[selected]));
                }
            }
        }

        public Record Fetch()
        {
            return rows.Count > 0 ? rows.Dequeue() : null;
        }

        static int IndexOf(List<string> columns, string column)
        {
            int index = columns.IndexOf(column);
            if (index < 0)
            {
                throw new InvalidOperationException("Unknown column: " + column);
            }
            return index;
        }

        string ExportTable(string table)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("msiinfo")
            {
                Arguments = string.Format("export \"{0}\" {1}", filePath, table),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(string.Format("msiinfo export {0} {1} failed: {2}", filePath, table, error));
                }
                return output;
            }
        }
    }

    public class Record
    {
        readonly string[] fields;

        internal Record(params string[] fields)
        {
            this.fields = fields;
        }

        /// <summary>
        /// Fields are numbered from 1, as in Windows Installer.
        /// </summary>
        public string GetString(int field)
        {
            return fields[field - 1];
        }
    }
}
