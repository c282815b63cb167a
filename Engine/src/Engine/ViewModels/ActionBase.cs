namespace Engine.ViewModels
{
    using System.Windows;
    using Calretec.Controls;

    /// <summary>
    /// Represents the action abstraction.
    /// </summary>
    public abstract class ActionBase
    {
        /// <summary>
        /// Each action supplies its own work here.
        /// </summary>
        public abstract void Execute();
        
        protected MessageDialogResult ShowMessageDialog(string message, string title,
            string yesLabel, string noLabel, string cancelLabel, string details = null, string header = null, object content = null)
        {
            // The main window is passed both as dialog owner and to PreventDragDrop; the using
            // block keeps drag and drop blocked until SimpleMessageDialog.Show returns the user's
            // choice.
            using (new PreventDragDrop(Application.Current.MainWindow))
                return SimpleMessageDialog.Show(Application.Current.MainWindow,
                message, title, yesLabel, noLabel, cancelLabel, 
                details, header, content);
        }
    }
}
