/*
 * Applies the adjustments stored in CopyAdjustmentsCommand.CopiedAdustments to the current
 * settings, inside one settings change named "Paste Adjustments" that is committed at the end. The
 * command is enabled only outside the crop tool and once something has been copied.
 */
using Calretec.Engine.Models;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands
{
    public class PasteAdjustmentsCommand : EngineBaseCommand
    {
        public PasteAdjustmentsCommand(EngineViewModel vm) 
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return !IsInCropTool && !string.IsNullOrEmpty(CopyAdjustmentsCommand.CopiedAdustments);
        }

        public override void Execute(object parameter)
        {            
            ViewModel.BeginSettingsChanges("Paste Adjustments");
            ViewModel.ApplyPresets(CopyAdjustmentsCommand.CopiedAdustments, ViewModel.Settings);
            ViewModel.EndSettingsChanges(commit: true, callThrottleChangeProperty: true);
        }
    }
}
