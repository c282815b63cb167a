/*
 * Builds one WPF RoutedUICommand per value of the private Command enum on first access and returns
 * that same instance afterwards. Every public property and AllCommands goes through GetCommand.
 * GetCommand fills an empty slot from the engine string table: the command text comes from
 * Command.{name}.Text, falling back to the enum name. The default key gestures come from two more
 * entries, which FormatGestures splits by comma and pairs by position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Calretec.Engine.ViewModels;
using Calretec.Common;

namespace Calretec.Engine.Commands {
	public static class ViewCommands {
		/// <summary>
		/// Cache indexed by the Command value. No code clears a slot, so each command's text and
		/// gestures are read only once, in the string table's culture at that moment.
		/// </summary>
		static RoutedUICommand[] commands = new RoutedUICommand[38];
		private static TypeConverter converter = new KeyGestureConverter();

		private static RoutedUICommand GetCommand(Command command) {
			// Values at or past Last return null, so the Last sentinel never becomes a command and
			// the index below stays in range.
			if(command < 0 || command >= Command.Last)
				return null;

			// The null check and the store share one lock, so concurrent first calls store a
			// single instance per slot.
			lock(commands.SyncRoot) {
				if(commands[(int)command] == null) {
					// RoutedUICommand takes display text first and name second: the display text
					// is the localized description when one exists, while the name is always the
					// enum name.
					RoutedUICommand result = new RoutedUICommand(GetDescription(command) ?? GetText(command), GetText(command), typeof(ViewCommands), GetDefaultGestures(command));
					commands[(int)command] = result;
				}
			}

			return commands[(int)command];
		}
		static string GetText(Command command) {
			return Enum.GetName(typeof(Command), command);
		}
		static string GetDescription(Command command) {
			string result = Calretec.Engine.Properties.StringTable.ResourceManager.GetString(String.Format("Command.{0}.Text", Enum.GetName(typeof(Command), command)), Calretec.Engine.Properties.StringTable.Culture);
			Guard.CheckForNull(command, String.Format("Command.{0}.Text", Enum.GetName(typeof(Command), command)));
			return result;
		}
		/// <summary>
		/// The display text is joined after the gesture with the converter's display-text
		/// separator "," and parsed with the invariant converter; a result that is not a KeyGesture
		/// becomes null and the caller skips it.
		/// </summary>
		static KeyGesture GetGesture(string gesture, string modifiers) {
			if(!String.IsNullOrEmpty(modifiers))
				gesture = gesture + "," + modifiers;
			return converter.ConvertFromInvariantString(gesture) as KeyGesture;
		}
		/// <summary>
		/// Pairs comma-separated gesture and display-text entries by position, e.g. "Ctrl+A,Ctrl+B"
		/// with "Ctrl+A,Ctrl+B" gives two gestures. When the display list runs out first, the
		/// remaining gestures get no display text. An empty or null gesture list adds nothing.
		/// </summary>
		static void FormatGestures(string gestures, string modifiers, InputGestureCollection result) {
			// With no display-text resource, the gesture list doubles as its own display list, so
			// for example Ctrl+A is shown as Ctrl+A.
			if(modifiers == null)
				modifiers = gestures;
			while(!String.IsNullOrEmpty(gestures)) {
				int commaPos = gestures.IndexOf(",", StringComparison.Ordinal);
				string gestureString;
				if(commaPos >= 0) {
					gestureString = gestures.Substring(0, commaPos);
					gestures = gestures.Substring(commaPos + 1);
				} else {
					gestureString = gestures;				
					gestures = String.Empty;
				}
				// One display entry is taken per gesture, in step with the gesture list. Once the
				// list is empty, the entry is an empty string, and GetGesture then adds no display
				// text.
				int modifierPos = modifiers.IndexOf(",", StringComparison.Ordinal);
				string modifierString;
				if(modifierPos >= 0) {
					modifierString = modifiers.Substring(0, modifierPos);
					modifiers = modifiers.Substring(modifierPos + 1);
				} else {
					modifierString = modifiers;
					modifiers = String.Empty;
				}
				KeyGesture gesture = GetGesture(gestureString, modifierString);
				if(gesture != null)
					result.Add(gesture);
			}
		}
		/// <summary>
		/// Reads Command.{name}.Key (the gesture) and Command.{name}Key.DisplayString (its display
		/// text) from the string table for its current culture.
		/// </summary>
		static InputGestureCollection GetDefaultGestures(Command command) {
			InputGestureCollection result = new InputGestureCollection();
			var commandName = Enum.GetName(typeof(Command), command);
			// ResourceManager.GetString returns null for a missing key, which FormatGestures
			// treats as no gestures, leaving the collection empty.
			var gestures = Calretec.Engine.Properties.StringTable.ResourceManager.GetString(String.Format("Command.{0}.Key", commandName), Calretec.Engine.Properties.StringTable.Culture);
			var modifiers = Calretec.Engine.Properties.StringTable.ResourceManager.GetString(String.Format("Command.{0}Key.DisplayString", commandName), Calretec.Engine.Properties.StringTable.Culture);
			FormatGestures(gestures, modifiers, result);
			return result;
		}

		/// <summary>
		/// Each value indexes the cache. Last is a count sentinel, not a command, and fifteen real
		/// commands precede it.
		/// </summary>
		private enum Command : byte {
			ZoomIn,
			ZoomOut,
			ZoomToFit,
			ZoomToFill,
			ActualSize,
			ZoomToFactor,
			DualView,
			CycleViewMode,
			Before,
			After,
			BeforeAfterLeftRight,
			BeforeAfterLeftRightSplit,
			BeforeAfterTopBottom,
			BeforeAfterTopBottomSplit,
			Center,
			Last
		}

		public static RoutedUICommand ZoomIn {
			get { return GetCommand(Command.ZoomIn); }
		}
		public static RoutedUICommand Center {
			get { return GetCommand(Command.Center); }
		}
		public static RoutedUICommand ZoomOut {
			get { return GetCommand(Command.ZoomOut); }
		}
		public static RoutedUICommand ZoomToFit {
			get { return GetCommand(Command.ZoomToFit); }
		}
		public static RoutedUICommand ZoomToFill {
			get { return GetCommand(Command.ZoomToFill); }
		}
		public static RoutedUICommand ActualSize {
			get { return GetCommand(Command.ActualSize); }
		}
		public static RoutedUICommand ZoomToFactor {
			get { return GetCommand(Command.ZoomToFactor); }
		}
		public static RoutedUICommand DualView {
			get { return GetCommand(Command.DualView); }
		}
		public static RoutedUICommand CycleViewMode {
			get { return GetCommand(Command.CycleViewMode); }
		}
		public static RoutedUICommand Before {
			get { return GetCommand(Command.Before); }
		}
		public static RoutedUICommand After {
			get { return GetCommand(Command.After); }
		}
		public static RoutedUICommand BeforeAfterLeftRight {
			get { return GetCommand(Command.BeforeAfterLeftRight); }
		}
		public static RoutedUICommand BeforeAfterLeftRightSplit {
			get { return GetCommand(Command.BeforeAfterLeftRightSplit); }
		}
		public static RoutedUICommand BeforeAfterTopBottom {
			get { return GetCommand(Command.BeforeAfterTopBottom); }
		}
		public static RoutedUICommand BeforeAfterTopBottomSplit {
			get { return GetCommand(Command.BeforeAfterTopBottomSplit); }
		}


		/// <summary>
		/// Builds a fresh array on each read, in enum order, with all fifteen commands, including
		/// ActualSize, DualView and CycleViewMode, which have no property of their own.
		/// </summary>
		public static IEnumerable<RoutedUICommand> AllCommands {
			get {
				RoutedUICommand[] result = new RoutedUICommand[(int)Command.Last];
				for(int i = 0; i < (int)Command.Last; i++)
					result[i] = GetCommand((Command)i);
				return result;
			}
		}
	}
}
