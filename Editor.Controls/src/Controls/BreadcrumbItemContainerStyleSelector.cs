/*
 * Picks a container style for breadcrumb entries: an IListerDirectory whose DisplayName is null or
 * empty gets RootItemStyle, and every other item falls back to the base StyleSelector result.
 */
using System.Windows;
using System.Windows.Controls;
using Calretec.Core.Shell;
using System.ComponentModel;
using Calretec.Helpers;
using Calretec.Core.Shell.Interop;

using Calretec.Core.Controls;

namespace Calretec.Controls
{
	public class BreadcrumbItemContainerStyleSelector : StyleSelector
	{
		private Style rootItemStyle = null;

		public Style RootItemStyle
		{
			get => rootItemStyle; set
			{
				rootItemStyle = value;
			}
		}

		public override Style SelectStyle(object item, DependencyObject container) {
			if (item is IListerDirectory shellItem && string.IsNullOrEmpty(shellItem.DisplayName)) {
				return RootItemStyle;
			}
			return base.SelectStyle(item, container);
		}
	}
}
