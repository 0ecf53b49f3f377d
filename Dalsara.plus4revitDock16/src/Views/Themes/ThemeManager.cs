using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Xml;

namespace Dalsara.plus4revitDock16.Views.Themes
{
    /// <summary>
    /// The theme shipped beside the add-in in Dalsara.plus4revitDock16.Theme.xml: the root's Name
    /// attribute names the theme and each child element holds one setting, e.g.
    /// &lt;StoreUrl&gt;...&lt;/StoreUrl&gt;. The file is read on every call, so an edit applies
    /// at once.
    /// </summary>
    public static class ThemeManager
    {
        public static Theme SelectedTheme
        {
            get { return new Theme(Load().DocumentElement.GetAttribute("Name")); }
        }

        /// <summary>
        /// Null when the theme has no such setting.
        /// </summary>
        public static string GetValue(string key)
        {
            return Load().DocumentElement[key]?.InnerText;
        }

        /// <summary>
        /// 0 when the setting is missing or not a number.
        /// </summary>
        public static int GetValueInt(string key)
        {
            int.TryParse(GetValue(key), out int value);
            return value;
        }

        /// <summary>
        /// False unless the setting reads "true" (any case).
        /// </summary>
        public static bool GetValueBoolean(string key)
        {
            bool.TryParse(GetValue(key), out bool value);
            return value;
        }

        /// <summary>
        /// Gives the page the theme's PrimaryColor as its PrimaryColorBackgroundBrush; without one
        /// the page keeps its own.
        /// </summary>
        public static void ApplyCurrentTheme(System.Windows.Controls.Page page)
        {
            string color = GetValue("PrimaryColor");
            if (!string.IsNullOrWhiteSpace(color))
            {
                page.Resources["PrimaryColorBackgroundBrush"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }
        }

        public static string GetGettingStartedLink()
        {
            return GetValue("GettingStartedLink");
        }

        public static string GetContentURL()
        {
            return GetValue("ContentUrl");
        }

        private static XmlDocument Load()
        {
            XmlDocument theme = new XmlDocument();
            theme.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Dalsara.plus4revitDock16.Theme.xml"));
            return theme;
        }
    }

    public class Theme
    {
        public Theme(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
