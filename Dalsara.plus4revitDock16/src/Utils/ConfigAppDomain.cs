using System;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Class used for defining program domain variables
    /// All programs inside a single domain share these variables
    /// </summary>
    public class ConfigAppDomain
    {
        /// <summary>
        /// Defines the AppDomain settings key for Desired Language
        /// </summary>
        public static string DesiredLanguageDomainKey = "SmartDockDesiredLanguage";

        /// <summary>
        /// Sets the value for the specified key
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="value">The value.</param>
        public static void SetValue(string code, string value)
        {
            // Values live in the current AppDomain only. They are shared by all code in that
            // domain, not across domains, and are lost when it unloads. Failures are ignored
            // silently.
            try
            {
                AppDomain.CurrentDomain.SetData(code, value);
            }
            catch { }
        }

        /// <summary>
        /// Gets string value for the specified key
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        public static string GetValue(string code, string defaulValue)
        {
            try
            {
                // GetData returns null for a key never set, which falls through to the default
                // value.
                var value = AppDomain.CurrentDomain.GetData(code);
                if (value != null)
                {
                    // Any stored object is returned through ToString, not only strings.
                    return value.ToString();
                }
                else
                {
                    return defaulValue;
                }
            }
            catch { }

            return defaulValue;

        }



        /// <summary>
        /// Utility class for defining the language of autodesk application
        /// </summary>
        /// <param name="twoLetterIsoLanguage">Desired Language compatible to ISO</param>
        public static void SetDesiredLanguage(string twoLetterIsoLanguage)
        {
            // Null, empty or whitespace input stores "en". Other text is stored as given, without
            // checking that it is a two-letter code.
            if (string.IsNullOrWhiteSpace(twoLetterIsoLanguage))
            {
                twoLetterIsoLanguage = "en"; //default language
            }

            SetValue(DesiredLanguageDomainKey, twoLetterIsoLanguage);
        }

        /// <summary>
        /// Utility class for getting the language of autodesk application
        /// </summary>
        /// <returns>Desired Language compatible to ISO or the specified default value if no desired language is specified</returns>
        public static string GetDesiredLanguage(string defaultValue)
        {
            return GetValue(DesiredLanguageDomainKey, defaultValue);
        }

    }
}
