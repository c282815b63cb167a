/*
 * Sends zoom-to-fill to the artboard reached through View, enabled only while the artboard reports
 * that fill zoom is possible.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands {
	public class ZoomToFillCommand : EngineBaseCommand {
		public ZoomToFillCommand(EngineViewModel vm)
			: base(vm) { }
		public override bool CanExecute(object parameter) {
			return View.Artboard.CanZoomToFill();
		}
		public override void Execute(object parameter) {
			View.Artboard.ZoomToFill();
		}
	}
}
