/*
 * Returns the image settings to their defaults inside one "Reset" settings change, also clearing
 * both flips and running the orientation's own reset command before committing. The command is
 * enabled only outside the crop and photo-montage tools, and only when Settings.CanReset() is
 * true.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands
{
    public class ResetCommand : EngineBaseCommand
    {
        public ResetCommand(EngineViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return !IsInCropTool && !IsInPhotoMontageTool && ViewModel.Settings.CanReset();
        }

        public override void Execute(object parameter)
        {            
            ViewModel.BeginSettingsChanges("Reset");
            ViewModel.Settings.Reset(); 
            ViewModel.Settings.Orientation.FlipX = false;
            ViewModel.Settings.Orientation.FlipY = false;
            ViewModel.Settings.Orientation.ResetCommand.Execute(null);
            ViewModel.EndSettingsChanges(commit: true, callThrottleChangeProperty: true);
        }
    }
}
