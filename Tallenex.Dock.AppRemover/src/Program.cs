/*
 * Treats each command-line argument as a path to an uninstall info file and uninstalls that app
 * from the current-user hive, continuing past any argument that throws.
 */
using Tallenex.Dock.AppRemover.Controllers;

namespace Tallenex.Dock.AppRemover
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            try
            {
                foreach (string folder in args)
                {
                    try
                    {
                        (new UninstallAppController(folder, "")).UninstallApp(null, false);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }
    }
}
