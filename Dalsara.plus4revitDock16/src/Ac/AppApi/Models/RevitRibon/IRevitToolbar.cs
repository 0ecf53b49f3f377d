using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace Ac.AppApi.Models.RevitRibon
{
    /// <summary>
    /// Implemented by an app that builds its own Revit ribbon panel.
    /// </summary>
    public interface IRevitToolbar
    {
        /// <summary>
        /// Creates the panel and returns [panel name, tab name, fallback tab name]; null or empty
        /// when nothing was created.
        /// </summary>
        List<string> CreateToolbar(UIControlledApplication application);

        void HideToolbar(UIControlledApplication application);
    }
}
