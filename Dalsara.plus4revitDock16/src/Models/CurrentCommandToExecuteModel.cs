/*
 * One-slot holder for a command. Make and Take lock on the instance, so a read never overlaps a
 * write from another thread. Take does not clear the slot: it returns the same command until Make
 * replaces it, and null before the first Make.
 */
using Ac.AppApi.Controllers.Interfaces;

namespace Dalsara.plus4revitDock16.Models
{
    class CurrentCommandToExecuteModel
    {
        ISmartRevitAppWithResult commandToExecute;
        public void Make(ISmartRevitAppWithResult command)
        {
            lock (this)
            {
                commandToExecute = command;
            }
        }

        public ISmartRevitAppWithResult Take()
        {
            lock (this)
            {
                return commandToExecute;
            }
        }
    }
}
