/*
 * Adapts parameterless execute and can-execute delegates to the object-typed base command by
 * wrapping them in lambdas that ignore the command parameter.
 */
using System;

namespace Syvilin.Wpf.Commands;

public class RelayCommand : RelayCommand<object>
{
    public RelayCommand(Action execute)
        : this(execute, null!)
    { }

    public RelayCommand(Action<object?>? execute)
        : this(execute, null!)
    { }

    /// <summary>
    /// A null delegate is passed on as null instead of being wrapped.
    /// </summary>
    public RelayCommand(Action? execute, Func<bool>? canExecute)
        : this(execute is null
              ? null
              : new Action<object?>(_ => execute())
             ,canExecute is null
              ? null
              : new Func<object?, bool>(_ => canExecute()))
    { }

    public RelayCommand(Action<object?>? execute, Func<object?, bool>? canExecute)
        : base(execute, canExecute)
    { }

    /// <summary>
    /// Both shortcuts pass null as the parameter.
    /// </summary>
    public bool CanExecute() => CanExecute(null);
    public void Execute() => Execute(null);
}
