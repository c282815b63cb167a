/*
 * Passes its parameter to the user preset group's OnImport handler; the command is disabled while
 * the crop tool is active.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands
{
    public class ImportRenderPresetCommand : EngineBaseCommand
    {
        public ImportRenderPresetCommand(EngineViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return !IsInCropTool;
        }

        public override void Execute(object parameter)
        {
            ViewModel.PresetManager.UserPresetGroup.OnImport(parameter);
        }
    }
}
