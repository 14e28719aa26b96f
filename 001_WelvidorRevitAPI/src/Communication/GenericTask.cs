/*
 * Tasks that call a delegate with the active UI document and a stored typed value. The timeout
 * variant fixes an expiry time at construction and skips the delegate once that time has passed.
 */
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Communication.Interfaces;
using System;

namespace Welvidor.RevitAPI.Communication
{
    public class GenericTask<T> : IExternalTask
    {
        public GenericTask(T param, Action<UIDocument, T> taskExecution)
        {
            this.Value = param;
            this.TaskExecutionAction = taskExecution;
        }

        public T Value { get; set; }

        protected Action<UIDocument, T> TaskExecutionAction { get; set; }

        public virtual void Execute(UIApplication app)
        {
            this.TaskExecutionAction(app.ActiveUIDocument, this.Value);
        }
    }

    public class GenericTaskWithTimeout<T> : GenericTask<T>
    {
        private DateTime expirationTime;
        public GenericTaskWithTimeout(T param, Action<UIDocument, T> taskExecution, TimeSpan timeout) : base(param, taskExecution)
        {
            this.expirationTime = DateTime.Now.Add(timeout);
        }

        public override void Execute(UIApplication app)
        {
            // Runs only at or before the expiry time: a task built with a 5 s timeout and executed
            // 7 s later skips its delegate silently.
            if (DateTime.Now.CompareTo(this.expirationTime) <= 0)
            {
                base.TaskExecutionAction(app.ActiveUIDocument, this.Value);
            }
        }

    }
}
