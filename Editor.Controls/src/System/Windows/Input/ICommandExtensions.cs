using System.Windows;
using System.Windows.Input;

namespace System.Windows.Input
{

    /// <summary>
    /// ICommand Extensions
    /// </summary>
    public static class ICommandExtensions
    {
        /// <summary>
        /// Tries to Execute
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static bool TryExecute(this ICommand command, object parameter = null)
        {
            // Execute runs only after CanExecute agrees, using the same parameter.
            if (!command.CanExecute(parameter))
                return false;

            command.Execute(parameter);
            return true;
        }

        /// <summary>
        /// Tries to Execute
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static bool TryExecute(this RoutedCommand command, object? parameter = null, IInputElement? target = null)
        {
            // A null target makes routing start at the element with keyboard focus.
            if (!command.CanExecute(parameter, target))
                return false;

            command.Execute(parameter, target);
            return true;
        }

    }
}
