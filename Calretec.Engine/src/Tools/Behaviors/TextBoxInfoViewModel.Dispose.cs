namespace Calretec.Engine.Tools.Behaviors
{
    public partial class TextBoxInfoViewModel
    {
        /// <summary>
        /// Detaches the view model from its model and its rich text box when the box is removed.
        /// With releaseTextBox the text box is dropped as well.
        /// </summary>
        internal void Dispose(bool releaseTextBox)
        {
            model.PropertyChanged -= OnPropertyChanged;
            if (RichTextBox != null)
                ResetSelfRichTextBoxExWithInfoModel(releaseTextBox);
        }
    }
}
