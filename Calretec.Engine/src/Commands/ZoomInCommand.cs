/*
 * Sends zoom-in to the artboard reached through View, enabled only while the artboard reports that
 * it can zoom in.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands {
	public class ZoomInCommand : EngineBaseCommand {
		public ZoomInCommand(EngineViewModel vm)
			: base(vm) { }
		public override bool CanExecute(object parameter) {
			return View.Artboard.CanZoomIn();
		}
		public override void Execute(object parameter) {
			View.Artboard.ZoomIn();
		}
	}
}
