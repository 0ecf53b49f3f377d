// Stand-in for the Windows Installer package API (DTF InstallPackage), unpacking through Debian's msitools.
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller.Package
{
    public class InstallPackage : IDisposable
    {
        private readonly string packagePath;

        public InstallPackage(string packagePath)
        {
            // msiextract takes the file's own path: a Windows path's backslashes become separators.
            this.packagePath = packagePath.Replace('\\', Path.DirectorySeparatorChar);
            this.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(packagePath));
        }

        public string WorkingDirectory { get; set; }

        /// <summary>Unpacks every file of the package under WorkingDirectory, laid out by its Directory table.</summary>
        public void ExtractFiles()
        {
            ProcessStartInfo info = new ProcessStartInfo("msiextract", "-C \"" + this.WorkingDirectory + "\" \"" + this.packagePath + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            using (Process p = Process.Start(info))
            {
                // msiextract exits 0 even when it cannot open the package; it tells only on stderr.
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0 || error.Trim().Length > 0)
                {
                    throw new InvalidOperationException("msiextract failed on " + this.packagePath + ": " + error);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
