using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Class dealing with the aregument files that are default output from Advance installer command line
    /// </summary>
    public class InstallArgsParser
    {
        internal const string ArgsFileName = "Ac.Products.Installer.Arguments.txt";

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public Dictionary<string, string> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        /// <summary>
        /// The parameters dictionary
        /// </summary>
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();

        /// <summary>
        /// Builds the InstallArgsParser class
        /// </summary>
        /// <param name="argsFilePath">The arguments file path, used for input</param>
        public InstallArgsParser(string argsFilePath)
        {
            // A missing or unreadable file leaves Parameters empty rather than throwing.
            try
            {
                if (File.Exists(argsFilePath))
                {
                    string[] args = File.ReadAllLines(argsFilePath);
                    ParseParametes(args);
                }
            }
            catch { }
        }

        /// <summary>
        /// Parses the parametes.
        /// </summary>
        /// <param name="args">The args.</param>
        private void ParseParametes(string[] args)
        {
            try
            {
                // Each line is either a key starting with "/" or the value for the key above it.
                // For example, lines "/lang", "de", "/silent" give {lang: "de", silent: ""}. Lines
                // not preceded by a key are skipped.
                for (int i = 0; i < args.Count(); i++)
                {
                    if (IsKey(args[i]))
                    {
                        string key = ParseKey(args[i]);
                        string value = ParseValue(args, i + 1);
                        // For a key that appears twice, the first value is kept.
                        if (Parameters.ContainsKey(key) == false)
                        {
                            Parameters.Add(key, value);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the value following a key. Returns empty string if there is none
        /// </summary>
        /// <param name="args"></param>
        /// <param name="i">index of the value following the key</param>
        /// <returns></returns>
        private string ParseValue(string[] args, int i)
        {
            try
            {
                // A key on the last line has no following line and gets an empty value.
                if (args != null && args.Length > 0 && i <= args.Length - 1)
                {

                    // A following line that starts with "/" is the next key, so a value can never
                    // begin with a slash.
                    if (IsKey(args[i]))
                    {
                        return "";
                    }
                    else
                    {
                        return args[i];
                    }
                }


            }
            catch { }

            return "";
        }

        /// <summary>
        /// Indicates if the aregument is single "key" 
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns>
        ///   <c>true</c> if the specified argument is  "key"; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsKey(string arg)
        {
            // Only a "/" as the very first character makes a key; a line with leading spaces is
            // treated as a value.
            if (!string.IsNullOrWhiteSpace(arg) && arg.StartsWith(@"/"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the key from the arguemen
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns></returns>
        public static string ParseKey(string arg)
        {
            try
            {
                // Every slash in the argument is removed, not only the leading one.
                return arg.Replace(@"/", "");
            }
            catch { }
            return "";
        }
    }
}
