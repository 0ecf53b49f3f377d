using System.IO;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Static helper class for working with files
    /// </summary>
    public static class IOUtils
    {
        /// <summary>
        /// Delete the specified file.
        /// It will not rise an exception if the file is not found!
        /// </summary>
        /// <param name="fullPath">The full path of the file to be deleted.</param>
        public static void DeleteFile(string fullPath)
        {
            try
            {
                // Besides a missing file, errors such as a locked file or denied access are also
                // swallowed. The file may therefore still exist afterwards.
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
            }
            catch { }
        }
    }
}
