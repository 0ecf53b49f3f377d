/*
 * Plain data holder for one file copy: a source root and folder, a target root and folder, and the
 * file name. All five are public fields that the constructor sets once and any code can overwrite
 * later.
 */
namespace Tallenex.Dock.AppRemover.Model.Install
{
    /// <summary>
    /// Source and target locations of a single copied file.
    /// </summary>
    public class CopyFileInfo
    {
        public string SourceRootFolder;

        public string SourceFolder;

        public string TargetRootFolder;

        public string TargetFolder;

        public string FileName;

        public CopyFileInfo(string sourceRootFolder, string sourceFolder, string targetRootFolder, string targetFolder, string fileName)
        {
            SourceRootFolder = sourceRootFolder;
            SourceFolder = sourceFolder;
            TargetRootFolder = targetRootFolder;
            TargetFolder = targetFolder;
            FileName = fileName;
        }
    }
}
