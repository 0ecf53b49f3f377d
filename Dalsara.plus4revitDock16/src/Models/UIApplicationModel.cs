/*
 * Holds the Revit application handles as static state shared by the whole add-in, plus
 * UiStateModel for the active app GUID and menu group header. The UIApplication setter stores the
 * first value it gets unconditionally, but after that it keeps only values that have an active
 * document with an active view. OverrideUIApplication replaces the value with no check.
 */
using Autodesk.Revit.UI;

namespace Dalsara.plus4revitDock16.Models
{
    class UIApplicationModel
    {
        static UIControlledApplication controlledApplication;
        static UIApplication icUIApplication;

        internal static UIControlledApplication ControlledApplication { get => controlledApplication; set => controlledApplication = value; }
        internal static UIApplication UIApplication {
            get { return icUIApplication; }
            // For example, after the first set, assigning a UIApplication with no open document,
            // or null, leaves the earlier reference in place.
            set
            {
                var currUIApp = value;
                if (icUIApplication==null)
                {
                    icUIApplication = value;
                    return;
                }
                if ((currUIApp!=null) && (currUIApp.ActiveUIDocument!=null) && 
                    (currUIApp.ActiveUIDocument.ActiveView!=null))
                {
                    icUIApplication = value; // update only useful references
                }
            }
        }

        internal static void OverrideUIApplication(UIApplication UIApplication)
        {
            icUIApplication = UIApplication;
        }
    }

    public class UiStateModel
    {
        public static string ActiveAppGuid = "";
        public static string ActiveMenuGroupHeader = "";
    }
}
