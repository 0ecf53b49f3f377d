using System;
using System.Collections.Generic;

namespace Dalsara.plus4revitDock16.Controllers
{
    /// <summary>
    /// Work the dock hands to Revit: queued here and run in Revit's API context when the external
    /// event fires.
    /// </summary>
    static class CommandQueueController
    {
        internal static Queue<Action> Tasks = new Queue<Action>();

        /// <summary>
        /// Queues the task and raises the external event that runs it.
        /// </summary>
        internal static void EnqueueTask(Action task)
        {
            Tasks.Enqueue(task);
            ExternalEventsController.RaiseSimplyEvent();
        }

        /// <summary>
        /// Runs the queued tasks in order. A task that throws stops the run; the tasks after it stay
        /// queued for the next event.
        /// </summary>
        internal static void ExecutePendingCommand()
        {
            while (Tasks.Count > 0)
            {
                Tasks.Dequeue()();
            }
        }
    }
}
