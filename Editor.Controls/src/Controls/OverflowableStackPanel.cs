/*
 * Horizontal panel that lays children out left to right and hides overflowable children when their
 * total width exceeds the available width. Measure decides which children overflow and stores that
 * on each child and in OverflowItemCount. Arrange then skips the hidden ones. In breadcrumb mode
 * every child except the first and last may overflow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace Calretec.Controls
{
    public class OverflowableStackPanel : Panel
    {
        #region CanOverflow support

        public static readonly DependencyProperty CanOverflowProperty =
 DependencyProperty.RegisterAttached("CanOverflow",
 typeof(bool),
 typeof(OverflowableStackPanel),
 new UIPropertyMetadata(false));

        public static bool GetCanOverflow(DependencyObject obj)
        {
            return (bool)obj.GetValue(OverflowableStackPanel.CanOverflowProperty);
        }

        public static void SetCanOverflow(DependencyObject obj, bool value)
        {
            obj.SetValue(OverflowableStackPanel.CanOverflowProperty, value);
        }

        public static DependencyProperty OverflowItemCountProperty = DependencyProperty.Register("OverflowItemCount", typeof(int), typeof(OverflowableStackPanel), new PropertyMetadata(0));

        public bool IsBreadcrumb {
            get; set;
        }

        /// <summary>
        /// Outside breadcrumb mode the attached CanOverflow flag decides. In breadcrumb mode only
        /// positions strictly between the first and last child qualify, so with 4 children only
        /// indices 1 and 2 can overflow.
        /// </summary>
        public bool CanOverflow(UIElement obj)
        {
            if (!IsBreadcrumb)
                return GetCanOverflow(obj);

            int i = InternalChildren.IndexOf(obj);
            return i > 0 && i < InternalChildren.Count - 1;
        }

        #endregion

        private double m_Width;
        private double m_FixedWidth;

        protected override Size MeasureOverride(Size constraint)
        {
            IEnumerable<UIElement> children;
            children = InternalChildren.Cast<UIElement>();

            m_Width = 0;
            m_FixedWidth = 0;

            int overflowItems = 0;
            double height = 0;
            foreach (UIElement child in children)
            {
                // Each child is measured with the full constraint. The height reported back is the
                // tallest child.
                child.Measure(constraint);
                height = Math.Max(child.DesiredSize.Height, height);

                if (CanOverflow(child))
                {
                    m_Width = m_Width + child.DesiredSize.Width;
                }
                else
                {
                    m_FixedWidth = m_FixedWidth + child.DesiredSize.Width;
                }
            }

            // Hides overflowable children in order from the first until the remaining width fits.
            // For a width of 100 with 40 fixed and three overflowable children of 30 (total 130),
            // only the first is hidden, leaving exactly 100. Children that cannot overflow are
            // never hidden, and an infinite width hides nothing.
            foreach (UIElement child in children)
            {
                if (CanOverflow(child))
                {
                    if (m_Width + m_FixedWidth > constraint.Width)
                    {
                        overflowItems++;
                        SetIsOverflow(child, true);
                        m_Width = m_Width - child.DesiredSize.Width;
                    }
                    else
                    {
                        SetIsOverflow(child, false);
                    }
                }
            }

            SetValue(OverflowItemCountProperty, overflowItems);

            // The desired width counts only the children left visible.
            return new Size(m_Width + m_FixedWidth, height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            IEnumerable<UIElement> children;
            children = this.InternalChildren.Cast<UIElement>();


            double next = 0;

            foreach (UIElement child in children)
            {
                // Visible children are placed one after another at their desired width and take
                // the full arranged height.
                if (!CanOverflow(child) || !GetIsOverflow(child))
                {
                    child.Arrange(new Rect(next, 0, child.DesiredSize.Width, arrangeSize.Height));
                    next = next + child.DesiredSize.Width;
                }
                else
                {
                    // Hidden children get an empty rect at the origin, so they take up no space.
                    child.Arrange(new Rect(0, 0, 0, 0));
                }
            }

            return arrangeSize;
        }

        public int OverflowItemCount
        {
            get
            {
                return (int)this.GetValue(OverflowItemCountProperty);
            }
            set { SetValue(OverflowItemCountProperty, value); }
        }

        #region IsOverflow support

        public static DependencyProperty IsOverflowProperty =
 DependencyProperty.RegisterAttached("IsOverflow",
 typeof(bool),
 typeof(OverflowableStackPanel),
 new UIPropertyMetadata(false));

        /// <summary>
        /// BreadcrumbItem keeps the flag in its own IsOverflow property. All other elements use the
        /// attached property.
        /// </summary>
        public static bool GetIsOverflow(DependencyObject obj)
        {
            if (obj is BreadcrumbItem)
                return (obj as BreadcrumbItem).IsOverflow;
            else
                return (bool)obj.GetValue(OverflowableStackPanel.IsOverflowProperty);
        }

        public static void SetIsOverflow(DependencyObject obj, bool value)
        {
            if (obj is BreadcrumbItem)
                (obj as BreadcrumbItem).IsOverflow = value;
            else
                obj.SetValue(OverflowableStackPanel.IsOverflowProperty, value);
        }

        #endregion
    }
}
