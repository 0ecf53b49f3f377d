/*
 * Multi-value converter that shows an element for a tool group only while that group still holds
 * apps that are not yet installed. It expects exactly two values: the group name, and a
 * ListCollectionView whose Groups are searched for a CollectionViewGroup with that name. The
 * result is Visible when the matching group is non-empty, every item is an AppDescription, and at
 * least one has an AppInstallStatus other than Installed. Every other case, including an
 * exception, gives Collapsed.
 */
using Tallenex.Dock.Api.Model.Apps;
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Linq;
using Dalsara.plus4revitDock16.Models.Activation;
using System.Globalization;
using System.Windows;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    public class ToolGroupAppsInstallStatusToVisibility: MarkupExtension, IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                // Any count other than two, or a null name, skips straight to Collapsed.
                if (values != null && values.Length > 0 && values.Length == 2 &&
                    values[0] != null)
                //first value is the name of the group
                {

                    string toolGroupString = values[0].ToString();

                    if (!string.IsNullOrWhiteSpace(toolGroupString))
                    {
                        var collectionView = (values[1] as ListCollectionView);

                        // Groups is checked for null and emptiness, so a view without grouping
                        // gives Collapsed.
                        if (collectionView != null && collectionView.Groups != null &&
                            collectionView.Groups.Count > 0)
                        {
                            // Names are compared after ToLower on both sides, so "Structure"
                            // matches a group named "STRUCTURE". FirstOrDefault below repeats the
                            // same test and, if several groups match, takes the first.
                            if (collectionView.Groups.Any((g) => g is CollectionViewGroup
                                    && (g as CollectionViewGroup).Name != null &&
                                    (g as CollectionViewGroup).Name.ToString().ToLower() ==
                                    toolGroupString.ToLower()))
                            {
                                CollectionViewGroup group =
                                    collectionView.Groups.FirstOrDefault(
                                        g => g is CollectionViewGroup
                                             && (g as CollectionViewGroup).Name != null &&
                                             (g as CollectionViewGroup).Name.ToString().ToLower() ==
                                             toolGroupString.ToLower()) as CollectionViewGroup;

                                if (group != null && group.Items != null && group.ItemCount > 0)
                                {
                                   
                                    // A group that includes any non-AppDescription item yields
                                    // Collapsed, even if some of its apps are uninstalled.
                                    if (group.Items.All(x => x is AppDescription))
                                    {
                                       

                                        if (!group.Items.All(
                                               x => (x as AppDescription).AppInstallStatus ==
                                                    AppStoreStatus.Installed))
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }

            return Visibility.Collapsed;
        }
         
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Not implemented");
        }

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
