using Dalsara.plus4revitDock16.Utils;

namespace Dalsara.plus4revitDock16.Views.Themes.General
{
    public static class ItemStylesGeneral
    {
        /// <summary>
        /// Opens a support mail (a mailto: link) in the default mail program.
        /// </summary>
        public static void SendAgaSupportEmail(string mailtoLink)
        {
            HttpLinkLauncher.OpenLink(mailtoLink);
        }
    }
}
