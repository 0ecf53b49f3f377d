/*
 * Holds an install record as public string lists that XmlSerializer writes to and reads from one
 * fixed file name inside a folder. Save appends the record's own path to CopiedFiles and then
 * serializes, so an uninstall driven by the record also deletes the record. Load(folder) reads
 * from a single folder. Load with travelUp retries in up to seven parent folders. LookupForInfo
 * searches a whole subtree through LoadFromFile, which takes a full file path. Read failures are
 * logged or swallowed and reach callers as null.
 */
using Tallenex.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Tallenex.Dock.AppRemover.Model.Install
{
    /// <summary>
    /// XML install record, saved beside the installed files, that lists everything an uninstall
    /// must undo.
    /// </summary>
    public class InstallInfo
    {
        /// <summary>
        /// Each list starts empty, so a new record, or one whose XML leaves a list out, iterates as
        /// empty rather than null; the uninstall loops over these lists without null checks.
        /// </summary>
        public List<string> UsedRootFolders = new List<string>();

        /// <summary>
        /// Full paths of files placed by the install; the uninstall deletes each one that still
        /// exists, one at a time.
        /// </summary>
        public List<string> CopiedFiles = new List<string>();

        /// <summary>
        /// Ordered path elements, not full paths: the uninstall joins them in list order to prune
        /// empty keys, so reordering them changes which keys are tried.
        /// </summary>
        public List<string> UsedRootRegistryKeys = new List<string>();

        /// <summary>
        /// Key names relative to a fixed keys path; the uninstall puts that path in front and
        /// deletes each whole subtree.
        /// </summary>
        public List<string> AddedRegistryKeys = new List<string>();

        public List<string> AddedLibraryNames = new List<string>();

        /// <summary>
        /// Private, so XmlSerializer leaves it out of the XML; Save, both folder-based loaders and
        /// LookupForInfo all use this one name.
        /// </summary>
        private static string FileName
        {
            get
            {
                return "Tallenex.Products.Installer.InstallInfo.xml";
            }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to build instances when
        /// loading.
        /// </summary>
        public InstallInfo()
        {
        }

        /// <summary>
        /// Returns false after logging when the file cannot be created or serialized. Each call
        /// appends to CopiedFiles again, so saving twice lists the record path twice, and a failed
        /// save still leaves the path added.
        /// </summary>
        public bool Save(string folderPath)
        {
            string filePath = Path.Combine(folderPath, InstallInfo.FileName);
            // Adds the record itself to CopiedFiles before serializing, so the uninstall also
            // deletes this file.
            CopiedFiles.Add(filePath);
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(InstallInfo));
                // FileMode.Create overwrites an existing record, so a serialization failure after
                // this point can leave a truncated file behind.
                FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                try
                {
                    try
                    {
                        xmlSerializer.Serialize(fileStream, this);
                    }
                    catch (Exception exception)
                    {
                        CommonMemLog.WriteLine(string.Concat(typeof(InstallInfo).ToString(), ".Save() error serializing file."));
                        CommonMemLog.WriteLine(exception.ToString());
                        return false;
                    }
                }
                finally
                {
                    fileStream.Close();
                }
            }
            catch (Exception exception)
            {
                CommonMemLog.WriteLine(string.Concat(typeof(InstallInfo).ToString(), ".Save() error creating file."));
                CommonMemLog.WriteLine(exception.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read, and never throws.
        /// </summary>
        public static InstallInfo Load(string folderPath)
        {
            // folderPath must not be null: this Combine runs before the try, so its
            // ArgumentNullException would leave the method.
            string filePath = Path.Combine(folderPath, InstallInfo.FileName);
            InstallInfo installInfo = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(InstallInfo));
                // A missing file skips reading and returns null without writing to the log.
                if (File.Exists(filePath))
                {
                    FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    try
                    {
                        try
                        {
                            // A parse error is logged below and leaves installInfo null; the
                            // finally still closes the stream either way.
                            installInfo = xmlSerializer.Deserialize(fileStream) as InstallInfo;
                        }
                        catch (Exception exception)
                        {
                            CommonMemLog.WriteLine(string.Concat(typeof(InstallInfo).ToString(), ".Load() error deserializing file."));
                            CommonMemLog.WriteLine(exception.ToString());
                        }
                    }
                    finally
                    {
                        fileStream.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                CommonMemLog.WriteLine(string.Concat(typeof(InstallInfo).ToString(), ".Load() error opening file."));
                CommonMemLog.WriteLine(exception.ToString());
            }
            return installInfo;
        }

        /// <summary>
        /// Same steps as Load(string) but takes the full file path, which LookupForInfo gets from
        /// its directory search.
        /// </summary>
        public static InstallInfo LoadFromFile(string filePath)
        {
            InstallInfo installInfo = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(InstallInfo));
                if (File.Exists(filePath))
                {
                    FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    try
                    {
                        try
                        {
                            installInfo = xmlSerializer.Deserialize(fileStream) as InstallInfo;
                        }
                        catch (Exception exception)
                        {
                            CommonMemLog.WriteLine(string.Concat(typeof(InstallInfo).ToString(), ".Load() error deserializing file."));
                            CommonMemLog.WriteLine(exception.ToString());
                        }
                    }
                    finally
                    {
                        fileStream.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                CommonMemLog.WriteLine(string.Concat(typeof(InstallInfo).ToString(), ".Load() error opening file."));
                CommonMemLog.WriteLine(exception.ToString());
            }
            return installInfo;
        }

        /// <summary>
        /// Checks folderPath and then up to 7 parent folders. When the root is passed,
        /// GetDirectoryName returns null and the throw this causes is swallowed for each remaining
        /// try.
        /// </summary>
        public static InstallInfo Load(string folderPath, bool travelUp, out string foundInFolderPath)
        {
            // Holds folderPath when nothing is found, so callers must test the result rather than
            // this value.
            foundInFolderPath = folderPath;
            // The starting folder itself is tried before any parent.
            InstallInfo installInfo = InstallInfo.Load(folderPath);
            int levelsUp = 0;
            // Every pass counts toward the limit whether or not a file is found, so at most eight
            // folders are checked: the start plus seven parents.
            while (installInfo == null && levelsUp < 7)
            {
                levelsUp++;
                try
                {
                    folderPath = Path.GetDirectoryName(folderPath);
                    string filePath = Path.Combine(folderPath, InstallInfo.FileName);
                    // foundInFolderPath moves only where the file exists; if that file then fails
                    // to deserialize, the loop keeps climbing while foundInFolderPath still names
                    // that folder.
                    if (File.Exists(filePath))
                    {
                        foundInFolderPath = folderPath;
                        installInfo = InstallInfo.Load(folderPath);
                    }
                }
                catch
                {
                }
            }
            return installInfo;
        }

        /// <summary>
        /// Returns null for a null or whitespace folder, when no record exists anywhere below, or
        /// when the search itself throws.
        /// </summary>
        public static InstallInfo LookupForInfo(string installedAppVersionFolder)
        {
            InstallInfo installInfo = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(installedAppVersionFolder))
                {
                    // With AllDirectories, one unreadable subfolder makes GetFiles throw, and the
                    // outer catch then returns null for the whole search.
                    string[] files = Directory.GetFiles(installedAppVersionFolder, InstallInfo.FileName, SearchOption.AllDirectories);
                    if (files != null && files.Length > 0)
                    {
                        // Sorts by shortest path so that the shallowest record is tried first. The
                        // first one that loads wins.
                        files = files.OrderBy(x => x.Length).ToArray();
                        // OrderBy is stable, so paths of equal length keep the order GetFiles
                        // returned; a record that fails to load is passed over for the next one.
                        foreach (string file in files)
                        {
                            try
                            {
                                if (File.Exists(file))
                                {
                                    installInfo = InstallInfo.LoadFromFile(file);
                                    if (installInfo != null)
                                    {
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return installInfo;
        }
    }
}
