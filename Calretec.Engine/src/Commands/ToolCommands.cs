/*
 * Creates and caches the WPF RoutedUICommand objects that select editing tools, plus one that
 * toggles tilt-shift paint mode. Each static property passes its name to CreateUICommand. On the
 * first call, CreateUICommand builds the command from StringTable resources and stores it in a
 * static dictionary; later calls return the stored instance. Display text comes from a command
 * resource or the tool's palette name, and default gestures are split on ';', paired with their
 * display texts and converted by a shared KeyGestureConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Calretec.Engine.Properties;

namespace Calretec.Engine.Commands
{
    public static class ToolCommands
    {
        /// <summary>
        /// Lazily filled cache with one entry per command name, kept apart from the cache in
        /// ImageCommands.
        /// </summary>
        static Dictionary<string, RoutedUICommand> m_commands = new Dictionary<string, RoutedUICommand>();
        static TypeConverter m_converter = new KeyGestureConverter();
        /// <summary>
        /// Builds a command at most once per name. The name is both its Name and the dictionary
        /// key, and its text falls back to the name when GetName finds no resource.
        /// </summary>
        static RoutedUICommand CreateUICommand(string name)
        {
            RoutedUICommand command;
            if (!m_commands.TryGetValue(name, out command))
            {
                command = new RoutedUICommand(GetName(name) ?? name, name, typeof(ToolCommands), GetDefaultGestures(name));
                m_commands.Add(name, command);
            }
            return command;
        }

        static string GetName(string name)
        {
            // Uses the "Command.<name>.Text" resource, else the tool's palette name
            // ("Correction.Crop" for CropTool); CreateUICommand falls back to the raw command name.
            return StringTable.ResourceManager.GetString(string.Format("Command.{0}.Text", name), StringTable.Culture)
                ?? StringTable.ResourceManager.GetString("Correction." + name.Replace("Tool", string.Empty), StringTable.Culture);
        }
        static KeyGesture CreateKeyGesture(string key, string modifiers)
        {
            // Passes the converter a string like "Ctrl+M,Ctrl+M": the gesture, then its display text.
            if (!string.IsNullOrEmpty(modifiers)) key = key + "," + modifiers;
            return m_converter.ConvertFromInvariantString(key) as KeyGesture;
        }

        /// <summary>
        /// Pairs the Nth ';'-separated gesture with the Nth display text; a missing display text
        /// means the gesture is converted on its own.
        /// </summary>
        static void ParseGettures(string keysString, string modifiersString, InputGestureCollection gestureCollection)
        {
            // A null display list is replaced by the gesture list itself, so "Ctrl+M" is converted
            // as "Ctrl+M,Ctrl+M".
            if(modifiersString == null) modifiersString = keysString;
            // Each pass consumes one ';'-separated piece, and the loop stops at null or empty, so
            // a null resource adds no gesture.
            while(!string.IsNullOrEmpty(keysString))
            {
                // For "M;Ctrl+M", the first pass takes "M" and leaves "Ctrl+M" for the second.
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

                // Consumes the display text in step with the gestures; when there are fewer
                // display pieces than gestures, the later gestures get an empty string.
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
                // Strings the converter does not turn into a KeyGesture are dropped.
                if (keyGesture != null)
                    gestureCollection.Add(keyGesture);
            }            
        }

        static InputGestureCollection GetDefaultGestures(string commandName)
        {
            var g = new InputGestureCollection();
            // A missing "Command.<name>.Key" resource gives null, and the command then has no
            // default gestures.
            var keysString = StringTable.ResourceManager.GetString(string.Format("Command.{0}.Key", commandName), StringTable.Culture);
            // Both strings come from the same resource value before ParseGettures splits them side
            // by side.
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
                // A new list is built on each read, in this fixed order.
                return new List<RoutedUICommand>
                {
                    CropTool,
                    DustTool,
                    DummyTool,
                    RadialFilterTool,
                    GraduatedFilterTool,
                    PaintFilterTool,
                    KeystoneTool,
                    RedEyeCorrectionTool,
                    TiltShiftTool,
                    MaskTool,
                    DeblurTool,
                    TiltShiftTogglePaintMode
                };
            }
        }

        /// <summary>
        /// Property names feed the resource keys through nameof. For example, CropTool reads
        /// "Command.CropTool.Key", and for its text it reads "Command.CropTool.Text" or
        /// "Correction.Crop".
        /// </summary>
        public static RoutedUICommand CropTool { get { return CreateUICommand(nameof(CropTool)); } }
        public static RoutedUICommand DustTool { get { return CreateUICommand(nameof(DustTool)); } }
        public static RoutedUICommand DummyTool { get { return CreateUICommand(nameof(DummyTool)); } }
        public static RoutedUICommand RadialFilterTool { get { return CreateUICommand(nameof(RadialFilterTool)); } }
        public static RoutedUICommand RedEyeCorrectionTool { get { return CreateUICommand(nameof(RedEyeCorrectionTool)); } }
        public static RoutedUICommand GraduatedFilterTool { get { return CreateUICommand(nameof(GraduatedFilterTool)); } }
        public static RoutedUICommand PaintFilterTool { get { return CreateUICommand(nameof(PaintFilterTool)); } }
        public static RoutedUICommand TiltShiftTool { get { return CreateUICommand(nameof(TiltShiftTool)); } }
        public static RoutedUICommand KeystoneTool { get { return CreateUICommand(nameof(KeystoneTool)); } }
        public static RoutedUICommand MaskTool { get { return CreateUICommand(nameof(MaskTool)); } }
        public static RoutedUICommand DeblurTool { get { return CreateUICommand(nameof(DeblurTool)); } }
        public static RoutedUICommand TiltShiftTogglePaintMode { get { return CreateUICommand(nameof(TiltShiftTogglePaintMode)); } }        
    }
}
