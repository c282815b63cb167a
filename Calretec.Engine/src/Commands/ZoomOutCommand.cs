/*
 * Sends zoom-out to the artboard reached through View, enabled only while the artboard reports
 * that it can zoom out further.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands {
	public class ZoomOutCommand : EngineBaseCommand {
		public ZoomOutCommand(EngineViewModel vm)
			: base(vm) { }
		public override bool CanExecute(object parameter) {
			return View.Artboard.CanZoomOut();
		}
		public override void Execute(object parameter) {
			View.Artboard.ZoomOut();
		}
	}
}
