/*
 * Control that exposes a nullable vertical alignment through the Value dependency property, with
 * Top as its default, and raises ValueChanged on every change. The property-changed callback
 * passes the change through a virtual method to the event, so derived classes can react to the
 * change or replace how the event is raised.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>
    /// Представляет элемент управления позволяющий задавать вертикальное выравнивание.
    /// </summary>
    public class VerticalAlignmentControl : Control
    {
        #region Типизированные события

        /// <summary>
        /// Событие вызываемое при изменении значения свойсва <see cref="VerticalAlignmentControl.Value"/>
        /// </summary>
        public event RoutedPropertyChangedEventHandler<VerticalAlignment?> ValueChanged;

        #endregion

        #region Свойства зависимости

        /// <summary>
        /// Свойство зависимости <see cref="Value"/>
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        #endregion

        static VerticalAlignmentControl()
        {
            // Register dependency properties
            ValueProperty = DependencyProperty.Register(
                "Value",
                typeof(VerticalAlignment?),
                typeof(VerticalAlignmentControl),
                new FrameworkPropertyMetadata(VerticalAlignment.Top, OnValueChanged));

            // Lets a theme style keyed by this type supply the control's template.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(VerticalAlignmentControl),
                new FrameworkPropertyMetadata(typeof(VerticalAlignmentControl)));
        }

        public VerticalAlignmentControl()
        {
        }

        #region Свойства

        /// <summary>
        /// Возвращает или задает вертикальное выравнивание в виде <see cref="VerticalAlignment"/>
        /// </summary>
        public VerticalAlignment? Value
        {
            get { return (VerticalAlignment?)GetValue(ValueProperty); }
            set
            {
                // A null value is ignored only by this CLR setter; SetValue on ValueProperty,
                // including the path bindings use, does not pass through this check.
                if (value == null)
                    return;

                SetValue(ValueProperty, value);
            }
        }


        #endregion

        #region Методы

        /// <summary>
        /// Static callback required by the metadata; it casts to the owning control and passes the
        /// typed old and new values to the instance method.
        /// </summary>
        private static void OnValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((VerticalAlignmentControl)dependencyObject).OnValueChanged(
                (VerticalAlignment?)e.OldValue,
                (VerticalAlignment?)e.NewValue);
        }

        /// <summary>
        /// Overrides should call the base method, or ValueChanged is no longer raised.
        /// </summary>
        protected virtual void OnValueChanged(VerticalAlignment? oldValue, VerticalAlignment? newValue)
        {
            // Copying the delegate to a local first means a handler removed between the null test
            // and the call cannot cause a null invocation; the event is invoked directly, not
            // through RaiseEvent, so it does not route through the tree.
            var ev = ValueChanged;
            if (ev != null)
            {
                ev(this, new RoutedPropertyChangedEventArgs<VerticalAlignment?>(oldValue, newValue));
            }
        }

        #endregion
    }
}
