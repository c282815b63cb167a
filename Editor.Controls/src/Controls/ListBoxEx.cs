/*
 * Tracks one "most selected" item, plus a value derived from it, inside a list box that allows
 * multiple selection. OnSelectionChanged picks that item from the base selection. The
 * MostSelectedItem callback derives MostSelectedValue, moves the IsMostSelected attached flag from
 * the old item to the new one, and schedules EnsureVisualSelection. Setting MostSelectedValue from
 * outside writes SelectedValue back to the base list. Non-public framework members, looked up by
 * reflection in the constructor, reach the binding and container internals, and
 * m_SelectionChangedHandled stops these handlers from feeding back into each other.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace Calretec.Controls
{
	public partial class ListBoxEx : ListBox
	{
		public ListBoxEx()
		{
			// Extended mode lets Shift and Ctrl build a multi-item selection, which is why one of
			// the selected items is singled out as most selected.
			SelectionMode = SelectionMode.Extended;
			// Each lookup runs once per instance. If a member is not found, its field is null and
			// the later Invoke throws NullReferenceException.
			this.m_GetBindingExpression = typeof(BindingExpression).GetMethod("UpdateTarget", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[]
			{
				typeof(object)
			}, null);
			this.m_GetContainerForItem = typeof(BindingExpression).GetMethod("get_ContainerItem", BindingFlags.Instance | BindingFlags.NonPublic);
			this.m_ResolveContainerForItemBinding = typeof(ListBox).GetMethod("get_ItemContainerGenerator", BindingFlags.Instance | BindingFlags.NonPublic);
			this.m_GetMainContainer = typeof(Selector).GetMethod("GetMainContainer", BindingFlags.Instance | BindingFlags.NonPublic);
			this.m_GetIsSelected = typeof(ItemsControl).GetMethod("get_IsSelectedPropertyTarget", BindingFlags.Instance | BindingFlags.NonPublic);
			this.m_ClearIsSelectedCache = typeof(ItemsControl).GetMethod("ClearIsSelectedCache", BindingFlags.Instance | BindingFlags.NonPublic);
			this.m_IsItemContainerForItsOwnContainer = typeof(ItemsControl).GetMethod("System.Windows.Controls.ItemsControl.IsItemItsOwnContainer", BindingFlags.Instance | BindingFlags.NonPublic);
			this.m_OverrideIsItemItsOwnContainer = typeof(ItemsControl).GetMethod("System.Windows.Controls.ItemsControl.IsItemItsOwnContainerOverride", BindingFlags.Instance | BindingFlags.NonPublic);
		}

		/// <summary>
		/// Вызывается при изменении выделения.
		/// </summary>
		/// <param name="e">Стандартные аргументы события маршрутизации WPF.</param>
		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			// The current MostSelectedItem is kept while it is still selected and two or more
			// items are selected. For example, with A most selected, Ctrl-clicking C keeps A.
			// Deselecting A, or narrowing the selection to exactly one item, makes SelectedItem
			// the new MostSelectedItem.
			if (this.MostSelectedItem != null && !e.RemovedItems.Contains(this.MostSelectedItem) && base.SelectedItems.Count != 1)
			{
				return;
			}
			// The flag makes OnMostSelectedItemChanged skip deriving MostSelectedValue. It also
			// makes OnMostSelectedValueChanged skip writing SelectedValue back, so the selection
			// just made by the user is not overwritten.
			this.m_SelectionChangedHandled = true;
			this.MostSelectedItem = base.SelectedItem;
			this.m_SelectionChangedHandled = false;
		}

		public static readonly DependencyProperty MostSelectedValueProperty = DependencyProperty.Register("MostSelectedValue", typeof(object), typeof(ListBoxEx), new PropertyMetadata(null, new PropertyChangedCallback(ListBoxEx.MostSelectedValuePropertyChanged)));

		public event RoutedPropertyChangedEventHandler<object> MostSelectedValueChanged;

		public object MostSelectedValue
		{
			get
			{
				return base.GetValue(ListBoxEx.MostSelectedValueProperty);
			}
			set
			{
				base.SetValue(ListBoxEx.MostSelectedValueProperty, value);
			}
		}

		private static void MostSelectedValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ListBoxEx)d).OnMostSelectedValueChanged(e.OldValue, e.NewValue);
		}

		protected virtual void OnMostSelectedValueChanged(object oldValue, object newValue)
		{
			if (!this.m_SelectionChangedHandled)
			{
				// A value set from outside is pushed into the base SelectedValue. The resulting
				// selection change then reaches OnSelectionChanged, which can update
				// MostSelectedItem.
				base.SelectedValue = newValue;
			}
			RoutedPropertyChangedEventHandler<object> mostSelectedValueChanged = this.MostSelectedValueChanged;
			if (mostSelectedValueChanged == null)
			{
				return;
			}
			mostSelectedValueChanged(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
		}

		public static readonly DependencyProperty IsMostSelectedProperty = DependencyProperty.RegisterAttached("IsMostSelected", typeof(bool), typeof(ListBoxEx), new UIPropertyMetadata(false));

		public static bool GetIsMostSelected(DependencyObject obj)
		{
			return (bool)obj.GetValue(ListBoxEx.IsMostSelectedProperty);
		}

		public static void SetIsMostSelected(DependencyObject obj, bool value)
		{
			obj.SetValue(ListBoxEx.IsMostSelectedProperty, value);
		}

		public static readonly DependencyProperty MostSelectedItemProperty = DependencyProperty.Register("MostSelectedItem", typeof(object), typeof(ListBoxEx), new PropertyMetadata(null, new PropertyChangedCallback(ListBoxEx.MostSelectedItemChanged)));

		public object MostSelectedItem
		{
			get
			{
				return base.GetValue(ListBoxEx.MostSelectedItemProperty);
			}
			set
			{
				base.SetValue(ListBoxEx.MostSelectedItemProperty, value);
			}
		}

		private static void MostSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ListBoxEx)d).OnMostSelectedItemChanged(e.OldValue, e.NewValue);
		}

		protected virtual void OnMostSelectedItemChanged(object oldValue, object newValue)
		{
			if (!this.m_SelectionChangedHandled)
			{
				// The flag is held while MostSelectedValue is assigned below, so
				// OnMostSelectedValueChanged does not also rewrite SelectedValue.
				this.m_SelectionChangedHandled = true;
				if (newValue != null)
				{
					BindingExpression bindingExpression = (BindingExpression)this.m_GetMainContainer.Invoke(this, new object[]
					{
						newValue
					});
					if (string.IsNullOrEmpty(base.SelectedValuePath))
					{
						// With no SelectedValuePath, the item itself becomes the value only when
						// the binding's path is empty. Otherwise MostSelectedValue keeps its
						// previous value.
						if (string.IsNullOrEmpty(bindingExpression.ParentBinding.Path.Path))
						{
							this.MostSelectedValue = newValue;
						}
					}
					else
					{
						// The expression is evaluated against the new item. Its non-public Value
						// property is then read as the value, and the last call's result is
						// discarded.
						this.m_GetBindingExpression.Invoke(bindingExpression, new object[]
						{
							newValue
						});
						this.MostSelectedValue = bindingExpression.GetType().GetProperty("Value", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bindingExpression, null);
						this.m_GetContainerForItem.Invoke(bindingExpression, null);
					}
				}
				else
				{
					// Clearing the most-selected item also clears the base SelectedValue and
					// MostSelectedValue.
					base.SelectedValue = DependencyProperty.UnsetValue;
					this.MostSelectedValue = null;
				}
				this.m_SelectionChangedHandled = false;
			}
			if (oldValue != null)
			{
				// The old container is updated before the new one, so the attached flag moves from
				// the old item to the new one.
				this.ChangeIsMostSelectedProperty(this.m_IsItemContainerForItsOwnContainer.Invoke(this, new object[]
				{
					oldValue,
					null,
					-1
				}), false);
			}
			if (newValue != null)
			{
				this.ChangeIsMostSelectedProperty(this.m_IsItemContainerForItsOwnContainer.Invoke(this, new object[]
				{
					newValue,
					null,
					-1
				}), true);
				base.SelectedItem = newValue;
				// The call is queued on the current thread's dispatcher at Loaded priority, so it
				// runs after pending layout and render work. The new item is captured by the
				// lambda.
				Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => this.EnsureVisualSelection(newValue)));
			}
			// The empty added and removed lists mean the call can only reassign MostSelectedItem
			// to SelectedItem, and only when exactly one item is selected. The base SelectedItem
			// was just set to newValue, so that reassignment changes nothing and the recursion
			// stops.
			this.OnSelectionChanged(new SelectionChangedEventArgs(Selector.SelectionChangedEvent, new List<object>(), new List<object>()));
		}

		private void ChangeIsMostSelectedProperty(object itemContainer, bool value)
		{
			if (itemContainer == null)
			{
				return;
			}
			// The flag goes on the container's ItemValue when it is a real DependencyObject and
			// not the static UnresolvedPath sentinel. Otherwise it goes on the Item itself, but
			// only when the item is its own container.
			DependencyObject itemValue = itemContainer.GetType().GetProperty("ItemValue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(itemContainer, null) as DependencyObject;
			object unresolvedPath = itemContainer.GetType().GetField("UnresolvedPath", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			if (itemValue != null && itemValue != unresolvedPath)
			{
				// The value is written only when it differs, so nothing is stored when the flag
				// already matches.
				if (ListBoxEx.GetIsMostSelected(itemValue) == value)
				{
					return;
				}
				ListBoxEx.SetIsMostSelected(itemValue, value);
				return;
			}
			else
			{
				object item = itemContainer.GetType().GetProperty("Item", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(itemContainer, null);
				if (!base.IsItemItsOwnContainerOverride(item))
				{
					return;
				}
				DependencyObject itemObject = item as DependencyObject;
				if (itemObject == null || ListBoxEx.GetIsMostSelected(itemObject) == value)
				{
					return;
				}
				ListBoxEx.SetIsMostSelected(itemObject, value);
				return;
			}
		}

		private static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
		{
			if (obj == null)
			{
				return default(T);
			}
			// Content elements are climbed through their logical Parent and every other element
			// through the visual tree. The method returns default when the root is passed without
			// meeting a T, and returns obj itself when it already is a T.
			while (!(obj is T))
			{
				FrameworkContentElement frameworkContentElement = obj as FrameworkContentElement;
				obj = (frameworkContentElement != null) ? frameworkContentElement.Parent : VisualTreeHelper.GetParent(obj);
				if (obj == null)
				{
					return default(T);
				}
			}
			return (T)((object)obj);
		}

		private MethodInfo m_GetBindingExpression;

		private MethodInfo m_GetContainerForItem;

		private MethodInfo m_ResolveContainerForItemBinding;

		private MethodInfo m_GetMainContainer;

		private MethodInfo m_GetIsSelected;

		private MethodInfo m_ClearIsSelectedCache;

		private MethodInfo m_IsItemContainerForItsOwnContainer;

		private MethodInfo m_OverrideIsItemItsOwnContainer;

		/// <summary>
		/// Истинно, пока выделение синхронизируется внутри элемента.
		/// </summary>
		private bool m_SelectionChangedHandled;
	}
}
