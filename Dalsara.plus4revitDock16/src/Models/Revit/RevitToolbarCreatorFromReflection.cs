/*
 * Adapts an app assembly that has no IRevitToolbar type: it finds a type named "CreateMenu" with a
 * public "Create" method and invokes it to build the menu. The panel and tab names it reports are
 * read from the app's menu settings, found by the assembly's file location. Hiding is a no-op, so
 * hiding such an app only changes panel visibility in the manager.
 */
using Ac.AppApi.Models.RevitRibon;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock16.Controllers;
using Dalsara.plus4revitDock16.Utils;
using System.Collections.Generic;
using System.Reflection;

namespace Dalsara.plus4revitDock16.Models.Revit
{
    public class RevitToolbarCreatorFromReflection : IRevitToolbar
    {
        private MethodInfo createMenuMethod = null;
        private List<string> panelAndTabNames = new List<string>();

        public RevitToolbarCreatorFromReflection(Assembly appAssembly)
        {
            try
            {
                var type = ReflectionUtils.FindType(appAssembly, "CreateMenu");
                if (type!=null)
                {
                    createMenuMethod = type.GetMethod("Create");
                    if (createMenuMethod!=null)
                    {
                        // The names are read only when the Create method exists; otherwise the
                        // list stays empty and IsValid is false.
                        ReadAppFromDtxController appReader = new ReadAppFromDtxController();
                        panelAndTabNames = appReader.ReadAppsMenuSettings(appAssembly.Location);
                    }   
                }
            }
            catch { }
        }

        public List<string> CreateToolbar(UIControlledApplication application)
        {
            try
            {
                if (createMenuMethod!=null)
                {
                    // The method is invoked with a null target, so only a static Create works; it
                    // receives the shared UIApplicationModel.ControlledApplication.
                    createMenuMethod.Invoke(null, new object[] { UIApplicationModel.ControlledApplication });
                }
                // Returns the same list, read once in the constructor, on every call.
                return panelAndTabNames;
            }
            catch { }
            // Null when the invocation throws, which the manager treats as no names and so skips
            // registration.
            return null;
        }

        public void HideToolbar(UIControlledApplication application)
        {
        }

        public bool IsValid()
        {
            return (createMenuMethod!=null);
        }
    }
}
