/*
 * Creates and caches the WPF RoutedUICommand objects for image edits such as reset, rotate and
 * flip, one per name. Each static property passes its own name to CreateUICommand. On the first
 * call for a name, CreateUICommand reads the display text and default key gestures from the
 * StringTable resources and stores the command in a static dictionary, so later calls return that
 * same instance. Gesture text is split on ';', and each piece is paired with its display text
 * before a shared KeyGestureConverter turns it into a KeyGesture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Commands
{
    public static class ImageCommands
    {
        /// <summary>
        /// Name-to-command cache filled lazily by CreateUICommand. Because of it, repeated property
        /// reads return one object, so the command a binding uses and the one a handler checks are
        /// the same.
        /// </summary>
        static Dictionary<string, RoutedUICommand> m_commands = new Dictionary<string, RoutedUICommand>();
        /// <summary>
        /// Shared converter for strings such as "Ctrl+R" or "Ctrl+R,Ctrl+R".
        /// </summary>
        static TypeConverter m_converter = new KeyGestureConverter();
        /// <summary>
        /// Returns the cached command for the name, or builds it once. Its text comes from GetName,
        /// or else from the name itself; the name is also its Name, its owner is this class, and
        /// its gestures come from GetDefaultGestures.
        /// </summary>
        static RoutedUICommand CreateUICommand(string name)
        {
            RoutedUICommand command;
            if (!m_commands.TryGetValue(name, out command))
            {
                command = new RoutedUICommand(GetName(name) ?? name, name, typeof(ImageCommands), GetDefaultGestures(name));
                m_commands.Add(name, command);
            }
            return command;
        }

        static string GetName(string name)
        {
            // Looks up "Command.<name>.Text", for example "Command.Reset.Text"; when no resource
            // exists CreateUICommand uses the raw command name as the text.
            return StringTable.ResourceManager.GetString(string.Format("Command.{0}.Text", name), StringTable.Culture);
        }
        static KeyGesture CreateKeyGesture(string key, string modifiers)
        {
            // Joins the gesture and its display text with the converter's display-text separator,
            // so gesture "Ctrl+R" with display text "Ctrl+R" gives "Ctrl+R,Ctrl+R".
            if (!string.IsNullOrEmpty(modifiers)) key = key + "," + modifiers;
            return m_converter.ConvertFromInvariantString(key) as KeyGesture;
        }        

        /// <summary>
        /// Pairs the Nth ';'-separated gesture with the Nth ';'-separated display text, so
        /// "Ctrl+A;Ctrl+B" with "Ctrl+A;Ctrl+B" gives two gestures.
        /// </summary>
        static void ParseGettures(string keysString, string modifiersString, InputGestureCollection gestureCollection)
        {
            // When there is no display text, each gesture string doubles as its own display text,
            // so both lists still step in parallel.
            if (modifiersString == null) modifiersString = keysString;
            // A null or empty keysString ends the loop, so a missing resource adds nothing and a
            // trailing ';' adds no empty gesture.
            while(!string.IsNullOrEmpty(keysString))
            {
                // Takes the text up to the first ';' and keeps the rest for the next pass:
                // "Ctrl+A;Ctrl+B" gives "Ctrl+A" and leaves "Ctrl+B".
                int index = keysString.IndexOf(';', StringComparison.Ordinal);
                string key;
                if (index >= 0)
                {
                    key = keysString.Substring(0,index);
                    keysString = keysString.Substring(index + 1);
                }
                else
                {
                    key = keysString;
                    keysString = string.Empty;
                }

                // Takes the display text for this gesture the same way. Once the display list runs
                // out, modifier is empty and the gesture is converted without one.
                index = modifiersString.IndexOf(';', StringComparison.Ordinal);
                string modifier;
                if (index >= 0)
                {
                    modifier = modifiersString.Substring(0, index);
                    modifiersString = modifiersString.Substring(index + 1);
                }
                else
                {
                    modifier = modifiersString;
                    modifiersString = string.Empty;
                }

                var keyGesture = CreateKeyGesture(key, modifier);
                
                // Strings that do not yield a KeyGesture are skipped instead of added.
                if (keyGesture != null)
                {
                    gestureCollection.Add(keyGesture);
                }
            }            
        }

        static InputGestureCollection GetDefaultGestures(string commandName)
        {
            var g = new InputGestureCollection();
            // Reads "Command.<name>.Key", for example "Command.CopyAdjustments.Key"; a missing
            // resource gives null and the collection stays empty.
            var keysString = StringTable.ResourceManager.GetString(string.Format("Command.{0}.Key", commandName), StringTable.Culture);
            // The display string is derived from the same resource value and then split on ';'
            // alongside it.
            ParseGettures(keysString, KeyUtil.GetKeyDisplayString(keysString), g);
            return g;
        }

        /// <summary>
        /// Gets a list of the commands defined by this class.
        /// </summary>
        public static IEnumerable<RoutedUICommand> AllCommands
        {
            get
            {
                // Returns a new list on each call.
                return new List<RoutedUICommand>()
                {
                    Reset,
                    ApplyPreset,
                    CopyAdjustments,
                    PasteAdjustments,
                    ImportRenderPreset,
                    RotateLeft,
                    RotateRight,
                    FlipX,
                    FlipY,
                    Activate,
                    CreateRenderPreset
                };
            }
        }

        /// <summary>
        /// Each property name feeds the resource keys through nameof, so renaming a property
        /// changes which "Command.&lt;name&gt;.Text" and "Command.&lt;name&gt;.Key" entries it
        /// reads.
        /// </summary>
        public static RoutedUICommand Reset { get { return CreateUICommand(nameof(Reset)); } }
        public static RoutedUICommand ApplyPreset { get { return CreateUICommand(nameof(ApplyPreset)); } }
        public static RoutedUICommand RotateLeft { get { return CreateUICommand(nameof(RotateLeft)); } }
        public static RoutedUICommand RotateRight { get { return CreateUICommand(nameof(RotateRight)); } }
        public static RoutedUICommand FlipX { get { return CreateUICommand(nameof(FlipX)); } }
        public static RoutedUICommand FlipY { get { return CreateUICommand(nameof(FlipY)); } }
        public static RoutedUICommand CopyAdjustments { get { return CreateUICommand(nameof(CopyAdjustments)); } }
        public static RoutedUICommand PasteAdjustments { get { return CreateUICommand(nameof(PasteAdjustments)); } }
        public static RoutedUICommand ImportRenderPreset { get { return CreateUICommand(nameof(ImportRenderPreset)); } }
        public static RoutedUICommand Activate { get { return CreateUICommand(nameof(Activate)); } }
        public static RoutedUICommand CreateRenderPreset { get { return CreateUICommand(nameof(CreateRenderPreset)); } }
    }
}
