/*
 * A ListCollectionView that calls Refresh whenever an item of its source raises PropertyChanged,
 * so sorting, filtering and grouping follow item edits, except for changes to the properties named
 * in DoNotrefreshForProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Dalsara.plus4revitDock16.Views.WPF.Extensions
{
    public class AutoRefreshableCollectionViewSource : ListCollectionView
    {
        List<string> DoNotrefreshForProperties = new List<string>() { "IsInstallProgressVisible", "InstalProgress", "IsVisibleInAppWindow" };
        public AutoRefreshableCollectionViewSource(IList sourceCollection)
            : base(sourceCollection)
        {
            // Only items present at construction are subscribed; items added to the source later
            // do not trigger refreshes.
            foreach (var item in sourceCollection)
            {
                if (item is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)item).PropertyChanged += CollectionItemPropertyChanged;
            }
        }

        public void CollectionItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (!DoNotrefreshForProperties.Contains(e.PropertyName))
                    this.Refresh();
            }
            catch { }
        }
    }
}
