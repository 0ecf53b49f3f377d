using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Models;
using System.IO;
using System.Xml;

namespace Ac.AppApi.Models.Menu
{
    public static class DocableMenuLoader
    {
        /// <summary>
        /// Builds the app's menu from the commands its .addin manifest declares (AddIn entries of
        /// Type "Command": Text, FullClassName, Assembly relative to the manifest) and stores it in
        /// app.Menu. Null when the manifest declares no command; the app is then reached through
        /// its own ribbon toolbar.
        /// </summary>
        public static DocableMenu LoadMenus(SmartRevitAppModel app)
        {
            DocableMenuGroup group = new DocableMenuGroup();
            group.Definition.Text = app.AppName;
            string addinPath = ReadAppFromDtxController.FindAddinFile(app.AssemblyLocation);
            if (addinPath != null)
            {
                XmlDocument addin = new XmlDocument();
                addin.Load(addinPath);
                foreach (XmlElement command in addin.SelectNodes("/RevitAddIns/AddIn[@Type='Command']"))
                {
                    group.MenuItems.Add(new DockableMenuItem
                    {
                        AssemblyPath = Path.Combine(Path.GetDirectoryName(addinPath), command["Assembly"].InnerText),
                        ClassName = command["FullClassName"].InnerText,
                        Text = command["Text"]?.InnerText ?? ""
                    });
                }
            }

            app.Menu = null;
            if (group.MenuItems.Count > 0)
            {
                app.Menu = new DocableMenu();
                app.Menu.MenuGroups.Add(group);
            }
            return app.Menu;
        }
    }
}
