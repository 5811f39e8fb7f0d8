/*
 * Base view model for menu entries. Each instance wires a command to its overridable Execute and
 * may hold child entries for a submenu.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DotNetBrowser.AvaloniaUi.ContextMenu;

public class MenuItemViewModel
{
    public ICommand Command { get; set; }

    public bool IsEnabled { get; internal set; } = true;

    public string? Header { get; internal set; }

    public bool IsCheckable { get; internal set; }

    public bool IsChecked { get; internal set; }

    public ObservableCollection<MenuItemViewModel>? MenuItems { get; internal set; }

    internal MenuItemViewModel()
    {
        Command = new CommandViewModel(Execute);
    }

    /// <summary>
    /// The default does nothing; subclasses override it to act when the entry is chosen.
    /// </summary>
    protected virtual void Execute()
    {
    }

    /// <summary>
    /// Always reports itself executable and never raises CanExecuteChanged, because its accessors
    /// discard handlers; Execute ignores its parameter.
    /// </summary>
    private class CommandViewModel : ICommand
    {
        private readonly Action _action;

        public CommandViewModel(Action action)
        {
            _action = action;
        }

        public event EventHandler? CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object? o) => true;

        public void Execute(object? o) => _action();
    }
}
