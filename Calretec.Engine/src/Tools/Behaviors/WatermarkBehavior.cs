/*
 * Lets the user draw, select, move, resize, rotate, edit, reorder and delete text boxes over the
 * active view, while keeping a collection of view models in step with the text settings model. On
 * attach it wraps each stored box in a TextBoxInfoViewModel and subscribes to both collections.
 * Two flags stop each collection handler from echoing a change back to the side it came from.
 * Pointer input goes through GetActionAtPoint, which picks an Action from the selected box's
 * handles or from the topmost box that is hit. OnButtonDown then selects a box, starts editing it,
 * or opens a settings-change transaction and pushes a resize, translate or rotate task; OnDrag,
 * OnDragEnd, OnClickEnd and OnResume close those transactions. The style and geometry properties
 * mirror the selected box and write their changes through to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Key = System.Windows.Input.Key;
using System.Windows.Markup;
using System.Windows.Media;
using Calretec.Controls.Commands;
using Calretec.Engine.Models;
using Editor.DesignSurface.Tools;

namespace Calretec.Engine.Tools.Behaviors
{
	/// <summary>
	/// Holds two things: the editable style shown in tool panels, and the pointer state machine.
	/// Setters raise change notices through the base class helpers, and the explicit
	/// IAldeTroBehavior members cast to and from TextBoxInfoViewModel.
	/// </summary>
	public class WatermarkBehavior : ToolBehavior, IAldeTroBehavior
	{
		/// <summary>
		/// Position of the last button press, used to decide whether the next press counts as a
		/// repeat at the same spot.
		/// </summary>
		private Point m_mouseDownPosition;
		/// <summary>
		/// Count of consecutive presses within 3 units of the previous one; OnButtonDown hands it
		/// to TranslateTask.
		/// </summary>
		private int m_mouseDownClickCount;
		internal SnappingEngine m_snappingEngine;
		private TextBoxInfoViewModel m_SelectedItem;
		private TextBoxInfoViewModel m_HoverItem;
		/// <summary>
		/// The box whose text is being edited; the EditingItem setter keeps IsEditing true only on
		/// this box.
		/// </summary>
		private TextBoxInfoViewModel m_EditingItem;
		private ObservableCollection<TextBoxInfoViewModel> m_TextBoxes;
		/// <summary>
		/// Default style and geometry fields. While a box is selected, CopyParameters loads them
		/// from it and each setter writes back to it. With no selection, OnDrag reads the style
		/// fields to build a new box.
		/// </summary>
		private double m_Opacity;
		private Brush m_Background;
		private Brush m_Border;
		private VerticalAlignment m_VerticalAlignment;
		private Thickness m_BorderThickness;
		private Thickness m_Padding;
		private double m_Angle;
		private double m_Width;
		private double m_Height;
		private double m_ScaleX;
		private double m_ScaleY;
		private double m_TranslateX;
		private double m_TranslateY;
		/// <summary>
		/// Set while this class changes TextBoxes or pushes into Settings.TextBoxes, so
		/// SettingsTextBoxesCollectionChanged returns without mirroring the change back.
		/// </summary>
		private bool m_ignoreViewModelCollectionChanges;
		/// <summary>
		/// Set while the settings handler mirrors a change into TextBoxes, so
		/// TextBoxesCollectionChanged does not write that change back into Settings.TextBoxes.
		/// </summary>
		private bool m_IgnoreListChanges;
		/// <summary>
		/// Handle layout in unit coordinates of a box; GetActionAtPoint tests it against the
		/// selected box and gets back the Action tag registered for the hit handle.
		/// </summary>
		private HandleHelper m_HandleHelper;
		private global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action m_Action;
		private Point m_PointerPosition;
		private bool m_IsHoverTextBoxInfo;
		/// <summary>
		/// Box built by the current Create drag. It is null between drags, so OnDrag builds a box
		/// on the first move and resizes it on later ones; OnDragEnd clears it.
		/// </summary>
		internal TextBoxInfoViewModel m_CreatedTextBoxInfoViewModel;
		private bool m_IsInsertText;
		private RelayCommandOld m_BringToFrontCommand;
		private RelayCommandOld m_BringForwardCommand;
		private RelayCommandOld m_SendBackwardCommand;
		private RelayCommandOld m_SendToBackCommand;
		private RelayCommandOld m_EditCommand;
		private RelayCommandOld m_DeleteCommand;
		private RelayCommandOld m_ResetCommand;
		private RelayCommandOld m_NewCommand;
		/// <summary>
		/// Template editor whose content and font size OnAttach loads; OnDrag serializes its text
		/// into each new box through TextBoxInfoViewModel.UpdateXamlText.
		/// </summary>
		private RichTextBox m_RichTextBox = new RichTextBox();

		/// <summary>
		/// Starts the default style from a fresh TextBoxInfo, then registers the handles and
		/// commands.
		/// </summary>
		public WatermarkBehavior(ToolBehaviorContext toolContext) : base(toolContext)
		{
			this.m_snappingEngine = new SnappingEngine();
			TextBoxInfo textBoxInfo = new TextBoxInfo();
			// A null XAML string leaves the brush null instead of parsing it.
			this.Background = ((textBoxInfo.BackgroundXaml == null) ? null : ((Brush)XamlReader.Parse(textBoxInfo.BackgroundXaml)));
			this.Border = ((textBoxInfo.BorderXaml == null) ? null : ((Brush)XamlReader.Parse(textBoxInfo.BorderXaml)));
			this.VerticalAlignment = textBoxInfo.VerticalAlignment;
			this.BorderThickness = textBoxInfo.BorderThickness;
			this.Padding = textBoxInfo.Padding;
			this.Opacity = textBoxInfo.Opacity;
			this.m_HandleHelper = new HandleHelper();
			// Point handles take an anchor in unit coordinates of the box, where (0,0) is the
			// top-left corner and (1,1) the bottom-right, followed by a vector and two sizes. The
			// eight resize handles sit on the corners and the edge midpoints.
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTopLeft, new Point(0.0, 0.0), new Vector(-1.0, -1.0), 4.5, 11.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTopRight, new Point(1.0, 0.0), new Vector(1.0, -1.0), 4.5, 11.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottomLeft, new Point(0.0, 1.0), new Vector(-1.0, 1.0), 4.5, 11.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottomRight, new Point(1.0, 1.0), new Vector(1.0, 1.0), 4.5, 11.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTop, new Point(0.5, 0.0), new Vector(0.0, -1.0), 4.5, 11.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottom, new Point(0.5, 1.0), new Vector(0.0, 1.0), 4.5, 11.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveLeft, new Point(0.0, 0.5), new Vector(0.0, -1.0), 4.5, 11.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveRight, new Point(1.0, 0.5), new Vector(0.0, 1.0), 4.5, 11.0);
			// Rotate, Delete and MoveHandle reuse the anchors of MoveRight, MoveTopRight and
			// MoveBottomRight and differ only in the later arguments.
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Rotate, new Point(1.0, 0.5), new Vector(1.0, 0.0), 30.0, 14.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Delete, new Point(1.0, 0.0), new Vector(1.0, -1.0), 22.0, 14.0);
			this.m_HandleHelper.AddPointHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveHandle, new Point(1.0, 1.0), new Vector(1.0, 1.0), 22.0, 14.0);
			// Line handles run along each of the four edges of the unit box and all map to Move.
			this.m_HandleHelper.AddLineHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Move, new Point(0.0, 0.0), new Point(1.0, 0.0), new Vector(0.0, -1.0), 0.0, 9.0);
			this.m_HandleHelper.AddLineHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Move, new Point(0.0, 0.0), new Point(0.0, 1.0), new Vector(-1.0, 0.0), 0.0, 9.0);
			this.m_HandleHelper.AddLineHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Move, new Point(1.0, 0.0), new Point(1.0, 1.0), new Vector(1.0, 0.0), 0.0, 9.0);
			this.m_HandleHelper.AddLineHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Move, new Point(0.0, 1.0), new Point(1.0, 1.0), new Vector(0.0, 1.0), 0.0, 9.0);
			// The area handle covers the whole unit rectangle and also maps to Move.
			this.m_HandleHelper.AddAreaHandle(global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Move, new Rect(0.0, 0.0, 1.0, 1.0));
			// Each command pairs an Execute method with a CanExecute predicate. BringForward
			// shares the bring-to-front predicate and SendToBack shares the send-backward one,
			// because each pair fails at the same boundary index.
			this.DeleteCommand = new RelayCommandOld(new Action<object>(this.ExecuteDeleteCommand), new Predicate<object>(this.CanExecuteDeleteCommand));
			this.ResetCommand = new RelayCommandOld(new Action<object>(this.ExecuteResetCommand), new Predicate<object>(this.CanExecuteResetCommand));
			this.NewCommand = new RelayCommandOld(new Action<object>(this.ExecuteNewCommand), new Predicate<object>(this.CanExecuteNewCommand));
			this.BringToFrontCommand = new RelayCommandOld(new Action<object>(this.ExecuteBringToFrontCommand), new Predicate<object>(this.CanExecuteBringToFrontCommand));
			this.BringForwardCommand = new RelayCommandOld(new Action<object>(this.ExecuteBringForwardCommand), new Predicate<object>(this.CanExecuteBringToFrontCommand));
			this.SendBackwardCommand = new RelayCommandOld(new Action<object>(this.ExecuteSendBackwardCommand), new Predicate<object>(this.CanExecuteSendBackwardCommand));
			this.SendToBackCommand = new RelayCommandOld(new Action<object>(this.ExecuteSendToBackCommand), new Predicate<object>(this.CanExecuteSendBackwardCommand));
			this.EditCommand = new RelayCommandOld(new Action<object>(this.ExecuteEditCommand), new Predicate<object>(this.CanExecuteEditCommand));
		}

		/// <summary>
		/// Returns a new list of the boxes in collection order: the first item is at the back and
		/// the last is on top.
		/// </summary>
		public IList<IAldeTroElement> GetElements()
		{
			return (from e in this.TextBoxes
			select e).ToList<IAldeTroElement>();
		}

		/// <summary>
		/// Takes the smaller of the absolute width and height that the relative value 0.01 converts
		/// to, then divides by 4/3. For example, 8 across and 6 down gives 6 / 1.3333 = 4.5.
		/// </summary>
		public double FontSizeRelativeToAbsolute
		{
			get
			{
				return Math.Min(this.TextWidthRelativeToAbsolute(0.01), this.TextHeightRelativeToAbsolute(0.01)) / 1.3333333333333333;
			}
		}

		/// <summary>
		/// The reciprocal of the value above; 4.5 gives about 0.2222.
		/// </summary>
		public double FontSizeAbsoluteToRelative
		{
			get
			{
				return 1.0 / this.FontSizeRelativeToAbsolute;
			}
		}

		/// <summary>
		/// Scales the reciprocal by 0.01; 0.2222 gives about 0.002222.
		/// </summary>
		public double FontSizeMultiplier
		{
			get
			{
				return this.FontSizeAbsoluteToRelative * 0.01;
			}
		}

		/// <summary>
		/// Selecting a new box copies its style and geometry into this behavior's fields so panels
		/// show it. Setting the same value does nothing.
		/// </summary>
		public virtual TextBoxInfoViewModel SelectedItem
		{
			get
			{
				return this.m_SelectedItem;
			}
			set
			{
				// SetAndRaisePropertyChanged returns false when the value did not change, which
				// skips the copy and the editing check.
				if (!base.SetAndRaisePropertyChanged<TextBoxInfoViewModel>(ref this.m_SelectedItem, value, "SelectedItem"))
				{
					return;
				}
				if (value != null)
				{
					this.CopyParameters();
				}
				// Selecting anything other than the editing box, including null, ends editing.
				if (value == this.EditingItem)
				{
					return;
				}
				this.EditingItem = null;
			}
		}

		public TextBoxInfoViewModel HoverItem
		{
			get
			{
				return this.m_HoverItem;
			}
			set
			{
				base.SetAndRaisePropertyChanged<TextBoxInfoViewModel>(ref this.m_HoverItem, value, "HoverItem");
			}
		}

		public virtual TextBoxInfoViewModel EditingItem
		{
			get
			{
				return this.m_EditingItem;
			}
			set
			{
				// The previous box is kept so its IsEditing flag can be cleared once the field has
				// changed.
				TextBoxInfoViewModel editingItem = this.m_EditingItem;
				if (!base.SetAndRaisePropertyChanged<TextBoxInfoViewModel>(ref this.m_EditingItem, value, "EditingItem"))
				{
					return;
				}
				if (editingItem != null)
				{
					editingItem.IsEditing = false;
				}
				if (value == null)
				{
					return;
				}
				value.IsEditing = true;
			}
		}

		/// <summary>
		/// Rebuilt on each attach and set to null on detach. OnAttach and OnDetach move the
		/// collection-changed subscriptions; this setter does not.
		/// </summary>
		public ObservableCollection<TextBoxInfoViewModel> TextBoxes
		{
			get
			{
				return this.m_TextBoxes;
			}
			set
			{
				if (this.m_TextBoxes == value)
				{
					return;
				}
				this.m_TextBoxes = value;
				base.RaisePropertyChanged("TextBoxes");
			}
		}

		/// <summary>
		/// Pulls every value from the selected box through the public setters. Each setter then
		/// writes the same value back to the box. While CurrentAction is Create, Width, Height,
		/// TranslateX and TranslateY write to the last box instead.
		/// </summary>
		protected virtual void CopyParameters()
		{
			if (this.m_SelectedItem == null)
			{
				return;
			}
			this.Opacity = this.m_SelectedItem.Opacity;
			this.Background = this.m_SelectedItem.Background;
			this.Border = this.m_SelectedItem.Border;
			this.BorderThickness = this.m_SelectedItem.BorderThickness;
			this.Padding = this.m_SelectedItem.Padding;
			this.VerticalAlignment = this.m_SelectedItem.VerticalAlignment;
			this.Angle = this.m_SelectedItem.Angle;
			this.TranslateX = this.m_SelectedItem.TranslateX;
			this.TranslateY = this.m_SelectedItem.TranslateY;
			this.ScaleX = this.m_SelectedItem.ScaleX;
			this.ScaleY = this.m_SelectedItem.ScaleY;
			this.Width = this.m_SelectedItem.Width;
			this.Height = this.m_SelectedItem.Height;
		}

		/// <summary>
		/// Stored in Settings rather than here. A change also raises notices for TranslateX,
		/// TranslateY, Width, Height and Angle so bindings read them again.
		/// </summary>
		public bool IsRelative
		{
			get
			{
				return this.Settings.IsRelative;
			}
			set
			{
				if (this.Settings.IsRelative == value)
				{
					return;
				}
				this.Settings.IsRelative = value;
				base.RaisePropertyChanged("IsRelative");
				base.RaisePropertyChanged("TranslateX");
				base.RaisePropertyChanged("TranslateY");
				base.RaisePropertyChanged("Width");
				base.RaisePropertyChanged("Height");
				base.RaisePropertyChanged("Angle");
			}
		}

		/// <summary>
		/// Shared pattern for the style setters: an unchanged value stops early, and a change
		/// writes through to the selected box, if any, then raises SelectedItem so bindings on the
		/// box refresh.
		/// </summary>
		public double Opacity
		{
			get
			{
				return this.m_Opacity;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<double>(ref this.m_Opacity, value, "Opacity"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.Opacity = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public Brush Background
		{
			get
			{
				return this.m_Background;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<Brush>(ref this.m_Background, value, "Background"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.Background = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public Brush Border
		{
			get
			{
				return this.m_Border;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<Brush>(ref this.m_Border, value, "Border"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.Border = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public VerticalAlignment VerticalAlignment
		{
			get
			{
				return this.m_VerticalAlignment;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<VerticalAlignment>(ref this.m_VerticalAlignment, value, "VerticalAlignment"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.VerticalAlignment = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public Thickness BorderThickness
		{
			get
			{
				return this.m_BorderThickness;
			}
			set
			{
				// The old value is kept so a notice is raised only for each side that changed;
				// going from 1,1,1,1 to 2,1,1,1 raises only BorderThicknessLeft.
				Thickness borderThickness = this.m_BorderThickness;
				if (!base.SetAndRaisePropertyChanged<Thickness>(ref this.m_BorderThickness, value, "BorderThickness"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.BorderThickness = value;
				}
				if (borderThickness.Left != value.Left)
				{
					base.RaisePropertyChanged("BorderThicknessLeft");
				}
				if (borderThickness.Top != value.Top)
				{
					base.RaisePropertyChanged("BorderThicknessTop");
				}
				if (borderThickness.Right != value.Right)
				{
					base.RaisePropertyChanged("BorderThicknessRight");
				}
				if (borderThickness.Bottom != value.Bottom)
				{
					base.RaisePropertyChanged("BorderThicknessBottom");
				}
			}
		}

		/// <summary>
		/// Each side setter builds a new Thickness from the current other three sides and goes
		/// through BorderThickness, so write-through and per-side notices happen in one place.
		/// </summary>
		public double BorderThicknessLeft
		{
			get
			{
				return this.m_BorderThickness.Left;
			}
			set
			{
				this.BorderThickness = new Thickness(value, this.m_BorderThickness.Top, this.m_BorderThickness.Right, this.m_BorderThickness.Bottom);
			}
		}

		public double BorderThicknessTop
		{
			get
			{
				return this.m_BorderThickness.Top;
			}
			set
			{
				this.BorderThickness = new Thickness(this.m_BorderThickness.Left, value, this.m_BorderThickness.Right, this.m_BorderThickness.Bottom);
			}
		}

		public double BorderThicknessRight
		{
			get
			{
				return this.m_BorderThickness.Right;
			}
			set
			{
				this.BorderThickness = new Thickness(this.m_BorderThickness.Left, this.m_BorderThickness.Top, value, this.m_BorderThickness.Bottom);
			}
		}

		public double BorderThicknessBottom
		{
			get
			{
				return this.m_BorderThickness.Bottom;
			}
			set
			{
				this.BorderThickness = new Thickness(this.m_BorderThickness.Left, this.m_BorderThickness.Top, this.m_BorderThickness.Right, value);
			}
		}

		public Thickness Padding
		{
			get
			{
				return this.m_Padding;
			}
			set
			{
				// The old value is kept so per-side notices are raised only for sides that differ,
				// as with BorderThickness.
				Thickness padding = this.m_Padding;
				if (!base.SetAndRaisePropertyChanged<Thickness>(ref this.m_Padding, value, "Padding"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.Padding = value;
				}
				if (padding.Left != value.Left)
				{
					base.RaisePropertyChanged("PaddingLeft");
				}
				if (padding.Top != value.Top)
				{
					base.RaisePropertyChanged("PaddingTop");
				}
				if (padding.Right != value.Right)
				{
					base.RaisePropertyChanged("PaddingRight");
				}
				if (padding.Bottom != value.Bottom)
				{
					base.RaisePropertyChanged("PaddingBottom");
				}
			}
		}

		/// <summary>
		/// The side setters route through Padding for the same reason as the border side setters.
		/// </summary>
		public double PaddingLeft
		{
			get
			{
				return this.m_Padding.Left;
			}
			set
			{
				this.Padding = new Thickness(value, this.m_Padding.Top, this.m_Padding.Right, this.m_Padding.Bottom);
			}
		}

		public double PaddingTop
		{
			get
			{
				return this.m_Padding.Top;
			}
			set
			{
				this.Padding = new Thickness(this.m_Padding.Left, value, this.m_Padding.Right, this.m_Padding.Bottom);
			}
		}

		public double PaddingRight
		{
			get
			{
				return this.m_Padding.Right;
			}
			set
			{
				this.Padding = new Thickness(this.m_Padding.Left, this.m_Padding.Top, value, this.m_Padding.Bottom);
			}
		}

		public double PaddingBottom
		{
			get
			{
				return this.m_Padding.Bottom;
			}
			set
			{
				this.Padding = new Thickness(this.m_Padding.Left, this.m_Padding.Top, this.m_Padding.Right, value);
			}
		}

		public double Angle
		{
			get
			{
				return this.m_Angle;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<double>(ref this.m_Angle, value, "Angle"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.Angle = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public double Width
		{
			get
			{
				return this.m_Width;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<double>(ref this.m_Width, value, "Width"))
				{
					return;
				}
				// During a Create drag the new box is last in TextBoxes and is not selected, so
				// the value goes to it directly and no SelectedItem notice is raised. Last throws
				// on an empty list, so this branch depends on the created box having been added
				// first.
				if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
				{
					this.TextBoxes.Last<TextBoxInfoViewModel>().Width = value;
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.Width = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public double Height
		{
			get
			{
				return this.m_Height;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<double>(ref this.m_Height, value, "Height"))
				{
					return;
				}
				// Same Create routing as Width.
				if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
				{
					this.TextBoxes.Last<TextBoxInfoViewModel>().Height = value;
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.Height = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public double ScaleX
		{
			get
			{
				return this.m_ScaleX;
			}
			set
			{
				// Scale has no Create branch; it only writes through to the selected box.
				if (!base.SetAndRaisePropertyChanged<double>(ref this.m_ScaleX, value, "ScaleX"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.ScaleX = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public double ScaleY
		{
			get
			{
				return this.m_ScaleY;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<double>(ref this.m_ScaleY, value, "ScaleY"))
				{
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.ScaleY = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public double TranslateX
		{
			get
			{
				return this.m_TranslateX;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<double>(ref this.m_TranslateX, value, "TranslateX"))
				{
					return;
				}
				// Same Create routing as Width, used while a drag moves the new box's origin.
				if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
				{
					this.TextBoxes.Last<TextBoxInfoViewModel>().TranslateX = value;
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.TranslateX = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public double TranslateY
		{
			get
			{
				return this.m_TranslateY;
			}
			set
			{
				if (!base.SetAndRaisePropertyChanged<double>(ref this.m_TranslateY, value, "TranslateY"))
				{
					return;
				}
				if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
				{
					this.TextBoxes.Last<TextBoxInfoViewModel>().TranslateY = value;
					return;
				}
				if (this.m_SelectedItem != null)
				{
					this.m_SelectedItem.TranslateY = value;
				}
				base.RaisePropertyChanged("SelectedItem");
			}
		}

		public RichTextBox RichTextBox
		{
			get
			{
				return this.m_RichTextBox;
			}
			set
			{
				this.m_RichTextBox = value;
			}
		}

		/// <summary>
		/// Commands are built once in the constructor, and private setters keep bindings from
		/// replacing them.
		/// </summary>
		public RelayCommandOld BringToFrontCommand
		{
			get
			{
				return this.m_BringToFrontCommand;
			}
			private set
			{
				this.m_BringToFrontCommand = value;
			}
		}

		public RelayCommandOld BringForwardCommand
		{
			get
			{
				return this.m_BringForwardCommand;
			}
			private set
			{
				this.m_BringForwardCommand = value;
			}
		}

		public RelayCommandOld SendBackwardCommand
		{
			get
			{
				return this.m_SendBackwardCommand;
			}
			private set
			{
				this.m_SendBackwardCommand = value;
			}
		}

		public RelayCommandOld SendToBackCommand
		{
			get
			{
				return this.m_SendToBackCommand;
			}
			private set
			{
				this.m_SendToBackCommand = value;
			}
		}

		public RelayCommandOld EditCommand
		{
			get
			{
				return this.m_EditCommand;
			}
			private set
			{
				this.m_EditCommand = value;
			}
		}

		public RelayCommandOld DeleteCommand
		{
			get
			{
				return this.m_DeleteCommand;
			}
			private set
			{
				this.m_DeleteCommand = value;
			}
		}

		public RelayCommandOld ResetCommand
		{
			get
			{
				return this.m_ResetCommand;
			}
			private set
			{
				this.m_ResetCommand = value;
			}
		}

		public RelayCommandOld NewCommand
		{
			get
			{
				return this.m_NewCommand;
			}
			private set
			{
				this.m_NewCommand = value;
			}
		}

		/// <summary>
		/// Moves the selected box to the last index, which is the top for hit testing because hit
		/// testing walks TextBoxes in reverse. The Move is then mirrored into Settings.TextBoxes by
		/// TextBoxesCollectionChanged.
		/// </summary>
		private void ExecuteBringToFrontCommand(object parameter)
		{
			this.TextBoxes.Move(this.TextBoxes.IndexOf(this.SelectedItem), this.TextBoxes.Count - 1);
		}

		private void ExecuteBringForwardCommand(object parameter)
		{
			// One step toward the top: for example, index 2 of 5 moves to 3. The predicate ensures
			// the index is below Count - 1.
			int index = this.TextBoxes.IndexOf(this.SelectedItem);
			this.TextBoxes.Move(index, index + 1);
		}

		private void ExecuteSendBackwardCommand(object parameter)
		{
			// One step toward the back: index 2 moves to 1. The predicate ensures the index is
			// above 0.
			int index = this.TextBoxes.IndexOf(this.SelectedItem);
			this.TextBoxes.Move(index, index - 1);
		}

		private void ExecuteSendToBackCommand(object parameter)
		{
			this.TextBoxes.Move(this.TextBoxes.IndexOf(this.SelectedItem), 0);
		}

		private bool CanExecuteBringToFrontCommand(object parameter)
		{
			// False with no selection or when the selected box is already last.
			return this.SelectedItem != null && this.TextBoxes.IndexOf(this.SelectedItem) < this.TextBoxes.Count - 1;
		}

		private bool CanExecuteSendBackwardCommand(object parameter)
		{
			return this.SelectedItem != null && 0 < this.TextBoxes.IndexOf(this.SelectedItem);
		}

		private void ExecuteEditCommand(object parameter)
		{
			// Only EditingItem changes here; the selection stays as it is.
			this.EditingItem = this.SelectedItem;
		}

		private bool CanExecuteEditCommand(object parameter)
		{
			return this.EditingItem != this.SelectedItem && this.SelectedItem != null;
		}

		private void ExecuteResetCommand(object parameter)
		{
			// Reset is delegated entirely to the settings object's own command.
			this.Settings.ResetCommand.Execute(parameter);
		}

		private bool CanExecuteResetCommand(object parameter)
		{
			return this.Settings.ResetCommand.CanExecute(parameter);
		}

		private void ExecuteDeleteCommand(object parameter)
		{
			// Removing the box from TextBoxes runs TextBoxesCollectionChanged. That handler
			// disposes the view model, drops its model from Settings.TextBoxes and clears the
			// selection. The flag keeps the settings handler from treating that removal as an
			// outside change.
			this.m_ignoreViewModelCollectionChanges = true;
			this.TextBoxes.Remove(this.SelectedItem);
			this.m_ignoreViewModelCollectionChanges = false;
			this.SelectedItem = null;
		}

		private void ExecuteNewCommand(object parameter)
		{
			// Clearing the selection leaves the default style fields unchanged, so the next drawn
			// box starts from the last shown values.
			this.SelectedItem = null;
		}

		private bool CanExecuteNewCommand(object parameter)
		{
			return this.SelectedItem != null;
		}

		private bool CanExecuteDeleteCommand(object parameter)
		{
			// False with no selection or while the selected box is being edited.
			return this.SelectedItem != null && this.SelectedItem != this.EditingItem;
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			// Order matters. TextBoxes is filled from Settings before the collection handlers are
			// attached, so the initial adds are not pushed back into Settings as duplicates.
			this.ActiveViewModel.SizeChanged += ViewModelSizeChanged;
			this.Settings.IsEditing = true;
			this.SelectedItem = null;
			this.HoverItem = null;
			this.TextBoxes = new ObservableCollection<TextBoxInfoViewModel>();
			foreach (TextBoxInfo model in this.Settings.TextBoxes)
			{
				this.TextBoxes.Add(new TextBoxInfoViewModel(this, model));
			}
			this.TextBoxes.CollectionChanged += TextBoxesCollectionChanged;
			this.Settings.TextBoxes.CollectionChanged += SettingsTextBoxesCollectionChanged;
			// While this tool is attached, the watermark adorner is shown instead of the
			// formatted-text adorner.
			this.ActiveView.IsWatermarkAdornerVisible = true;
			this.ActiveView.IsFormattedTextAdornerVisible = false;
			if (this.TextBoxes.Count == 0)
			{
				// With nothing stored yet, IsInsertText starts true; OnDrag clears it once a box
				// is created.
				this.IsInsertText = true;
			}
			RichTextBox rtb = this.RichTextBox;
			rtb.Foreground = Brushes.White;
			// The default text is scaled by the absolute size of relative 0.01 along Y divided by
			// 4/3, and the editor's font size is ten times that value.
			string text = TextBoxInfo.AdjustFontSize(TextInfo.s_defaultXamlText, this.RadiusYRelativeToAbsolute(0.01) / 1.3333333333333333);
			rtb.FontSize = 10.0 * this.RadiusYRelativeToAbsolute(0.01) / 1.3333333333333333;
			if (rtb.Document != null && !string.IsNullOrEmpty(text))
			{
				using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
				{
					// The text is loaded as RTF when it starts with '{' and as XAML otherwise; an
					// empty string skips loading.
					new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).Load(memoryStream, (text[0] == '{') ? DataFormats.Rtf : DataFormats.Xaml);
				}
			}
			rtb.SelectAll();
		}

		/// <summary>
		/// On a view resize, each box is invalidated and the fields are recopied from the selected
		/// box, so shown geometry follows the new size. CopyParameters does nothing with no
		/// selection, and the text properties are re-announced either way.
		/// </summary>
		private void ViewModelSizeChanged(object sender, EventArgs e)
		{
			foreach (TextBoxInfoViewModel textBoxInfoViewModel in this.TextBoxes)
			{
				textBoxInfoViewModel.Invalidate();
			}
			this.CopyParameters();
			base.RaisePropertyChanged(new string[]
			{
				"TextBoxXaml",
				"TextBoxText"
			});
		}

		/// <summary>
		/// Mirrors changes made to Settings.TextBoxes from outside this class into the view models.
		/// It returns at once when this class caused the change; otherwise it sets
		/// m_IgnoreListChanges so the list handler does not push the mirrored change back.
		/// </summary>
		private void SettingsTextBoxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (this.m_ignoreViewModelCollectionChanges)
			{
				return;
			}
			this.m_IgnoreListChanges = true;
			switch (e.Action)
			{
			case NotifyCollectionChangedAction.Add:
			{
				// New boxes are inserted at the same indices as in Settings and each is selected
				// in turn, so the last one added ends up selected.
				int index = e.NewStartingIndex;
				foreach (object obj in e.NewItems)
				{
					TextBoxInfoViewModel textBoxInfoViewModel = new TextBoxInfoViewModel(this, (TextBoxInfo)obj);
					this.TextBoxes.Insert(index++, textBoxInfoViewModel);
					this.SelectedItem = textBoxInfoViewModel;
				}
				break;
			}
			case NotifyCollectionChangedAction.Remove:
				foreach (object oldItem in e.OldItems)
				{
					TextBoxInfo oldTextBoxInfo = (TextBoxInfo)oldItem;
					// Matches each removed model by reference; First throws if no view model wraps
					// it. The matching box is removed and disposed.
					TextBoxInfoViewModel removedTextBox = this.TextBoxes.First((TextBoxInfoViewModel m) => m.Model == oldTextBoxInfo);
					this.TextBoxes.Remove(removedTextBox);
					removedTextBox.Dispose(true);
					if (this.SelectedItem == removedTextBox)
					{
						this.SelectedItem = this.TextBoxes.LastOrDefault<TextBoxInfoViewModel>();
					}
				}
				break;
			case NotifyCollectionChangedAction.Move:
				// Reordering keeps the same indices on both sides, so the two lists stay in the
				// same z-order.
				this.TextBoxes.Move(e.OldStartingIndex, e.NewStartingIndex);
				break;
			case NotifyCollectionChangedAction.Reset:
				// Boxes are disposed and removed from the end until the list is empty, then the
				// selection is cleared.
				while (this.TextBoxes.Count > 0)
				{
					this.TextBoxes[this.TextBoxes.Count - 1].Dispose(true);
					this.TextBoxes.RemoveAt(this.TextBoxes.Count - 1);
				}
				this.SelectedItem = null;
				break;
			default:
				break;
			}
			this.m_IgnoreListChanges = false;
		}

		/// <summary>
		/// TextBoxesCollectionChanged raises this notice on every change to TextBoxes.
		/// </summary>
		public int TextBoxCount
		{
			get
			{
				return this.TextBoxes.Count;
			}
		}

		/// <summary>
		/// Runs for every change to TextBoxes, including ones mirrored from Settings. It first
		/// refreshes TextBoxCount and drops the selection if the selected box left the list; a Move
		/// keeps the selection. Only then does it check m_IgnoreListChanges before writing the
		/// change into Settings.TextBoxes, with m_ignoreViewModelCollectionChanges set so the
		/// settings handler skips it.
		/// </summary>
		private void TextBoxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.RaisePropertyChanged("TextBoxCount");
			if (e.OldItems != null && e.OldItems.Contains(this.SelectedItem) && e.Action != NotifyCollectionChangedAction.Move)
			{
				this.SelectedItem = null;
			}
			if (this.m_IgnoreListChanges)
			{
				return;
			}
			this.m_ignoreViewModelCollectionChanges = true;
			switch (e.Action)
			{
			case NotifyCollectionChangedAction.Add:
			{
				// Models go into Settings at the same indices the view models took in TextBoxes.
				int newStartingIndex = e.NewStartingIndex;
				foreach (object obj in e.NewItems)
				{
					TextBoxInfoViewModel textBoxInfoViewModel = (TextBoxInfoViewModel)obj;
					this.Settings.TextBoxes.Insert(newStartingIndex++, textBoxInfoViewModel.Model);
					// For a box added by a Create drag, m_SelectedItem points at it only while
					// CopyParameters loads the fields, then goes back to null. The box stays
					// unselected and not editing while the drag continues, and later geometry
					// reaches it through the Create branch of the setters.
					if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
					{
						this.SelectedItem = null;
						this.EditingItem = null;
						this.m_SelectedItem = textBoxInfoViewModel;
						this.CopyParameters();
						this.m_SelectedItem = null;
					}
					else
					{
						this.SelectedItem = textBoxInfoViewModel;
					}
				}
				break;
			}
			case NotifyCollectionChangedAction.Remove:
				// Each removed view model is disposed and its model removed from Settings.
				foreach (object oldItem in e.OldItems)
				{
					TextBoxInfoViewModel removedTextBox = (TextBoxInfoViewModel)oldItem;
					removedTextBox.Dispose(true);
					this.Settings.TextBoxes.Remove(removedTextBox.Model);
					if (this.SelectedItem == removedTextBox)
					{
						this.SelectedItem = this.TextBoxes.LastOrDefault<TextBoxInfoViewModel>();
					}
				}
				break;
			case NotifyCollectionChangedAction.Move:
				// Applies the same index move to Settings so both lists keep one order.
				this.Settings.TextBoxes.Move(e.OldStartingIndex, e.NewStartingIndex);
				break;
			case NotifyCollectionChangedAction.Reset:
				// Settings is emptied and the selection cleared to match the reset list.
				foreach (TextBoxInfoViewModel textBox in this.TextBoxes)
				{
					textBox.Dispose(true);
				}
				this.Settings.TextBoxes.Clear();
				this.SelectedItem = null;
				break;
			default:
				break;
			}
			this.m_ignoreViewModelCollectionChanges = false;
		}

		/// <summary>
		/// Undoes OnAttach. The collection handlers are detached before the view models are
		/// disposed and cleared, so the Clear is not mirrored into Settings and the stored boxes
		/// remain.
		/// </summary>
		protected override void OnDetach()
		{
			this.ActiveViewModel.SizeChanged -= ViewModelSizeChanged;
			this.Settings.IsEditing = false;
			this.ActiveView.IsWatermarkAdornerVisible = false;
			this.SelectedItem = null;
			this.TextBoxes.CollectionChanged -= TextBoxesCollectionChanged;
			this.Settings.TextBoxes.CollectionChanged -= SettingsTextBoxesCollectionChanged;
			foreach (TextBoxInfoViewModel textBoxInfoViewModel in this.TextBoxes)
			{
				textBoxInfoViewModel.Dispose(true);
			}
			this.TextBoxes.Clear();
			this.TextBoxes = null;
			this.ActiveView.IsFormattedTextAdornerVisible = true;
			base.OnDetach();
		}

		protected override void OnResume()
		{
			base.OnResume();
			// A transaction still open when this behavior resumes, such as one begun in
			// OnButtonDown before pushing a task, is ended here with the same arguments a
			// successful create uses.
			if (this.ActiveViewModel.IsInSettingsChanges)
			{
				this.ActiveViewModel.EndSettingsChanges(true, false);
			}
			this.CurrentAction = global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.None;
		}

		/// <summary>
		/// Read through the active view model on each access, so it follows whichever view model is
		/// active.
		/// </summary>
		public TextSettings Settings
		{
			get
			{
				return this.ActiveViewModel.Settings.Text;
			}
		}

		public global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action CurrentAction
		{
			get
			{
				return this.m_Action;
			}
			set
			{
				if (this.m_Action == value)
				{
					return;
				}
				this.m_Action = value;
				base.RaisePropertyChanged("CurrentAction");
			}
		}

		public Point PointerPosition
		{
			get
			{
				return this.m_PointerPosition;
			}
			set
			{
				if (!(this.m_PointerPosition != value))
				{
					return;
				}
				this.m_PointerPosition = value;
				base.RaisePropertyChanged("PointerPosition");
			}
		}

		/// <summary>
		/// Walks the boxes from top to bottom, skips ignored ones and returns the first with a
		/// positive HitTest. With selectedOnly set, it returns null whenever nothing is selected.
		/// </summary>
		public IAldeTroElement GetSelectableElementAtPoint(Point pointerPosition, bool selectedOnly, IList<IAldeTroElement> ignoredElements = null)
		{
			if (selectedOnly)
			{
				foreach (TextBoxInfoViewModel textBoxInfo in this.TextBoxes.Reverse<TextBoxInfoViewModel>())
				{
					if (ignoredElements == null || !ignoredElements.Contains(textBoxInfo))
					{
						if (this.SelectedItem != null && textBoxInfo.HitTest(pointerPosition) > 0)
						{
							return textBoxInfo;
						}
					}
				}
			}
			else
			{
				foreach (TextBoxInfoViewModel textBoxInfoViewModel in this.TextBoxes.Reverse<TextBoxInfoViewModel>())
				{
					if (ignoredElements == null || !ignoredElements.Contains(textBoxInfoViewModel))
					{
						if (textBoxInfoViewModel.HitTest(pointerPosition) > 0)
						{
							return textBoxInfoViewModel;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns every box hit at the point, topmost first, or an empty list.
		/// </summary>
		public List<IAldeTroElement> GetElementsAtPoint(Point pointerPosition)
		{
			List<IAldeTroElement> elements = new List<IAldeTroElement>();
			foreach (TextBoxInfoViewModel e in this.TextBoxes.Reverse<TextBoxInfoViewModel>())
			{
				if (e.HitTest(pointerPosition) > 0)
				{
					elements.Add(e);
				}
			}
			return elements;
		}

		/// <summary>
		/// The selected box is tried first: a HitTest above 1 means Edit; otherwise its handles are
		/// tested against its bounds, render transform and the artboard zoom. The other boxes are
		/// then tried from top to bottom, where a hit above 1 gives Edit and a hit of 1 gives
		/// Select.
		/// </summary>
		private global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action GetActionAtPoint(Point pointerPosition, int clickCount, out TextBoxInfoViewModel underlyingTextBox)
		{
			if (this.SelectedItem != null)
			{
				if (this.SelectedItem.HitTest(pointerPosition) > 1)
				{
					underlyingTextBox = this.SelectedItem;
					return global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Edit;
				}
				object obj = this.m_HandleHelper.HitTest(pointerPosition, this.SelectedItem.Bounds, this.SelectedItem.GetEffectiveRenderTransform(), this.ActiveView.Artboard.ZoomFactor);
				// The handle helper returns an untyped tag. Only an Action value is accepted;
				// anything else goes on to the other boxes.
				if (obj != null && obj is global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action)
				{
					underlyingTextBox = this.SelectedItem;
					return (global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action)obj;
				}
			}
			foreach (TextBoxInfoViewModel textBoxInfoViewModel in this.TextBoxes.Reverse<TextBoxInfoViewModel>())
			{
				if (textBoxInfoViewModel != this.SelectedItem)
				{
					int hitResult = textBoxInfoViewModel.HitTest(pointerPosition);
					if (hitResult > 0)
					{
						underlyingTextBox = textBoxInfoViewModel;
						return (hitResult > 1) ? global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Edit : global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Select;
					}
				}
			}
			underlyingTextBox = null;
			// A miss everywhere gives Create for a single click and None otherwise; a double click
			// on empty space gives None, which clears the selection.
			return (clickCount == 1) ? global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create : global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.None;
		}

		protected override bool OnButtonDown(Point pointerPosition, int clickCount)
		{
			// A press within 3 units of the previous one (squared distance under 9) adds to the
			// repeat count, and a farther press resets it to 0. For example, a press 2 units from
			// the last one raises the count from 0 to 1.
			if ((this.m_mouseDownPosition - pointerPosition).LengthSquared < 9.0)
			{
				this.m_mouseDownClickCount++;
			}
			else
			{
				this.m_mouseDownClickCount = 0;
			}
			this.m_mouseDownPosition = pointerPosition;
			this.PointerPosition = pointerPosition;
			TextBoxInfoViewModel textBoxInfoViewModel;
			this.CurrentAction = this.GetActionAtPoint(pointerPosition, clickCount, out textBoxInfoViewModel);
			// The selection and editing are cleared here; the box itself is built on the first
			// drag move.
			if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
			{
				this.SelectedItem = null;
				this.EditingItem = null;
				return true;
			}
			if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Edit)
			{
				// Selects and edits the hit box, then places the caret at the pointer. The point
				// is mapped back through the inverse of the box's render transform into the
				// editor's own coordinates, and Matrix.Invert throws if that transform is
				// singular, for example at a scale of 0.
				this.SelectedItem = (this.EditingItem = textBoxInfoViewModel);
				Matrix effectiveRenderTransform = textBoxInfoViewModel.GetEffectiveRenderTransform();
				effectiveRenderTransform.Invert();
				TextPointer positionFromPoint = textBoxInfoViewModel.RichTextBox.GetPositionFromPoint(effectiveRenderTransform.Transform(pointerPosition), true);
				this.EditingItem.RichTextBox.Selection.Select(positionFromPoint, positionFromPoint);
				return true;
			}
			if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Select)
			{
				// Select becomes Move, so pressing on another box both selects it and starts
				// dragging it.
				this.SelectedItem = textBoxInfoViewModel;
				this.CurrentAction = global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Move;
			}
			else if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.None)
			{
				this.SelectedItem = null;
				return true;
			}
			this.IsHoverTextBoxInfo = (this.SelectedItem != null);
			// This range check relies on enum order: MoveTopLeft through MoveBottomRight, values 1
			// to 8, are the eight resize actions.
			if (this.CurrentAction >= global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTopLeft && this.CurrentAction <= global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottomRight)
			{
				this.EditingItem = null;
				TransformTask behavior = new ResizeTask(this, this.SelectedItem, this.m_snappingEngine);
				switch (this.CurrentAction)
				{
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTopLeft:
					behavior.EdgeFlags = EdgeFlags.TopLeft;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTop:
					behavior.EdgeFlags = EdgeFlags.Top;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveLeft:
					behavior.EdgeFlags = EdgeFlags.Left;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveRight:
					behavior.EdgeFlags = EdgeFlags.Right;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottom:
					behavior.EdgeFlags = EdgeFlags.Bottom;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTopRight:
					behavior.EdgeFlags = EdgeFlags.TopRight;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottomLeft:
					behavior.EdgeFlags = EdgeFlags.BottomLeft;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottomRight:
					behavior.EdgeFlags = EdgeFlags.BottomRight;
					break;
				}
				// Each transform task runs inside a settings-change transaction begun here before
				// the task is pushed; OnResume and OnDragEnd end any transaction still open.
				this.ActiveViewModel.BeginSettingsChanges("Change Resize Selected Watermark");
				base.PushBehavior(behavior);
			}
			else if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Move || this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveHandle)
			{
				this.EditingItem = null;
				TranslateTask translateTask = new TranslateTask(this, this.SelectedItem, this.m_snappingEngine);
				// The repeat count from above is handed to the translate task.
				translateTask._nCyclesDown = this.m_mouseDownClickCount;
				this.ActiveViewModel.BeginSettingsChanges("Move Selected Watermark");
				base.PushBehavior(translateTask);
			}
			else if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Rotate)
			{
				this.EditingItem = null;
				RotateTask rotateTask = new RotateTask(this, this.SelectedItem, this.m_snappingEngine);
				this.ActiveViewModel.BeginSettingsChanges("Change Rotating Selected Watermark");
				base.PushBehavior(rotateTask);
			}
			return true;
		}

		protected override bool OnKey(Key key, bool isDown)
		{
			// Escape ends editing on key down. Both Escape and Delete are reported as handled on
			// down and on up.
			if (key == Key.Escape)
			{
				if (isDown && this.EditingItem != null)
				{
					this.EditingItem = null;
				}
				return true;
			}
			if (key == Key.Delete)
			{
				// Delete removes the selection only when the delete command allows it, so it does
				// nothing while the box is being edited.
				if (isDown && this.CanExecuteDeleteCommand(null))
				{
					this.ExecuteDeleteCommand(null);
				}
				return true;
			}
			return base.OnKey(key, isDown);
		}

		private void Nudge(Key key)
		{
			// step = max(1, base / zoom), where base is 10 with Shift held and 1 without. For
			// example, Shift at zoom 2 gives 5, while no Shift at zoom 2 gives max(1, 0.5) = 1.
			double step = Math.Max(1.0, (base.IsShiftDown ? 10.0 : 1.0) / this.ActiveView.ZoomFactor);
			Vector vector = default(Vector);
			switch (key)
			{
			case Key.Left:
				vector = new Vector(-step, 0.0);
				break;
			case Key.Up:
				vector = new Vector(0.0, -step);
				break;
			case Key.Right:
				vector = new Vector(step, 0.0);
				break;
			case Key.Down:
				vector = new Vector(0.0, step);
				break;
			default:
				// Any key other than the four arrows throws, whether or not a box is selected.
				throw new ArgumentOutOfRangeException("This method is filtering out the desired key.");
			}
			if (this.SelectedItem == null)
			{
				return;
			}
			// Each nudge is its own transaction, ended with true for both arguments.
			this.ActiveViewModel.BeginSettingsChanges("Apply Nudge Selected Watermark");
			this.SelectedItem.TranslateX += vector.X;
			this.SelectedItem.TranslateY += vector.Y;
			this.ActiveViewModel.EndSettingsChanges(true, true);
		}

		public bool IsHoverTextBoxInfo
		{
			get
			{
				return this.m_IsHoverTextBoxInfo;
			}
			set
			{
				if (this.m_IsHoverTextBoxInfo == value)
				{
					return;
				}
				this.m_IsHoverTextBoxInfo = value;
				base.RaisePropertyChanged("IsHoverTextBoxInfo");
			}
		}

		protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
		{
			this.PointerPosition = dragCurrentPosition;
			this.RadiusXRelativeToAbsolute(0.9);
			this.RadiusYRelativeToAbsolute(0.9);
			this.RadiusXRelativeToAbsolute(0.1);
			this.RadiusYRelativeToAbsolute(0.1);
			if (this.CurrentAction != global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
			{
				// Drags other than Create go to the base implementation.
				return base.OnDrag(dragStartPosition, dragCurrentPosition);
			}
			this.PointToNormalizedPoint(dragStartPosition);
			// The first move of a Create drag builds a box from the drag rectangle and the current
			// default style and text. The rectangle is normalized so any drag direction works:
			// from (50,40) to (20,100) gives TranslateX 20, TranslateY 40, Width 30 and Height 60.
			if (this.m_CreatedTextBoxInfoViewModel == null)
			{
				TextBoxInfo textBoxInfo = new TextBoxInfo
				{
					TranslateX = Math.Min(dragStartPosition.X, dragCurrentPosition.X),
					TranslateY = Math.Min(dragStartPosition.Y, dragCurrentPosition.Y),
					Width = Math.Abs(dragStartPosition.X - dragCurrentPosition.X),
					Height = Math.Abs(dragStartPosition.Y - dragCurrentPosition.Y),
					VerticalAlignment = this.VerticalAlignment,
					BorderThickness = this.BorderThickness,
					Padding = this.Padding,
					Opacity = this.Opacity,
					BorderXaml = ((this.Border == null) ? null : XamlWriter.Save(this.Border)),
					BackgroundXaml = ((this.Background == null) ? null : XamlWriter.Save(this.Background)),
					XamlText = TextBoxInfoViewModel.UpdateXamlText(this.RichTextBox, this)
				};
				this.m_CreatedTextBoxInfoViewModel = new TextBoxInfoViewModel(this, textBoxInfo);
				// The transaction opens before the Add, so the model's insertion into Settings,
				// done by TextBoxesCollectionChanged, falls inside it.
				this.m_ignoreViewModelCollectionChanges = true;
				this.ActiveViewModel.BeginSettingsChanges("Apply New Watermark");
				this.TextBoxes.Add(this.m_CreatedTextBoxInfoViewModel);
				this.m_ignoreViewModelCollectionChanges = false;
				this.IsInsertText = false;
			}
			else
			{
				// Later moves set the behavior's fields, whose setters already route to the last
				// box during Create, and then set the same values on that box directly.
				this.TranslateX = Math.Min(dragStartPosition.X, dragCurrentPosition.X);
				this.TranslateY = Math.Min(dragStartPosition.Y, dragCurrentPosition.Y);
				this.Width = Math.Abs(dragStartPosition.X - dragCurrentPosition.X);
				this.Height = Math.Abs(dragStartPosition.Y - dragCurrentPosition.Y);
				TextBoxInfoViewModel textBoxInfoViewModel = this.TextBoxes.Last<TextBoxInfoViewModel>();
				textBoxInfoViewModel.TranslateX = Math.Min(dragStartPosition.X, dragCurrentPosition.X);
				textBoxInfoViewModel.TranslateY = Math.Min(dragStartPosition.Y, dragCurrentPosition.Y);
				textBoxInfoViewModel.Width = Math.Abs(dragStartPosition.X - dragCurrentPosition.X);
				textBoxInfoViewModel.Height = Math.Abs(dragStartPosition.Y - dragCurrentPosition.Y);
			}
			return true;
		}

		protected override bool OnClickEnd(Point pointerPosition, int clickCount)
		{
			this.PointerPosition = pointerPosition;
			// A click on the delete handle deletes the selected box.
			if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Delete)
			{
				this.ExecuteDeleteCommand(null);
			}
			else if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
			{
				// A single click that left a create transaction open ends it with false, as a
				// zero-sized drag does.
				if (clickCount == 1 && this.ActiveViewModel.IsInSettingsChanges)
				{
					this.ActiveViewModel.EndSettingsChanges(false, false);
				}
			}
			this.CurrentAction = global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.None;
			return base.OnClickEnd(pointerPosition, clickCount);
		}

		protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			this.PointerPosition = dragEndPosition;
			// Deletes only if the drag ends back on the delete handle, so sliding off the handle
			// cancels the delete.
			if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Delete)
			{
				TextBoxInfoViewModel textBoxInfoViewModel;
				if (this.GetActionAtPoint(dragEndPosition, 1, out textBoxInfoViewModel) == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Delete)
				{
					this.ExecuteDeleteCommand(null);
				}
			}
			else if (this.CurrentAction == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create)
			{
				TextBoxInfoViewModel createdTextBox = this.TextBoxes.Last<TextBoxInfoViewModel>();
				// A box with positive width and height is raised to at least 10 by 10, selected,
				// put into editing and committed; a 4 by 30 drag becomes 10 by 30. A purely
				// horizontal or vertical drag leaves a zero side, and that transaction is ended
				// with false.
				if (createdTextBox.Width > 0.0 && createdTextBox.Height > 0.0)
				{
					createdTextBox.Width = Math.Max(createdTextBox.Width, 10.0);
					createdTextBox.Height = Math.Max(createdTextBox.Height, 10.0);
					this.EditingItem = (this.SelectedItem = createdTextBox);
					this.ActiveViewModel.EndSettingsChanges(true, false);
				}
				else
				{
					this.ActiveViewModel.EndSettingsChanges(false, false);
				}
				this.m_CreatedTextBoxInfoViewModel = null;
			}
			else if (this.ActiveViewModel.IsInSettingsChanges)
			{
				// Any other transaction still open, for example from a transform task, is ended
				// here.
				this.ActiveViewModel.EndSettingsChanges(true, false);
			}
			this.CurrentAction = global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.None;
			return base.OnDragEnd(dragStartPosition, dragEndPosition);
		}

		/// <summary>
		/// Sets HoverItem to the box under the pointer and picks a cursor for the action found
		/// there.
		/// </summary>
		protected override bool OnHover(Point pointerPosition)
		{
			this.PointerPosition = pointerPosition;
			TextBoxInfoViewModel textBoxInfoViewModel;
			global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action actionAtPoint = this.GetActionAtPoint(pointerPosition, 1, out textBoxInfoViewModel);
			this.HoverItem = textBoxInfoViewModel;
			if (textBoxInfoViewModel != null)
			{
				Matrix identity = Matrix.Identity;
				// Resize cursors use the handle's direction rotated by the box angle: at 90
				// degrees, MoveRight's (1,0) becomes (0,1).
				identity.Rotate(textBoxInfoViewModel.Angle);
				switch (actionAtPoint)
				{
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTopLeft:
					this.Cursor = OtherCursors.GetSize(identity.Transform(new Vector(-1.0, -1.0)));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTop:
					this.Cursor = OtherCursors.GetSize(identity.Transform(new Vector(0.0, -1.0)));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveLeft:
					this.Cursor = OtherCursors.GetSize(identity.Transform(new Vector(-1.0, 0.0)));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveRight:
					this.Cursor = OtherCursors.GetSize(identity.Transform(new Vector(1.0, 0.0)));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottom:
					this.Cursor = OtherCursors.GetSize(identity.Transform(new Vector(0.0, 1.0)));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveTopRight:
					this.Cursor = OtherCursors.GetSize(identity.Transform(new Vector(1.0, -1.0)));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottomLeft:
					this.Cursor = OtherCursors.GetSize(identity.Transform(new Vector(-1.0, 1.0)));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveBottomRight:
					this.Cursor = OtherCursors.GetSize(identity.Transform(new Vector(1.0, 1.0)));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Move:
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.MoveHandle:
					this.Cursor = (base.IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab);
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Rotate:
					// The rotate cursor comes from the pointer's offset from the box translation,
					// with grab or grabbing as the fallback when GetRotation gives null.
					this.Cursor = (OtherCursors.GetRotation(pointerPosition - new Point(textBoxInfoViewModel.TranslateX, textBoxInfoViewModel.TranslateY)) ?? (base.IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab));
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Delete:
					this.Cursor = Cursors.Hand;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Select:
					this.Cursor = Cursors.Hand;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Edit:
					this.Cursor = Cursors.IBeam;
					break;
				case global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create:
					this.Cursor = OtherCursors.CreateText;
					break;
				}
			}
			else
			{
				// With no box under the pointer the action is Create, since a click count of 1 is
				// passed, so the create cursor shows.
				this.Cursor = ((actionAtPoint == global::Calretec.Engine.Tools.Behaviors.WatermarkBehavior.Action.Create) ? OtherCursors.CreateText : null);
			}
			this.IsHoverTextBoxInfo = (textBoxInfoViewModel != null);
			return true;
		}

		protected override bool OnHoverExit()
		{
			this.HoverItem = null;
			this.Cursor = null;
			this.IsHoverTextBoxInfo = false;
			return true;
		}

		public bool IsInsertText
		{
			get
			{
				return this.m_IsInsertText;
			}
			set
			{
				// OnAttach sets this true when no boxes exist, and OnDrag sets it false once the
				// first box is created.
				base.SetAndRaisePropertyChanged<bool>(ref this.m_IsInsertText, value, "IsInsertText");
			}
		}

		IAldeTroElement IAldeTroBehavior.SelectedItem
		{
			get
			{
				return this.SelectedItem;
			}
			set
			{
				// The cast throws for an element of another type; null passes through and clears
				// the selection.
				this.SelectedItem = (TextBoxInfoViewModel)value;
			}
		}

		IAldeTroElement IAldeTroBehavior.EditingItem
		{
			get
			{
				return this.EditingItem;
			}
			set
			{
				this.EditingItem = (TextBoxInfoViewModel)value;
			}
		}

		ToolBehaviorContext IAldeTroBehavior.ToolBehaviorContext
		{
			get
			{
				return this.ToolBehaviorContext;
			}
		}

		/// <summary>
		/// Order is significant: OnButtonDown treats the values from MoveTopLeft to MoveBottomRight
		/// as the resize group, so any new resize action must stay inside that range.
		/// </summary>
		public enum Action
		{
			None,
			MoveTopLeft,
			MoveTop,
			MoveLeft,
			MoveRight,
			MoveBottom,
			MoveTopRight,
			MoveBottomLeft,
			MoveBottomRight,
			Move,
			MoveHandle,
			Rotate,
			Delete,
			Select,
			Edit,
			Create
		}
	}
}
