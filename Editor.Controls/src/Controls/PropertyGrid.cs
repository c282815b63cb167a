/*
 * Builds and tears down a WPF property editor for one or more selected objects. SetSelection
 * reflects over the primary object's public properties that carry an EditorAttribute, creates one
 * editor control per property by its EditorType, seeds it with the value all selected objects
 * share, and files it as an AdjustmentItem under an AdjustmentItemSection named by the attribute's
 * group. Each editor's change event is routed to OnPropertyChanged, which raises this control's
 * PropertyChanged event with the property name and new value; the grid itself writes nothing back
 * to the selected objects. ClearSelection, which SetSelection calls first, detaches those handlers
 * through RemoveControl and empties PropertyGroups. Subclasses build EnvelopeControl editors in
 * InitControl, and UninitControl receives every editor type RemoveControl does not handle itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class PropertyGrid : Control
    {
        /// <summary>
        /// Caches one ResourceManager per resource type so GetLocalizedString builds each manager
        /// once; entries are added on first use, never removed, and shared by all grids.
        /// </summary>
        private static Dictionary<Type, ResourceManager> resourceManagers = new Dictionary<Type, ResourceManager>();

        /// <summary>
        /// Backs HasItems; false by default, set by SetSelection to whether a primary selection
        /// exists, and reset to false by ClearSelection.
        /// </summary>
        public static readonly DependencyProperty HasItemsProperty = DependencyProperty.Register("HasItems", typeof(bool), typeof(PropertyGrid), new PropertyMetadata(false));
        /// <summary>
        /// Turns a single new object into a one-item selection that is also its own primary
        /// selection; a null new value clears the grid instead.
        /// </summary>
        private void OnSelectedItemPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                SetSelection(new List<object>() { e.NewValue }, e.NewValue);
            }
            else
            {
                ClearSelection();
            }
        }

        /// <summary>
        /// Looks up name as a key in the resources of resourceSource and returns the string found;
        /// when resourceSource is null or name is null or empty, name comes back unchanged, so
        /// attributes without a resource type show their raw names. ResourceManager.GetString
        /// yields null for a missing key, so a header can come out null.
        /// </summary>
        public static string GetLocalizedString(string name, Type resourceSource)
        {
            if (resourceSource != null && !string.IsNullOrEmpty(name))
            {
                ResourceManager localizer;
                // The first request for a type creates its manager and caches it; later requests
                // for that type reuse it.
                if (!resourceManagers.TryGetValue(resourceSource, out localizer))
                {
                    localizer = new ResourceManager(resourceSource);
                    resourceManagers.Add(resourceSource, localizer);
                }
                return localizer.GetString(name);
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// Returns each public property of the primary selection's runtime type that carries an
        /// EditorAttribute (the first one found, inherited ones included), keeping only properties
        /// whose value is non-null on every selected object. The PropertyInfo comes from the
        /// primary's type, so every selected object must be one that PropertyInfo can read. A null
        /// primary gives an empty result; an empty selection makes All true, so every attributed
        /// property is kept.
        /// </summary>
        protected virtual Dictionary<PropertyInfo, EditorAttribute> GetEditableProperties(IEnumerable<object> selection, object primarySelection)
        {
            var properties = new Dictionary<PropertyInfo, EditorAttribute>();

            if (primarySelection != null)
            {
                foreach (var i in primarySelection.GetType().GetProperties())
                {
                    var attrib = i.GetCustomAttributes(true).OfType<EditorAttribute>().FirstOrDefault();
                    // Example: with two selected shapes where one has Fill set and the other has
                    // it null, Fill is left out for both.
                    if (attrib != null && selection.All((p) => i.GetValue(p, null) != null))
                    {
                        properties.Add(i, attrib);
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// The objects being edited and the one whose type drives reflection; both are set by
        /// SetSelection and reset to null by ClearSelection.
        /// </summary>
        protected IEnumerable<object> _selection;
        protected object _primarySelection;

        /// <summary>
        /// Detaches every editor's handlers before dropping the groups, because the editors are
        /// reachable only through PropertyGroups; afterwards the grid holds no selection and
        /// HasItems is false.
        /// </summary>
        public void ClearSelection()
        {
            foreach (var item in PropertyGroups)
            {
                if (item.Items != null)
                {
                    // Each entry is cast to AdjustmentItem, and its attached EditorType tells
                    // RemoveControl which handlers its editor was given.
                    foreach (AdjustmentItem i in item.Items)
                    {
                        RemoveControl(GetEditorType(i), i.Content as Control);
                    }
                }
            }
            PropertyGroups.Clear();
            _selection = null;
            _primarySelection = null;
            HasItems = false;
        }

        public bool HasItems
        {
            get { return (bool)GetValue(HasItemsProperty); }
            set { SetValue(HasItemsProperty, value); }
        }

        /// <summary>
        /// Hook for subclasses to release editors whose type RemoveControl does not handle, such as
        /// EnvelopeControl editors built by InitControl and Info labels; the default does nothing.
        /// </summary>
        protected virtual void UninitControl(EditorType type, Control editor)
        {
        }

        /// <summary>
        /// Undoes the subscriptions SetSelection made for each editor type, casting the control to
        /// the class that type implies, so type and control must match. Each -= picks the
        /// A_ValueChanged overload whose argument type fits that event, the same overload the += in
        /// SetSelection picked, so the removal finds the handler.
        /// </summary>
        private void RemoveControl(EditorType type, Control control)
        {
            switch (type)
            {
                case EditorType.Slider:
                    {
                        var actual = (Slider)control;
                        actual.ValueChanged -= A_ValueChanged;
                    }
                    break;
                case EditorType.ComboBox:
                    {
                        var actual = (ComboBox)control;
                        actual.SelectionChanged -= OnSelectionChanged;

                    }
                    break;
                case EditorType.CheckBox:
                    {
                        var actual = (CheckBox)control;
                        actual.Checked -= Actual_Checked;
                        actual.Unchecked -= A_Unchecked;
                    }
                    break;
                case EditorType.Spinner:
                    {
                        var actual = (Spinner)control;

                        actual.ValueChanged -= A_ValueChanged;
                    }
                    break;
                case EditorType.NumericUpDown:
                    {
                        var actual = (NumericUpDown)control;
                        actual.ValueChanged -= A_ValueChanged;


                    }
                    break;
                case EditorType.FontSizeComboBox:
                    {
                        var actual = (FontSizeComboBox)control;
                        actual.ValueChanged -= A_ValueChanged;

                    }
                    break;
                case EditorType.BrushPicker:
                    {
                        var actual = (BrushPicker)control;
                        actual.ValueChanged -= A_ValueChanged;

                    }
                    break;
                case EditorType.FontControl:
                    {
                        // Besides detaching ContentChanged, the RichText wrappers are cleared so
                        // the control drops its references to the selected objects' RichTextBox
                        // instances.
                        var actual = (FontControl)control;
                        actual.ContentChanged -= A_ContentChanged;
                        actual.RichTexts.Clear();

                    }
                    break;
                case EditorType.ParagraphControl:
                    {
                        // ParagraphControl was given no change handler in SetSelection, so only
                        // its RichText wrappers are cleared.
                        var actual = (ParagraphControl)control;
                        actual.RichTexts.Clear();
                    }
                    break;
                case EditorType.MonthComboBox:
                    {
                        var actual = (MonthComboBox)control;
                        actual.ValueChanged -= A_ValueChanged;

                    }
                    break;
                case EditorType.HorizontalAlignmentControl:
                    {
                        var actual = (HorizontalAlignmentControl)control;
                        actual.ValueChanged -= A_ValueChanged;

                    }
                    break;
                case EditorType.VerticalAlignmentControl:
                    {
                        var actual = (VerticalAlignmentControl)control;
                        actual.ValueChanged -= A_ValueChanged;

                    }
                    break;
                default:
                    {
                        // Info, EnvelopeControl and any type not listed above fall through to the
                        // subclass hook.
                        UninitControl(type, control);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the named property's value when every selected object holds an equal value, and
        /// DependencyProperty.UnsetValue when they differ or the selection is empty. Each object is
        /// read through its own runtime type, so objects of different types work as long as each
        /// has a public property of that name. Example: widths 10.0, 10.0, 10.0 give 10.0; widths
        /// 10.0, 10.0, 12.0 give UnsetValue at the third object.
        /// </summary>
        protected object GetPropertyValue(IEnumerable<object> selection, string propertyName)
        {

            object primary = null;
            object first = null;
            foreach (var item in selection)
            {
                // The first object becomes the reference; later values are compared to its value
                // with object.Equals, so boxed numbers compare by value.
                if (primary == null)
                {
                    primary = item;
                    first = item.GetType().GetProperty(propertyName).GetValue(primary);
                }
                else
                {
                    var second = item.GetType().GetProperty(propertyName).GetValue(item);
                    if (!object.Equals(first, second))
                    {
                        return DependencyProperty.UnsetValue;
                    }
                }
            }
            // An empty selection leaves primary null and falls to UnsetValue; a null value shared
            // by all objects returns null, not UnsetValue.
            if (primary != null)
            {

                return first;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Hook for subclasses to build the editor for EnvelopeControl properties; returning null,
        /// as the default does, leaves that property without a row.
        /// </summary>
        protected virtual Control InitControl(string propertyName, EditorAttribute attribute)
        {
            return null;
        }



        /// <summary>
        /// Rebuilds the editor rows for a new selection. ClearSelection runs first so previous
        /// editors lose their handlers before new ones exist, and both selection fields are set
        /// before the loop because GetPropertyValue reads _selection and the ComboBox case reads
        /// _primarySelection.
        /// </summary>
        public void SetSelection(IEnumerable<object> selection, object primarySelection)
        {
            ClearSelection();
            _selection = selection;
            _primarySelection = primarySelection;
            HasItems = _primarySelection != null;

            // Ordered by the value StyleService.GetOrder returns for each attribute's Icon,
            // highest first; groups and rows are created in this order, so the first property of a
            // group fixes where that group appears.
            var properties = from i in GetEditableProperties(selection, primarySelection)
                             orderby StyleService.GetOrder(i.Value.Icon) descending
                             select i;

            // Set after the first FontControl or ParagraphControl property, so the source
            // RichTextBoxes get SelectAll only once per selection even when both kinds appear.
            bool FontControlInitlized = false;

            foreach (var i in properties)
            {
                Control editor = null;

                switch (i.Value.EditorType)
                {
                    // Shows a read-only value: the attribute's Converter type is instantiated (it
                    // needs a parameterless constructor and must implement IMultiValueConverter)
                    // and fed one binding per selected object, so the converter decides how
                    // several values combine. No change handler is attached.
                    case EditorType.Info:
                        {
                            var actual = new Label();
                            var converter = (IMultiValueConverter)Activator.CreateInstance(i.Value.Converter);
                            var binding = new MultiBinding() { Converter = converter };
                            foreach (var item in selection)
                            {
                                binding.Bindings.Add(new Binding(i.Key.Name) { Source = item });
                            }
                            actual.SetBinding(Label.ContentProperty, binding);
                            editor = actual;

                        }
                        break;
                    // The attribute's MinValue, MaxValue and the property value are unboxed as
                    // double, so they must be boxed doubles; a boxed int would throw
                    // InvalidCastException. Differing values leave the slider at its default
                    // value.
                    case EditorType.Slider:
                        {
                            var actual = new Slider();
                            if (i.Value.MinValue != null)
                            {
                                actual.Minimum = (double)i.Value.MinValue;
                            }
                            if (i.Value.MaxValue != null)
                            {
                                actual.Maximum = (double)i.Value.MaxValue;
                            }
                            var first = GetPropertyValue(_selection, i.Key.Name);
                            if (first != DependencyProperty.UnsetValue)
                            {
                                actual.Value = (double)first;
                            }
                            // Attached after the initial value is set, so seeding the editor does
                            // not raise PropertyChanged.
                            actual.ValueChanged += A_ValueChanged;

                            editor = actual;

                        }
                        break;
                    // The item list comes from converting the primary selection's own value, not
                    // the shared one, with the attribute's ConverterParameter and the current UI
                    // culture. The property holds an index, so its value is unboxed as int into
                    // SelectedIndex, and OnSelectionChanged reports an index back.
                    case EditorType.ComboBox:
                        {
                            var actual = new ComboBox();

                            var converter = (IValueConverter)Activator.CreateInstance(i.Value.Converter);
                            IEnumerable itemsSource = (IEnumerable)converter.Convert(_primarySelection.GetType().GetProperty(i.Key.Name).GetValue(_primarySelection, null), typeof(IEnumerable), i.Value.ConverterParameter, System.Threading.Thread.CurrentThread.CurrentUICulture);
                            actual.ItemsSource = itemsSource;

                            var first = GetPropertyValue(_selection, i.Key.Name);
                            // When values differ, SelectedIndex keeps the ComboBox default of -1,
                            // so nothing is selected.
                            if (first != DependencyProperty.UnsetValue)
                            {
                                actual.SelectedIndex = (int)first;
                            }
                            actual.SelectionChanged += OnSelectionChanged;
                            editor = actual;
                        }
                        break;
                    case EditorType.EnvelopeControl:
                        {
                            editor = InitControl(i.Key.Name, i.Value);
                        }
                        break;
                    // Differing values show the indeterminate state through IsChecked = null; only
                    // Checked and Unchecked are handled, each reporting a fixed bool.
                    case EditorType.CheckBox:
                        {
                            var actual = new CheckBox();

                            var first = GetPropertyValue(_selection, i.Key.Name);
                            if (first != DependencyProperty.UnsetValue)
                            {
                                actual.IsChecked = (bool)first;
                            }
                            else
                            {
                                actual.IsChecked = null;
                            }
                            actual.Checked += Actual_Checked;
                            actual.Unchecked += A_Unchecked;


                            editor = actual;
                        }
                        break;
                    // Same bounds and double unboxing as the slider; UnitScope and AlwaysShowSign
                    // come from the attribute.
                    case EditorType.Spinner:
                        {
                            var actual = new Spinner() { UnitScope = i.Value.SpinnerInputScope, HasSlider = true, AlwaysShowSign = i.Value.SpinnerAlwaysShowSign };

                            if (i.Value.MinValue != null)
                            {
                                actual.Minimum = (double)i.Value.MinValue;
                            }
                            if (i.Value.MaxValue != null)
                            {
                                actual.Maximum = (double)i.Value.MaxValue;
                            }
                            var first = GetPropertyValue(_selection, i.Key.Name);
                            if (first != DependencyProperty.UnsetValue)
                            {
                                actual.Value = (double)first;
                            }
                            actual.ValueChanged += A_ValueChanged;

                            editor = actual;

                        }
                        break;
                    // Bounds and value are unboxed as int here, so the attribute and the property
                    // must hold boxed ints.
                    case EditorType.NumericUpDown:
                        {
                            var actual = new NumericUpDown() { HasSlider = true };

                            if (i.Value.MinValue != null)
                            {
                                actual.Minimum = (int)i.Value.MinValue;
                            }
                            if (i.Value.MaxValue != null)
                            {
                                actual.Maximum = (int)i.Value.MaxValue;
                            }
                            var first = GetPropertyValue(_selection, i.Key.Name);
                            if (first != DependencyProperty.UnsetValue)
                            {
                                actual.Value = (int)first;
                            }
                            actual.ValueChanged += A_ValueChanged;

                            editor = actual;

                        }
                        break;
                    case EditorType.FontSizeComboBox:
                        {
                            var actual = new FontSizeComboBox();

                            var first = GetPropertyValue(_selection, i.Key.Name);
                            if (first != DependencyProperty.UnsetValue)
                            {
                                actual.Value = (double)first;
                            }
                            actual.ValueChanged += A_ValueChanged;


                            editor = actual;
                        }
                        break;
                    // The shared Brush is converted with ToBrushHolder before being shown;
                    // differing brushes leave the picker at its default.
                    case EditorType.BrushPicker:
                        {
                            var actual = new BrushPicker();
                            var first = GetPropertyValue(_selection, i.Key.Name);
                            if (first != DependencyProperty.UnsetValue)
                            {
                                var brush = (Brush)first;
                                actual.Value = brush.ToBrushHolder();
                            }

                            actual.ValueChanged += A_ValueChanged;


                            editor = actual;
                        }
                        break;
                    // Each selected object's property value must be a RichTextBox; each is wrapped
                    // in a RichText and added to the control's RichTexts, and ContentChanged goes
                    // through A_ContentChanged, which reports serialized content per object.
                    case EditorType.FontControl:
                        {
                            var actual = new FontControl();

                            foreach (var item in selection)
                            {
                                var source = ((RichTextBox)i.Key.GetValue(item, null));
                                // Only the first rich-text property of this selection selects all
                                // text in each source.
                                if (!FontControlInitlized)
                                {
                                    source.SelectAll();
                                }

                                var richText = new RichText() { SourceElement = source };
                                actual.RichTexts.Add(richText);
                            }
                            actual.ContentChanged += A_ContentChanged;
                            FontControlInitlized = true;

                            editor = actual;
                        }
                        break;
                    // Wraps the same RichTextBox sources as FontControl but attaches no change
                    // handler, so this control raises nothing through the grid's PropertyChanged.
                    case EditorType.ParagraphControl:
                        {
                            var actual = new ParagraphControl();
                            foreach (var item in selection)
                            {
                                var source = ((RichTextBox)i.Key.GetValue(item, null));
                                if (!FontControlInitlized)
                                {
                                    source.SelectAll();
                                }
                                var richText = new RichText() { SourceElement = source };
                                actual.RichTexts.Add(richText);
                            }
                            FontControlInitlized = true;
                            editor = actual;
                        }
                        break;
                    // Value is unboxed as int.
                    case EditorType.MonthComboBox:
                        {
                            var actual = new MonthComboBox();
                            var first = GetPropertyValue(_selection, i.Key.Name);
                            if (first != DependencyProperty.UnsetValue)
                            {
                                actual.Value = (int)first;
                            }
                            actual.ValueChanged += A_ValueChanged;
                            editor = actual;
                        }
                        break;
                    // Differing alignments set Value to null; otherwise the shared value is
                    // unboxed to the nullable alignment type.
                    case EditorType.HorizontalAlignmentControl:
                        {
                            var actual = new HorizontalAlignmentControl();
                            var first = GetPropertyValue(_selection, i.Key.Name);
                            actual.Value = (first == DependencyProperty.UnsetValue) ? null : (HorizontalAlignment?)first;
                            actual.ValueChanged += A_ValueChanged;
                            editor = actual;
                        }
                        break;
                    case EditorType.VerticalAlignmentControl:
                        {
                            var actual = new VerticalAlignmentControl();
                            var first = GetPropertyValue(_selection, i.Key.Name);
                            actual.Value = (first == DependencyProperty.UnsetValue) ? null : (VerticalAlignment?)first;
                            actual.ValueChanged += A_ValueChanged;
                            editor = actual;
                        }
                        break;
                }
                // Every created editor is stretched, stores its PropertyInfo in Tag unless
                // InitControl already set a Tag, and passes the attribute's Icon to
                // StyleService.SetIcon when one is named.
                if (editor != null)
                {
                    editor.HorizontalAlignment = HorizontalAlignment.Stretch;
                    // OnPropertyChanged casts Tag to PropertyInfo, so a Tag preset by a subclass
                    // must also be a PropertyInfo if that editor reports through
                    // OnPropertyChanged.
                    if (editor.Tag == null)
                    {
                        editor.Tag = i.Key;
                    }
                    if (!string.IsNullOrEmpty(i.Value.Icon))
                    {
                        StyleService.SetIcon(editor, i.Value.Icon);
                    }
                    // Groups are looked up by the raw group name stored as their UniqueId, which
                    // is also what creation sets.
                    var group = GetGroup(i.Value.GroupName);
                    if (group == null)
                    {
                        // A new section gets a localized header and is appended, so its position
                        // follows the first property seen for that group.
                        group = new AdjustmentItemSection() { Header = GetLocalizedString(i.Value.GroupName, i.Value.ResourceSource) };
                        SetUniqueId(group, i.Value.GroupName);
                        _propertyGroups.Add(group);
                    }
                    // Rows are keyed by the attribute's raw Name within the group; a later
                    // property with the same Name in the same group adds no row, and its editor is
                    // not shown.
                    if (GetGroupItem(group, i.Value.Name) == null)
                    {
                        var item = new AdjustmentItem() { Header = GetLocalizedString(i.Value.Name, i.Value.ResourceSource), Content = editor };
                        SetUniqueId(item, i.Value.Name);
                        // This attached EditorType is what ClearSelection later passes to
                        // RemoveControl to detach this editor's handlers.
                        SetEditorType(item, i.Value.EditorType);
                        group.Items.Add(item);
                    }
                }

            }
        }

        /// <summary>
        /// Forwards a FontControl's content change, with its RichText wrappers, to the rich-text
        /// overload of A_ValueChanged.
        /// </summary>
        private void A_ContentChanged(object sender, EventArgs e)
        {
            var actual = ((FontControl)sender);
            A_ValueChanged(actual.RichTexts, true);
        }

        /// <summary>
        /// Builds a map from each selected object to the XAML of its document: an object matches
        /// when its public SourceElement property returns the same RichTextBox instance a wrapper
        /// holds, and that box's FlowDocument is serialized with XamlWriter.Save. The whole map is
        /// raised as one PropertyChanged named Content. Dictionary.Add throws on a repeated key, so
        /// each object may match only one wrapper.
        /// </summary>
        private void A_ValueChanged(RichTextCollection sender, bool e)
        {
            var dictionary = new Dictionary<object, object>();
            foreach (var i in sender)
            {
                foreach (var target in _selection)
                {
                    var richTextBox = (RichTextBox)target.GetType().GetProperty("SourceElement").GetValue(target, null);
                    if (richTextBox == i.SourceElement)
                    {
                        var xaml = XamlWriter.Save(richTextBox.Document);
                        dictionary.Add(target, xaml);
                    }
                }
            }
            // The delegate is copied before the null check so the check and the call use the same
            // subscriber list.
            PropertyChangedEventHandler<object> handler = PropertyChangedEvent;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs<object>("Content", dictionary));
        }

        /// <summary>
        /// Read by ClearSelection to choose how RemoveControl detaches an item's editor; items
        /// never given a type read as Info.
        /// </summary>
        public static EditorType GetEditorType(DependencyObject obj)
        {
            return (EditorType)obj.GetValue(EditorTypeProperty);
        }

        public static void SetEditorType(DependencyObject obj, EditorType value)
        {
            obj.SetValue(EditorTypeProperty, value);
        }

        public static readonly DependencyProperty EditorTypeProperty =
            DependencyProperty.RegisterAttached("EditorType", typeof(EditorType), typeof(PropertyGrid), new PropertyMetadata(EditorType.Info));

        /// <summary>
        /// Group and item lookups compare against this value; SetSelection stores raw, unlocalized
        /// names in it.
        /// </summary>
        public static string GetUniqueId(DependencyObject obj)
        {
            return (string)obj.GetValue(UniqueIdProperty);
        }

        public static void SetUniqueId(DependencyObject obj, string value)
        {
            obj.SetValue(UniqueIdProperty, value);
        }

        // Using a DependencyProperty as the backing store for UniqueId.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty UniqueIdProperty =
            DependencyProperty.RegisterAttached("UniqueId", typeof(string), typeof(PropertyGrid), new PropertyMetadata());

        /// <summary>
        /// Backing delegate for the PropertyChanged event; the explicit add and remove accessors
        /// combine handlers into it, and OnPropertyChanged and the rich-text A_ValueChanged invoke
        /// it.
        /// </summary>
        private PropertyChangedEventHandler<object> PropertyChangedEvent;
        public event PropertyChangedEventHandler<object> PropertyChanged
        {
            add { PropertyChangedEvent += value; }
            remove { PropertyChangedEvent -= value; }
        }
        /// <summary>
        /// Reports an editor change as the name of the PropertyInfo in the editor's Tag plus the
        /// new value. The Tag is cast before the subscriber check, so it must be a PropertyInfo
        /// even when nobody listens, or InvalidCastException is thrown.
        /// </summary>
        protected void OnPropertyChanged(object sender, object value)
        {
            var prop = (PropertyInfo)((FrameworkElement)sender).Tag;
            if (PropertyChangedEvent == null) return;
            PropertyChangedEvent(this, new PropertyChangedEventArgs<object>(prop.Name, value));
        }
        /// <summary>
        /// Each A_ValueChanged overload adapts one editor event's argument type and passes
        /// e.NewValue, boxed, to OnPropertyChanged; overload resolution on += and -= picks the one
        /// matching each event.
        /// </summary>
        private void A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnPropertyChanged(sender, e.NewValue);
        }

        /// <summary>
        /// Reports the selected index rather than the item, matching the int index the ComboBox
        /// case seeds SelectedIndex from; an empty selection reports -1.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var actual = (ComboBox)sender;
            OnPropertyChanged(sender, actual.SelectedIndex);
        }



        private void A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Brush> e)
        {
            OnPropertyChanged(sender, e.NewValue);
        }
        /// <summary>
        /// Checkbox changes report fixed false and true rather than reading IsChecked.
        /// </summary>
        private void A_Unchecked(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged(sender, false);
        }
        private void Actual_Checked(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged(sender, true);
        }

        private void A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            OnPropertyChanged(sender, e.NewValue);
        }
        private void A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int?> e)
        {
            OnPropertyChanged(sender, e.NewValue);
        }
        private void A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            OnPropertyChanged(sender, e.NewValue);
        }
        private void A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<HorizontalAlignment?> e)
        {
            OnPropertyChanged(sender, e.NewValue);
        }
        private void A_ValueChanged(object sender, RoutedPropertyChangedEventArgs<VerticalAlignment?> e)
        {
            OnPropertyChanged(sender, e.NewValue);
        }

        /// <summary>
        /// Backing collection for PropertyGroups; it stays the same instance for the grid's
        /// lifetime, so bindings to PropertyGroups see Clear and Add through its change
        /// notifications.
        /// </summary>
        ObservableCollection<AdjustmentItemSection> _propertyGroups = new ObservableCollection<AdjustmentItemSection>();

        /// <summary>
        /// Makes WPF use the theme style keyed by PropertyGrid's type instead of the Control base
        /// style; the visual template comes from that style.
        /// </summary>
        static PropertyGrid()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGrid), new FrameworkPropertyMetadata(typeof(PropertyGrid)));
        }

        public ObservableCollection<AdjustmentItemSection> PropertyGroups => _propertyGroups;

        /// <summary>
        /// Returns the section whose UniqueId equals the argument only when exactly one matches; no
        /// match and several matches both give null. Example: with sections Layout and Text,
        /// GetGroup("Layout") returns the first and GetGroup("Size") returns null.
        /// </summary>
        public AdjustmentItemSection GetGroup(string uniqueId)
        {
            var myItems = PropertyGroups.Where((i) => GetUniqueId(i) == uniqueId);
            if (myItems.Count() == 1)
            {
                return myItems.First();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same exactly-one rule as GetGroup, applied to one section's items; every entry in the
        /// section's Items must be an AdjustmentItem or the loop's cast throws.
        /// </summary>
        public AdjustmentItem GetGroupItem(AdjustmentItemSection group, string uniqueId)
        {
            var metItems = new List<AdjustmentItem>();
            if (group.Items != null)
            {
                foreach (AdjustmentItem item in group.Items)
                {
                    if (GetUniqueId(item) == uniqueId)
                    {
                        metItems.Add(item);
                    }
                }
            }
            if (metItems.Count() == 1)
            {
                return metItems.First();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Searches every section, so an id used in two sections gives null even though
        /// GetGroupItem finds it in each; example: Width under both Layout and Size makes
        /// GetItem("Width") null.
        /// </summary>
        public AdjustmentItem GetItem(string uniqueId)
        {
            var metItems = new List<AdjustmentItem>();
            foreach (var item in PropertyGroups)
            {
                if (item.Items != null)
                {
                    foreach (AdjustmentItem g in item.Items)
                    {
                        if (GetUniqueId(g) == uniqueId)
                        {
                            metItems.Add(g);
                        }
                    }
                }
            }
            if (metItems.Count() == 1)
            {
                return metItems.First();
            }
            else
            {
                return null;
            }
        }
    }
}
