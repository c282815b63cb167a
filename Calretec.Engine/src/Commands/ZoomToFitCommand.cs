/*
 * Sends fit-to-view to the artboard reached through View, enabled only while the artboard reports
 * that it can fit.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands {
	public class ZoomToFitCommand : EngineBaseCommand {
		public ZoomToFitCommand(EngineViewModel vm)
			: base(vm) { }
		public override bool CanExecute(object parameter) {
			return View.Artboard.CanFit();
		}
		public override void Execute(object parameter) {
			View.Artboard.Fit();
		}
	}
}
