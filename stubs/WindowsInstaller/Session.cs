// Stand-in for Windows Installer's custom-action session (Microsoft.Deployment.WindowsInstaller.Session): keeps the log lines.
using System;
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Session
    {
        public List<string> LogLines { get; } = new List<string>();

        public void Log(string msg)
        {
            LogLines.Add(msg);
            Console.WriteLine(msg);
        }
    }
}
