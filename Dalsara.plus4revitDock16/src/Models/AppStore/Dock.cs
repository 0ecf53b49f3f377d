/*
 * Plain data record for the dock installer entry of one Revit version, read from the store
 * catalog. AppStoreSource.GetLattestDock picks an entry by RevitVersion. RevitVersion and AppGUID
 * are serialized as XML attributes, and the other properties as child elements named after the
 * properties.
 */
using Tallenex.Dock.Api.Model.Apps;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Dalsara.plus4revitDock16.Models.AppStore
{
    public class Dock : INotifyPropertyChanged
    {
        
        string revitVersion;

        public Dock()
        {

        }
        [XmlAttribute]
        public string RevitVersion
        {
            get { return revitVersion; }
            set { revitVersion = value; }
        }

        string appGUID;

        [XmlAttribute]
        public string AppGUID
        {
            get { return appGUID; }
            set { appGUID = value; }
        }

        string icVersion;

        public string Version
        {
            get { return icVersion; }
            set { icVersion = value; }
        }

        string icStatus;

        public string Status
        {
            get { return icStatus; }
            set { icStatus = value; }
        }

        string installerUrl;

        public string InstallerUrl
        {
            get { return installerUrl; }
            set { installerUrl = value; }
        }

        string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }

}
