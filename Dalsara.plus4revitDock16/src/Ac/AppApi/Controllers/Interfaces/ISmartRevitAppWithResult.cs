using Autodesk.Revit.UI;

namespace Ac.AppApi.Controllers.Interfaces
{
    /// <summary>
    /// A dock app command: the dock creates it from a menu item and starts it from Revit's external
    /// event with the current UI application.
    /// </summary>
    public interface ISmartRevitAppWithResult
    {
        Result Start(UIApplication application);
    }
}
