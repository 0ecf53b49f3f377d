/*
 * Reads installer settings with XmlSerializer from a fixed config file beside the running
 * assembly, and records which path they came from. Only four instance members are read from XML:
 * Languages, LicenceAgreementFileName and the two ComponentIds fields. The folder and file names
 * keep their coded defaults. Load returns null when the file cannot be opened or parsed, and
 * ToString gives the one-line summary that Load writes to the log.
 */
using Tallenex.Logging;
using Tallenex.Products;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Tallenex.Dock.AppRemover.Model.Install
{
    /// <summary>
    /// Installer settings read from XML. Members marked XmlIgnore keep their defaults and are never
    /// read from the file.
    /// </summary>
    public class SetupConfiguration
    {
        /// <summary>
        /// Static, so XmlSerializer skips it whatever the attribute says; changing it changes which
        /// file Load opens.
        /// </summary>
        [XmlIgnore]
        public static string  ConfigFileName = "Tallenex.Products.Installer.cfg";

        /// <summary>
        /// Has no initializer, so this stays null when the XML has no Languages element.
        /// </summary>
        public List< string> Languages;

        /// <summary>
        /// Relative folder names with backslash separators; XmlIgnore keeps them at these values
        /// even if the file names them.
        /// </summary>
        [XmlIgnore]
        public string FolderSourceAddins = "Files\\Addins";

        [XmlIgnore]
        public string FolderSourceProgram = "Files\\Program";

        [XmlIgnore]
        public string FolderSourceLibrary = "Files\\Library";

        [XmlIgnore]
        public string FolderTargetSetup = "_Setup";

        [XmlIgnore]
        public string IconFileName = "Tallenex.Products.Installer.ico";

        [XmlIgnore]
        public string CustomInstallTopImageFileName = "InstallTopImage.png";

        [XmlIgnore]
        public string CustomInstallLeftImageFileName = "InstallLeftImage.png";

        public string LicenceAgreementFileName;

        public ComponentIds AllowComponentsOfTheSameVersionOnly;

        public ComponentIds AllowComponentsOfTheSameOrNewerVersionOnly;

        /// <summary>
        /// Set only by Load after a successful read; a configuration built with the constructor
        /// leaves it null.
        /// </summary>
        [XmlIgnore]
        public string LoadedFromFile;

        /// <summary>
        /// Public parameterless constructor required by XmlSerializer.
        /// </summary>
        public SetupConfiguration()
        {
        }

        public static SetupConfiguration Load()
        {
            CommonMemLog.WriteLine(string.Concat(typeof(SetupConfiguration).ToString(), ".Load()."));
            // GetExecutingAssembly is the assembly holding this class, which can differ from the
            // process's entry assembly.
            string location = Assembly.GetExecutingAssembly().Location;
            string assemblyFolder = Path.GetDirectoryName(location);
            // The config file is expected next to the running assembly, not in the working
            // directory.
            string configFilePath = Path.Combine(assemblyFolder, SetupConfiguration.ConfigFileName);
            CommonMemLog.WriteLine(string.Concat(typeof(SetupConfiguration).ToString(), ".Load() loading from file '", configFilePath, "'"));
            SetupConfiguration configuration = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SetupConfiguration));
                // FileMode.Open throws when the file is missing; the outer catch logs it as an
                // open error and null is returned.
                FileStream fileStream = new FileStream(configFilePath, FileMode.Open, FileAccess.Read);
                try
                {
                    try
                    {
                        configuration = xmlSerializer.Deserialize(fileStream) as SetupConfiguration;
                        if (configuration != null)
                        {
                            configuration.LoadedFromFile = configFilePath;
                        }
                        // When deserializing returns null, this throws a NullReferenceException,
                        // which the catch below logs, and null is returned.
                        CommonMemLog.WriteLine(string.Concat(typeof(SetupConfiguration).ToString(), ".Load() loaded '", configuration.ToString(), "'"));
                    }
                    catch (Exception exception)
                    {
                        CommonMemLog.WriteLine(string.Concat(typeof(SetupConfiguration).ToString(), ".Load() error deserializing file."));
                        CommonMemLog.WriteLine(exception.ToString());
                    }
                }
                finally
                {
                    fileStream.Close();
                }
            }
            catch (Exception exception)
            {
                CommonMemLog.WriteLine(string.Concat(typeof(SetupConfiguration).ToString(), ".Load() error opening file."));
                CommonMemLog.WriteLine(exception.ToString());
            }
            return configuration;
        }

        public override string ToString()
        {
            // string.Concat treats null members as empty text, so an unset field shows as ''.
            return string.Concat("Configuration(Languages = '", this.Languages, "',LicenceAgreementFileName = '", this.LicenceAgreementFileName, "',AllowComponentsOfTheSameVersionOnly = '", this.AllowComponentsOfTheSameVersionOnly, "',AllowComponentsOfTheSameOrNewerVersionOnly = '", this.AllowComponentsOfTheSameOrNewerVersionOnly, "',LoadedFromFile = '", this.LoadedFromFile, "',FolderSourceAddins = '", this.FolderSourceAddins, "',FolderSourceProgram = '", this.FolderSourceProgram, "',FolderSourceLibrary = '", this.FolderSourceLibrary, "',FolderTargetSetup = '", this.FolderTargetSetup, "')");
        }
    }
}
