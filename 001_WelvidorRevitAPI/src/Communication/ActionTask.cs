/*
 * Wraps a delegate as an external task. When it runs with the application, it passes either a new
 * TaskArgs holding the active UI document and Argument, or the active UI document alone.
 */
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Communication.Interfaces;
using System;

namespace Welvidor.RevitAPI.Communication
{
    public class ActionTask : IExternalTask
    {
        private Action<ITaskArgs> taskArgsExecutionAction;
        private Action<UIDocument> taskDocExecutionAction;

        public ActionTask(Action<ITaskArgs> taskExecution)
        {
            this.taskArgsExecutionAction = taskExecution;
        }
        public ActionTask(Action<UIDocument> taskExecution)
        {
            this.taskDocExecutionAction = taskExecution;
        }

        public Object Argument { get; set; }

        public void Execute(UIApplication app)
        {
            // Each constructor sets only one delegate, so only one branch runs. Argument is read
            // when Execute runs, so it can be set after construction.
            if(this.taskArgsExecutionAction is not null)
            {
                var taskArgs = new TaskArgs();
                taskArgs.UiDocument = app.ActiveUIDocument;
                taskArgs.Argument = this.Argument;
                this.taskArgsExecutionAction.Invoke(taskArgs);
            }
            else if(this.taskDocExecutionAction is not null)
            {
                this.taskDocExecutionAction.Invoke(app.ActiveUIDocument);
            }
        }
    }
}
