using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Tallenex.Logging
{
    /// <summary>
    /// Log shared by the dock's parts: each line is kept in memory with its time and passed to the
    /// trace listeners.
    /// </summary>
    public static class CommonMemLog
    {
        private static readonly List<string> lines = new List<string>();

        public static void WriteLine(string line)
        {
            string entry = string.Concat(DateTime.Now.ToString("HH:mm:ss.fff"), " ", line);
            lock (CommonMemLog.lines)
            {
                CommonMemLog.lines.Add(entry);
            }
            Trace.WriteLine(entry);
        }
    }
}
