/*
 * Installs an app described by AppDescription, using a supplied reader and registrar.
 */
using Tallenex.Dock.Api.Model.Apps;

namespace Tallenex.Dock.Api.Interfaces
{
    public interface IAppinstaller
    {
        void InstallApp(AppDescription app, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController);

    }
}
