/*
 * Resolves where the running assembly lives and which folder holds it, returning both as Uri
 * values and caching them in static fields; it also copies a file to a new location.
 * GetInstallLocation depends on the path that GetAssemblyPath caches, and calls it first when
 * nothing is cached yet.
 */
using System;
using System.IO;


namespace Dalsara.plus4revitDock16.Helpers
{
    /// <summary>Static class of helper functions</summary>
    class HelperClass
    {
        #region Static Internal Methods
        private static Uri furlAssemblyPath;
        private static Uri durlInstallFolder;
        internal static Uri GetAssemblyPath()
        {
            furlAssemblyPath = new Uri(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return furlAssemblyPath;
        }
        internal static Uri GetInstallLocation()
        {
            if (furlAssemblyPath == null)
            {
                GetAssemblyPath();
            }
            // The trailing backslash matters: a relative Uri combined with this folder then
            // resolves inside it, whereas without the slash the last folder segment would be
            // replaced.
            durlInstallFolder = new Uri(Path.GetDirectoryName(furlAssemblyPath.LocalPath) + "\\");

            return durlInstallFolder;
        }
        internal static void CopyFile(Uri OriginalFile, Uri NewFile)
        {
            string NewFileFolder = Path.GetDirectoryName(NewFile.LocalPath);
            if (!Directory.Exists(NewFileFolder))
            {
                Directory.CreateDirectory(NewFileFolder);
            }
            // The target folder is created first so the copy cannot fail for a missing directory;
            // this File.Copy overload throws if NewFile already exists.
            System.IO.File.Copy(OriginalFile.LocalPath, NewFile.LocalPath);
        }
        #endregion
    }
}
