/*
 * Lets an add-in take over or watch built-in Revit commands by name, through one process-wide
 * CommandReplacer created by Init from a UIControlledApplication. Each command name maps in a
 * dictionary to a CommandInfo. That object owns the AddInCommandBinding Revit returns for the
 * command id, at most one replacement (ReplaceInfo) and a list of monitors (MonitorInfo). Replace
 * and Monitor create the CommandInfo on first use and subscribe its private handlers to the
 * binding's CanExecute, BeforeExecuted and Executed events. The suspend, resume, stop and
 * unmonitor calls change only those subscriptions and the stored state, while Untrack and Close
 * remove the binding from Revit and drop the dictionary entries. Logging goes through an optional
 * ITraceProvider, which is copied into each CommandInfo when that object is created.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Diagnostics;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Welvidor.RevitAPI.Application.CommandReplacer;

/// <summary>
/// Utility class for monitoring and replacing Revit commands.
/// </summary>
public class CommandReplacer
{
    #region Initialization

    /// <summary>
    /// Application used by InitCommand to create bindings and by CloseCommand to remove them; the
    /// constructor sets it once, and it is never null after construction.
    /// </summary>
    private UIControlledApplication uiApp;
    
    /// <summary>
    /// Private, so Init is the only way to create an instance. TraceProvider cannot have been set
    /// yet at this point, so the trace calls in this constructor write nothing.
    /// </summary>
    private CommandReplacer(UIControlledApplication uiApp)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            // A null uiApp throws before any state is stored, and Init then leaves the singleton
            // unset.
            if (uiApp == null) {
                this.Trace?.TraceError("uiApp is null");
                throw new ArgumentException("uiApp is null");
            }
            this.uiApp = uiApp;
            this.Trace?.Trace("Complete");
        }
    }
    
    /// <summary>
    /// Process-wide singleton: it stays null until Init succeeds, and Close does not reset it.
    /// </summary>
    private static CommandReplacer instance;
    
    /// <summary>
    /// Gets the singleton instance, or null if not initialized.
    /// </summary>
    public static CommandReplacer Instance { get { return instance; } }
    
    /// <summary>
    /// Initializes the singleton instance.
    /// </summary>
    /// <param name="uiApp">Controlled Revit UI application</param>
    /// <exception cref="InvalidOperationException">Thrown if already initialized</exception>
    /// <exception cref="ArgumentException">Thrown if uiApp is null</exception>
    public static void Init(UIControlledApplication uiApp)
    {
        // A second Init throws even after Close, because Close leaves the instance in place;
        // callers keep using Instance instead.
        if (instance != null) {
            throw new InvalidOperationException("Already initialized");
        }
        // If the constructor throws, this assignment never happens and Instance keeps returning
        // null.
        instance = new CommandReplacer(uiApp);
    }

    // Properties
    
    private Dictionary<string, CommandInfo> commands = new Dictionary<string, CommandInfo>();
    
    /// <summary>
    /// Gets or sets the logging provider
    /// </summary>
    public ITraceProvider TraceProvider { get; set; }
    /// <summary>
    /// Shorthand used by every log call. All calls go through ?., so a null provider turns logging
    /// off, and using on a null TraceFunc result disposes nothing.
    /// </summary>
    private ITraceProvider Trace { get { return this.TraceProvider; } }
    
    #endregion

    #region Close

    /// <summary>
    /// Closes the instance: unreplaces all commands / removes all monitors, untracks all commands.
    /// </summary>
    public void Close()
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            // Close is the same as UntrackAll: every binding is removed from Revit and the
            // dictionary is emptied. This drops all replacements and monitors without calling
            // StopReplace or StopMonitor on them.
            this.UntrackAll();
            this.Trace?.Trace("Complete");
        }
    }
    
    #endregion
    #region Command Replacement

    #region Full Replacement

    /// <summary>
    /// Starts replacement of the given command. The command will be replaced, so its standard behavior will be lost until replacement isn't stopped.
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from the PostableCommand or RevitCommandId)</param>
    /// <param name="context">Custom context</param>
    /// <param name="canExecuteHandler">Handler for check whether the command can be executed</param>
    /// <param name="beforeExecuteHandler">Handler for pre-execute event</param>
    /// <param name="executeHandler">Handler for execute event</param>
    /// <returns>true in case of success, false otherwise (including if the command was already being replaced)</returns>
    /// <exception cref="ArgumentException">Thrown if the command name isn't set or the execute event handler isn't set</exception>
    public bool Replace(string cmdName, object context,
        Func<CanExecuteContext, bool> canExecuteHandler, Action<BeforeExecuteContext> beforeExecuteHandler, Action<ExecuteContext> executeHandler)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (string.IsNullOrEmpty(cmdName)) {
                this.Trace?.TraceError("cmdName is null or empty");
                throw new ArgumentException("cmdName is null or empty");
            }
            // Only the execute handler is required. Null canExecute and beforeExecute handlers are
            // allowed, and the event handlers simply skip them.
            if (executeHandler == null) {
                this.Trace?.TraceError("executeHandler is null");
                throw new ArgumentException("executeHandler is null");
            }
            this.Trace?.Trace("CmdName: (" + cmdName + ")");
            // An existing replacement, even a suspended one, blocks a new one, so the caller must
            // UnReplace first. Returning false here keeps CommandInfo.StartReplace from throwing
            // InvalidOperationException.
            if (IsReplaced(cmdName)) {
                this.Trace?.TraceWarning("Command is already replaced");
                return false;
            }
            CommandInfo cmd = null;
            // Reuses a CommandInfo that Monitor created earlier, so a monitored command keeps its
            // one binding and gains the replacement on it.
            if (!this.commands.TryGetValue(cmdName, out cmd))
                cmd = null;
            if (cmd == null) {
                this.Trace?.Trace("Command not found, creating...");
                // InitCommand returns null when Revit doesn't know the name or the binding can't
                // be created. Nothing is stored in that case, so a later call tries again from
                // scratch.
                cmd = InitCommand(cmdName);
                if (cmd == null) {
                    this.Trace?.TraceError("Cannot create command");
                    return false;
                }
                this.Trace?.Trace("Command created");
                // Keys use the default string comparer, so names are matched case-sensitively and
                // differently cased names become separate entries.
                this.commands[cmdName] = cmd;
            }
            this.Trace?.Trace("Start replacing...");
            // Subscribes CanExecute and Executed, and subscribes BeforeExecuted only when no
            // monitor has already done so.
            cmd.StartReplace(context, canExecuteHandler, beforeExecuteHandler, executeHandler);
            this.Trace?.Trace("Complete");
            return true;
        }
    }
    
    /// <summary>
    /// Starts replacement of the command.
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from the PostableCommand or RevitCommandId)</param>
    /// <param name="context">Custom context</param>
    /// <param name="executeHandler">Handler</param>
    /// <seealso cref="Replace(string, object, Func&lt;CanExecuteContext, bool&gt;, Action&lt;BeforeExecuteContext&gt;, Action&lt;ExecuteContext&gt;)"/>
    public bool Replace(string cmdName, object context, Action<ExecuteContext> executeHandler)
    {
        // Shorthand with no canExecute or beforeExecute handler: the command always reports itself
        // executable, and only executeHandler runs.
        return this.Replace(cmdName, context, null, null, executeHandler);
    }
    
    /// <summary>
    /// Checks whether the command is being replaced.
    /// It will return true even if replacement has been suspended.
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from PostableCommand or RevitCommandId)</param>
    /// <returns>The replacement status</returns>
    public bool IsReplaced(string cmdName)
    {
        CommandInfo cmd = null;
        // An unknown name returns false. This method does not validate its argument, so a null
        // name makes Dictionary.TryGetValue throw ArgumentNullException.
        if (!this.commands.TryGetValue(cmdName, out cmd) || cmd == null)
            return false;
        // True for both active and suspended replacements, because suspending keeps the
        // ReplaceInfo and only sets its flag.
        return cmd.IsReplaced();
    }
    
    #endregion
    #region Suspend/resume replacement
    
    /// <summary>
    /// Suspends command replacement. The command can be restored using ResumeReplace method.
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from PostableCommand or RevitCommandId)</param>
    /// <returns>true in case of success (including if the command replacement has been already suspended), false otherwise</returns>
    /// <exception cref="ArgumentException">Thrown if the command name isn't set</exception>
    public bool SuspendReplace(string cmdName)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (string.IsNullOrEmpty(cmdName)) {
                this.Trace?.TraceError("cmdName is null or empty");
                throw new ArgumentException("cmdName is null or empty");
            }
            this.Trace?.Trace("CmdName: (" + cmdName + ")");
            CommandInfo cmd = null;
            if (!this.commands.TryGetValue(cmdName, out cmd)) {
                this.Trace?.TraceWarning("Command not found");
                cmd = null;
            }
            // Untracked names and commands that are only monitored both end here with false.
            if (cmd == null || !cmd.IsReplaced()) {
                this.Trace?.TraceError("Command is not replaced");
                return false;
            }
            // Being already suspended counts as success, so repeated calls are harmless.
            if (cmd.IsReplaceSuspended()) {
                this.Trace?.TraceWarning("Already suspended");
                return true;
            }
            this.Trace?.Trace("Suspend replacing...");
            // Unsubscribes all three events, including BeforeExecuted. While suspended, neither
            // the replacement handlers nor any monitor on this command is called until
            // ResumeReplace or UnReplace.
            cmd.SuspendReplace();
            this.Trace?.Trace("Complete");
            return true;
        }
    }
    
    /// <summary>
    /// Resumes command replacement (only if it has been suspended).
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from PostableCommand or RevitCommandId)</param>
    /// <returns>true in case of success (including if the command replacement has been not suspended), false otherwise</returns>
    /// <exception cref="ArgumentException">Thrown if the command name isn't set</exception>
    public bool ResumeReplace(string cmdName)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (string.IsNullOrEmpty(cmdName)) {
                this.Trace?.TraceError("cmdName is null or empty");
                throw new ArgumentException("cmdName is null or empty");
            }
            this.Trace?.Trace("CmdName: (" + cmdName + ")");
            CommandInfo cmd = null;
            if (!this.commands.TryGetValue(cmdName, out cmd)) {
                this.Trace?.TraceWarning("Command not found");
                cmd = null;
            }
            if (cmd == null || !cmd.IsReplaced()) {
                this.Trace?.TraceError("Command is not replaced");
                return false;
            }
            // Not being suspended counts as success, matching how SuspendReplace treats an already
            // suspended command.
            if (!cmd.IsReplaceSuspended()) {
                this.Trace?.TraceWarning("Not suspended");
                return true;
            }
            this.Trace?.Trace("Resume replacing...");
            // Re-subscribes all three events. Monitors on this command still stay silent, because
            // HandleBeforeExecute serves the replacement whenever one exists.
            cmd.ResumeReplace();
            this.Trace?.Trace("Complete");
            return true;
        }
    }
    
    /// <summary>
    /// Suspends replacement of all replaced commands which haven't been suspended.
    /// </summary>
    public void SuspendReplaceAll()
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            // The loop changes only subscriptions and flags inside each entry and never adds or
            // removes dictionary entries, so enumerating Values keeps working.
            foreach(CommandInfo cmd in this.commands.Values) {
                // Null entries are skipped; the shown code never stores one, so this is only a
                // guard.
                if (cmd != null) {
                    this.Trace?.Trace("Command: " + cmd.CommandName);
                    if (!cmd.IsReplaced()) {
                        this.Trace?.Trace("Not replaced");
                        continue;
                    }
                    if (cmd.IsReplaceSuspended()) {
                        this.Trace?.Trace("Already suspended");
                        continue;
                    }
                    // Commands that are only monitored were skipped above, so their BeforeExecuted
                    // subscriptions are untouched.
                    cmd.SuspendReplace();
                }
            }
            this.Trace?.Trace("Complete");
        }
    }

    /// <summary>
    /// Resumes replacement of all replaced commands which have been suspended.
    /// </summary>
    public void ResumeReplaceAll()
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            // Mirror of SuspendReplaceAll: only replaced and currently suspended entries are
            // resumed, and the dictionary itself is not modified.
            foreach(CommandInfo cmd in this.commands.Values) {
                if (cmd != null) {
                    this.Trace?.Trace("Command: " + cmd.CommandName);
                    if (!cmd.IsReplaced()) {
                        this.Trace?.Trace("Not replaced");
                        continue;
                    }
                    if (!cmd.IsReplaceSuspended()) {
                        this.Trace?.Trace("Not suspended");
                        continue;
                    }
                    cmd.ResumeReplace();
                }
            }
            this.Trace?.Trace("Complete");
        }
    }
    
    /// <summary>
    /// Suspends command replacement.
    /// </summary>
    /// <param name="cmdNames">Command names</param>
    /// <seealso cref="SuspendReplace(string)"/>
    public void SuspendReplace(IEnumerable<string> cmdNames)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            // A null sequence throws, while an empty one does nothing.
            if (cmdNames == null) {
                this.Trace?.TraceError("cmdNames is null");
                throw new ArgumentException("cmdNames is null");
            }
            foreach (string cmdName in cmdNames) {
                this.Trace?.Trace("Command: " + cmdName);
                // Each name goes through the single-name overload. A null or empty name therefore
                // throws ArgumentException mid-loop, leaving earlier names suspended and later
                // ones untouched, while unknown or unreplaced names only log an error.
                if (!SuspendReplace(cmdName))
                    this.Trace?.TraceError("Suspend failed");
            }
            this.Trace?.Trace("Complete");
        }
    }
    
    /// <summary>
    /// Resumes command replacement.
    /// </summary>
    /// <param name="cmdNames">Command names</param>
    /// <seealso cref="ResumeReplace(string)"/>
    public void ResumeReplace(IEnumerable<string> cmdNames)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (cmdNames == null) {
                this.Trace?.TraceError("cmdNames is null");
                throw new ArgumentException("cmdNames is null");
            }
            foreach (string cmdName in cmdNames) {
                this.Trace?.Trace("Command: " + cmdName);
                // Same per-name behavior as the bulk SuspendReplace: a bad name throws partway
                // through, and a failed resume only logs.
                if (!ResumeReplace(cmdName))
                    this.Trace?.TraceError("Resume failed");
            }
            this.Trace?.Trace("Complete");
        }
    }
    
    /// <summary>
    /// Checks whether replacement of the command has been suspended.
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from PostableCommand or RevitCommandId)</param>
    /// <returns>The suspension status</returns>
    public bool IsReplaceSuspended(string cmdName)
    {
        CommandInfo cmd = null;
        if (!this.commands.TryGetValue(cmdName, out cmd) || cmd == null)
            return false;
        // False for untracked names, monitored-only commands and active replacements; true only
        // when a ReplaceInfo exists with its flag set. As with IsReplaced, a null name throws from
        // the dictionary lookup.
        return cmd.IsReplaced() && cmd.IsReplaceSuspended();
    }
    
    #endregion
    #region Unreplace command
    
    /// <summary>
    /// Stops replacement of the given command.
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from PostableCommand or RevitCommandId)</param>
    /// <returns>true in case of success, false otherwise</returns>
    /// <exception cref="ArgumentException">Thrown if the command name isn't set</exception>
    public bool UnReplace(string cmdName)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (string.IsNullOrEmpty(cmdName)) {
                this.Trace?.TraceError("cmdName is null or empty");
                throw new ArgumentException("cmdName is null or empty");
            }
            this.Trace?.Trace("CmdName: (" + cmdName + ")");
            CommandInfo cmd = null;
            if (!this.commands.TryGetValue(cmdName, out cmd)) {
                this.Trace?.TraceWarning("Command not found");
                cmd = null;
            }
            // Works on suspended replacements as well; only a command with no ReplaceInfo at all
            // is rejected.
            if (cmd == null || !cmd.IsReplaced()) {
                this.Trace?.TraceError("Command is not replaced");
                return false;
            }
            this.Trace?.Trace("Stop replacing...");
            // StopReplace clears the ReplaceInfo, so IsReplaced becomes false and a new Replace is
            // allowed. The CommandInfo and its binding stay in the dictionary and are reused.
            cmd.StopReplace();
            this.Trace?.Trace("Complete");
            return true;
        }
    }
    
    /// <summary>
    /// Stops replacement of all replaced commands.
    /// </summary>
    public void UnReplaceAll()
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            // Entries stay in the dictionary after this; only Untrack or UntrackAll remove them
            // and their bindings.
            foreach(CommandInfo cmd in this.commands.Values) {
                if (cmd != null) {
                    this.Trace?.Trace("Command: " + cmd.CommandName);
                    if (!cmd.IsReplaced()) {
                        this.Trace?.Trace("Not replaced");
                        continue;
                    }
                    // For monitored commands, StopReplace leaves or restores the BeforeExecuted
                    // subscription, so monitors start firing again.
                    cmd.StopReplace();
                }
            }
            this.Trace?.Trace("Complete");
        }
    }

    /// <summary>
    /// Unreplaces commands.
    /// </summary>
    /// <param name="cmdNames">Command names</param>
    /// <seealso cref="UnReplace(string)"/>
    public void UnReplace(IEnumerable<string> cmdNames)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (cmdNames == null) {
                this.Trace?.TraceError("cmdNames is null");
                throw new ArgumentException("cmdNames is null");
            }
            foreach (string cmdName in cmdNames) {
                this.Trace?.Trace("Command: " + cmdName);
                // Unreplaced or unknown names only log, but a null or empty name throws and stops
                // the loop.
                if (!UnReplace(cmdName))
                    this.Trace?.TraceError("Unreplace failed");
            }
            this.Trace?.Trace("Complete");
        }
    }
    
    #endregion
    #endregion
    #region Command Monitoring
    
    /// <summary>
    /// Pairs one monitor handler with the caller's context object, which is handed back in each
    /// MonitorContext. The handler is required, but the context may be null.
    /// </summary>
    private class MonitorInfo
    {
        private Action<MonitorContext> handler;
        private object context;
        public MonitorInfo(Action<MonitorContext> handler, object context)
        {
            if (handler == null)
                throw new ArgumentException("handler is null");
            this.handler = handler;
            this.context = context;
        }
        public Action<MonitorContext> Handler { get { return this.handler; } }
        public object Context { get { return this.context; } }
    }

    /// <summary>
    /// Starts monitoring of the command. The command will remain valid (that is, its standard behavior will not be lost).
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from the PostableCommand or RevitCommandId)</param>
    /// <param name="context">Custom context</param>
    /// <param name="handler">Handler for command event</param>
    /// <returns>true in case of success, false otherwise</returns>
    /// <exception cref="ArgumentException">Thrown if the command name or the handler isn't set</exception>
    public bool Monitor(string cmdName, object context, Action<MonitorContext> handler)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (string.IsNullOrEmpty(cmdName)) {
                this.Trace?.TraceError("cmdName is null or empty");
                throw new ArgumentException("cmdName is null or empty");
            }
            this.Trace?.Trace("CmdName: (" + cmdName + ")");
            if (handler == null) {
                this.Trace?.TraceError("handler is null");
                throw new ArgumentException("handler is null");
            }
            CommandInfo cmd = null;
            // Unlike Replace, there is no duplicate check: monitoring a command twice with the
            // same handler stores two entries, and the handler is then called twice per command.
            if (!this.commands.TryGetValue(cmdName, out cmd))
                cmd = null;
            if (cmd == null) {
                this.Trace?.Trace("Command not found, creating...");
                cmd = InitCommand(cmdName);
                if (cmd == null) {
                    this.Trace?.TraceError("Cannot create command");
                    return false;
                }
                this.Trace?.Trace("Command created");
                this.commands[cmdName] = cmd;
            }
            this.Trace?.Trace("Start monitoring...");
            // Adds the monitor whether or not a replacement exists; while one does, the monitor
            // stays registered but is not called.
            cmd.StartMonitor(context, handler);
            this.Trace?.Trace("Complete");
            return true;
        }
    }
    
    /// <summary>
    /// Stops command monitoring.
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from the PostableCommand or RevitCommandId)</param>
    /// <param name="handler">Handler</param>
    /// <seealso cref="Monitor(string, object, Action&lt;MonitorContext&gt;)"/>
    /// <exception cref="ArgumentException">Thrown if the command name or the handler isn't set</exception>
    public void UnMonitor(string cmdName, Action<MonitorContext> handler)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (string.IsNullOrEmpty(cmdName)) {
                this.Trace?.TraceError("cmdName is null or empty");
                throw new ArgumentException("cmdName is null or empty");
            }
            this.Trace?.Trace("CmdName: (" + cmdName + ")");
            if (handler == null) {
                this.Trace?.TraceError("handler is null");
                throw new ArgumentException("handler is null");
            }
            CommandInfo cmd = null;
            if (!this.commands.TryGetValue(cmdName, out cmd))
                cmd = null;
            // An untracked name only logs and returns. A tracked command that lacks this handler
            // is handled inside StopMonitor, which also just logs.
            if (cmd == null) {
                this.Trace?.TraceError("Command is not being monitored");
                return;
            }
            this.Trace?.Trace("Stop monitoring...");
            // Removes one registration of the handler, so a handler added twice needs two calls.
            cmd.StopMonitor(handler);
            this.Trace?.Trace("Complete");
        }
    }
    
    /// <summary>
    /// Stops monitoring of all monitored commands.
    /// </summary>
    /// <param name="handler">Handler</param>
    /// <seealso cref="UnMonitor(string, Action&lt;MonitorContext&gt;)"/>
    public void UnMonitorAll(Action<MonitorContext> handler)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (handler == null) {
                this.Trace?.TraceError("handler is null");
                throw new ArgumentException("handler is null");
            }
            foreach(CommandInfo cmd in this.commands.Values) {
                if (cmd != null) {
                    this.Trace?.Trace("Command: " + cmd.CommandName);
                    // Every tracked command is asked to drop the handler, including commands it
                    // was never registered on; for those, StopMonitor only logs an error and
                    // changes nothing.
                    cmd.StopMonitor(handler);
                }
            }
            this.Trace?.Trace("Complete");
        }
    }

    /// <summary>
    /// Stops command monitoring.
    /// </summary>
    /// <param name="cmdNames">Command names</param>
    /// <param name="handler">Handler</param>
    /// <seealso cref="UnMonitor(string, Action&lt;MonitorContext&gt;)"/>
    public void UnMonitor(IEnumerable<string> cmdNames, Action<MonitorContext> handler)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (cmdNames == null) {
                this.Trace?.TraceError("cmdNames is null");
                throw new ArgumentException("cmdNames is null");
            }
            foreach (string cmdName in cmdNames) {
                this.Trace?.Trace("Command: " + cmdName);
                // The handler is checked only inside UnMonitor(string, ...). A null handler
                // therefore throws on the first name, while an empty name list with a null handler
                // passes without error.
                UnMonitor(cmdName, handler);
            }
            this.Trace?.Trace("Complete");
        }
    }
    
    #endregion
    #region Command Tracking/Untracking

    /// <summary>
    /// Untracks the given command. All command monitors and replacements are removed.
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from PostableCommand or RevitCommandId)</param>
    /// <exception cref="ArgumentException">Thrown if the command name isn't set</exception>
    public void Untrack(string cmdName)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (string.IsNullOrEmpty(cmdName)) {
                this.Trace?.TraceError("cmdName is null or empty");
                throw new ArgumentException("cmdName is null or empty");
            }
            this.Trace?.Trace("CmdName: (" + cmdName + ")");
            CommandInfo cmd = null;
            // An unknown name is logged and ignored; nothing is thrown.
            if (!this.commands.TryGetValue(cmdName, out cmd)) {
                this.Trace?.TraceError("Command not found");
                return;
            }
            if (cmd != null) {
                this.Trace?.Trace("Cleaning up command...");
                // CloseCommand removes the Revit binding. The replacement and monitors held by
                // this CommandInfo are discarded with the entry, without StopReplace or
                // StopMonitor running.
                CloseCommand(cmd);
            } else {
                // A null entry is left in the dictionary rather than removed.
                this.Trace?.TraceError("Command object is invalid (null)");
                return;
            }
            this.Trace?.Trace("Removing command...");
            this.commands.Remove(cmdName);
            this.Trace?.Trace($"Commands: {this.commands.Count}");
            this.Trace?.Trace("Complete");
        }
    }
    
    /// <summary>
    /// Untracks all commands and resets all command data.
    /// </summary>
    public void UntrackAll()
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            // Bindings are removed inside the loop, and the dictionary is cleared only after it,
            // because removing entries while enumerating Values would throw.
            foreach (CommandInfo cmd in this.commands.Values) {
                if (cmd != null) {
                    this.Trace?.Trace("Command: " + cmd.CommandName);
                    CloseCommand(cmd);
                }
            }
            // Clear also drops any null entries that the loop skipped, so the replacer ends empty.
            this.commands.Clear();
            this.Trace?.Trace("Complete");
        }
    }

    /// <summary>
    /// Untracks commands and resets their data.
    /// </summary>
    /// <param name="cmdNames">Command names</param>
    /// <seealso cref="Untrack(string)"/>
    public void Untrack(IEnumerable<string> cmdNames)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (cmdNames == null) {
                this.Trace?.TraceError("cmdNames is null");
                throw new ArgumentException("cmdNames is null");
            }
            foreach (string cmdName in cmdNames) {
                this.Trace?.Trace("Command: " + cmdName);
                // Unknown names are only logged by Untrack(string), but a null or empty name
                // throws and stops the loop.
                this.Untrack(cmdName);
            }
            this.Trace?.Trace("Complete");
        }
    }

    #endregion
    #region Auxiliary

    /// <summary>
    /// Holds one replacement: the three handlers, the caller's context (which may be null) and
    /// whether the replacement is suspended. Only the execute handler is required.
    /// </summary>
    private class ReplaceInfo
    {
        private Func<CanExecuteContext, bool> canExecuteHandler;
        private Action<BeforeExecuteContext> beforeExecuteHandler;
        private Action<ExecuteContext> executeHandler;
        private object context;
        private bool suspended;
        public ReplaceInfo(Func<CanExecuteContext, bool> canExecuteHandler, Action<BeforeExecuteContext> beforeExecuteHandler, Action<ExecuteContext> executeHandler, object context)
        {
            if (executeHandler == null)
                throw new ArgumentException("executeHandler is null");
            this.canExecuteHandler = canExecuteHandler;
            this.beforeExecuteHandler = beforeExecuteHandler;
            this.executeHandler = executeHandler;
            this.context = context;
            // New replacements start active; only CommandInfo.SuspendReplace and ResumeReplace
            // change this flag.
            this.suspended = false;
        }
        public Func<CanExecuteContext, bool> CanExecuteHandler { get { return this.canExecuteHandler; } }
        public Action<BeforeExecuteContext> BeforeExecuteHandler { get { return this.beforeExecuteHandler; } }
        public Action<ExecuteContext> ExecuteHandler { get { return this.executeHandler; } }
        public object Context { get { return this.context; } }
        public bool IsSuspended { get { return this.suspended; } set { this.suspended = value; } }
    }
    
    /// <summary>
    /// Per-command state. The name, resolved id and binding are fixed at construction, while the
    /// replacement and monitors come and go. Its methods keep this rule: BeforeExecuted is
    /// subscribed once while a replacement is active, or, with no replacement, while at least one
    /// monitor exists. CanExecute and Executed are subscribed only while a replacement is active.
    /// </summary>
    private class CommandInfo
    {
        private string cmdName;
        private RevitCommandId cmdId;
        private AddInCommandBinding binding;
        /// <summary>
        /// Null means not replaced; IsReplaced tests exactly this.
        /// </summary>
        private ReplaceInfo replaceInfo;
        /// <summary>
        /// Never null; an empty list means the command is not monitored.
        /// </summary>
        private List<MonitorInfo> monitorInfo;
        
        public CommandInfo(string cmdName, RevitCommandId cmdId, AddInCommandBinding binding)
        {
            if (string.IsNullOrEmpty(cmdName))
                throw new ArgumentException("cmdName is null or empty");
            if (cmdId == null)
                throw new ArgumentException("cmdId is null");
            if (binding == null)
                throw new ArgumentException("binding is null");
            this.cmdName = cmdName;
            this.cmdId = cmdId;
            this.binding = binding;
            this.replaceInfo = null;
            this.monitorInfo = new List<MonitorInfo>();
        }
        public string CommandName { get { return this.cmdName; } }
        public RevitCommandId CommandId { get { return this.cmdId; } }
        public AddInCommandBinding Binding { get { return this.binding; } }

        public void StartReplace(object context,
            Func<CanExecuteContext, bool> canExecuteHandler, Action<BeforeExecuteContext> beforeExecuteHandler, Action<ExecuteContext> executeHandler)
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");
                
                if (executeHandler == null) {
                    this.Trace?.TraceError("executeHandler is null");
                    throw new ArgumentException("executeHandler is null");
                }
                // CommandReplacer.Replace checks this first and returns false, so this throw is
                // reached only by other callers of StartReplace.
                if (IsReplaced()) {
                    this.Trace?.TraceError("Command is already replaced");
                    throw new InvalidOperationException("Command " + this.CommandName + " is already replaced");
                }
                this.Trace?.Trace("Creating object...");
                replaceInfo = new ReplaceInfo(canExecuteHandler, beforeExecuteHandler, executeHandler, context);
                this.Trace?.Trace("Start replacing...");
                // With monitors present, StartMonitor has already subscribed BeforeExecuted.
                // Adding it again would call HandleBeforeExecute twice per command.
                if (!IsMonitored()) {
                    this.Trace?.Trace("Not monitored");
                    binding.BeforeExecuted += HandleBeforeExecute;
                }
                binding.CanExecute += HandleCanExecute;
                // Executed is where the replacement's execute handler runs, through HandleExecute.
                binding.Executed += HandleExecute;
                this.Trace?.Trace("Complete");
            }
        }
        
        public void StopReplace()
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");

                if (!IsReplaced()) {
                    this.Trace?.TraceError("Command is not replaced");
                    throw new InvalidOperationException("Command " + this.CommandName + " is not replaced");
                }
                this.Trace?.Trace("Stop replacing...");
                binding.CanExecute -= HandleCanExecute;
                binding.Executed -= HandleExecute;
                // There are three cases. Without monitors, BeforeExecuted goes away with the
                // replacement. With monitors and an active replacement, it is already subscribed
                // and stays for the monitors. With monitors and a suspended replacement,
                // SuspendReplace had removed it, so it is added back here.
                if (!IsMonitored()) {
                    this.Trace?.Trace("Not monitored");
                    binding.BeforeExecuted -= HandleBeforeExecute;
                } else if (IsReplaceSuspended()) {
                    this.Trace?.Trace("Monitored, resume monitoring...");
                    binding.BeforeExecuted += HandleBeforeExecute;
                }
                // Clearing this last keeps IsReplaceSuspended usable in the branch above.
                replaceInfo = null;
                this.Trace?.Trace("Complete");
            }
        }

        public void SuspendReplace()
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");

                if (!IsReplaced()) {
                    this.Trace?.TraceError("Command is not replaced");
                    throw new InvalidOperationException("Command " + this.CommandName + " is not replaced");
                }
                if (IsReplaceSuspended()) {
                    this.Trace?.TraceWarning("Already suspended");
                    return;
                }
                this.Trace?.Trace("Suspend replacement...");
                // All three events are removed even when monitors exist. Monitors stay silent
                // until StopReplace re-subscribes BeforeExecuted.
                binding.CanExecute -= HandleCanExecute;
                binding.BeforeExecuted -= HandleBeforeExecute;
                binding.Executed -= HandleExecute;
                // replaceInfo is non-null here because IsReplaced was checked above.
                replaceInfo.IsSuspended = true;
                this.Trace?.Trace("Complete");
            }
        }
        
        public void ResumeReplace()
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");

                if (!IsReplaced()) {
                    this.Trace?.TraceError("Command is not replaced");
                    throw new InvalidOperationException("Command " + this.CommandName + " is not replaced");
                }
                if (!IsReplaceSuspended()) {
                    this.Trace?.TraceWarning("Not suspended");
                    return;
                }
                this.Trace?.Trace("Resume replacement...");
                // Restores exactly the three subscriptions that SuspendReplace removed, so each
                // handler is subscribed once again.
                binding.CanExecute += HandleCanExecute;
                binding.BeforeExecuted += HandleBeforeExecute;
                binding.Executed += HandleExecute;
                replaceInfo.IsSuspended = false;
                this.Trace?.Trace("Complete");
            }
        }
        
        public bool IsReplaced()
        {
            return (replaceInfo != null);
        }

        public bool IsReplaceSuspended()
        {
            // The IsReplaced check comes first, so a null replaceInfo gives false instead of a
            // NullReferenceException.
            return IsReplaced() && replaceInfo.IsSuspended;
        }
        
        public void StartMonitor(object context,
            Action<MonitorContext> handler)
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");
                if (handler == null) {
                    this.Trace?.TraceError("handler is null");
                    throw new ArgumentException("handler is null");
                }
                // Both flags are read before the Add, because afterwards IsMonitored would always
                // be true.
                bool hasReplace = IsReplaced();
                bool hasMonitor = IsMonitored();
                this.Trace?.Trace($"Replaced: {hasReplace}, Monitored: {hasMonitor}");
                this.Trace?.Trace("Creating object...");
                monitorInfo.Add(new MonitorInfo(handler, context));
                // Subscribes only for the first monitor on an unreplaced command. With a
                // replacement, BeforeExecuted is either already subscribed (active) or
                // deliberately off (suspended).
                if (!hasReplace && !hasMonitor) {
                    this.Trace?.Trace("Start monitoring...");
                    binding.BeforeExecuted += HandleBeforeExecute;
                }
                this.Trace?.Trace("Complete");
            }
        }
        
        public void StopMonitor(Action<MonitorContext> handler)
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");
                if (handler == null) {
                    this.Trace?.TraceError("handler is null");
                    throw new ArgumentException("handler is null");
                }
                bool hasReplace = IsReplaced();
                bool hasMonitor = IsMonitored();
                this.Trace?.Trace($"Replaced: {hasReplace}, Monitored: {hasMonitor}");
                this.Trace?.Trace($"Monitors: {this.monitorInfo.Count}");
                bool removed = false;
                // Scans from the end and stops at the first match, so the latest registration is
                // removed and earlier duplicates stay. Example: h registered twice gives Count 2;
                // one call leaves 1 with BeforeExecuted kept, and the next leaves 0 and, with no
                // replacement, unsubscribes.
                for (int i = this.monitorInfo.Count - 1; i >= 0; i--) {
                    MonitorInfo m = monitorInfo[i];
                    // Uses delegate equality (same method and target), so the caller must pass a
                    // delegate equal to the one registered.
                    if (m != null && m.Handler == handler) {
                        this.Trace?.Trace($"Removing monitor at {i}");
                        removed = true;
                        monitorInfo.RemoveAt(i);
                        break;
                    }
                }
                if (!removed)
                    this.Trace?.TraceError("Handler not found");
                this.Trace?.Trace($"Monitors: {this.monitorInfo.Count}");
                // hasMonitor is the state before removal, so this unsubscribes only when the count
                // goes from some monitors to none. It never unsubscribes while replaced, because
                // then the replacement owns the subscription.
                if (!hasReplace && hasMonitor && !IsMonitored()) {
                    this.Trace?.Trace("Stop monitoring...");
                    binding.BeforeExecuted -= HandleBeforeExecute;
                }
                this.Trace?.Trace("Complete");
            }
        }

        private bool IsMonitored()
        {
            return monitorInfo.Count > 0;
        }
        
        /// <summary>
        /// Gets or sets the logging provider
        /// </summary>
        public ITraceProvider TraceProvider { get; set; }
        
        /// <summary>
        /// Set from CommandReplacer.TraceProvider in InitCommand; null here turns this command's
        /// logging off.
        /// </summary>
        private ITraceProvider Trace { get { return this.TraceProvider; } }
        
        #region Event handlers
        
        private void HandleCanExecute(object sender, CanExecuteEventArgs args)
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");

                // Revit passes the UIApplication as sender. Any other sender, or null args,
                // returns without touching the result.
                UIApplication uiApp = sender as UIApplication;
                if (uiApp == null) {
                    this.Trace?.TraceError("Unexpected sender type (" + sender?.GetType()?.ToString() + ")");
                    return;
                }
                if (args == null) {
                    this.Trace?.TraceError("args is null");
                    return;
                }

                // Defaults to executable before any check, so a command with no replacement or no
                // CanExecute handler stays available.
                args.CanExecute = true;
                
                if (replaceInfo == null) {
                    this.Trace?.TraceError("Command is not replaced");
                    return;
                }
                
                // Only a false from the caller's handler disables the command. For example, a
                // handler that returns false gives args.CanExecute false for this query.
                if (replaceInfo.CanExecuteHandler != null) {
                    this.Trace?.Trace("Calling handler...");
                    // Get and call method to determine whether the command can be executed
                    if (!replaceInfo.CanExecuteHandler(new CanExecuteContext(uiApp, args, replaceInfo.Context))) {
                        this.Trace?.Trace("Command cannot execute");
                        args.CanExecute = false;
                    }
                }
                this.Trace?.Trace("Complete");
            }
        }
        
        private void HandleBeforeExecute(object sender, Autodesk.Revit.UI.Events.BeforeExecutedEventArgs args)
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");

                UIApplication uiApp = sender as UIApplication;
                if (uiApp == null) {
                    this.Trace?.TraceError("Unexpected sender type (" + sender?.GetType()?.ToString() + ")");
                    return;
                }
                if (args == null) {
                    this.Trace?.TraceError("args is null");
                    return;
                }

                // A replacement takes priority: while one exists, only its BeforeExecute handler
                // runs (if set) and monitors are skipped. Monitors run only on unreplaced
                // commands.
                if (this.IsReplaced()) {
                    this.Trace?.Trace("Command is replaced");
                    if (replaceInfo.BeforeExecuteHandler != null) {
                        this.Trace?.Trace("Calling handler...");
                        replaceInfo.BeforeExecuteHandler(new BeforeExecuteContext(uiApp, args, replaceInfo.Context));
                    }
                } else if (IsMonitored()) {
                    this.Trace?.Trace("Command is monitored");
                    // Loops over a copy, so a monitor handler can call Monitor or UnMonitor for
                    // this command without breaking the enumeration. Monitors run in registration
                    // order.
                    foreach (MonitorInfo m in monitorInfo.ToArray()) {
                        this.Trace?.Trace("Calling monitor...");
                        // Call monitor handler
                        m?.Handler(new MonitorContext(uiApp, args, m.Context));
                    }
                }
                this.Trace?.Trace("Complete");
            }
        }
        
        private void HandleExecute(object sender, ExecutedEventArgs args)
        {
            using (Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
                this.Trace?.Trace("Cmd: (" + this.CommandName + ")");

                UIApplication uiApp = sender as UIApplication;
                if (uiApp == null) {
                    this.Trace?.TraceError("Unexpected sender type (" + sender?.GetType()?.ToString() + ")");
                    return;
                }
                if (args == null) {
                    this.Trace?.TraceError("args is null");
                    return;
                }
                
                // Guards against an Executed event that arrives with no replacement. When it
                // passes, ExecuteHandler is non-null, because ReplaceInfo rejects a null one.
                if (!this.IsReplaced()) {
                    this.Trace?.TraceError("Command is not replaced");
                    return;
                }

                this.Trace?.Trace("Calling handler...");
                // Call command handler
                replaceInfo.ExecuteHandler(new ExecuteContext(uiApp, args, replaceInfo.Context));
                this.Trace?.Trace("Complete");
            }
        }
        
        #endregion
    }

    /// <summary>
    /// Creates command info
    /// </summary>
    /// <param name="cmdName">Command name (command identifier, one of id constants from the PostableCommand or RevitCommandId)</param>
    /// <returns>Object whose fields are filled with command data (including the AddInCommandBinding object), or null in case of error</returns>
    private CommandInfo InitCommand(string cmdName)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (string.IsNullOrEmpty(cmdName)) {
                this.Trace?.TraceError("cmdName is null or empty");
                throw new ArgumentException("cmdName is null or empty");
            }
            this.Trace?.Trace("CmdName: (" + cmdName + ")");
            // Resolves the name to Revit's command id; a name Revit does not recognize yields null
            // and ends here.
            RevitCommandId cmdId = RevitCommandId.LookupCommandId(cmdName);
            if (cmdId == null) {
                this.Trace?.TraceError("Command not found)");
                return null;
            }
            AddInCommandBinding binding = null;
            // Any exception from creating the binding is logged and turned into a null result, so
            // Replace and Monitor return false instead of throwing.
            try {
                this.Trace?.Trace("Creating binding...");
                // Create binding for the command
                binding = uiApp.CreateAddInCommandBinding(cmdId);
            } catch (Exception ex) {
                binding = null;
                this.Trace?.TraceError("Exception: (" + ex.ToString() + ")");
            }
            if (binding == null) {
                this.Trace?.TraceError("Cannot replace command");
                return null;                
            }
            this.Trace?.Trace("Creating command...");
            CommandInfo cmdInfo = new CommandInfo(cmdName, cmdId, binding);
            // The provider is copied once, so later changes to CommandReplacer.TraceProvider do
            // not reach commands created before them.
            cmdInfo.TraceProvider = this.TraceProvider;
            this.Trace?.Trace("Complete");
            return cmdInfo;
        }
    }
    
    /// <summary>
    /// Cleans up command info
    /// </summary>
    /// <param name="cmdInfo">Command info</param>
    private void CloseCommand(CommandInfo cmdInfo)
    {
        using (this.Trace?.TraceFunc(MethodBase.GetCurrentMethod())) {
            if (cmdInfo == null) {
                this.Trace?.TraceError("cmdInfo is null");
                throw new ArgumentException("cmdInfo is null");
            }
            this.Trace?.Trace("Command: (" + cmdInfo.CommandName + ")");
            // Errors from removing the binding are only logged, so Untrack and UntrackAll still
            // drop the entry. The event handlers are not unsubscribed one by one here.
            try {
                this.Trace?.Trace("Removing binding...");
                // Remove the add-in command binding
                uiApp.RemoveAddInCommandBinding(cmdInfo.CommandId);
            } catch (Exception ex) {
                this.Trace?.TraceError("Exception: " + ex.ToString());
            }
            this.Trace?.Trace("Complete");
        }
    }
    

    #endregion
}
