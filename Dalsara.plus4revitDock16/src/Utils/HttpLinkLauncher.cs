using System.Diagnostics;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Class for starting URLs inside default Internet browser
    /// </summary>
    public static class HttpLinkLauncher
    {
        /// <summary>
        /// Opens the URL inside default Internet browser
        /// </summary>
        /// <param name="link">The URL link</param>
        public static  void OpenLink(string link)
        {
            // Process.Start with a bare string lets the shell open it with the registered program.
            // Any failure is ignored.
            try
            {
                Process.Start(link);
            }
            catch { }
        }


    }
}
