/*
 * An ICommand that wraps an execute delegate and an optional can-execute predicate. Without a
 * predicate, the command can always execute. CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own input and focus events,
 * and no explicit raise is needed.
 */
using System.Windows.Input;

namespace Welvidor.WPFAPI.Utils;

public class RelayCommand(Action<object?> exec, Predicate<object?>? canExec) : ICommand
{
    public event EventHandler? CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Validate-Argument", Justification = "No needed.")]
    [System.Diagnostics.DebuggerStepThrough]
    public bool CanExecute(object? parameters)
    {
        return canExecute == null || canExecute(parameters);
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S4136:Method overloads should be grouped together", Justification = "No needed.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Validate-Argument", Justification = "No needed.")]
    public void Execute(object? parameters)
    {
        execute(parameters);
    }

    /// <summary>
    /// A null execute delegate throws when the command is constructed, not later when Execute is
    /// called.
    /// </summary>
    readonly Action<object?> execute = exec ?? throw new ArgumentNullException("execute");
    readonly Predicate<object?>? canExecute = canExec;

    public RelayCommand(Action<object?> exec) : this(exec, null) { }
}
