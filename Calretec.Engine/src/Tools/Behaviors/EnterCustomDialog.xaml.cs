namespace Calretec.Engine.Tools.Behaviors;

/// <summary>
/// Interaction logic for EnterCustomDialog.xaml
/// </summary>
public partial class EnterCustomDialog : Window
{
    /// <summary>
    /// Both values default to 0; the caller passes initial values and reads them back after
    /// ShowDialog.
    /// </summary>
    public static readonly DependencyProperty NumeratorProperty = DependencyProperty.Register(nameof(Numerator), typeof(int), typeof(EnterCustomDialog), new PropertyMetadata(0));
    public static readonly DependencyProperty DenominatorProperty = DependencyProperty.Register(nameof(Denominator), typeof(int), typeof(EnterCustomDialog), new PropertyMetadata(0));

    public EnterCustomDialog(int numerator, int denominator)
    {
        InitializeComponent();
        Numerator = numerator;
        Denominator = denominator;
        // DataContext is set after the values so the up-down bindings read them on first bind.
        DataContext = this;
    }

    /// <summary>
    /// Static styles apply to every dialog instance and stay null unless set beforehand.
    /// </summary>
    public static Style? OKButtonStyle { get; set; }
    public static Style? CancelButtonStyle { get; set; }

    public int Numerator
    {
        get => (int)GetValue(NumeratorProperty);
        set => SetValue(NumeratorProperty, value);
    }

    public int Denominator
    {
        get => (int)GetValue(DenominatorProperty);
        set => SetValue(DenominatorProperty, value);
    }

    private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void HandleOKButtonClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
