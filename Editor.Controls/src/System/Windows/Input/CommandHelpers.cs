/*
 * Registers class-wide command handling for a control type through CommandManager, so the binding
 * applies to every instance of that type. All public overloads funnel into one private method that
 * always adds a CommandBinding and then one InputBinding per gesture given. Nothing checks for
 * earlier registrations, so repeating a call for the same type and command adds another binding.
 */
using System.Windows.Input;

namespace System.Windows.Input
{
    /// <summary>
    /// Command Helpers
    /// </summary>
    public static class CommandHelpers
    {
        /// <summary>
        /// Registers CommandHandler
        /// </summary>
        /// <param name="controlType"></param>
        /// <param name="command"></param>
        /// <param name="executedRoutedEventHandler"></param>
        /// <param name="inputGesture"></param>
        public static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, InputGesture inputGesture)
        {
            // The single gesture becomes a one-element params array.
            RegisterCommandHandler(controlType, command, executedRoutedEventHandler, canExecuteRoutedEventHandler: null, inputGesture);
        }

        /// <summary>
        /// Registers CommandHandler
        /// </summary>
        /// <param name="controlType"></param>
        /// <param name="command"></param>
        /// <param name="executedRoutedEventHandler"></param>
        /// <param name="inputGesture"></param>
        /// <param name="inputGesture2"></param>
        public static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, InputGesture inputGesture, InputGesture inputGesture2)
        {
            // Both gestures are registered, so either one triggers the command.
            RegisterCommandHandler(controlType, command, executedRoutedEventHandler, canExecuteRoutedEventHandler: null, inputGesture, inputGesture2);
        }

        /// <summary>
        /// Registers CommandHandler
        /// </summary>
        /// <param name="controlType"></param>
        /// <param name="command"></param>
        /// <param name="executedRoutedEventHandler"></param>
        /// <param name="key"></param>
        public static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, Key key)
        {
            // The key is wrapped in a KeyGesture with no modifiers; KeyGesture refuses plain
            // character keys without a modifier, so this overload suits keys such as function
            // keys.
            RegisterCommandHandler(controlType, command, executedRoutedEventHandler, canExecuteRoutedEventHandler: null, new KeyGesture(key));
        }
        /// <summary>
        /// Registers CommandHandler
        /// </summary>
        /// <param name="controlType"></param>
        /// <param name="command"></param>
        /// <param name="executedRoutedEventHandler"></param>
        public static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler)
        {
            // Naming inputGestures and passing null hands over a null array rather than an array
            // holding null, which the check in the private method then skips.
            RegisterCommandHandler(controlType, command, executedRoutedEventHandler, canExecuteRoutedEventHandler: null, inputGestures: null);
        }

        /// <summary>
        /// Registers CommandHandler
        /// </summary>
        /// <param name="controlType"></param>
        /// <param name="command"></param>
        /// <param name="executedRoutedEventHandler"></param>
        /// <param name="canExecuteRoutedEventHandler"></param>
        public static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler)
        {
            // Only this overload supplies a CanExecute handler, and it registers no gestures.
            RegisterCommandHandler(controlType, command, executedRoutedEventHandler, canExecuteRoutedEventHandler, inputGestures: null);
        }

        private static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler? canExecuteRoutedEventHandler, params InputGesture[]? inputGestures)
        {
            // The CanExecute handler is null for every overload that does not take one.
            CommandManager.RegisterClassCommandBinding(controlType, new CommandBinding(command, executedRoutedEventHandler, canExecuteRoutedEventHandler!));

            if (inputGestures == null)
            {
                return;
            }
            for (int i = 0; i < inputGestures.Length; i++)
            {
                // Class input bindings let each gesture invoke the command on any instance of the
                // type.
                CommandManager.RegisterClassInputBinding(controlType, new InputBinding(command, inputGestures[i]));
            }
        }
    }
}
