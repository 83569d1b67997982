/*
 * Implements ICommand for buttons whose handler is attached after the command exists.
 * RegisterRoutedCommand goes through DynamicRouting, which wraps the handler into object-taking
 * delegates and stores them with Register; CanExecute and Execute then consult them, and an
 * unregistered command cannot execute.
 */
using System;
using System.Windows.Input;

namespace Brarito.Rental.UI
{
    /// <summary>
    /// A button command whose execute and can-execute handlers are registered by the view controller.
    /// </summary>
    public class DynamicRoutedCommand : ICommand
    {
        private Action<object> m_execute;
        private Predicate<object> m_canExecute;

        /// <summary>
        /// Relays to CommandManager.RequerySuggested, so buttons re-query CanExecute when WPF
        /// suggests it, not when Register runs.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public DynamicRoutedCommand RegisterRoutedCommand(Action action, Func<bool> canExecute = null)
        {
            return DynamicRouting.RegisterRoutedCommand(this, action, canExecute);
        }

        /// <summary>
        /// Replaces any earlier handlers, so a second registration rebinds the same command.
        /// </summary>
        internal void Register(Action<object> execute, Predicate<object> canExecute)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return m_execute != null && (m_canExecute == null || m_canExecute(parameter));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                m_execute(parameter);
            }
        }
    }

    public static class DynamicRouting
    {
        public static T RegisterRoutedCommand<T>(T command, Action routedEventArgsAction, Func<bool> canExecute = null) where T : DynamicRoutedCommand
        {
            // Both delegates ignore the command parameter; a null canExecute makes the command
            // executable as soon as it is registered.
            command.Register(parameter => routedEventArgsAction(), canExecute == null ? (Predicate<object>)null : parameter => canExecute());
            return command;
        }

        public static DynamicRoutedCommand RegisterRoutedCommand<TParameter>(DynamicRoutedCommand command, Action<TParameter> routedEventArgsAction, Predicate<object> canExecute = null)
        {
            // A parameter not of type TParameter, such as null or a string when TParameter is int,
            // reaches the action as default(TParameter), here 0.
            command.Register(parameter => routedEventArgsAction(parameter is TParameter value ? value : default(TParameter)), canExecute);
            return command;
        }
    }
}
