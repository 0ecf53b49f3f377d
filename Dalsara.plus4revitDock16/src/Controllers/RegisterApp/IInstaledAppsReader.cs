using Dalsara.plus4revitDock16.Models;
using System.Collections.Generic;

namespace Dalsara.plus4revitDock16.Controllers.RegisterApp
{
    /// <summary>
    /// Lists the apps installed for the dock and loads them into InstalledAppsModel.
    /// </summary>
    internal interface IInstaledAppsReader
    {
        void LoadInstalledAppsModel();
        List<SmartRevitAppModel> GetInstalledApps();
    }
}
