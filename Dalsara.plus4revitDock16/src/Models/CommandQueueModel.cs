/*
 * Despite the name, holds a single pending command: AddCommandToQueue replaces whatever
 * CurrentCommand held before.
 */
using Ac.AppApi.Controllers.Interfaces;

namespace Dalsara.plus4revitDock16.Models
{
    class CommandQueueModel
    {
        internal static CurrentCommandToExecuteModel CurrentCommand = new CurrentCommandToExecuteModel();
        
        internal static void AddCommandToQueue(ISmartRevitAppWithResult command)
        {
            CurrentCommand.Make(command);
        }
    }
}
