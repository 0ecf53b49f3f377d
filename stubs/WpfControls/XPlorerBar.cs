// Stand-in for the ZonaTools.XPlorerBar controls: an items bar of expandable sections holding clickable items.
using System.Windows;
using System.Windows.Controls;

namespace ZonaTools.XPlorerBar
{
    public class XPlorerBar : ItemsControl
    {
        public bool AllowMultipleExpands { get; set; } = true;

        public XPlorerBar()
        {
            AddHandler(Expander.ExpandedEvent, new RoutedEventHandler(Section_Expanded));
        }

        void Section_Expanded(object sender, RoutedEventArgs e)
        {
            if (AllowMultipleExpands)
            {
                return;
            }
            foreach (object item in Items)
            {
                XPlorerSection section = item as XPlorerSection;
                if (section != null && section != e.OriginalSource)
                {
                    section.IsExpanded = false;
                }
            }
        }
    }

    public class XPlorerSection : Expander
    {
    }

    public class XPlorerItem : Button
    {
        public string ItemText
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }

    public static class ThemeManager
    {
        /// <summary>
        /// The stand-in ships no themes; the controls keep the default WPF look.
        /// </summary>
        public static void SetTheme(XPlorerBar bar, string themeName)
        {
        }
    }
}
