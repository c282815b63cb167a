/*
 * Breadcrumb container that differs from BreadcrumbItem only by its own default style key, and it
 * declares a PART_DropDownButton template part.
 */
using System.Windows;

namespace Calretec.Controls {
	[TemplatePart(Name = "PART_DropDownButton", Type = typeof(FrameworkElement))]
	public class BreadcrumbRootItem : BreadcrumbItem {
		static BreadcrumbRootItem() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbRootItem), new FrameworkPropertyMetadata(typeof(BreadcrumbRootItem)));
		}
	}
}
