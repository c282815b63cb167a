using System;
using System.Collections;
using System.Collections.Generic;

namespace Calretec.Documents.Commands
{
    /// <summary>
    /// Holds a view model's commands by name; the editor window forwards its routed commands here
    /// by their names. Adding a name that is already there replaces its command.
    /// </summary>
    public class CommandTarget : ICommandTarget
    {
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        public event CommandChangedEventHandler CommandChanged;

        public ICommandCollection Commands => new NameCollection(_commands.Keys);

        public void AddCommand(string commandName, ICommand command)
        {
            _commands[commandName] = command;
            CommandChanged?.Invoke(this, new CommandChangedEventArgs(new NameCollection(new[] { commandName }), null));
        }

        public void RemoveCommand(string commandName)
        {
            if (_commands.Remove(commandName))
                CommandChanged?.Invoke(this, new CommandChangedEventArgs(null, new NameCollection(new[] { commandName })));
        }

        /// <summary>False for a name that has no command.</summary>
        public bool CanExecute(string commandName, object parameter)
        {
            return _commands.TryGetValue(commandName, out var command) && command.CanExecute(parameter);
        }

        /// <summary>Runs the named command when it can run; an unknown name does nothing.</summary>
        public void Execute(string commandName, object parameter)
        {
            if (_commands.TryGetValue(commandName, out var command) && command.CanExecute(parameter))
                command.Execute(parameter);
        }

        /// <summary>A snapshot of command names.</summary>
        private sealed class NameCollection : ICommandCollection
        {
            private readonly List<string> _names;

            public NameCollection(IEnumerable<string> names)
            {
                _names = new List<string>(names);
            }

            public string this[int index] => _names[index];

            public int Count => _names.Count;

            public bool IsSynchronized => false;

            public object SyncRoot => this;

            public bool Contains(string command) => _names.Contains(command);

            public void CopyTo(string[] array, int index) => _names.CopyTo(array, index);

            public void CopyTo(Array array, int index) => ((ICollection)_names).CopyTo(array, index);

            public IEnumerator GetEnumerator() => _names.GetEnumerator();
        }
    }
}
