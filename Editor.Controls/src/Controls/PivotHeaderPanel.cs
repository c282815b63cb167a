/*
 * Shows one header for each page: Pivot feeds it its own items, each item is wrapped in a
 * PivotHeaderItem unless it already is one, and preparation links that header to its item and to
 * this panel. Selection follows the current item of the shared collection view.
 */
using Calretec.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Calretec.Controls;

public class PivotHeaderPanel : ListBox
{
	public PivotHeaderPanel()
	{
		base.IsSynchronizedWithCurrentItem = true;
	}

	static PivotHeaderPanel()
	{
		DefaultStyleKeyProperty.OverrideMetadata(typeof(PivotHeaderPanel), new FrameworkPropertyMetadata(typeof(PivotHeaderPanel)));
	}

	protected override bool IsItemItsOwnContainerOverride(object item)
	{
		return item is PivotHeaderItem;
	}

	protected override DependencyObject GetContainerForItemOverride()
	{
		return new PivotHeaderItem();
	}

	protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
	{
		base.PrepareContainerForItemOverride(element, item);
		PivotHeaderItem.BindToPanel(element, item, this);
	}
}
