/*
 * Registers a SmartRevitAppBase; implementations are passed to IAppinstaller.InstallApp.
 */
using Tallenex.Dock.Api.Model.Apps;

namespace Tallenex.Dock.Api.Interfaces
{
    public interface IRegisterApp
    {
        void RegisterApp(SmartRevitAppBase app);
    }
}
