/*
 * Wraps the Revit UI application, the arguments of a command event and a caller-supplied context
 * object, so callbacks can read them through one type. The base class checks its inputs and caches
 * the command id and name the first time each is read. The active document comes straight from the
 * event arguments. Each subclass also keeps its own typed copy of the event arguments, so handlers
 * reach event-specific members without casting. MonitorContext takes the same before-execute
 * arguments and adds nothing.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Welvidor.RevitAPI.Application.CommandReplacer
{
    public class CallbackContext
    {
        public CallbackContext(UIApplication uiApp, CommandEventArgs args, object context)
        {
            // Both the application and the event arguments are required, because the accessors
            // below read from them without null checks; a missing one raises ArgumentException.
            if (null == uiApp)
                throw new ArgumentException("uiApp is null");

            if (null == args)
                throw new ArgumentException("args is null");

            this.uiApp = uiApp;
            this.args = args;
            // The context object is stored as given and may be null.
            this.context = context;
        }

        public UIApplication UIApplication
        {
            get { return uiApp; }
        }

        public Autodesk.Revit.DB.Document ActiveDocument
        {
            get { return args.ActiveDocument; }
        }

        public RevitCommandId CommandId
        {
            get
            {
                // The command id is read from the arguments once and cached; later reads return
                // the cached value.
                if (null == cmdId)
                    cmdId = args.CommandId;

                return cmdId;
            }
        }

        public object Context
        {
            get { return context; }
        }

        public string CommandName
        {
            get
            {
                // If the command id is null, the name stays null and is looked up again on the
                // next read.
                if (null == cmdName)
                    cmdName = CommandId?.Name;

                return cmdName;
            }
        }

        UIApplication uiApp;
        CommandEventArgs args;
        object context;
        RevitCommandId cmdId;
        string cmdName;
    }

    public class CanExecuteContext : CallbackContext
    {
        public CanExecuteContext(UIApplication uiApp, CanExecuteEventArgs args, object context)
            : base(uiApp, args, context)
        {
            this.eventArgs = args;
        }

        public CanExecuteEventArgs Args { get { return eventArgs; } }

        CanExecuteEventArgs eventArgs;
    }

    public class BeforeExecuteContext : CallbackContext
    {
        public BeforeExecuteContext(UIApplication uiApp, BeforeExecutedEventArgs args, object context)
            : base(uiApp, args, context)
        {
            this.eventArgs = args;
        }

        public BeforeExecutedEventArgs Args { get { return eventArgs; } }

        BeforeExecutedEventArgs eventArgs;
    }

    public class ExecuteContext : CallbackContext
    {
        public ExecuteContext(UIApplication uiApp, ExecutedEventArgs args, object context)
            : base(uiApp, args, context)
        {
            this.eventArgs = args;
        }

        public ExecutedEventArgs Args { get { return eventArgs; } }

        ExecutedEventArgs eventArgs;
    }

    public class MonitorContext : BeforeExecuteContext
    {
        public MonitorContext(UIApplication uiApp, BeforeExecutedEventArgs args, object context)
            : base(uiApp, args, context)
        {
        }

    }
}
