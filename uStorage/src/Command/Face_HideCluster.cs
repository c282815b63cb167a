/*
 * Hides a face cluster by passing the FaceViewModel, stored as-is in args, to
 * executor.Faces_HidePerson; no data object is looked up by ID.
 */
using System.Collections.Generic;
using uStorage.ViewModel;

namespace uStorage.Command
{
    public class Face_HideCluster : BaseCommand
    {
        public Face_HideCluster(FaceViewModel model) : base(null)
        {
            args = new List<object>() { model };
        }

        internal override void ExecuteCore()
        {
            FaceViewModel model = (FaceViewModel)args[0];
            // Hides the person shown by the view model.
            executor.Faces_HidePerson(model);
        }
    }
}
