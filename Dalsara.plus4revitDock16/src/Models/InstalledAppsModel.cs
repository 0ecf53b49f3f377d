/*
 * Keeps process-wide static state for the dock: an observable collection of loaded apps and a list
 * of uninstalled app names. Lookup and visibility checks scan the loaded collection in order.
 */
using Tallenex.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock16.Views.WPF;
using System;
using System.Collections.Generic;

namespace Dalsara.plus4revitDock16.Models
{
    internal class InstalledAppsModel
    {
        public static List<string> UninstalledApps = new List<string>();

        /// <summary>
        /// Linear scan comparing lowercased GUIDs, so "ABC" matches "abc". It returns the first
        /// match, or null if there is none. appGuid must not be null.
        /// </summary>
        public static SmartRevitAppModel FindApp(string appGuid)
        {
            SmartRevitAppModel found = null;
            foreach (SmartRevitAppModel loadedApp in LoadedApps)
            {
                if (loadedApp.AppGUID.ToLower() == appGuid.ToLower())
                {
                    found = loadedApp;
                    break;
                }
            }
            return found;
        }

        private static ObservableCollectionWithItemChangeEvent<SmartRevitAppModel> icLoadedApps = new ObservableCollectionWithItemChangeEvent<SmartRevitAppModel>();
        public static ObservableCollectionWithItemChangeEvent<SmartRevitAppModel> LoadedApps
        {
            get { return icLoadedApps; }
        }

        /// <summary>
        /// Puts nulls first: null against "A" gives -1, and two nulls give 0. Non-null apps compare
        /// by AppName using culture-sensitive string.Compare.
        /// </summary>
        private static int CompareLoadedAppsByAlphabeticName(SmartRevitAppModel x, SmartRevitAppModel y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    return string.Compare(x.AppName, y.AppName);
                }
            }
        }

        /// <summary>
        /// Returns true at the first app visible in the app window. Any exception during the scan
        /// is swallowed and gives false.
        /// </summary>
        public static bool IsAnyAppVisibleInToolTab()
        {
            try
            {

                if (LoadedApps != null && LoadedApps.Count > 0)
                {
                    foreach (var app in LoadedApps)
                    {
                        if (app.IsVisibleInAppWindow) { return true; }
                    }
                }

            }
            catch
            {
            }
            return false;
        }
    }
}
