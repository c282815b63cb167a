/*
 * Presents a stored text box model as an editable rich text box on a watermark, and keeps the two
 * in step. Size, position and angle are read and written through the parent WatermarkBehavior,
 * which converts between the model's relative values and absolute ones. The model's
 * PropertyChanged events are forwarded, together with the names of properties derived from them,
 * so the bindings created in NewRichTextBoxExWithInfoModel refresh. Edits in the box are saved
 * back to the model's XamlText straight away, or held back until editing ends. HitTest maps a
 * pointer into the box's untransformed coordinates and classifies what lies under it.
 */
using Calretec.Controls;
using Calretec.Controls.Converters;
using Calretec.Core.MVVM;
using Calretec.Engine.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Point = System.Windows.Point;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace Calretec.Engine.Tools.Behaviors
{
    public partial class TextBoxInfoViewModel : NotificationObject, IAldeTroElement
    {


        /// <summary>
        /// Backing store for every persisted value; setters write here, and the model's
        /// PropertyChanged comes back through OnPropertyChanged.
        /// </summary>
        TextBoxInfo model = null;
        /// <summary>
        /// Supplies the relative/absolute conversions, the font size factors and
        /// Settings.IsTextVisible; it must be non-null before the constructor builds the box.
        /// </summary>
        WatermarkBehavior parentVM = null;
        /// <summary>
        /// Set when the text changes during editing; it is flushed to XamlText when IsEditing turns
        /// false.
        /// </summary>
        bool requireUpdateXaml = false;
        bool isEditing = false;
        RichTextBoxEx selfRichTextBox = null;
        string changingXamlTextPropertyName = null;

        /// <summary>
        /// The handler is attached before the box is built, so the model's notifications reach
        /// bindings from the start; passing true creates the RichTextBoxEx and assigns it to
        /// RichTextBox.
        /// </summary>
        public TextBoxInfoViewModel(WatermarkBehavior behavior, TextBoxInfo model)
        {
            this.parentVM = behavior;
            this.model = model;
            this.model.PropertyChanged += OnPropertyChanged;
            this.NewRichTextBoxExWithInfoModel(true);
        }

        /// <summary>
        /// The model's property name is re-raised unchanged, so same-named properties such as
        /// Opacity and XamlText notify; the branches then raise names derived from that model
        /// property.
        /// </summary>
        protected virtual void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);

            // ActualBorderThickness depends on the brush as well as the thickness, because a
            // transparent brush collapses it to zero.
            if (e.PropertyName == "BorderThickness" || e.PropertyName == "BorderXaml")
            {
                RaisePropertyChanged(nameof(ActualBorderThickness));
            }

            if (e.PropertyName == "BorderXaml")
            {
                RaisePropertyChanged(nameof(Border));
            }
            else if (e.PropertyName == "BackgroundXaml")
            {
                RaisePropertyChanged(nameof(Background));
            }
            else if (e.PropertyName == "BorderThickness")
            {
                base.RaisePropertyChanged(nameof(BorderThickness), nameof(BorderThicknessLeft), nameof(BorderThicknessTop), nameof(BorderThicknessRight));
            }
            else if (e.PropertyName == "Padding")
            {
                base.RaisePropertyChanged(nameof(Padding), nameof(PaddingLeft), nameof(PaddingTop), nameof(PaddingRight));
            }
        }

        public TextBoxInfo Model => model;

        public Thickness BorderThickness { get => model.BorderThickness; set { if (model.BorderThickness == value) return; model.BorderThickness = value; } }
        /// <summary>
        /// Yields zero thickness when there is no border brush, a solid brush with alpha 0, or a
        /// gradient whose stops are all alpha 0 (a gradient with no stops also passes All); any
        /// other brush type keeps the model thickness.
        /// </summary>
        public Thickness ActualBorderThickness
        {
            get
            {
                // Border parses BorderXaml again on each read, so b is a fresh brush object.
                var b = Border;
                if (b == null) return new Thickness();
                if (b is SolidColorBrush sb)
                {
                    if (sb.Color.A == 0)
                        return new Thickness();
                }
                else if (b is GradientBrush gb)
                {
                    if (gb.GradientStops.All(k => k.Color.A == 0))
                        return new Thickness();
                }
                return model.BorderThickness;
            }
        }
        /// <summary>
        /// Thickness is a struct, and model.BorderThickness returns a copy, so each side setter
        /// builds a whole new Thickness with only that side replaced and assigns it back.
        /// </summary>
        public double BorderThicknessLeft { get => model.BorderThickness.Left; set { if (model.BorderThickness.Left == value) return; model.BorderThickness = new Thickness(value, model.BorderThickness.Top, model.BorderThickness.Right, model.BorderThickness.Bottom); } }
        public double BorderThicknessTop { get => model.BorderThickness.Top; set { if (model.BorderThickness.Top == value) return; model.BorderThickness = new Thickness(model.BorderThickness.Left, value, model.BorderThickness.Right, model.BorderThickness.Bottom); } }
        public double BorderThicknessRight { get => model.BorderThickness.Right; set { if (model.BorderThickness.Right == value) return; model.BorderThickness = new Thickness(model.BorderThickness.Left, model.BorderThickness.Top, value, model.BorderThickness.Bottom); } }
        public double BorderThicknessBottom { get => model.BorderThickness.Bottom; set { if (model.BorderThickness.Bottom == value) return; model.BorderThickness = new Thickness(model.BorderThickness.Left, model.BorderThickness.Top, model.BorderThickness.Right, value); } }


        public Thickness Padding { get => model.Padding; set { if (model.Padding == value) return; model.Padding = value; } }
        /// <summary>
        /// Same rebuild-and-assign pattern as the border sides, applied to Padding.
        /// </summary>
        public double PaddingLeft { get => model.Padding.Left; set { if (model.Padding.Left == value) return; model.Padding = new Thickness(value, model.Padding.Top, model.Padding.Right, model.Padding.Bottom); } }
        public double PaddingTop { get => model.Padding.Top; set { if (model.Padding.Top == value) return; model.Padding = new Thickness(model.Padding.Left, value, model.Padding.Right, model.Padding.Bottom); } }
        public double PaddingRight { get => model.Padding.Right; set { if (model.Padding.Right == value) return; model.Padding = new Thickness(model.Padding.Left, model.Padding.Top, value, model.Padding.Bottom); } }
        public double PaddingBottom { get => model.Padding.Bottom; set { if (model.Padding.Bottom == value) return; model.Padding = new Thickness(model.Padding.Left, model.Padding.Top, model.Padding.Right, value); } }

        /// <summary>
        /// Focusable, hit testing and editing on the box switch together with the flag; when
        /// RichTextBox is null the assignment is ignored and isEditing keeps its old value.
        /// </summary>
        public bool IsEditing
        {
            get => isEditing;
            set
            {
                if (isEditing == value) return;
                if (RichTextBox != null)
                {
                    RichTextBox.Focusable = RichTextBox.IsHitTestVisible = RichTextBox.IsEditing = isEditing = value;
                    if (isEditing)
                    {
                        // Outside editing, changes are saved at once, so any flag left over is
                        // stale and is cleared on entry.
                        requireUpdateXaml = false;
                        RichTextBox.Focus();
                    }
                    else if (requireUpdateXaml)
                    {
                        UpdateXamlText();
                        requireUpdateXaml = false;
                    }
                    // Runs on both entry and exit, leaving the whole document selected.
                    RichTextBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Rebuilds the bindings on the existing box. The current text is saved to XamlText first,
        /// transform notifications are raised, and then the document is reloaded from XamlText with
        /// the parent's current font size and thickness scale.
        /// </summary>
        public void Invalidate()
        {
            ResetSelfRichTextBoxExWithInfoModel(false);
            #region Transform
            RaisePropertyChanged(nameof(TranslateX));
            RaisePropertyChanged(nameof(TranslateY));
            RaisePropertyChanged(nameof(Width));
            RaisePropertyChanged(nameof(Height));
            RaisePropertyChanged(nameof(Angle));
            #endregion
            NewRichTextBoxExWithInfoModel(false);
        }

        /// <summary>
        /// TextChanged is detached before anything else so that the later reload does not write
        /// back. It needs selfRichTextBox set and its RenderTransform to be the TransformGroup
        /// built below; otherwise it throws NullReferenceException.
        /// </summary>
        internal void ResetSelfRichTextBoxExWithInfoModel(bool setInfoElementNull)
        {
            selfRichTextBox.TextChanged -= RichTextBox_TextChanged;
            UpdateXamlText();
            foreach (Transform child in (RichTextBox.RenderTransform as TransformGroup).Children)
            {
                BindingOperations.ClearAllBindings(child);
            }
            BindingOperations.ClearAllBindings(RichTextBox);
            // With true, the reference is dropped and RichTextBox raises its change.
            if (setInfoElementNull)
                RichTextBox = null!;
        }

        /// <summary>
        /// With true a new box is created; with false the current RichTextBox is reused and its
        /// bindings are set again.
        /// </summary>
        void NewRichTextBoxExWithInfoModel(bool createNewInstance)
        {
            var rtb = createNewInstance ? new RichTextBoxEx() : RichTextBox;
            rtb.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            rtb.Foreground = Brushes.White;
            rtb.SetBinding(FrameworkElement.WidthProperty, new Binding("Width") { Source = this });
            rtb.SetBinding(FrameworkElement.HeightProperty, new Binding("Height") { Source = this });
            rtb.SetBinding(Control.VerticalContentAlignmentProperty, new Binding("VerticalAlignment") { Source = this });
            rtb.SetBinding(FrameworkElement.OpacityProperty, new Binding("Opacity") { Source = this });
            rtb.Focusable = rtb.IsHitTestVisible = rtb.IsEditing = false;
            // Scale for border and padding: the smaller of the absolute width and height that the
            // relative value 0.1 maps to. For example, 80 horizontally and 60 vertically gives 60,
            // which is passed as the converter parameter.
            var thicknessScale = Math.Min(parentVM.TextWidthRelativeToAbsolute(0.1), parentVM.TextHeightRelativeToAbsolute(0.1));
            rtb.SetBinding(Control.BackgroundProperty, new Binding("Background") { Source = this });
            rtb.SetBinding(Control.BorderBrushProperty, new Binding("Border") { Source = this });
            rtb.SetBinding(Control.BorderThicknessProperty, new Binding("ActualBorderThickness") { Source = this, Converter = new DoubleMultiplyConverter(), ConverterParameter = thicknessScale });
            rtb.SetBinding(Control.PaddingProperty, new Binding("Padding") { Source = this, Converter = new DoubleMultiplyConverter(), ConverterParameter = thicknessScale });
            rtb.SetBinding(UIElement.VisibilityProperty, new Binding("IsTextVisible") { Source = parentVM.Settings, Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });
            // Children run in order scale, rotate, translate, so TranslateX/Y move the already
            // rotated box without being rotated; origin (0.5, 0.5) centres the scale and rotation
            // on the box.
            var transformGroup = new TransformGroup();
            var backT = new TranslateTransform();
            var backS = new ScaleTransform();
            var rotationT = new RotateTransform();
            transformGroup.Children.Add(backS);
            transformGroup.Children.Add(rotationT);
            transformGroup.Children.Add(backT);
            BindingOperations.SetBinding(backS, ScaleTransform.ScaleXProperty, new Binding("ScaleX") { Source = this });
            BindingOperations.SetBinding(backS, ScaleTransform.ScaleYProperty, new Binding("ScaleY") { Source = this });
            BindingOperations.SetBinding(backT, TranslateTransform.XProperty, new Binding("TranslateX") { Source = this });
            BindingOperations.SetBinding(backT, TranslateTransform.YProperty, new Binding("TranslateY") { Source = this });
            BindingOperations.SetBinding(rotationT, RotateTransform.AngleProperty, new Binding("Angle") { Source = this });
            rtb.RenderTransform = transformGroup;
            rtb.RenderTransformOrigin = new Point(0.5, 0.5);

            // XamlText keeps font sizes relative; AdjustFontSize with FontSizeRelativeToAbsolute
            // turns them into display sizes. A null result becomes "", which skips the load.
            var relativeFontSize = parentVM.FontSizeRelativeToAbsolute;
            string json = TextBoxInfo.AdjustFontSize(XamlText, relativeFontSize) ?? "";
            // Base size for text without its own size: a factor of 4 gives 20.
            rtb.FontSize = 5 * relativeFontSize;
            if (rtb.Document != null && !string.IsNullOrEmpty(json))
            {
                // The format is picked from the first character: '{' loads as RTF, anything else
                // as XAML.
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                    new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).Load(ms, json[0] == '{' ? DataFormats.Rtf : DataFormats.Xaml);
            }
            rtb.SelectAll();
            // Only a new box is assigned, which raises RichTextBox's change; a reused box is
            // already the current one.
            if (createNewInstance)
                RichTextBox = rtb;
            // Subscribed after loading, so the load above does not trigger a write back to
            // XamlText.
            rtb.TextChanged += RichTextBox_TextChanged;
        }

        /// <summary>
        /// While editing, saving is deferred by setting requireUpdateXaml; otherwise the text is
        /// saved at once.
        /// </summary>
        private void RichTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (IsEditing == true)
            {
                requireUpdateXaml = true;
            }
            else
            {
                UpdateXamlText();
            }
        }

        /// <summary>
        /// Saves the whole document as XAML into memory, rewinds and reads it back as a string,
        /// then converts font sizes back to relative with FontSizeAbsoluteToRelative. The output is
        /// XAML even when the text was loaded as RTF.
        /// </summary>
        internal static string UpdateXamlText(System.Windows.Controls.RichTextBox richTextBox, WatermarkBehavior parentVM)
        {
            var ret = "";
            using (var stream = new MemoryStream())
            {
                new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Save(stream, DataFormats.Xaml);
                stream.Seek(0, SeekOrigin.Begin);
                using (var reader = new StreamReader(stream))
                    ret = reader.ReadToEnd();
            }
            return TextBoxInfo.AdjustFontSize(ret, parentVM.FontSizeAbsoluteToRelative);
        }

        /// <summary>
        /// Writing XamlText updates the model, whose notification returns through
        /// OnPropertyChanged.
        /// </summary>
        internal void UpdateXamlText()
        {
            XamlText = UpdateXamlText(RichTextBox, parentVM);
        }



        /// <summary>
        /// A brush counts as visible only if it is a solid brush with alpha above 0 or a gradient
        /// with at least one such stop; null and other brush types return false.
        /// </summary>
        private bool IsValidBrush(Brush brush)
        {
            if (brush is SolidColorBrush sb)
            {
                if (sb.Color.A > 0)
                {
                    return true;
                }
            }
            else if (brush is GradientBrush gb)
            {
                foreach (var gs in gb.GradientStops)
                {
                    if (gs.Color.A > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The pointer is mapped back through the inverse of GetEffectiveRenderTransform, so tests
        /// run against Bounds, which runs from (0,0) to (Width,Height). Outside gives None, blank
        /// or whitespace text gives InEmpty, and a point over a text position gives InText; every
        /// other inside point returns InBackground.
        /// </summary>
        public int HitTest(Point pointerPosition)
        {
            var bounds = Bounds;

            var matrix = GetEffectiveRenderTransform();
            // Matrix.Invert throws InvalidOperationException when the matrix cannot be inverted,
            // for instance with a zero scale.
            matrix.Invert();

            var relativePosition = matrix.Transform(pointerPosition);


            if (!bounds.Contains(relativePosition))
                return (int)PointState.None;

            if (RichTextBox != null)
            {
                string e = new TextRange(RichTextBox.Document.ContentStart, RichTextBox.Document.ContentEnd).Text;
                if (string.IsNullOrWhiteSpace(e))
                    return (int)PointState.InEmpty;

                // With snapToText false, GetPositionFromPoint returns null unless the point is
                // over actual text.
                if (RichTextBox.GetPositionFromPoint(relativePosition, false) != null)
                    return (int)PointState.InText;

                if (IsValidBrush(Background))
                    return (int)PointState.InBackground;
                if (IsValidBrush(Border) && RichTextBox.BorderThickness != new Thickness())
                {
                    Thickness pad = RichTextBox.BorderThickness;
                    try
                    {
                        // The border ring is Bounds minus Bounds shrunk by the border thickness;
                        // any exception here is caught and control falls through to the final
                        // return.
                        var borderGeometry = Geometry.Combine(new System.Windows.Media.RectangleGeometry(Bounds), new System.Windows.Media.RectangleGeometry(Bounds.Inflate(-pad.Left, -pad.Top, -pad.Right, -pad.Bottom)), System.Windows.Media.GeometryCombineMode.Exclude, null);
                        if (borderGeometry.FillContains(relativePosition))
                            return (int)PointState.InBackground;
                    }
                    catch
                    {

                    }
                }
            }
            return (int)PointState.InBackground;
        }

        public RichTextBoxEx RichTextBox
        {
            get => selfRichTextBox;
            // Raises PropertyChanged so views hosting the box pick up replacement or removal.
            set => SetAndRaisePropertyChanged(ref selfRichTextBox, value);
        }

        public string? ChangingXamlTextPropertyName
        {
            get { return this.changingXamlTextPropertyName; }
            set { this.changingXamlTextPropertyName = value; }
        }

        public string? XamlText
        {
            // Holds the document with relative font sizes, as produced by the static
            // UpdateXamlText.
            get => model.XamlText;
            set
            {
                if (model.XamlText == value) return;
                model.XamlText = value;
            }
        }

        public double Opacity { get => model.Opacity; set { if (model.Opacity == value) return; model.Opacity = value; } }

        public Brush? Background
        {
            // The brushes are stored as XAML strings; each get parses a new Brush, and a null
            // value clears the string.
            get => model.BackgroundXaml == null ? null : (Brush?)XamlReader.Parse(model.BackgroundXaml);
            set => model.BackgroundXaml = (value == null ? null : System.Windows.Markup.XamlWriter.Save(value));
        }
        public Brush? Border
        {
            get => model.BorderXaml == null ? null : (Brush?)XamlReader.Parse(model.BorderXaml);
            set => model.BorderXaml = (value == null ? null : System.Windows.Markup.XamlWriter.Save(value));
        }
        public System.Windows.VerticalAlignment VerticalAlignment { get => model.VerticalAlignment; set { if (model.VerticalAlignment == value) return; model.VerticalAlignment = value; } }


        /// <summary>
        /// A new snapshot on each access, built from the converted TranslateX/Y and Angle and the
        /// raw scales.
        /// </summary>
        public CompositeTransform RenderTransform => new CompositeTransform()
        {
            TranslateX = TranslateX,
            TranslateY = TranslateY,
            ScaleX = ScaleX,
            ScaleY = ScaleY,
            Rotation = Angle,
        };
        public Point GetRenderTransformOriginInElementCoordinates()
        {
            return Bounds.Center(RenderTransformOrigin);
        }
        /// <summary>
        /// Moves the origin to (0,0), applies the composite transform, then moves it back, so scale
        /// and rotation act about the origin point from RenderTransformOrigin.
        /// </summary>
        public Matrix GetEffectiveRenderTransform()
        {
            var matrix = RenderTransform.Value;
            var origin = GetRenderTransformOriginInElementCoordinates();
            matrix.TranslatePrepend(-origin.X, -origin.Y);
            matrix.Translate(origin.X, origin.Y);
            return matrix;
        }
        /// <summary>
        /// Untransformed local rectangle; BoundsInParent is the axis-aligned box around it after
        /// the effective transform.
        /// </summary>
        public Rect Bounds => new Rect(0, 0, Width, Height);
        public Rect BoundsInParent => new MatrixTransform(GetEffectiveRenderTransform()).TransformBounds(Bounds);
        Point renderTransformOrigin = new(0.5, 0.5);
        public Point RenderTransformOrigin { get => renderTransformOrigin; set => SetAndRaisePropertyChanged(ref renderTransformOrigin, value); }

        public double Angle
        {
            get
            {
                // In absolute mode the stored angle goes through the parent's conversion; in
                // relative mode it is used as stored. The setter compares against the converted
                // value and stores through the matching inverse.
                if (parentVM.IsRelative == false)
                    return parentVM.AngleRelativeToAbsolute(model.Angle);
                return model.Angle;
            }
            set
            {
                if (Angle == value) return; model.Angle = parentVM.IsRelative ? value : parentVM.AngleAbsoluteToRelative(value);
            }
        }
        public double ScaleX
        {
            // Scale is stored and returned without conversion in either mode.
            get => model.ScaleX;
            set
            {
                if (ScaleX == value) return; model.ScaleX = value;
            }
        }
        public double ScaleY
        {
            get => model.ScaleY;
            set
            {
                if (ScaleY == value) return; model.ScaleY = value;
            }
        }

        /// <summary>
        /// 绝对位置
        /// </summary>
        public double TranslateX
        {
            // Relative mode uses the parent's TextTranslate conversions, absolute mode the Radius
            // ones; the setter uses the inverse from the same pair.
            get
            {
                if (parentVM.IsRelative == false)
                    return parentVM.RadiusXRelativeToAbsolute(model.TranslateX);
                return parentVM.TextTranslateXRelativeToAbsolute(model.TranslateX);
            }
            set
            {
                if (TranslateX == value) return;
                model.TranslateX = parentVM.IsRelative ? parentVM.TextTranslateXAbsoluteToRelative(value) : parentVM.RadiusXAbsoluteToRelative(value);
            }
        }

        /// <summary>
        /// 绝对位置
        /// </summary>
        public double TranslateY
        {
            get
            {
                if (parentVM.IsRelative == false)
                    return parentVM.RadiusYRelativeToAbsolute(model.TranslateY);

                return parentVM.TextTranslateYRelativeToAbsolute(model.TranslateY);
            }
            set
            {
                if (TranslateY == value) return;
                model.TranslateY = parentVM.IsRelative ? parentVM.TextTranslateYAbsoluteToRelative(value) : parentVM.RadiusYAbsoluteToRelative(value);
            }
        }

        public double Width
        {
            // Width and Height follow the same mode-dependent pairs as the translations; they size
            // the bound box and Bounds, and feed HitTest.
            get
            {
                if (parentVM.IsRelative == false)
                    return parentVM.RadiusXRelativeToAbsolute(model.Width);
                return parentVM.TextWidthRelativeToAbsolute(model.Width);
            }
            set
            {
                if (Width == value) return;
                model.Width = parentVM.IsRelative ? parentVM.TextWidthAbsoluteToRelative(value) : parentVM.RadiusXAbsoluteToRelative(value);
            }
        }

        public double Height
        {
            get
            {
                if (parentVM.IsRelative == false)
                    return parentVM.RadiusYRelativeToAbsolute(model.Height);
                return parentVM.TextHeightRelativeToAbsolute(model.Height);
            }
            set
            {
                if (Height == value) return;
                model.Height = parentVM.IsRelative ? parentVM.TextHeightAbsoluteToRelative(value) : parentVM.RadiusYAbsoluteToRelative(value);
            }
        }

    }
}
