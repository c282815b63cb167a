/*
 * Passes a face view model and a confirm-or-reject flag to Faces_ConfirmSuggestion and returns the
 * Person it gives back; the view model is kept in args as an object, not an ID.
 */
using uStorage.Data;
using uStorage.ViewModel;

namespace uStorage.Command
{
    public class Face_SuggestionDecision : CommandWithReturnValue<Person>
    {
        public Face_SuggestionDecision(FaceViewModel model, bool confirmed) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { model, confirmed };
        }

        internal override void ExecuteCore()
        {
            var model = ((FaceViewModel)args[0]);
            var confirmed = (bool)args[1];
            returnValue = executor.Faces_ConfirmSuggestion(model, confirmed);
        }
    }
}
