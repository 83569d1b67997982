using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brarito.ControlPanel.UI.Views
{
    /// <summary>
    /// A control panel view: its model is its data context, and its buttons run the model's commands.
    /// </summary>
    public class ViewControl : UserControl
    {
        protected void InitVisibilityHasChanged()
        {
            IsVisibleChanged += (sender, e) => VisibleHasChanged();
        }

        protected virtual void VisibleHasChanged()
        {
        }

        protected void SetFocus(UIElement element)
        {
            element.Focus();
        }

        protected T GetModel<T>() where T : class
        {
            return DataContext as T;
        }

        protected void InvokeRoutedCommand(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
