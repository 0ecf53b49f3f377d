/*
 * Declares InstallController in the InstallApp namespace; the class has no members.
 */
using Autodesk.Revit.DB.Events;
using Tallenex.Dock.Api;
using Tallenex.Dock.Api.Model;
using Tallenex.Dock.Api.Model.Apps;



namespace Dalsara.plus4revitDock16.Controllers.InstallApp
{
    public class InstallController
    {
    }
}
