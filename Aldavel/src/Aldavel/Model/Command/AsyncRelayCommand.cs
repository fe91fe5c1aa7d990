/*
 * Runs an async delegate as a command, ignoring any call made while an earlier run is still
 * awaiting, and clears that flag in finally so a throwing delegate does not leave the command
 * stuck.
 */
using System.Windows.Input;

namespace Aldavel.Model.Command;

public class AsyncRelayCommand : ICommand
{
    private readonly Func<object, Task> _execute;
    private bool _isExecuting;

    public AsyncRelayCommand(Func<object, Task> execute)

        => _execute = execute;

    public bool CanExecute(object parameter) => !_isExecuting;

    public async void Execute(object parameter)
    {
        if (_isExecuting)
            return;

        _isExecuting = true;

        try
        {
            await _execute(parameter);
        }
        finally
        {
            _isExecuting = false;
            // Prompts WPF to re-query CanExecute on bound controls now that the command is free
            // again.
            CommandManager.InvalidateRequerySuggested();
        }
    }

    public event EventHandler? CanExecuteChanged;
}
