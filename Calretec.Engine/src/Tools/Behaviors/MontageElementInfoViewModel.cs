/*
 * Wraps a MontageElementInfo model as a placeable element of a photo montage: position, size,
 * angle, scale, opacity, border, padding and text are read from and written to the model. Position
 * and size pass through PhotoMontageBehavior conversions, so the model holds values in the
 * behavior's relative units while this class exposes absolute ones. The WPF element that draws the
 * element is built lazily by the Visual getter, bound back to these properties, and torn down by
 * UnregisterVisual or Dispose. For text elements, edits in the RichTextBoxEx are written back to
 * Data either at once or when IsEditing turns off. A weak listener on the behavior's
 * SelectedBackdrop re-raises the position and size properties whenever their conversion may
 * change.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Calretec.Controls;
using Calretec.Engine.Models;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Tools.Behaviors
{
    public partial class MontageElementInfoViewModel : LayerInfoViewModel<MontageElementInfo>, IAldeTroElement, IWeakEventListener, IDisposable
    {
        /// <summary>
        /// Supplies the relative-to-absolute conversions, the IsRelative mode, and the preview and
        /// rendering view models that the created visual binds to.
        /// </summary>
        PhotoMontageBehavior behavior;
        /// <summary>
        /// Shared by every instance and incremented once per construction, so each instance gets
        /// its own referenceName of the form "#0", "#1" and so on.
        /// </summary>
        static int referenceCount;
        string referenceName;
        /// <summary>
        /// Backing field for Visual. It stays null until the Visual getter or CreateVisual(true)
        /// fills it, and it is reset to null by UnregisterVisual(true).
        /// </summary>
        FrameworkElement visual;
        /// <summary>
        /// Set when the rich text box changes during an edit session, so that leaving edit mode
        /// writes the text back only if something changed.
        /// </summary>
        bool isModified;
        bool isEditing;
        /// <summary>
        /// Once set by Dispose, the Visual getter stops recreating the element.
        /// </summary>
        bool isDisposed;
        /// <summary>
        /// Defaults to the middle of the element. HitTest and BoundsInParent pivot around this
        /// point.
        /// </summary>
        Point renderTransformOrigin = new Point(0.5, 0.5);

        public MontageElementInfoViewModel(PhotoMontageBehavior behavior, MontageElementInfo model)
            : base(model)
        {
            this.behavior = behavior;
            referenceName = string.Format("#{0}", referenceCount++);
            // The weak event manager does not let the behavior keep this view model alive.
            // Notifications arrive in ReceiveWeakEvent and only for SelectedBackdrop.
            System.ComponentModel.PropertyChangedEventManager.AddListener(this.behavior, this, nameof(PhotoMontageBehavior.SelectedBackdrop));
        }

        /// <summary>
        /// Receives a change whose name matches a MontageElementInfo property and re-raises the
        /// names of the view-model properties computed from it. Bindings on the visual listen to
        /// those view-model names, not to the model names.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // ActualBorderThickness depends on both the stored thickness and the border brush,
            // because a transparent brush forces it to zero.
            if (e.PropertyName == nameof(MontageElementInfo.BorderThickness) || e.PropertyName == nameof(MontageElementInfo.BorderXaml))
            {
                RaisePropertyChanged(nameof(ActualBorderThickness));
            }
            if (e.PropertyName == nameof(MontageElementInfo.BorderXaml))
            {
                RaisePropertyChanged(nameof(Border));
            }
            else if (e.PropertyName == nameof(MontageElementInfo.BackgroundXaml))
            {
                RaisePropertyChanged(nameof(Background));
            }
            else if (e.PropertyName == nameof(MontageElementInfo.BorderThickness))
            {
                // Thickness is a struct replaced as a whole, so any change to BorderThickness may
                // affect all four side properties.
                RaisePropertyChanged(
                    nameof(BorderThicknessLeft),
                    nameof(BorderThicknessTop),
                    nameof(BorderThicknessRight),
                    nameof(BorderThicknessBottom));
            }
            else if (e.PropertyName == nameof(MontageElementInfo.Padding))
            {
                RaisePropertyChanged(
                    nameof(PaddingLeft),
                    nameof(PaddingTop),
                    nameof(PaddingRight),
                    nameof(PaddingBottom));
            }
        }

        /// <summary>
        /// Classifies a pointer position given in the parent's coordinates. It returns 0 when
        /// outside the element, 3 for a text element with only whitespace, 2 when the point lies
        /// over a text position in a rich text box, and 1 for any other point inside the element.
        /// </summary>
        public int HitTest(Point pointerPosition)
        {
            var bounds = Bounds;
            var matrix = GetEffectiveRenderTransform();
            // Inverting maps parent coordinates back into the element's untransformed 0..Width by
            // 0..Height space. Matrix.Invert throws when the matrix has no inverse, for example
            // when ScaleX or ScaleY is 0.
            matrix.Invert();

            var localPointerPosition = matrix.Transform(pointerPosition);
            if (!bounds.Contains(localPointerPosition))
                return 0;

            var visual = Visual;
            if (visual == null)
                return 1;

            if (visual is RichTextBox richTextBox)
            {
                // An empty or whitespace-only text box reports 3 before any position test,
                // whatever part of the bounds the pointer is over.
                if (string.IsNullOrWhiteSpace(new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text))
                {
                    return 3;
                }
                // Passing false makes GetPositionFromPoint return null instead of snapping to the
                // nearest position, so 2 means the pointer is over laid-out text.
                if (richTextBox.GetPositionFromPoint(localPointerPosition, false) != null)
                {
                    return 2;
                }
                if (!HasVisibleBrush(richTextBox.Background) && HasVisibleBrush(richTextBox.BorderBrush) && richTextBox.BorderThickness != default)
                {
                    var border = richTextBox.BorderThickness;
                    var outerBounds = new RectangleGeometry(Bounds);
                    var innerBounds = new RectangleGeometry(Bounds.Inflate(-border.Left, -border.Top, -border.Right, -border.Bottom));
                    var combined = Geometry.Combine(outerBounds, innerBounds, GeometryCombineMode.Exclude, null);
                    combined.FillContains(localPointerPosition);
                }
                return 1;
            }
            return 1;
        }

        /// <summary>
        /// Treats a brush as visible only if it is a SolidColorBrush with nonzero alpha or a
        /// GradientBrush with at least one stop that has nonzero alpha. Null, other brush types,
        /// and a gradient with no stops all count as not visible.
        /// </summary>
        bool HasVisibleBrush(Brush brush)
        {
            if (brush is SolidColorBrush solid && solid.Color.A > 0)
            {
                return true;
            }
            if (brush is GradientBrush gradient && gradient.GradientStops.Any(x => x.Color.A > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new transform from the current property values on every read, so changes to the
        /// object it returns do not reach the model.
        /// </summary>
        public CompositeTransform RenderTransform => new()
        {
            TranslateX = TranslateX,
            TranslateY = TranslateY,
            ScaleX = ScaleX,
            ScaleY = ScaleY,
            Rotation = Angle,
        };

        /// <summary>
        /// Gives the pivot in element coordinates that GetEffectiveRenderTransform turns around,
        /// derived from Bounds and RenderTransformOrigin.
        /// </summary>
        public Point GetRenderTransformOriginInElementCoordinates() => Bounds.Center(RenderTransformOrigin);

        /// <summary>
        /// Makes RenderTransform act around the pivot rather than around (0,0). The code prepends a
        /// shift by minus the pivot and appends a shift back by the pivot. Example: if the matrix
        /// is a 180-degree rotation and the pivot is (50,25), the corner (0,0) goes to (-50,-25),
        /// then to (50,25), then to (100,50).
        /// </summary>
        public Matrix GetEffectiveRenderTransform()
        {
            var matrix = RenderTransform.Value;
            var point = GetRenderTransformOriginInElementCoordinates();
            matrix.TranslatePrepend(-point.X, -point.Y);
            matrix.Translate(point.X, point.Y);
            return matrix;
        }

        /// <summary>
        /// Uses the absolute Width and Height, so the result changes with the behavior's conversion
        /// factors and with IsRelative.
        /// </summary>
        public Rect Bounds => new(0, 0, Width, Height);

        /// <summary>
        /// Gives the axis-aligned box around the transformed bounds. A 100 by 50 element turned 90
        /// degrees about its middle gives a box 50 wide and 100 high.
        /// </summary>
        public Rect BoundsInParent => new MatrixTransform(GetEffectiveRenderTransform()).TransformBounds(Bounds);

        public Point RenderTransformOrigin { get => renderTransformOrigin; set => SetAndRaisePropertyChanged(ref renderTransformOrigin, value); }

        public double Angle
        {
            // In relative mode the stored angle is returned unchanged. Otherwise the behavior
            // converts it, and the setter applies the inverse conversion.
            get => behavior.IsRelative ? Model.Angle : behavior.AngleRelativeToAbsolute(Model.Angle);
            set
            {
                // Compares the converted value, so writing back the value just read leaves the
                // model untouched and raises no change.
                if (Angle == value)
                    return;
                Model.Angle = behavior.IsRelative ? value : behavior.AngleAbsoluteToRelative(value);
            }
        }

        public double ScaleX
        {
            get => Model.ScaleX;
            set
            {
                if (ScaleX == value)
                    return;
                Model.ScaleX = value;
            }
        }

        public double ScaleY
        {
            get => Model.ScaleY;
            set
            {
                if (ScaleY == value)
                    return;
                Model.ScaleY = value;
            }
        }

        [Editor(
            EditorType = EditorType.Spinner,
            GroupName = "PropertyGroup_Appearance",
            MinValue = 0,
            MaxValue = 1,
            Name = nameof(StringTable.Property_Opacity),
            Priority = 900,
            ResourceSource = typeof(StringTable),
            SpinnerInputScope = SpinnerUnitScope.Rate
        )]
        public double Opacity
        {
            get => Model.Opacity;
            set
            {
                if (Opacity == value)
                    return;
                Model.Opacity = value;
            }
        }

        public double TranslateX
        {
            // The model always stores a relative value. IsRelative only chooses between the Text*
            // and Radius* families of conversion, and the setter uses the matching inverse from
            // the same family.
            get => behavior.IsRelative
                ? behavior.TextTranslateXRelativeToAbsolute(Model.TranslateX)
                : behavior.RadiusXRelativeToAbsolute(Model.TranslateX);
            set
            {
                if (TranslateX == value)
                    return;
                Model.TranslateX = behavior.IsRelative
                    ? behavior.TextTranslateXAbsoluteToRelative(value)
                    : behavior.RadiusXAbsoluteToRelative(value);
            }
        }

        public double TranslateY
        {
            get => behavior.IsRelative
                ? behavior.TextTranslateYRelativeToAbsolute(Model.TranslateY)
                : behavior.RadiusYRelativeToAbsolute(Model.TranslateY);
            set
            {
                if (TranslateY == value)
                    return;
                Model.TranslateY = behavior.IsRelative
                    ? behavior.TextTranslateYAbsoluteToRelative(value)
                    : behavior.RadiusYAbsoluteToRelative(value);
            }
        }

        public double Width
        {
            // Same scheme as TranslateX. Width and Height feed both Bounds and the bindings on the
            // visual, so both follow a change of backdrop.
            get => behavior.IsRelative
                ? behavior.TextWidthRelativeToAbsolute(Model.Width)
                : behavior.RadiusXRelativeToAbsolute(Model.Width);
            set
            {
                if (Width == value)
                    return;
                Model.Width = behavior.IsRelative
                    ? behavior.TextWidthAbsoluteToRelative(value)
                    : behavior.RadiusXAbsoluteToRelative(value);
            }
        }

        public double Height
        {
            get => behavior.IsRelative
                ? behavior.TextHeightRelativeToAbsolute(Model.Height)
                : behavior.RadiusYRelativeToAbsolute(Model.Height);
            set
            {
                if (Height == value)
                    return;
                Model.Height = behavior.IsRelative
                    ? behavior.TextHeightAbsoluteToRelative(value)
                    : behavior.RadiusYAbsoluteToRelative(value);
            }
        }

        public ShapeType ShapeType
        {
            get => Model.ShapeType;
            set
            {
                if (ShapeType == value)
                    return;
                Model.ShapeType = value;
            }
        }

        /// <summary>
        /// For text elements this holds the serialized rich text with relative font sizes. For
        /// clipart it holds a file path under the clipart root.
        /// </summary>
        public string Data
        {
            get => Model.Data;
            set
            {
                if (Data != value)
                {
                    Model.Data = value;
                    // A new clipart file is parsed into a fresh Viewbox, and only its child is
                    // moved into the existing element. That element keeps its bindings and
                    // transforms. The child is detached first because a WPF element can have only
                    // one parent.
                    if (ShapeType == ShapeType.Clipart)
                    {
                        var viewbox = (Viewbox)CreateVisual();
                        var clipart = viewbox.Child;
                        viewbox.Child = null;
                        ((Decorator)Visual).Child = clipart;
                    }
                }
            }
        }

        /// <summary>
        /// Reading creates and registers the element on first use unless the object is disposed.
        /// After Dispose it returns null.
        /// </summary>
        public FrameworkElement Visual
        {
            get
            {
                if (visual == null && !isDisposed)
                {
                    CreateVisual(true);
                }
                return visual;
            }
            set => SetAndRaisePropertyChanged(ref visual, value);
        }

        /// <summary>
        /// Builds a bare element for the current ShapeType. It sets no bindings and does not store
        /// the element; CreateVisual(bool) does both.
        /// </summary>
        FrameworkElement CreateVisual()
        {
            switch (ShapeType)
            {
                case ShapeType.Rectangle:
                    return new Rectangle();
                case ShapeType.Ellipse:
                    return new Ellipse();
                case ShapeType.Clipart:
                    try
                    {
                        var path = System.IO.Path.Combine(Clipart.ClipartRoot, Data);
                        // Reads the clipart file and strips that attribute text before parsing.
                        // Only a root Canvas is used, and any other root or any read or parse
                        // error gives an empty Viewbox.
                        var text = File.ReadAllText(path).Replace(" Floating=\"Uniform\"", "");
                        if (XamlReader.Parse(text) is Canvas canvas)
                        {
                            return new Viewbox { Child = canvas };
                        }
                        else
                        {
                            return new Viewbox();
                        }
                    }
                    catch (Exception)
                    {
                        return new Viewbox();
                    }
                case ShapeType.Foreground:
                    try
                    {
                        var image = new Image();
                        // The image shows the rendering engine's Thumbnail. If building the
                        // binding throws, for example because ActiveViewModel is null, the element
                        // falls back to a Rectangle.
                        image.SetBinding(Image.SourceProperty, new Binding("Thumbnail") { Source = behavior.ActiveViewModel.RenderingEngine });
                        return image;
                    }
                    catch (Exception)
                    {
                        return new Rectangle();
                    }
                case ShapeType.Text:
                    var richTextBox = new RichTextBoxEx();
                    // The text box starts white and without a vertical scroll bar, so its height
                    // is set only by the bound Height.
                    richTextBox.Foreground = Brushes.White;
                    richTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    return richTextBox;
                default:
                    return new Rectangle();
            }
        }

        /// <summary>
        /// With register true, it builds a new element, binds it and stores it in Visual. With
        /// register false, it rebinds the element already in Visual, which the getter creates if
        /// none exists.
        /// </summary>
        internal void CreateVisual(bool register)
        {
            var visual = register ? CreateVisual() : Visual;
            if (visual is Shape shape)
            {
                // Shapes get a fixed red fill.
                shape.Fill = Brushes.Red;
            }
            visual.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(Width)) { Source = this });
            visual.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(Height)) { Source = this });
            visual.SetBinding(FrameworkElement.OpacityProperty, new Binding(nameof(Opacity)) { Source = this });
            // The element is shown or hidden according to the preview view model's
            // IsTransitionVisible value.
            visual.SetBinding(FrameworkElement.VisibilityProperty, new Binding(nameof(MontagePrintViewModel.IsTransitionVisible)) { Source = behavior.GetPreviewViewModel(), Converter = new Calretec.Controls.Converters.BooleanToVisibilityConverter() });
            // Transform
            var group = new TransformGroup();
            var translateTransform = new TranslateTransform();
            var scaleTransform = new ScaleTransform();
            var rotateTransform = new RotateTransform();
            // WPF applies a TransformGroup's children in order, so the element is scaled, then
            // rotated, then moved. The bound values come from the view-model properties, so
            // relative-mode conversion is already applied.
            group.Children.Add(scaleTransform);
            group.Children.Add(rotateTransform);
            group.Children.Add(translateTransform);
            BindingOperations.SetBinding(scaleTransform, ScaleTransform.ScaleXProperty, new Binding(nameof(ScaleX)) { Source = this });
            BindingOperations.SetBinding(scaleTransform, ScaleTransform.ScaleYProperty, new Binding(nameof(ScaleY)) { Source = this });
            BindingOperations.SetBinding(translateTransform, TranslateTransform.XProperty, new Binding(nameof(TranslateX)) { Source = this });
            BindingOperations.SetBinding(translateTransform, TranslateTransform.YProperty, new Binding(nameof(TranslateY)) { Source = this });
            BindingOperations.SetBinding(rotateTransform, RotateTransform.AngleProperty, new Binding(nameof(Angle)) { Source = this });
            visual.RenderTransform = group;
            // The visual pivots around its middle. HitTest and BoundsInParent instead use the
            // RenderTransformOrigin property, whose default is the same point.
            visual.RenderTransformOrigin = new Point(0.5, 0.5);
            if (ShapeType == ShapeType.Text)
            {
                var richTextBox = (RichTextBoxEx)visual;
                richTextBox.SetBinding(Control.VerticalContentAlignmentProperty, new Binding(nameof(VerticalAlignment)) { Source = this });
                // A text element starts in display mode: it ignores clicks and focus until
                // IsEditing is set to true.
                visual.IsHitTestVisible = richTextBox.IsEditing = richTextBox.Focusable = false;
                // Border and padding are scaled by the smaller of the absolute sizes equal to 0.1
                // in relative width and height. That value goes to the multiply converter as its
                // parameter.
                var width = Math.Min(behavior.TextWidthRelativeToAbsolute(0.1), behavior.TextHeightRelativeToAbsolute(0.1));
                richTextBox.SetBinding(Control.BackgroundProperty, new Binding(nameof(Background)) { Source = this });
                richTextBox.SetBinding(Control.BorderBrushProperty, new Binding(nameof(Border)) { Source = this });
                richTextBox.SetBinding(Control.BorderThicknessProperty, new Binding(nameof(ActualBorderThickness)) { Source = this, Converter = new Calretec.Controls.Converters.DoubleMultiplyConverter(), ConverterParameter = width });
                richTextBox.SetBinding(Control.PaddingProperty, new Binding(nameof(Padding)) { Source = this, Converter = new Calretec.Controls.Converters.DoubleMultiplyConverter(), ConverterParameter = width });
                var fontSize = behavior.FontSizeRelativeToAbsolute;
                // Stored font sizes are relative; AdjustFontSize converts them to absolute using
                // the behavior's factor before loading. GetData applies the inverse on the way
                // back.
                var adjustedData = TextBoxInfo.AdjustFontSize(Data, fontSize);
                richTextBox.FontSize = 5 * fontSize;
                if (richTextBox.Document != null && !string.IsNullOrEmpty(adjustedData))
                {
                    using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(adjustedData));
                    // Data whose first character is '{' is loaded as RTF and anything else as
                    // XAML. GetData always saves XAML, so RTF can only come from data that was
                    // stored earlier.
                    new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Load(stream, adjustedData[0] == '{' ? DataFormats.Rtf : DataFormats.Xaml);
                }
                richTextBox.SelectAll();
                // The handler is attached after the content is loaded, so the initial load does
                // not write the same text back through UpdateText.
                richTextBox.TextChanged += OnTextBoxTextChanged;
            }
            // When register is false the existing element was only rebound, and Visual is not
            // assigned again.
            if (!register)
                return;
            Visual = visual;
        }

        /// <summary>
        /// During an edit session a change only marks the text as modified, and the text is
        /// committed when editing ends. Outside an edit session, for example a formatting change
        /// made through the font editors, the change is written back at once.
        /// </summary>
        void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsEditing)
            {
                isModified = true;
            }
            else
            {
                UpdateText();
            }
        }

        /// <summary>
        /// Requires a text element, because RichTextBox is null for other shape types. Turning it
        /// on makes the box focusable, hit-testable and editable, clears the modified flag and
        /// focuses the box. Turning it off commits the text only if it changed.
        /// </summary>
        public bool IsEditing
        {
            get => isEditing;
            set
            {
                if (isEditing == value)
                    return;
                RichTextBox.Focusable = RichTextBox.IsHitTestVisible = RichTextBox.IsEditing = isEditing = value;
                if (isEditing)
                {
                    isModified = false;
                    RichTextBox.Focus();
                }
                else if (isModified)
                {
                    UpdateText();
                    isModified = false;
                }
                // Runs in both directions, so the whole text stays selected for the editors that
                // act on the selection.
                RichTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Goes through the Data setter. For a text element that only replaces the model's Data,
        /// because the clipart branch is not taken.
        /// </summary>
        internal void UpdateText()
        {
            Data = GetData(RichTextBox, behavior);
        }

        /// <summary>
        /// Static, so any rich text box can be serialized with a behavior's factor. It saves the
        /// whole document as XAML, reads it back as a string, and converts the font sizes to
        /// relative units for storage.
        /// </summary>
        internal static string GetData(RichTextBox richTextBox, PhotoMontageBehavior behavior)
        {
            var data = default(string);
            using (var stream = new MemoryStream())
            {
                new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Save(stream, DataFormats.Xaml);
                // The stream position is at the end after Save, so it must be rewound before
                // reading or the result would be empty.
                stream.Seek(0, SeekOrigin.Begin);
                using (var reader = new StreamReader(stream))
                {
                    data = reader.ReadToEnd();
                }
            }
            return TextBoxInfo.AdjustFontSize(data, behavior.FontSizeAbsoluteToRelative);
        }

        [Editor(
            EditorType = EditorType.Font,
            GroupName = "PropertyGroup_Font",
            IsWide = true,
            Name = nameof(StringTable.Property_Font),
            Priority = 1010,
            ResourceSource = typeof(StringTable)
        )]
        public RichTextBoxEx RichTextBox => Visual as RichTextBoxEx;

        [Editor(
            EditorType = EditorType.Alignment,
            GroupName = "PropertyGroup_Paragraph",
            IsWide = true,
            Name = nameof(StringTable.Property_Paragraph),
            Priority = 1009,
            ResourceSource = typeof(StringTable)
        )]
        public RichTextBoxEx RichTextBox2 => RichTextBox;

        /// <summary>
        /// UnregisterVisual runs before isDisposed is set, so the Visual it clears is the last one.
        /// After this the getter returns null instead of building a new element.
        /// </summary>
        public void Dispose()
        {
            UnregisterVisual(true);
            isDisposed = true;
        }

        /// <summary>
        /// Removes every binding that CreateVisual(bool) placed on the element and on its
        /// transforms, so it no longer follows this view model. With cleanup false the element is
        /// kept, and CreateVisual(false) can bind it again.
        /// </summary>
        internal void UnregisterVisual(bool cleanup)
        {
            if (visual == null)
                return;
            // Relies on RenderTransform being the TransformGroup that CreateVisual(bool) assigned.
            foreach (var transform in (visual.RenderTransform as TransformGroup).Children)
            {
                BindingOperations.ClearAllBindings(transform);
            }
            BindingOperations.ClearAllBindings(visual);
            if (!cleanup)
                return;
            Visual = null;
        }

        /// <summary>
        /// A backdrop change can alter the behavior's conversion factors, so the absolute position
        /// and size are raised again when a backdrop is selected. Returning true tells the manager
        /// that the PropertyChanged event was handled, and any other manager gets false.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(System.ComponentModel.PropertyChangedEventManager))
            {
                if (((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName == nameof(PhotoMontageBehavior.SelectedBackdrop))
                {
                    if (behavior.SelectedBackdrop != null)
                    {
                        RaisePropertyChanged(nameof(TranslateX), nameof(TranslateY), nameof(Width), nameof(Height));
                    }
                }
                return true;
            }
            return false;
        }

        public Thickness BorderThickness
        {
            get => Model.BorderThickness;
            set
            {
                if (Model.BorderThickness == value)
                    return;
                Model.BorderThickness = value;
            }
        }

        /// <summary>
        /// The thickness actually drawn: zero when the border brush is null, a fully transparent
        /// solid color, or a gradient whose stops are all transparent, which includes a gradient
        /// with no stops. Any other brush keeps the stored thickness.
        /// </summary>
        public Thickness ActualBorderThickness
        {
            get
            {
                var brush = Border;
                if (brush == null)
                {
                    return new Thickness(0);
                }
                else if (brush is SolidColorBrush solid)
                {
                    if (solid.Color.A == 0)
                        return new Thickness(0);
                }
                else if (brush is GradientBrush gradient)
                {
                    if (gradient.GradientStops.All(x => x.Color.A == 0))
                        return new Thickness(0);
                }
                return Model.BorderThickness;
            }
        }

        /// <summary>
        /// Thickness is a struct, so changing one side builds a new Thickness from the other three
        /// stored sides and assigns it whole. The model change then raises all four side properties
        /// through OnPropertyChanged.
        /// </summary>
        public double BorderThicknessLeft
        {
            get => Model.BorderThickness.Left;
            set
            {
                if (Model.BorderThickness.Left == value)
                    return;
                Model.BorderThickness = new(value, Model.BorderThickness.Top, Model.BorderThickness.Right, Model.BorderThickness.Bottom);
            }
        }

        public double BorderThicknessTop
        {
            get => Model.BorderThickness.Top;
            set
            {
                if (Model.BorderThickness.Top == value)
                    return;
                Model.BorderThickness = new(Model.BorderThickness.Left, value, Model.BorderThickness.Right, Model.BorderThickness.Bottom);
            }
        }

        public double BorderThicknessRight
        {
            get => Model.BorderThickness.Right;
            set
            {
                if (Model.BorderThickness.Right == value)
                    return;
                Model.BorderThickness = new(Model.BorderThickness.Left, Model.BorderThickness.Top, value, Model.BorderThickness.Bottom);
            }
        }

        public double BorderThicknessBottom
        {
            get => Model.BorderThickness.Bottom;
            set
            {
                if (Model.BorderThickness.Bottom == value)
                    return;
                Model.BorderThickness = new(Model.BorderThickness.Left, Model.BorderThickness.Top, Model.BorderThickness.Right, value);
            }
        }

        public Thickness Padding
        {
            get => Model.Padding;
            set
            {
                if (Model.Padding == value)
                    return;
                Model.Padding = value;
            }
        }

        /// <summary>
        /// Same scheme as the border sides. On a text element the result is scaled by the multiply
        /// converter before it reaches the box.
        /// </summary>
        public double PaddingLeft
        {
            get => Model.Padding.Left;
            set
            {
                if (Model.Padding.Left == value)
                    return;
                Model.Padding = new(value, Model.Padding.Top, Model.Padding.Right, Model.Padding.Bottom);
            }
        }

        public double PaddingTop
        {
            get => Model.Padding.Top;
            set
            {
                if (Model.Padding.Top == value)
                    return;
                Model.Padding = new(Model.Padding.Left, value, Model.Padding.Right, Model.Padding.Bottom);
            }
        }

        public double PaddingRight
        {
            get => Model.Padding.Right;
            set
            {
                if (Model.Padding.Right == value)
                    return;
                Model.Padding = new(Model.Padding.Left, Model.Padding.Top, value, Model.Padding.Bottom);
            }
        }

        public double PaddingBottom
        {
            get => Model.Padding.Bottom;
            set
            {
                if (Model.Padding.Bottom == value)
                    return;
                Model.Padding = new(Model.Padding.Left, Model.Padding.Top, Model.Padding.Right, value);
            }
        }

        /// <summary>
        /// The brush is stored as XAML text, so each read parses a new Brush instance, and a brush
        /// changed after reading is not saved until it is assigned back. Assigning null clears the
        /// stored XAML.
        /// </summary>
        public Brush Background
        {
            get => Model.BackgroundXaml == null ? null : (Brush)XamlReader.Parse(Model.BackgroundXaml);
            set => Model.BackgroundXaml = value == null ? null : XamlWriter.Save(value);
        }

        /// <summary>
        /// Stored the same way as Background. ActualBorderThickness reads this property to decide
        /// whether the border counts as visible.
        /// </summary>
        public Brush Border
        {
            get => Model.BorderXaml == null ? null : (Brush)XamlReader.Parse(Model.BorderXaml);
            set => Model.BorderXaml = value == null ? null : XamlWriter.Save(value);
        }

        public VerticalAlignment VerticalAlignment
        {
            get => Model.VerticalAlignment;
            set
            {
                if (Model.VerticalAlignment == value)
                    return;
                Model.VerticalAlignment = value;
            }
        }
    }
}
