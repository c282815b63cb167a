/*
 * Command contracts. A command reports whether it can run and runs with a parameter. A target
 * holds named commands, runs them by name and raises CommandChanged. A service registers and
 * removes targets, and a collection lists command names.
 */
using System;
using System.Collections;

namespace Calretec.Documents.Commands
{
    public delegate void CommandChangedEventHandler(object sender, CommandChangedEventArgs e);

    /// <summary>
    /// This is a separate type from System.Windows.Input.ICommand even though it has the same
    /// members.
    /// </summary>
    public interface ICommand
    {
        event EventHandler CanExecuteChanged;

        bool CanExecute(object parameter);
        void Execute(object parameter);
    }

    public interface ICommandCollection : ICollection, IEnumerable
    {
        bool Contains(string command);
        void CopyTo(string[] array, int index);

        string this[int index] { get; }
    }

    public interface ICommandService
    {
        void AddTarget(ICommandTarget target);
        void RemoveTarget(ICommandTarget target);
    }

    public interface ICommandTarget
    {
        event CommandChangedEventHandler CommandChanged;

        void AddCommand(string commandName, ICommand command);
        void Execute(string commandName, object parameter);
        bool CanExecute(string commandName, object parameter);
        void RemoveCommand(string commandName);

        ICommandCollection Commands { get; }
    }
}
