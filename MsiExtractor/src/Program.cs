using System.IO;
using Microsoft.Deployment.WindowsInstaller.Package;

namespace Tallenex.Dock.MsiExtractor
{
    internal class Program
    {
        /// <summary>
        /// The arguments are pairs of "package.msi" "target folder". Each package's files are
        /// unpacked into its folder; a pair that fails is skipped.
        /// </summary>
        private static void Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                try
                {
                    Directory.CreateDirectory(args[i + 1]);
                    using (InstallPackage package = new InstallPackage(args[i]))
                    {
                        package.WorkingDirectory = args[i + 1];
                        package.ExtractFiles();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
