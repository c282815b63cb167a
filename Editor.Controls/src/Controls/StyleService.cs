/*
 * Stores attached properties that templates and controls read for color, size, look, label layout,
 * headers, footers and popup placement, and runs change callbacks for the rest that act on the
 * element directly. CreateImage turns an icon value into a Path, Image, TextBlock or Grid. That
 * value can be a Geometry, a Uri, a pack string or a '|'-separated token string. The icon
 * callbacks write the result back into Icon, MenuItem.Icon or AlternateIcon, with IgnoreIconChange
 * set so they skip their own write. IconSize and IconColor later rescale or recolor those built
 * elements. Command, GenerateToolTip and Help fill in button content, headers, gesture text and
 * tooltips, and HandlesMouseWheelScrolling sets a non-public ScrollViewer property through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Globalization;

namespace Calretec.Controls
{
    public static partial class StyleService
    {
        /// <summary>
        /// Cache behind IsSegoeMDL2AssetsAvailable: null means the check has not run yet, so the
        /// first read decides and stores the answer and later reads reuse it. Because the field is
        /// public, assigning true or false before the first read skips the check entirely.
        /// </summary>
        public static bool? _IsSegoeMDL2AssetsAvailable;

        /// <summary>
        /// Color, Size and the other properties here registered without a change callback only
        /// store a value; setting one does nothing by itself until something reads it through its
        /// getter or a binding.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.RegisterAttached("Color", typeof(StyleColor), typeof(StyleService), new UIPropertyMetadata(StyleColor.Default));
        public static readonly DependencyProperty SizeProperty = DependencyProperty.RegisterAttached("Size", typeof(StyleSize), typeof(StyleService), new UIPropertyMetadata(StyleSize.Default));

        public static readonly DependencyProperty IsDropDownProperty = DependencyProperty.RegisterAttached("IsDropDown", typeof(bool), typeof(StyleService), new PropertyMetadata(false));
        public static readonly DependencyProperty IsDropRightProperty = DependencyProperty.RegisterAttached("IsDropRight", typeof(bool), typeof(StyleService), new PropertyMetadata(false));
        public static readonly DependencyProperty RangeBrushProperty = DependencyProperty.RegisterAttached("RangeBrush", typeof(Brush), typeof(StyleService), new UIPropertyMetadata(null));
        public static bool UseWindows10IconsIfAvailable = false;

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.RegisterAttached("Header", typeof(object), typeof(StyleService), new PropertyMetadata(null));
        public static readonly DependencyProperty FooterProperty = DependencyProperty.RegisterAttached("Footer", typeof(object), typeof(StyleService), new UIPropertyMetadata(null));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.RegisterAttached("HeaderTemplate", typeof(DataTemplate), typeof(StyleService), new UIPropertyMetadata(null));
        public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.RegisterAttached("FooterTemplate", typeof(DataTemplate), typeof(StyleService), new UIPropertyMetadata(null));
        /// <summary>
        /// Defaults to Bottom, so a popup placed from this value opens below its target unless the
        /// element overrides it.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementProperty = DependencyProperty.RegisterAttached("PopupPlacement", typeof(PlacementMode), typeof(StyleService), new UIPropertyMetadata(PlacementMode.Bottom));
        public static readonly DependencyProperty OptionsProperty = DependencyProperty.RegisterAttached("Options", typeof(StyleOptions), typeof(StyleService), new UIPropertyMetadata(StyleOptions.None));
        public static readonly DependencyProperty LabelOnBottomProperty = DependencyProperty.RegisterAttached("LabelOnBottom", typeof(bool), typeof(StyleService), new UIPropertyMetadata(false));
        public static readonly DependencyProperty LabelPositionProperty = DependencyProperty.RegisterAttached("LabelPosition", typeof(LabelPosition), typeof(StyleService), new UIPropertyMetadata(LabelPosition.Right));
        public static readonly DependencyProperty LookProperty = DependencyProperty.RegisterAttached("Look", typeof(StyleLook), typeof(StyleService), new UIPropertyMetadata(StyleLook.Normal));
        public static readonly DependencyProperty IsCompactProperty = DependencyProperty.RegisterAttached("IsCompact", typeof(bool), typeof(StyleService), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsRoundProperty = DependencyProperty.RegisterAttached("IsRound", typeof(bool), typeof(StyleService), new UIPropertyMetadata(false));
        public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.RegisterAttached("PlaceholderText", typeof(string), typeof(StyleService), new UIPropertyMetadata(null));
        /// <summary>
        /// Defaults to true; the callback only acts when the target is a ScrollViewer and is
        /// ignored on every other element type.
        /// </summary>
        public static readonly DependencyProperty HandlesMouseWheelScrollingProperty = DependencyProperty.RegisterAttached("HandlesMouseWheelScrolling", typeof(bool), typeof(StyleService), new UIPropertyMetadata(true, new PropertyChangedCallback(OnHandlesMouseWheelScrollingPropertyChanged)));

        /// <summary>
        /// Each change builds a fresh ToolTip in OnHelpPropertyChanged and replaces the element's
        /// previous tooltip, so the help text and its header are captured at the moment Help is
        /// set.
        /// </summary>
        public static readonly DependencyProperty HelpProperty =
            DependencyProperty.RegisterAttached("Help", typeof(string), typeof(StyleService), new UIPropertyMetadata(null, OnHelpPropertyChanged));

        /// <summary>
        /// Setting this pushes the command into the element's own public Command property when it
        /// has one, and may fill in button content, Header and InputGestureText from a
        /// RoutedUICommand.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(StyleService), new PropertyMetadata(null, OnCommandPropertyChanged));

        /// <summary>
        /// The tooltip is only generated when this changes, and only if Command is already set and
        /// the element has no tooltip yet; see OnGenerateToolTipChanged.
        /// </summary>
        public static readonly DependencyProperty GenerateToolTipProperty =
            DependencyProperty.RegisterAttached("GenerateToolTip", typeof(bool), typeof(StyleService), new PropertyMetadata(false, OnGenerateToolTipChanged));

        /// <summary>
        /// Written by the command callbacks with the display text of the command's first
        /// KeyGesture; it has no default value, so it reads as null until one is found.
        /// </summary>
        public static readonly DependencyProperty InputGestureTextProperty =
            DependencyProperty.RegisterAttached("InputGestureText", typeof(string), typeof(StyleService), new PropertyMetadata());

        /// <summary>
        /// After OnIconChanged runs, this holds the built FrameworkElement in place of the raw
        /// value that was assigned, except on a MenuItem, where the built element goes to
        /// MenuItem.Icon and this keeps the raw value.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
        DependencyProperty.RegisterAttached("Icon", typeof(object), typeof(StyleService), new PropertyMetadata(null, OnIconChanged));

        /// <summary>
        /// Built with stretchNone set and written into Icon (or MenuItem.Icon), so whichever of
        /// Icon and ModernIcon is set last decides the shown icon; it is ignored when the Segoe
        /// MDL2 Assets font is not available.
        /// </summary>
        public static readonly DependencyProperty ModernIconProperty =
        DependencyProperty.RegisterAttached("ModernIcon", typeof(object), typeof(StyleService), new PropertyMetadata(null, OnModernIconChanged));

        /// <summary>
        /// Same as ModernIcon but writes its result into AlternateIcon; ignored when the Segoe MDL2
        /// Assets font is not available.
        /// </summary>
        public static readonly DependencyProperty AlternateModernIconProperty =
        DependencyProperty.RegisterAttached("AlternateModernIcon", typeof(object), typeof(StyleService), new PropertyMetadata(null, OnAlternateModernIconChanged));

        public static readonly DependencyProperty IsTabProperty =
        DependencyProperty.RegisterAttached("IsTab", typeof(bool), typeof(StyleService), new PropertyMetadata(false));

        public static readonly DependencyProperty IsBorderlessProperty =
        DependencyProperty.RegisterAttached("IsBorderless", typeof(bool), typeof(StyleService), new PropertyMetadata(false));

        public static readonly DependencyProperty IsAnimatedProperty =
        DependencyProperty.RegisterAttached("IsAnimated", typeof(bool), typeof(StyleService), new PropertyMetadata(true));



        /// <summary>
        /// Reentrancy flag: the icon callbacks set it before writing their built element back into
        /// an icon property and clear it afterwards, so the callback raised by that write returns
        /// at once instead of building again from its own output.
        /// </summary>
        public static readonly DependencyProperty IgnoreIconChangeProperty =
        DependencyProperty.RegisterAttached("IgnoreIconChange", typeof(bool), typeof(StyleService), new PropertyMetadata(false));

        /// <summary>
        /// Holds the built element after OnAlternageIconChanged or OnAlternateModernIconChanged
        /// runs; IconSize and IconColor changes also update it.
        /// </summary>
        public static readonly DependencyProperty AlternateIconProperty =
        DependencyProperty.RegisterAttached("AlternateIcon", typeof(object), typeof(StyleService), new UIPropertyMetadata(null, OnAlternageIconChanged));

        /// <summary>
        /// Defaults to 24; CreateImage reads it as the Path width and height, glyph font size and
        /// geometry scale when building, and later changes are pushed into built icons by
        /// OnIconSizeChanged.
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.RegisterAttached("IconSize", typeof(double), typeof(StyleService), new UIPropertyMetadata(24.0, OnIconSizeChanged));

        /// <summary>
        /// Null by default; while null, built icons bind their fill or foreground to a BorderBrush
        /// instead (see CreateImage), and setting it recolors existing Path and TextBlock icons
        /// through OnIconColorChanged.
        /// </summary>
        public static readonly DependencyProperty IconColorProperty =
            DependencyProperty.RegisterAttached("IconColor", typeof(Brush), typeof(StyleService), new UIPropertyMetadata(null, OnIconColorChanged));

        public static StyleColor GetColor(DependencyObject obj)
        {
            return (StyleColor)obj.GetValue(ColorProperty);
        }

        public static void SetColor(DependencyObject obj, StyleColor value)
        {
            obj.SetValue(ColorProperty, value);
        }

        public static StyleSize GetSize(DependencyObject obj)
        {
            return (StyleSize)obj.GetValue(SizeProperty);
        }

        public static void SetSize(DependencyObject obj, StyleSize value)
        {
            obj.SetValue(SizeProperty, value);
        }

        public static object GetAlternateIcon(DependencyObject obj)
        {
            return obj.GetValue(AlternateIconProperty);
        }

        public static void SetAlternateIcon(DependencyObject obj, object value)
        {
            obj.SetValue(AlternateIconProperty, value);
        }
        /// <summary>
        /// Returns whatever is stored, which after OnIconChanged is the built element rather than
        /// the original Geometry, Uri or string.
        /// </summary>
        public static object GetIcon(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return element.GetValue(IconProperty);
        }

        /// <summary>
        /// Storing a value raises OnIconChanged, which replaces it with the element built from it.
        /// </summary>
        public static void SetIcon(DependencyObject element, object value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IconProperty, value);
        }

        public static object GetModernIcon(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return element.GetValue(ModernIconProperty);
        }

        public static void SetModernIcon(DependencyObject element, object value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(ModernIconProperty, value);
        }

        public static object GetAlternateModernIcon(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return element.GetValue(AlternateModernIconProperty);
        }

        public static void SetAlternateModernIcon(DependencyObject element, object value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(AlternateModernIconProperty, value);
        }

        public static bool GetIsBorderless(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(IsBorderlessProperty);
        }

        public static void SetIsBorderless(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsBorderlessProperty, value);
        }

        public static bool GetIsAnimated(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(IsAnimatedProperty);
        }

        public static void SetIsAnimated(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsAnimatedProperty, value);
        }

        public static bool GetIsTab(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(IsTabProperty);
        }

        public static void SetIsTab(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsTabProperty, value);
        }

        public static bool GetIgnoreIconChange(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(IgnoreIconChangeProperty);
        }

        public static void SetIgnoreIconChange(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IgnoreIconChangeProperty, value);
        }



        public static bool GetIsDropDown(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDropDownProperty);
        }

        public static void SetIsDropDown(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDropDownProperty, value);
        }

        public static bool GetIsDropRight(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDropRightProperty);
        }

        public static void SetIsDropRight(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDropRightProperty, value);
        }

        public static System.Windows.Media.Brush GetRangeBrush(DependencyObject obj)
        {
            return (System.Windows.Media.Brush)obj.GetValue(RangeBrushProperty);
        }

        public static void SetRangeBrush(DependencyObject obj, System.Windows.Media.Brush value)
        {
            obj.SetValue(RangeBrushProperty, value);
        }



        public static ICommand GetCommand(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (ICommand)element.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject element, ICommand value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(CommandProperty, value);
        }


        public static void SetInputGestureText(DependencyObject element, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(InputGestureTextProperty, value);
        }

        public static string GetInputGestureText(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (string)element.GetValue(InputGestureTextProperty);
        }




        public static void SetGenerateToolTip(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(GenerateToolTipProperty, value);
        }

        public static bool GetGenerateToolTip(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(GenerateToolTipProperty);
        }


        /// <summary>
        /// Builds a ToolTip from the attached command: gesture text comes from its first KeyGesture
        /// and the header from a RoutedUICommand's Text. Both are stored as attached properties on
        /// the ToolTip so its template can show them.
        /// </summary>
        private static void OnGenerateToolTipChanged(DependencyObject d)
        {
            // An existing tooltip is never replaced, and turning the flag off removes nothing; the
            // method only ever adds a tooltip.
            if (ToolTipService.GetToolTip(d) != null || !GetGenerateToolTip(d))
            {
                return;
            }

            // This runs only when GenerateToolTip changes, so Command must be set first; setting
            // Command afterwards does not produce a tooltip here.
            ICommand command = GetCommand(d);
            if (command == null)
            {
                return;
            }            

            ToolTip toolTip = new ToolTip();
            
            // Only the first KeyGesture found is used, shown in the current culture's format;
            // other gesture types such as mouse gestures are skipped, and a command without any
            // KeyGesture leaves the gesture text unset.
            var routedCommand = command as RoutedCommand;
            if (routedCommand != null)
            {                                
                var inputGestures = routedCommand.InputGestures;
                if (inputGestures != null && inputGestures.Count >= 1)
                {
                    for (int i = 0; i < inputGestures.Count; i++)
                    {
                        KeyGesture keyGesture = inputGestures[i] as KeyGesture;
                        if (keyGesture != null)
                        {
                            SetInputGestureText(toolTip, keyGesture.GetDisplayStringForCulture(CultureInfo.CurrentCulture));
                            break;
                        }
                    }
                }
            }

            // RoutedUICommand derives from RoutedCommand, so a UI command goes through both
            // branches and gets both gesture text and a header.
            var uiCommand = command as RoutedUICommand;
            if (uiCommand != null)
            {
                SetHeader(toolTip, uiCommand.Text);
            }            

            ToolTipService.SetToolTip(d, toolTip);
        }
        /// <summary>
        /// Callback form registered with GenerateToolTipProperty; the event arguments are not
        /// needed because the method rereads the current values.
        /// </summary>
        private static void OnGenerateToolTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnGenerateToolTipChanged(d);
        }


        /// <summary>
        /// Applies a newly attached command in steps: first the element's own Command property,
        /// then gesture text, then button content or Header for a RoutedUICommand.
        /// </summary>
        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reflection finds a public property named Command on types such as ButtonBase or
            // MenuItem; a new value that is not an ICommand is passed as null, which clears it.
            PropertyInfo commandMember = d.GetType().GetProperty("Command");
            if (commandMember != null)
            {
                commandMember.SetValue(d, e.NewValue as ICommand, null);
            }

            // The gesture text goes onto the element itself, unlike the tooltip path, which stores
            // it on the generated ToolTip; the first KeyGesture wins.
            var routedCommand = e.NewValue as RoutedCommand;
            if (routedCommand != null)
            {                                
                var inputGestures = routedCommand.InputGestures;
                if (inputGestures != null && inputGestures.Count >= 1)
                {
                    for (int i = 0; i < inputGestures.Count; i++)
                    {
                        KeyGesture keyGesture = inputGestures[i] as KeyGesture;
                        if (keyGesture != null)
                        {
                            SetInputGestureText(d, keyGesture.GetDisplayStringForCulture(CultureInfo.CurrentCulture));
                            break;
                        }
                    }
                }
            }


            // Content and header text only come from a RoutedUICommand, so a plain ICommand or
            // RoutedCommand stops here.
            var uiCommand = e.NewValue as RoutedUICommand;
            if (uiCommand == null)
            {
                return;
            }

            // A button gets the command's Text as content only when its Content is still null, so
            // explicit content is kept; buttons return here and never receive the Header attached
            // property.
            ButtonBase buttonBase = d as ButtonBase;
            if (buttonBase != null)
            {
                if (buttonBase.Content == null)
                {
                    buttonBase.Content = uiCommand.Text;
                }

                buttonBase.Command = uiCommand;
                return;
            }

            // For non-button elements an existing Header is kept, so the command Text only fills
            // an empty header.
            if (GetHeader(d) != null)
            {
                return;
            }

            SetHeader(d, uiCommand.Text);
        }


        public static double GetIconSize(DependencyObject obj)
        {
            return (double)obj.GetValue(IconSizeProperty);
        }

        public static void SetIconSize(DependencyObject obj, double value)
        {
            obj.SetValue(IconSizeProperty, value);
        }

        /// <summary>
        /// Pushes a new IconSize into the elements already built by CreateImage, reading the built
        /// icon back from Icon (or MenuItem.Icon) and AlternateIcon. Setting IconSize before Icon
        /// is also fine, since CreateImage reads the current size when it builds.
        /// </summary>
        static void OnIconSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // PivotItem and non-UIElement targets are skipped entirely, matching the icon
            // callbacks, which also leave PivotItem alone.
            if (d is PivotItem || !(d is UIElement))
                return;

            if (d is UIElement)
            {
                object icon = GetIcon(d);

                // On a MenuItem the built element lives in MenuItem.Icon, while the attached Icon
                // still holds the raw value, so the menu's own property is read instead.
                if (d is MenuItem)
                {
                    icon = ((MenuItem)d).Icon;
                }

                // A Path is scaled one of two ways and then sized to the new value: a geometry
                // transform group replaced in place, or a render transform group replaced in
                // place.
                if (icon != null && icon is Path)
                {
                    Path path = ((Path)icon);

                    Geometry g = path.Data;

                    // A geometry whose transform group starts with a ScaleTransform came from the
                    // stretchNone path, whose group is ScaleTransform(size) followed by
                    // ScaleTransform(1/N); replacing only the first child keeps the 1/N step. For
                    // example, a 16-unit geometry resized from 24 to 32 goes from 24/16 = 1.5 to
                    // 32/16 = 2.
                    if (g.Transform is TransformGroup && (g.Transform as TransformGroup).Children[0] is ScaleTransform)
                    {
                        (g.Transform as TransformGroup).Children[0] = new ScaleTransform((double)e.NewValue, (double)e.NewValue);
                    }
                    else if (path.RenderTransform is TransformGroup && (path.RenderTransform as TransformGroup).Children[0] is ScaleTransform && ((path.RenderTransform as TransformGroup).Children[0] as ScaleTransform).ScaleX > 0)
                    {
                        (path.RenderTransform as TransformGroup).Children[0] = new ScaleTransform((double)e.NewValue, (double)e.NewValue);
                    }

                    // For a Path built from a Geometry value with Stretch.Uniform, no transform
                    // group exists, so setting width and height alone rescales it.
                    path.Width = (double)e.NewValue;
                    path.Height = (double)e.NewValue;
                }
                else if (icon != null && icon is TextBlock)
                {
                    ((TextBlock)icon).FontSize = (double)e.NewValue;
                }
                else if (icon != null && icon is Grid)
                {
                    // A Grid comes from a multi-token string; each Path child is rescaled by the
                    // same rules and each TextBlock glyph gets the new font size, while other
                    // children are left as they are.
                    foreach (var child in (icon as Grid).Children)
                    {
                        if (child != null && child is Path)
                        {
                            Path path = ((Path)child);

                            Geometry g = path.Data;

                            if (g.Transform is TransformGroup && (g.Transform as TransformGroup).Children[0] is ScaleTransform)
                            {
                                (g.Transform as TransformGroup).Children[0] = new ScaleTransform((double)e.NewValue, (double)e.NewValue);
                            }
                            else if (path.RenderTransform is TransformGroup && (path.RenderTransform as TransformGroup).Children[0] is ScaleTransform && ((path.RenderTransform as TransformGroup).Children[0] as ScaleTransform).ScaleX > 0)
                            {
                                (path.RenderTransform as TransformGroup).Children[0] = new ScaleTransform((double)e.NewValue, (double)e.NewValue);
                            }

                            path.Width = (double)e.NewValue;
                            path.Height = (double)e.NewValue;
                        }
                        else if (child != null && child is TextBlock)
                        {
                            ((TextBlock)child).FontSize = (double)e.NewValue;
                        }
                    }
                }

                // The alternate icon follows a simpler rule: any transform group on the geometry
                // has its first child replaced, and only otherwise are width and height set.
                object alternateIcon = GetAlternateIcon(d);

                if (alternateIcon != null && alternateIcon is Path)
                {
                    Path path = ((Path)alternateIcon);

                    Geometry g = path.Data;
                    if (g.Transform is TransformGroup)
                    {
                        (g.Transform as TransformGroup).Children[0] = new ScaleTransform((double)e.NewValue, (double)e.NewValue);
                    }
                    else
                    {
                        path.Width = (double)e.NewValue;
                        path.Height = (double)e.NewValue;
                    }
                }
                else if (alternateIcon != null && alternateIcon is TextBlock)
                {
                    ((TextBlock)alternateIcon).FontSize = (double)e.NewValue;
                }
                else if (alternateIcon != null && alternateIcon is Grid)
                {
                    foreach (var child in (alternateIcon as Grid).Children)
                    {
                        if (child != null && child is Path)
                        {
                            Path path = ((Path)child);

                            Geometry g = path.Data;
                            if (g.Transform is TransformGroup)
                            {
                                (g.Transform as TransformGroup).Children[0] = new ScaleTransform((double)e.NewValue, (double)e.NewValue);
                            }
                            else
                            {
                                path.Width = (double)e.NewValue;
                                path.Height = (double)e.NewValue;
                            }
                        }
                        else if (child != null && child is TextBlock)
                        {
                            ((TextBlock)child).FontSize = (double)e.NewValue;
                        }
                    }
                }
            }
        }

        public static Brush GetIconColor(DependencyObject obj)
        {
            return (Brush)obj.GetValue(IconColorProperty);
        }

        public static void SetIconColor(DependencyObject obj, Brush value)
        {
            obj.SetValue(IconColorProperty, value);
        }

        /// <summary>
        /// Applies a new IconColor to already built icons: a Path gets it as Fill and a TextBlock
        /// as Foreground, which replaces any BorderBrush binding CreateImage set up.
        /// </summary>
        static void OnIconColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same target rules as OnIconSizeChanged: PivotItem and non-UIElement targets are
            // skipped.
            if (d is PivotItem || !(d is UIElement))
                return;

            if (d is UIElement)
            {
                object icon = GetIcon(d);

                if (d is MenuItem)
                {
                    icon = ((MenuItem)d).Icon;
                }

                // Only a top-level Path or TextBlock is recolored; other element types, including
                // a Grid built from several tokens, keep their colors.
                if (icon != null && icon is Path)
                {
                    Path path = ((Path)icon);

                    path.Fill = (Brush)e.NewValue;
                }
                else if (icon != null && icon is TextBlock)
                {
                    ((TextBlock)icon).Foreground = (Brush)e.NewValue;
                }

                // The alternate icon is recolored by the same Path and TextBlock rules.
                object alternateIcon = GetAlternateIcon(d);

                if (alternateIcon != null && alternateIcon is Path)
                {
                    Path path = ((Path)alternateIcon);

                    path.Fill = (Brush)e.NewValue;
                }
                else if (alternateIcon != null && alternateIcon is TextBlock)
                {
                    ((TextBlock)alternateIcon).Foreground = (Brush)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Replaces a newly assigned Icon value with the element CreateImage builds from it,
        /// without forcing stretchNone.
        /// </summary>
        static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The IgnoreIconChange check is what stops the write-back below from running this
            // callback a second time on its own output.
            if (d is PivotItem || GetIgnoreIconChange(d))
            {
                return;
            }

            // Set before the write so the nested OnIconChanged raised by SetValue sees it and
            // returns immediately.
            SetIgnoreIconChange(d, true);

            // Any exception from building or assigning is caught and dropped, so on failure the
            // property keeps the raw value that was assigned.
            try
            {
                FrameworkElement frameworkElement = CreateImage(d, e.NewValue, false);

                // MenuItem gets the element in its own Icon property, which it displays; other
                // elements get it back in the attached Icon.
                if (d is MenuItem)
                {
                    d.SetValue(MenuItem.IconProperty, frameworkElement);
                }
                else
                {
                    d.SetValue(IconProperty, frameworkElement);
                }
            }
            catch (Exception)
            {
            }

            // Clearing the local value restores the default false, so later assignments are
            // processed again.
            d.ClearValue(IgnoreIconChangeProperty);
        }

        private static FrameworkElement CreateImage(DependencyObject d, object value, bool stretchNone)
        {
            if (value is Geometry)
            {
                Geometry g = (Geometry)value;

                // Width and height both come from IconSize, so with Stretch.Uniform a 24 IconSize
                // fits the geometry into a 24 by 24 box whatever its own coordinates are.
                Path path = new Path() { Width = GetIconSize(d), Height = GetIconSize(d) };

                path.Stretch = Stretch.Uniform;

                path.Data = g;

                // Fill priority is an explicit IconColor first, then a BorderBrush binding; the
                // same three-way choice repeats for glyphs and path tokens below.
                Brush brush = GetIconColor(d);

                if (brush != null)
                {
                    path.Fill = brush;
                }
                else if (d is Picker)
                {
                    // Inside a Picker the fill follows the BorderBrush of the nearest ToggleButton
                    // ancestor, found once the Path is placed in the visual tree.
                    path.SetBinding(Path.FillProperty, new Binding("BorderBrush") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(System.Windows.Controls.Primitives.ToggleButton), 1) });
                }
                else
                {
                    // Otherwise the fill follows the owning element's BorderBrush, so a change to
                    // that brush recolors the icon.
                    path.SetBinding(Path.FillProperty, new Binding("BorderBrush") { Source = d });
                }

                return path;
            }

            if (value is Uri)
            {
                // The image is given the bitmap's pixel width and height with Stretch.None, so it
                // is not scaled to IconSize.
                BitmapImage bi = new BitmapImage((Uri)value);

                System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Source = bi, Width = bi.PixelWidth, Height = bi.PixelHeight, Stretch = Stretch.None };

                // Nearest-neighbor scaling keeps pixel edges hard when the bitmap is drawn at a
                // size other than its own.
                RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);

                return image;
            }

            if (value is string)
            {

                string val = (string)value;

                if (val.StartsWith("pack://"))
                {
                    BitmapImage bi = new BitmapImage(new Uri(val));

                    System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Source = bi, Width = bi.PixelWidth, Height = bi.PixelHeight, Stretch = Stretch.None };

                    RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);

                    return image;
                }

                // Tokens are read left to right. Content tokens (a single glyph character or path
                // markup) create a new element. Modifier tokens ("stretchNone", an angle such as
                // "90°", "FlipHorizontal1", "FlipVertical1", a "#" color) change the flag or the
                // most recent element. For example, a glyph token followed by "#FFFF0000" and
                // "90°" gives one red glyph rotated by 90 degrees.
                string[] parse = val.Split('|');

                Grid grid = new Grid();

                // Tracks the most recently created element; modifier tokens act on it, and it
                // stays set across tokens that create nothing.
                FrameworkElement resource = null;

                for (int i = 0; i < parse.Length; i++)
                {
                    // The flag only affects path tokens that come after it in the string.
                    if (parse[i] == "stretchNone")
                    {
                        stretchNone = true;
                    }
                    // A rotation token is an angle in degrees followed by '°', for example "90°".
                    else if (parse[i].EndsWith('°'))
                    {
                        // Rotation is about the element's center, and it replaces any earlier
                        // render transform on that element.
                        resource.RenderTransformOrigin = new Point(.5, .5);

                        resource.RenderTransform = new RotateTransform(double.Parse(parse[i].TrimEnd('°'), CultureInfo.InvariantCulture));
                    }
                    else if (parse[i] == "FlipHorizontal1")
                    {
                        // Mirrors left to right and then rotates by 90 degrees about the center.
                        // The leading ScaleTransform has ScaleX of -1, which the ScaleX > 0 check
                        // in OnIconSizeChanged uses to leave this transform untouched on resize.
                        resource.RenderTransformOrigin = new Point(.5, .5);

                        resource.RenderTransform = new TransformGroup()
                        {
                            Children = new TransformCollection()
                            {
                                new ScaleTransform(-1, 1),
                                new RotateTransform(90),
                            }
                        };
                    }
                    else if (parse[i] == "FlipVertical1")
                    {
                        // Applies only the ScaleTransform(-1, 1) mirror about the center, with no
                        // rotation.
                        resource.RenderTransformOrigin = new Point(.5, .5);

                        resource.RenderTransform = new TransformGroup()
                        {
                            Children = new TransformCollection()
                            {
                                new ScaleTransform(-1, 1),
                            }
                        };
                    }
                    else if (parse[i][0] == '#')
                    {
                        // The token is parsed by ColorConverter in invariant form, so it takes
                        // formats such as "#RRGGBB" or "#AARRGGBB"; a TextBlock gets it as
                        // Foreground and a Path as Fill, and other element types are left as they
                        // are.
                        ColorConverter converter = new ColorConverter();

                        if (resource is System.Windows.Controls.TextBlock)
                        {
                            ((System.Windows.Controls.TextBlock)resource).Foreground = new SolidColorBrush((System.Windows.Media.Color)converter.ConvertFromInvariantString(parse[i]));
                        }
                        else if (resource is Path)
                        {
                            ((System.Windows.Shapes.Path)resource).Fill = new SolidColorBrush((System.Windows.Media.Color)converter.ConvertFromInvariantString(parse[i]));
                        }
                    }
                    else
                    {
                        // Any token that is not a modifier is treated as content; tokens longer
                        // than one character that are not path markup create nothing and leave the
                        // previous element current.
                        Brush brush = GetIconColor(d);

                        // A one-character token is a glyph drawn in the Segoe MDL2 Assets font at
                        // IconSize.
                        if (parse[i].Length == 1)
                        {
                            System.Windows.Controls.TextBlock textBlock = new System.Windows.Controls.TextBlock()
                            {
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontSize = GetIconSize(d),
                                Text = parse[i]
                            };

                            resource = textBlock;

                            if (brush != null)
                            {
                                textBlock.Foreground = brush;
                            }
                            else if (d is Picker)
                            {
                                textBlock.SetBinding(System.Windows.Controls.TextBlock.ForegroundProperty, new Binding("BorderBrush") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(System.Windows.Controls.Primitives.ToggleButton), 1) });
                            }
                            else
                            {
                                textBlock.SetBinding(System.Windows.Controls.TextBlock.ForegroundProperty, new Binding("BorderBrush") { Source = d });
                            }
                        }
                        else if (parse[i].StartsWith("M ") || parse[i].StartsWith("F1 M"))
                        {
                            if (!parse[i].Contains("pack://"))
                            {
                                try
                                {
                                    // PathFigureCollectionConverter does not take a fill-rule
                                    // prefix, so "F1 M 0,0 L 12,12 Z" loses its first two
                                    // characters and is trimmed to "M 0,0 L 12,12 Z" before
                                    // parsing.
                                    if (parse[i].StartsWith("F1 M"))
                                    {
                                        parse[i] = parse[i].Substring(2);
                                    }

                                    parse[i] = parse[i].Trim();

                                    // The parsed figures are copied into a new PathGeometry so
                                    // that a transform can be attached to it below.
                                    PathFigureCollection collection = new PathFigureCollectionConverter().ConvertFromInvariantString(parse[i]) as PathFigureCollection;

                                    if (collection != null)
                                    {
                                        PathGeometry geometry = new PathGeometry();
                                        foreach (PathFigure figure in collection)
                                        {
                                            geometry.Figures.Add(figure);
                                        }

                                        Path path = new Path() { Width = GetIconSize(d), Height = GetIconSize(d) };

                                        // With stretchNone the Path does not stretch the geometry,
                                        // so its drawn size comes only from the transform built
                                        // below.
                                        path.Stretch = stretchNone ? Stretch.None : Stretch.Uniform;

                                        path.Data = geometry;

                                        resource = path;

                                        // The geometry is scaled to IconSize divided by the
                                        // smallest design grid, 12, 16, 20 or 24 units, whose box
                                        // contains its bounds with 0.01 tolerance; anything larger
                                        // is treated as 32. For example, bounds of 0 to 15.5 at
                                        // IconSize 24 give 24 × 1/16 = 1.5, so the figure fills 24
                                        // pixels.
                                        if (stretchNone)
                                        {
                                            TransformGroup scale = new TransformGroup();

                                            scale.Children.Add(new ScaleTransform(GetIconSize(d), GetIconSize(d)));

                                            if (new Rect(-0.01, -0.01, 12.02, 12.02).Contains(path.Data.Bounds))
                                            {
                                                scale.Children.Add(new ScaleTransform(1.0 / 12, 1.0 / 12));
                                            }
                                            else if (new Rect(-0.01, -0.01, 16.02, 16.02).Contains(path.Data.Bounds))
                                            {
                                                scale.Children.Add(new ScaleTransform(1.0 / 16, 1.0 / 16));
                                            }
                                            else if (new Rect(-0.01, -0.01, 20.02, 20.02).Contains(path.Data.Bounds))
                                            {
                                                scale.Children.Add(new ScaleTransform(1.0 / 20, 1.0 / 20));
                                            }
                                            else if (new Rect(-0.01, -0.01, 24.02, 24.02).Contains(path.Data.Bounds))
                                            {
                                                scale.Children.Add(new ScaleTransform(1.0 / 24, 1.0 / 24));
                                            }
                                            else
                                            {
                                                scale.Children.Add(new ScaleTransform(1.0 / 32, 1.0 / 32));
                                            }

                                            // The first ScaleTransform in this group is the one
                                            // OnIconSizeChanged replaces when IconSize changes
                                            // later.
                                            geometry.Transform = scale;
                                        }

                                        if (brush != null)
                                        {
                                            path.Fill = brush;
                                        }
                                        else if (d is Picker)
                                        {
                                            path.SetBinding(Path.FillProperty, new Binding("BorderBrush") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(System.Windows.Controls.Primitives.ToggleButton), 1) });
                                        }
                                        else
                                        {
                                            path.SetBinding(Path.FillProperty, new Binding("BorderBrush") { Source = d });
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A parse failure shows the exception message in a message
                                    // box, creates no element for that token and lets the
                                    // remaining tokens continue.
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }
                    }

                    // The Contains check stops modifier tokens and ignored tokens from adding the
                    // current element to the grid a second time.
                    if (resource != null && !grid.Children.Contains(resource))
                    {
                        bool added = false;

                        // A glyph containing one of the listed characters is not stacked on a
                        // previous glyph; instead its outline is cut out of that previous glyph.
                        if (grid.Children.Count > 0)
                        {
                            TextBlock previousGlyph = grid.Children[grid.Children.Count - 1] as TextBlock;
                            TextBlock newGlyph = resource as TextBlock;

                            if (previousGlyph != null && newGlyph != null && newGlyph.Text.IndexOfAny(new[] { '\uebfd', '\uea81', '\uebfe', '\uea82' }) != -1)
                            {

                                // The new glyph's outline is built at the previous glyph's font
                                // size so the cut lines up with what is already drawn.
                                System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(newGlyph.Text, CultureInfo.InvariantCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Segoe MDL2 Assets"), previousGlyph.FontSize, System.Windows.Media.Brushes.Black);

                                Geometry g = formattedText.BuildGeometry(new Point(0, 0));

                                // Excluding the outline from a square as wide as the font size
                                // leaves a clip that shows the previous glyph everywhere except
                                // where the new glyph would be.
                                Geometry group = Geometry.Combine(new RectangleGeometry(new Rect(0, 0, previousGlyph.FontSize, previousGlyph.FontSize), 0, 0), g, GeometryCombineMode.Exclude, null);

                                // Freezing the clip geometry makes it read-only before it is
                                // assigned.
                                group.Freeze();

                                previousGlyph.Clip = group;

                                // Marking the glyph as handled keeps it out of the grid; only its
                                // shape survives, as the clip on the previous glyph.
                                added = true;
                            }
                        }

                        if (!added)
                            grid.Children.Add(resource);
                    }
                }

                // A single element is removed from the grid and returned by itself, so it has no
                // parent and can be placed elsewhere; for example, "stretchNone|M 0,0 L 12,12 Z"
                // returns a bare Path.
                if (grid.Children.Count == 1)
                {
                    UIElement element = grid.Children[0];

                    grid.Children.Remove(element);

                    return element as FrameworkElement;
                }

                // Several elements are returned overlaid in the grid's single cell, and a token
                // string that built nothing returns an empty Grid.
                return grid;
            }

            return value as FrameworkElement;
        }

        /// <summary>
        /// Reports whether the Segoe MDL2 Assets font can be used: a reported OS major version of
        /// 10 or more counts as available without checking, and older versions scan the installed
        /// system font families by name. The answer is cached in _IsSegoeMDL2AssetsAvailable.
        /// </summary>
        public static bool IsSegoeMDL2AssetsAvailable
        {
            get
            {
                if (_IsSegoeMDL2AssetsAvailable == null)
                {
                    if (Environment.OSVersion.Version.Major >= 10)
                    {
                        _IsSegoeMDL2AssetsAvailable = true;
                    }
                    else
                    {
                        bool available = false;

                        // The font family's string form is compared with the exact family name, so
                        // only an exact match counts.
                        foreach (var font in Fonts.SystemFontFamilies)
                        {
                            if (font.ToString() == "Segoe MDL2 Assets")
                            {
                                available = true;
                                break;
                            }
                        }

                        _IsSegoeMDL2AssetsAvailable = available;


                    }
                }

                // The cache is a nullable bool, so this turns it into a plain result.
                if (_IsSegoeMDL2AssetsAvailable == true)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Builds ModernIcon with stretchNone set and writes the result into the same slot
        /// OnIconChanged uses, so Icon ends up holding the modern element.
        /// </summary>
        static void OnModernIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Without the font the modern value is dropped entirely and the element keeps whatever
            // Icon already holds, which lets Icon act as a fallback.
            if (d is PivotItem || !IsSegoeMDL2AssetsAvailable || GetIgnoreIconChange(d))
            {
                return;
            }

            // The flag also blocks OnIconChanged, which the write to IconProperty below would
            // otherwise run on the built element.
            SetIgnoreIconChange(d, true);

            try
            {
                FrameworkElement frameworkElement = CreateImage(d, e.NewValue, true);

                if (d is MenuItem)
                {
                    d.SetValue(MenuItem.IconProperty, frameworkElement);
                }
                else
                {
                    d.SetValue(IconProperty, frameworkElement);
                }
            }
            catch (Exception)
            {
            }

            d.ClearValue(IgnoreIconChangeProperty);
        }

        /// <summary>
        /// Builds AlternateModernIcon with stretchNone set and stores it in AlternateIcon, with the
        /// same font check and reentrancy guard as OnModernIconChanged.
        /// </summary>
        static void OnAlternateModernIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PivotItem || !IsSegoeMDL2AssetsAvailable || GetIgnoreIconChange(d))
            {
                return;
            }

            // Set so that the write to AlternateIconProperty below does not make
            // OnAlternageIconChanged rebuild from the element.
            SetIgnoreIconChange(d, true);

            try
            {
                FrameworkElement frameworkElement = CreateImage(d, e.NewValue, true);

                d.SetValue(AlternateIconProperty, frameworkElement);
            }
            catch (Exception)
            {
            }

            d.ClearValue(IgnoreIconChangeProperty);
        }

        /// <summary>
        /// Replaces a newly assigned AlternateIcon value with the element CreateImage builds from
        /// it; exceptions are dropped as in OnIconChanged.
        /// </summary>
        static void OnAlternageIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PivotItem || GetIgnoreIconChange(d))
            {
                return;
            }

            // Guards against the write-back to AlternateIconProperty below running this callback
            // again.
            SetIgnoreIconChange(d, true);

            try
            {
                FrameworkElement frameworkElement = CreateImage(d, e.NewValue, false);

                d.SetValue(AlternateIconProperty, frameworkElement);
            }
            catch (Exception)
            {
                
            }

            d.ClearValue(IgnoreIconChangeProperty);
        }

        public static object GetHeader(DependencyObject obj)
        {
            return obj.GetValue(HeaderProperty);
        }

        public static void SetHeader(DependencyObject obj, object value)
        {
            obj.SetValue(HeaderProperty, value);
        }

        public static object GetFooter(DependencyObject obj)
        {
            return obj.GetValue(FooterProperty);
        }

        public static void SetFooter(DependencyObject obj, object value)
        {
            obj.SetValue(FooterProperty, value);
        }

        public static DataTemplate GetHeaderTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(HeaderTemplateProperty);
        }

        public static void SetHeaderTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(HeaderTemplateProperty, value);
        }

        public static DataTemplate GetFooterTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(FooterTemplateProperty);
        }

        public static void SetFooterTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(FooterTemplateProperty, value);
        }

        public static PlacementMode GetPopupPlacement(DependencyObject obj)
        {
            return (PlacementMode)obj.GetValue(PopupPlacementProperty);
        }

        public static void SetPopupPlacement(DependencyObject obj, PlacementMode value)
        {
            obj.SetValue(PopupPlacementProperty, value);
        }

        public static StyleOptions GetOptions(DependencyObject obj)
        {
            return (StyleOptions)obj.GetValue(OptionsProperty);
        }

        public static void SetOptions(DependencyObject obj, StyleOptions value)
        {
            obj.SetValue(OptionsProperty, value);
        }

        public static bool GetLabelOnBottom(DependencyObject obj)
        {
            return (bool)obj.GetValue(LabelOnBottomProperty);
        }

        public static void SetLabelOnBottom(DependencyObject obj, bool value)
        {
            obj.SetValue(LabelOnBottomProperty, value);
        }

        public static LabelPosition GetLabelPosition(DependencyObject obj)
        {
            return (LabelPosition)obj.GetValue(LabelPositionProperty);
        }

        public static void SetLabelPosition(DependencyObject obj, LabelPosition value)
        {
            obj.SetValue(LabelPositionProperty, value);
        }

        public static StyleLook GetLook(DependencyObject obj)
        {
            return (StyleLook)obj.GetValue(LookProperty);
        }

        public static void SetLook(DependencyObject obj, StyleLook value)
        {
            obj.SetValue(LookProperty, value);
        }

        public static bool GetIsCompact(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCompactProperty);
        }

        public static void SetIsCompact(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCompactProperty, value);
        }

        public static bool GetIsRound(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRoundProperty);
        }

        public static void SetIsRound(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRoundProperty, value);
        }

        public static string GetPlaceholderText(DependencyObject obj)
        {
            return (string)obj.GetValue(PlaceholderTextProperty);
        }

        public static void SetPlaceholderText(DependencyObject obj, string value)
        {
            obj.SetValue(PlaceholderTextProperty, value);
        }

        public static bool GetHandlesMouseWheelScrolling(DependencyObject obj)
        {
            return (bool)obj.GetValue(HandlesMouseWheelScrollingProperty);
        }

        public static void SetHandlesMouseWheelScrolling(DependencyObject obj, bool value)
        {
            obj.SetValue(HandlesMouseWheelScrollingProperty, value);
        }

        /// <summary>
        /// Forwards the value to ScrollViewer's non-public HandlesMouseWheelScrolling instance
        /// property through reflection.
        /// </summary>
        static void OnHandlesMouseWheelScrollingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ScrollViewer))
            {
                return;
            }

            // The lookup asks only for a non-public instance property, so a public one of that
            // name would not be found.
            PropertyInfo pi = typeof(ScrollViewer).GetProperty("HandlesMouseWheelScrolling", BindingFlags.NonPublic | BindingFlags.Instance);

            // If the framework has no such property the setting is silently ignored.
            if (pi == null)
            {
                return;
            }

            pi.SetValue(d, (bool)e.NewValue, null);
        }

        public static string GetHelp(DependencyObject obj)
        {
            return (string)obj.GetValue(HelpProperty);
        }

        public static void SetHelp(DependencyObject obj, string value)
        {
            obj.SetValue(HelpProperty, value);
        }

        /// <summary>
        /// Builds a ToolTip whose content is the help text and whose Header attached property names
        /// the control it describes. It then sets the show timing and attaches the tooltip where
        /// the control displays it.
        /// </summary>
        static void OnHelpPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = d as UIElement;

            // Any UIElement is accepted even though the variable is named for FrameworkElement;
            // other DependencyObjects are ignored.
            if (frameworkElement == null)
            {
                return;
            }


            // A new ToolTip is built on every change, including a change to null, which yields a
            // tooltip with empty content rather than removing it.
            ToolTip toolTip = new ToolTip();
            toolTip.Content = e.NewValue;

            // The attached Header wins; otherwise the first matching control type supplies its own
            // header or content. For example, a CheckBox with no attached Header uses its Content
            // as the tooltip header.
            object header = GetHeader(frameworkElement);

            if (header != null)
            {
                SetHeader(toolTip, header);
            }
            else if (frameworkElement is System.Windows.Controls.CheckBox)
            {
                SetHeader(toolTip, ((System.Windows.Controls.CheckBox)frameworkElement).Content);
            }
            else if (frameworkElement is HeaderedSpinner)
            {
                SetHeader(toolTip, ((HeaderedSpinner)frameworkElement).Header);
            }
            else if (frameworkElement is ToggleSwitch)
            {
                SetHeader(toolTip, ((ToggleSwitch)frameworkElement).Header);
            }
            else if (frameworkElement is System.Windows.Controls.HeaderedContentControl)
            {
                SetHeader(toolTip, ((System.Windows.Controls.HeaderedContentControl)frameworkElement).Header);
            }
            else if (frameworkElement is Palette)
            {
                SetHeader(toolTip, ((Palette)frameworkElement).Header);
            }
            else if (frameworkElement is PivotItem)
            {
                SetHeader(toolTip, ((PivotItem)frameworkElement).Header);
            }
            else if (frameworkElement is PivotHeaderItem)
            {
                SetHeader(toolTip, (((PivotHeaderItem)frameworkElement).Content as PivotItem).Header);
            }

            // The tooltip waits 1000 ms before opening, also 1000 ms between tooltips, and stays
            // open for up to 30000 ms.
            ToolTipService.SetInitialShowDelay(frameworkElement, 1000);
            ToolTipService.SetBetweenShowDelay(frameworkElement, 1000);
            ToolTipService.SetShowDuration(frameworkElement, 30000);

            // Palette and PivotItem get the tooltip through their HeaderToolTip property, which
            // keeps it off ToolTipService; every other element gets it as its regular tooltip,
            // replacing any earlier one.
            if (frameworkElement is Palette)
            {
                ((Palette)frameworkElement).HeaderToolTip = toolTip;
            }
            else if (frameworkElement is PivotItem)
            {
                ((PivotItem)frameworkElement).HeaderToolTip = toolTip;
            }
            else
            {
                ToolTipService.SetToolTip(frameworkElement, toolTip);
            }
        }

    }
}
