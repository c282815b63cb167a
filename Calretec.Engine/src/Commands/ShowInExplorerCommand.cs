/*
 * Opens Windows Explorer with the given file selected by starting explorer.exe with the argument
 * /select, "<path>". The command is enabled only when the base command allows it and the parameter
 * is a non-empty string naming an existing file.
 */
using System.Diagnostics;
using System.IO;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands
{
    public class ShowInExplorerCommand : EngineBaseCommand
    {
        public ShowInExplorerCommand(EngineViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            var path = parameter as string;
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        public override void Execute(object parameter)
        {
            var argument = string.Format("/select, \"{0}\"", (string)parameter);
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = argument
            });
        }
    }
}
