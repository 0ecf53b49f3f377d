using System.IO;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Static class with helper routines for file operations
    /// </summary>
    public static class InputOutputUtils
    {
        /// <summary>
        /// Returns true if file exists
        /// Returns false instead of throwing for empty or invalid paths
        /// </summary>
        /// <param name="filePath">The file path to the eventualy existing file</param>
        /// <returns></returns>
        public static bool FileExists(this string filePath)
        {
            // An extension on string, so it can be called as path.FileExists(). Null, blank and
            // invalid paths all give false.
            try
            {
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    return File.Exists(filePath);
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Check if the directory path exists
        /// </summary>
        public static bool DirectoryExists(string directoryPath)
        {
            try
            {
                // Blank or null paths give false without touching the file system.
                if (!string.IsNullOrWhiteSpace(directoryPath))
                {
                    return Directory.Exists(directoryPath);
                }
            }
            catch { }
            return false;
        }
    }
}
