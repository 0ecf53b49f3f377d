/*
 * Loads a SmartRevitAppBase from a main DLL path; passed to IAppinstaller.InstallApp.
 */
using Tallenex.Dock.Api.Model.Apps;

namespace Tallenex.Dock.Api.Interfaces
{
    public interface IReadAppFromDisk
    {
        SmartRevitAppBase ReadApp(AppDescription app, string fullPathToMainDll);
    }
}
