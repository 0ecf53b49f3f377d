/*
 * Pairs the running dock's version with the newest dock listed in the shop. The constructor reads
 * the current version from the assembly attribute and queries MyApps for the latest dock. When the
 * shop returns nothing, Newest keeps version 0.0 and an empty description.
 */
using Dalsara.plus4revitDock16.Models.AppStore;
using Dalsara.plus4revitDock16.Utils;
using System;

namespace Dalsara.plus4revitDock16.Models.Update
{
    public class UpdateDockModel
    {
        DockVersion current;
        DockVersion newest;

        public UpdateDockModel()
        {
            Current = new DockVersion();
            // Version(string) throws on a malformed string, and the constructor does not catch it.
            Current.Ver = new Version(AssemblyAttributeUtils.AssemblyVersion);

            Dock newestDockFromShop = ApplicationControllers.MyApps.GetLattestDockFromShop();
            Newest = new DockVersion();
            if (newestDockFromShop!=null)
            {
                Newest.Ver = new Version(newestDockFromShop.Version);
                Newest.Description = newestDockFromShop.Description;
            }

        }

        public DockVersion Current { get => current; set => current = value; }
        public DockVersion Newest { get => newest; set => newest = value; }
    }

    public class DockVersion
    {
        string description = "";
        /// <summary>
        /// Starts as 0.0 rather than null, so Ver has a value until it is assigned.
        /// </summary>
        Version ver = new Version();

        public Version Ver { get => ver; set => ver = value; }
        public string Description { get => description; set => description = value; }
    }
}
