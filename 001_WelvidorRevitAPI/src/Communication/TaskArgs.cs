/*
 * Mutable holder that passes the active UI document and a caller-supplied argument to task
 * delegates.
 */
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Communication.Interfaces;
using System;

namespace Welvidor.RevitAPI.Communication
{
    public class TaskArgs : ITaskArgs
    {
        public virtual UIDocument UiDocument { get; set; }

        public virtual Object Argument { get; set; }
    }
}
