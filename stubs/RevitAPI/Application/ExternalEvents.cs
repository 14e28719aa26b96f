// Stand-in for Revit's API (Autodesk.Revit.UI): external events. Raise queues the event's handler; Revit runs
// what is queued with the UIApplication when it is idle, here when the host calls UIApplication.Idle.
// Revit can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending }

    public partial class ExternalEvent : IDisposable
    {
        private static readonly List<ExternalEvent> raised = new List<ExternalEvent>();
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>Queues the handler; an event already waiting is not queued twice.</summary>
        public ExternalEventRequest Raise()
        {
            if (raised.Contains(this)) return ExternalEventRequest.Pending;
            raised.Add(this);
            return ExternalEventRequest.Accepted;
        }

        public void Dispose() => raised.Remove(this);

        internal static void RunRaised(UIApplication app)
        {
            var now = raised.ToList();
            raised.Clear();
            now.ForEach(e => e.handler.Execute(app));
        }
    }

    public partial class UIApplication
    {
        /// <summary>Host side: Revit is idle and runs the external events raised so far, in order, with this application.</summary>
        public void Idle() => ExternalEvent.RunRaised(this);
    }
}
