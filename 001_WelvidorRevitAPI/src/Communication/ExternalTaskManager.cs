/*
 * Queues external tasks and runs them from a Revit external event created at construction.
 * ExecuteTask enqueues a task and raises the event; when Revit later calls Execute, the loop
 * empties the queue in FIFO order, so one call can run several tasks.
 */
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Communication.Interfaces;
using System;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Communication
{
    public class ExternalTaskManager : IExternalEventHandler, IDisposable
    {
        private Queue<IExternalTask> taskQueue;
        private ExternalEvent externalEvent;
        private String name;

        public ExternalTaskManager(string managerName)
        {
            this.name = managerName;
            this.externalEvent = ExternalEvent.Create(this);
            this.taskQueue = new Queue<IExternalTask>();
        }

        public void ExecuteTask(IExternalTask task)
        {
            this.taskQueue.Enqueue(task);
            this.externalEvent.Raise();
        }

        public void Execute(UIApplication app)
        {
            while (this.taskQueue.Count > 0)
            {
                var extTask = this.taskQueue.Dequeue();
                // Null entries are skipped. A task that throws ends the loop and leaves the
                // remaining tasks queued.
                extTask?.Execute(app);
            }
        }

        public String GetName()
        {
            return this.name;
        }

        public void Dispose()
        {
            this.externalEvent?.Dispose();
        }
    }
}
