/*
 * Tab-style items control that wraps each item in an OldPivotItem and keeps one selected
 * container. OnApplyTemplate builds one PivotHeader per item and binds them to the template's
 * PART_Header list. Selection can come from SelectedItem, SelectedIndex, the header-click routed
 * command, or an item being disabled. Each path ends in SetSelectedItem, which writes both
 * properties back and gives every container a Left, Center or Right Pivot state. Headers watch
 * their item's Pivot to report IsSelected.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calretec.Controls
{
    [TemplatePart(Name = "PART_Header", Type = typeof(ItemsControl))]
	public class OldPivot : ItemsControl
	{
		public OldPivot()
		{
		}

		private static RoutedCommand m_HeaderClickedCommand;

		/// <summary>
		/// Registers the routed command and the four dependency properties. Each property's change
		/// callback forwards to a virtual instance method.
		/// </summary>
		static OldPivot()
		{
			m_HeaderClickedCommand = new RoutedCommand("HeaderClickedCommand", typeof(OldPivot));
			TitleProperty = DependencyProperty.Register(nameof(Title), typeof(object), typeof(OldPivot), new PropertyMetadata(null, OnTitleChanged));
			TitleTemplateProperty = DependencyProperty.Register(nameof(TitleTemplate), typeof(DataTemplate), typeof(OldPivot), new PropertyMetadata(null, OnTitleTemplateChanged));
			SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(OldPivot), new PropertyMetadata(null, OnSelectedItemChanged));
			// The default of 0 means the first item is selected when the template is applied,
			// unless the index is set to -1.
			SelectedIndexProperty = DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(OldPivot), new PropertyMetadata(0, OnSelectedIndexChanged));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(OldPivot), new FrameworkPropertyMetadata(typeof(OldPivot)));

			// Gives CommandHelpers both handlers below for HeaderClickedCommand, so header
			// templates can raise it with the page as parameter.
			CommandHelpers.RegisterCommandHandler(typeof(OldPivot), HeaderClickedCommand, OnHeaderClickedCommand, OnHeaderClickedCommand);
		}

		private static void OnHeaderClickedCommand(object sender, ExecutedRoutedEventArgs e)
		{
			OldPivot pivot = sender as OldPivot;
			 if (e.Command != OldPivot.HeaderClickedCommand)
			 {
				 return;
			 }
			// A parameter that is not an OldPivotItem reaches HeaderClick as null.
			pivot.HeaderClick(e.Parameter as OldPivotItem);
		}

		private static void OnHeaderClickedCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			// The command is enabled for every pivot whatever its state.
			e.CanExecute = true;
		}

        public static RoutedCommand HeaderClickedCommand
        {
            get
            {
                return m_HeaderClickedCommand;
            }
        }

		/// <summary>
		/// Filled once in OnApplyTemplate; header position matches the item index.
		/// </summary>
		internal ObservableCollection<object> m_Headers = new ObservableCollection<object>();

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			ItemsControl header = this.GetTemplateChild("PART_Header") as ItemsControl;
			header.ItemsSource = this.m_Headers;
            // One header per item in item order, so header position matches item index.
            // A later template application reuses the headers already built, since each page's
            // tooltip was moved into its header the first time.
            if (m_Headers.Count == 0)
            for (int i = this.Items.Count, j = 0; j < i; j++)
            {
                // The PivotHeader constructor takes the page's tooltip and subscribes to its
                // PivotChanged.
                m_Headers.Add(new PivotHeader(this.SafeContainerFromIndex(j) as OldPivotItem));
            }            

                // SelectedIndex is checked before SelectedItem. Either may have been set before
                // containers existed, when their callbacks found no container and did nothing.
                if (this.SelectedIndex != -1)
				SetSelectedItem(this.SafeContainerFromIndex(this.SelectedIndex) as OldPivotItem);
			else if (this.SelectedItem != null)
				SetSelectedItem(this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem) as OldPivotItem);
		}

		object m_Item;

		/// <summary>
		/// Items that are not OldPivotItem get a fresh container from GetContainerForItemOverride.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			bool result = item is OldPivotItem;
            if (result == true)
                return result;
			m_Item = item;
			return result;
		}

		/// <summary>
		/// Containers before the selected one become Left, the selected one Center, the rest Right.
		/// For 4 items with index 2 selected this gives Left, Left, Center, Right. With no
		/// selection every container stays Left.
		/// </summary>
		void UpdateVisibility()
		{
			int count = this.Items.Count;
			PivotState nextPivot = PivotState.Left;
			for (int i = 0; i < count; i++)
			{
                OldPivotItem item = this.SafeContainerFromIndex(i) as OldPivotItem;
                if (item != null)
				{
					if (item == m_SelectedItem)
					{
						item.Pivot = PivotState.Center;
						nextPivot = PivotState.Right;
					}
					else
					{
						item.Pivot = nextPivot;
					}
				}
			}
		}

		OldPivotItem m_SelectedItem;

        internal OldPivotItem GetSelectedItem()
		{
			return m_SelectedItem;
		}

		/// <summary>
		/// Single place where selection changes. Setting SelectedItem and SelectedIndex fires their
		/// callbacks, which call back in here. The equality check at the top ends that loop.
		/// </summary>
		internal void SetSelectedItem(OldPivotItem value)
		{
			if (m_SelectedItem == value)
				return;
			// Focus is read from the old item before the swap, so keyboard focus follows the
			// selection only if the old page had it.
			var hadKeyboardFocus = false;
			if(m_SelectedItem != null)
			{
				hadKeyboardFocus = m_SelectedItem.IsKeyboardFocused;
			}
			m_SelectedItem = value;
			if(m_SelectedItem != null && hadKeyboardFocus)
			{
				System.Windows.Input.Keyboard.Focus(m_SelectedItem);
			}
			SelectedItem = m_SelectedItem == null ? null : m_SelectedItem.Content;
			// The index comes from the container, not the data item, so it matches header order.
			SelectedIndex = (m_SelectedItem == null) ? -1 : ItemContainerGenerator.IndexFromContainer(m_SelectedItem);
			UpdateVisibility();
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new OldPivotItem();
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			// Gives the container a link back to this pivot, used when it is disabled.
			OldPivotItem.OnPrepareContainerForItem(element, item, this);
		}

        public ReadOnlyObservableCollection<object> Headers
		{
			// Each get builds a new read-only wrapper over the same live collection.
			get { return new ReadOnlyObservableCollection<object>(this.m_Headers); }
        }

        #region Event SectionHeaderClick

        public event HubSectionHeaderClickEventHandler SectionHeaderClick;

		/// <summary>
		/// Subscribers see the clicked page first and can set Cancel to keep the current selection.
		/// </summary>
		internal void HeaderClick(OldPivotItem current)
		{
			HubSectionHeaderClickEventArgs args = new HubSectionHeaderClickEventArgs(current);
            if (this.SectionHeaderClick != null)
                this.SectionHeaderClick(this, args);
			if (args.Cancel)
				return;

			this.SetSelectedItem(current);
		}

        #endregion

        #region DependencyProperty Title


        public static readonly DependencyProperty TitleProperty;

		public object Title
		{
			get { return GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((OldPivot)d).OnTitleChanged(e.OldValue, e.NewValue);
		}

		protected virtual void OnTitleChanged(object oldValue, object newValue)
		{
		}

        #endregion

        #region DependencyProperty TitleTemplate


        public static readonly DependencyProperty TitleTemplateProperty;

		public DataTemplate TitleTemplate
		{
			get { return (DataTemplate)GetValue(TitleTemplateProperty); }
			set { SetValue(TitleTemplateProperty, value); }
		}

		static void OnTitleTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((OldPivot)d).OnTitleTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
		}

		protected virtual void OnTitleTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
		{
		}

        #endregion

        #region DependencyProperty SelectedItem


        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

		public static readonly DependencyProperty SelectedItemProperty;

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((OldPivot)d).OnSelectedItemChanged(e.OldValue, e.NewValue);
		}

		/// <summary>
		/// The event fires before the selection is moved. A value with no generated container is
		/// ignored.
		/// </summary>
		protected virtual void OnSelectedItemChanged(object oldValue, object newValue)
		{
			if (this.SelectedItemChanged != null)
				this.SelectedItemChanged(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));

			if(newValue == null)
			{
				SetSelectedItem(null);
				return;
			}

			OldPivotItem element = ItemContainerGenerator.ContainerFromItem(newValue) as OldPivotItem;
			if(element == null)
				return;

			SetSelectedItem(element);
		}

        #endregion

        #region DependencyProperty SelectedIndex


        public event RoutedPropertyChangedEventHandler<int> SelectedIndexChanged;

		public static readonly DependencyProperty SelectedIndexProperty;

		public int SelectedIndex
		{
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((OldPivot)d).OnSelectedIndexChanged((int)e.OldValue, (int)e.NewValue);
		}

		/// <summary>
		/// -1 clears the selection. An index with no container is ignored.
		/// </summary>
		protected virtual void OnSelectedIndexChanged(int oldValue, int newValue)
		{
			if (this.SelectedIndexChanged != null)
				this.SelectedIndexChanged(this, new RoutedPropertyChangedEventArgs<int>(oldValue, newValue));

			if(newValue == -1)
			{
				SetSelectedItem(null);
				return;
			}

			OldPivotItem element = this.SafeContainerFromIndex(newValue) as OldPivotItem;
			if(element == null)
				return;

			SetSelectedItem(element);
		}

		#endregion

		/// <summary>
		/// Called by OldPivotItem when it is disabled. It acts only if that item is currently
		/// selected, then moves selection to the next container, for example from index 1 to 2.
		/// </summary>
		internal void HeaderClicked(OldPivotItem item)
		{
			if(GetSelectedItem() != item)
				return;

			var count = this.Items.Count;
			for(var i = 0; i < count; i++)
			{
                if ((this.SafeContainerFromIndex(i) as OldPivotItem) == item)
				{
					SetSelectedItem(this.SafeContainerFromIndex(i+1) as OldPivotItem);
					return;
				}
			}
        }

        /// <summary>
        /// Wraps one page for the header strip, exposing its header, icon and tooltip. It raises
        /// IsSelected changes whenever the page's Pivot changes.
        /// </summary>
        public class PivotHeader : INotifyPropertyChanged
        {
            public PivotHeader(OldPivotItem item)
            {
                this.m_Item = item;
                // The tooltip is moved off the page so it appears on the header instead.
                this.m_Tooltip = this.m_Item.ToolTip;
                this.m_Item.ToolTip = null;
                this.m_Item.PivotChanged += this.OnItemPivotChanged;
            }

            private void OnItemPivotChanged(object sender, RoutedPropertyChangedEventArgs<PivotState> e)
            {
                this.RaisePropertyChanged("IsSelected");
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void RaisePropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private OldPivotItem m_Item;
            public OldPivotItem Item
            {
                get { return this.m_Item; }
            }

            public object Title
            {
                get { return this.m_Item.Header; }
            }

            public object Icon
            {
                get { return StyleService.GetIcon(this.m_Item); }
            }

            public double IconSize
            {
                get { return StyleService.GetIconSize(this.m_Item); }
            }

            public bool IsSelected
            {
                // True only for the Center page, which UpdateVisibility assigns to the selected
                // container.
                get { return this.m_Item.Pivot == PivotState.Center; }
            }

            private object m_Tooltip;
            public object ToolTip
            {
                get { return this.m_Tooltip; }
            }
        }
    }
}
