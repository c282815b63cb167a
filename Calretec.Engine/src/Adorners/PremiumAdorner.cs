/*
 * Overlays a panel loaded from an embedded XAML resource that stretches over the adorned element,
 * and wires the panel's first Button to run the Activate image command. InitComponent builds and
 * wires the panel, GetDescendantByType finds the button, and DisposeComponent undoes that wiring
 * when managed resources are disposed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Calretec.Controls;
using Calretec.Engine.Commands;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners;

public class PremiumAdorner : AdornerBase
{
    private FrameworkElement _panel;

    public PremiumAdorner(EngineView view, UIElement adornedElement)
        : base(view, adornedElement)
    {
        // Hit testing stays on so the panel's button can be clicked.
        IsHitTestVisible = true;

        InitComponent();
    }

    protected override void DisposeManagedResources()
    {
        DisposeComponent();
        base.DisposeManagedResources();
    }

    private void InitComponent()
    {
        try
        {
            using var stream = typeof(PremiumAdorner).Assembly.GetManifestResourceStream("Calretec.Engine.Adorners.PremiumAdorner.xaml");
            _panel = XamlReader.Load(stream) as FrameworkElement;
            // Binding to this adorner's actual size keeps the panel covering it as it resizes.
            _panel.SetBinding(WidthProperty, new Binding("ActualWidth") { Source = this });
            _panel.SetBinding(HeightProperty, new Binding("ActualHeight") { Source = this });
            Children.Add(_panel);

            // Only the first Button found by a depth-first search is styled and wired; when there
            // is none, the panel has no action.
            if (GetDescendantByType(_panel, typeof(Button)) is not Button activateButton)
                return;

            activateButton.Foreground = AccentColorSet.AccentColorBrush;
            activateButton.Content = Calretec.Controls.Properties.StringTable.EnterProductKeyDialog_Activate.ToUpperInvariant();
            activateButton.Click += OnActivateButtonClick;
        }
        catch (System.Exception ex)
        {
            // Any failure while loading or wiring is shown in a message box rather than thrown
            // from the constructor.
            MessageBox.Show(ex.Message);
        }
    }

    void OnActivateButtonClick(object sender, RoutedEventArgs e)
    {
        // Passes a null parameter and target, and does nothing when the command cannot run now.
        if (!ImageCommands.Activate.CanExecute(null, null))
            return;

        ImageCommands.Activate.Execute(null, null);
    }

    public static Visual GetDescendantByType(Visual element, System.Type type)
    {
        if (element == null) return null;
        // Depth-first, pre-order search. The element itself is returned when its type equals or
        // derives from type; otherwise its children are searched in order and the first hit wins.
        // Null input gives null.
        if (element.GetType() == type || element.GetType().IsSubclassOf(type)) return element;
        Visual foundElement = null;
        // Applying the template first creates the templated children, so they can be searched too.
        if (element is FrameworkElement frameworkElement) { frameworkElement.ApplyTemplate(); }
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            var visual = VisualTreeHelper.GetChild(element, i) as Visual;
            foundElement = GetDescendantByType(visual, type);
            if (foundElement != null) break;
        }
        return foundElement;
    }

    private void DisposeComponent()
    {
        if (_panel == null)
            return;

        if (GetDescendantByType(_panel, typeof(Button)) is Button activateButton)
        {
            activateButton.Click -= OnActivateButtonClick;
        }

        _panel.ClearValue(WidthProperty);
        _panel.ClearValue(HeightProperty);
        Children.Remove(_panel);
        _panel = null;
    }
}
