// Stand-in for Revit's API (Autodesk.Revit.UI): commands, add-in command bindings and posting a command.
// Posting raises the binding's events with the UIApplication as sender; a command that no Executed handler
// replaces runs Revit's own behaviour, which the stand-in records in UIApplication.CommandsRun.
// Revit can't be had here.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public partial class RevitCommandId
    {
        private static readonly Dictionary<string, RevitCommandId> commands = new Dictionary<string, RevitCommandId>();

        private RevitCommandId(string name) { Name = name; }

        public string Name { get; }

        /// <summary>Host side: a command that the application offers, under its name.</summary>
        public static RevitCommandId AddCommand(string name)
        {
            if (!commands.TryGetValue(name, out var id)) commands[name] = id = new RevitCommandId(name);
            return id;
        }

        public static RevitCommandId LookupCommandId(string name) => name != null && commands.TryGetValue(name, out var id) ? id : null;
    }

    public partial class AddInCommandBinding
    {
        public event EventHandler<CanExecuteEventArgs> CanExecute;
        public event EventHandler<BeforeExecutedEventArgs> BeforeExecuted;
        public event EventHandler<ExecutedEventArgs> Executed;

        /// <summary>Asks CanExecute, raises BeforeExecuted, then lets the Executed handlers replace the command.
        /// Answers whether Revit's own command is to run.</summary>
        internal bool Run(UIApplication app, RevitCommandId id)
        {
            var doc = app.ActiveUIDocument?.Document;
            if (CanExecute != null)
            {
                var can = new CanExecuteEventArgs(doc, id);
                CanExecute(app, can);
                if (!can.CanExecute) return false;
            }
            BeforeExecuted?.Invoke(app, new BeforeExecutedEventArgs(doc, id));
            if (Executed == null) return true;
            Executed(app, new ExecutedEventArgs(doc, id));
            return false;
        }
    }

    public partial class UIControlledApplication
    {
        private readonly UIApplication application;

        /// <summary>Host side: the running application as an add-in sees it at start-up.</summary>
        public UIControlledApplication(UIApplication application) { this.application = application; }

        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId)
        {
            if (application.Bindings.ContainsKey(revitCommandId)) throw new InvalidOperationException("The command is already bound.");
            return application.Bindings[revitCommandId] = new AddInCommandBinding();
        }

        public void RemoveAddInCommandBinding(RevitCommandId revitCommandId) => application.Bindings.Remove(revitCommandId);
    }

    public partial class UIApplication
    {
        internal Dictionary<RevitCommandId, AddInCommandBinding> Bindings { get; } = new Dictionary<RevitCommandId, AddInCommandBinding>();

        /// <summary>Host side: the commands whose own Revit behaviour ran, in order.</summary>
        public IList<RevitCommandId> CommandsRun { get; } = new List<RevitCommandId>();

        public void PostCommand(RevitCommandId commandId)
        {
            if (!Bindings.TryGetValue(commandId, out var binding) || binding.Run(this, commandId)) CommandsRun.Add(commandId);
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public abstract partial class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(Document activeDocument, RevitCommandId commandId) { ActiveDocument = activeDocument; CommandId = commandId; }

        public Document ActiveDocument { get; }
        public RevitCommandId CommandId { get; }
    }

    public partial class CanExecuteEventArgs : CommandEventArgs
    {
        internal CanExecuteEventArgs(Document activeDocument, RevitCommandId commandId) : base(activeDocument, commandId) { }
        public bool CanExecute { get; set; }
    }

    public partial class BeforeExecutedEventArgs : CommandEventArgs
    {
        internal BeforeExecutedEventArgs(Document activeDocument, RevitCommandId commandId) : base(activeDocument, commandId) { }
    }

    public partial class ExecutedEventArgs : CommandEventArgs
    {
        internal ExecutedEventArgs(Document activeDocument, RevitCommandId commandId) : base(activeDocument, commandId) { }
    }
}
