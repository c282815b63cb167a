using System;
using System.Globalization;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands {
	public class ZoomToFactorCommand : EngineBaseCommand {
		public ZoomToFactorCommand(EngineViewModel vm)
			: base(vm) { }
		/// <summary>
		/// Takes a double, or a string parsed with the invariant culture. A ratio ("1:2" or "1/2")
		/// is split on its separator and the parts divided as integers. Any other parameter leaves
		/// NaN and nothing happens.
		/// </summary>
		public override void Execute(object parameter) {
			double zoomFactor = Double.NaN;
			if(parameter is double) {
				zoomFactor = (double)parameter;
			} else if(parameter is string) {
				var parameterString = (string)parameter;
				if(parameterString.IndexOfAny(new[] { '/', ':' }) >= 0) {
					var parameters = parameterString.Split('/', ':');
					zoomFactor = (double)Int32.Parse(parameters[0]) / (double)Int32.Parse(parameters[1]);
				} else {
					zoomFactor = Double.Parse(parameterString, CultureInfo.InvariantCulture);
				}
			}
			if(Double.IsNaN(zoomFactor))
				return;
			View.Artboard.ZoomAroundViewCenter(zoomFactor);
		}
	}
}
