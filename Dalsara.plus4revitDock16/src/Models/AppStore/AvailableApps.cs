/*
 * Holds the apps offered for one Revit version, read from catalog XML with RevitVersion as an
 * attribute. Only replacing the whole Apps list raises PropertyChanged. Changing RevitVersion or
 * editing the list's contents raises nothing. Both finders scan Apps in order and return the first
 * match, or null.
 */
using Tallenex.Dock.Api.Model.Apps;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Dalsara.plus4revitDock16.Models.AppStore
{
    public class AvailableApps : INotifyPropertyChanged
    {
        List<AppDescription> apps = new List<AppDescription>();
        string revitVersion;

        public AvailableApps()
        {
        }

        [XmlAttribute]
        public string RevitVersion
        {
            get { return revitVersion; }
            set { revitVersion = value; }
        }

        public List<AppDescription> Apps
        {
            get { return apps; }
            // Raised on every assignment, even when the same list is assigned again.
            set { apps = value; OnPropertyChanged("Apps"); }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        #endregion INotifyPropertyChanged Members

        public AppDescription FindApp(string appGuid)
        {
            // The GUID comparison is exact and case-sensitive.
            foreach (var app in Apps)
            {
                if (app.AppGUID == appGuid)
                {
                    return app;
                }
            }
            return null;
        }
        public AppDescription FindAppByFeatureName(string featureName)
        {
            foreach (var app in Apps)
            {
                // The comparison ignores case, so "abc" finds an app whose AppShortName is "ABC".
                // A null featureName matches the first app whose AppShortName is null.
                if (string.Equals(app.AppShortName, featureName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return app;
                }
            }
            return null;
        }
    }
}
