using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel;

using Calretec.Engine.Properties;

namespace Calretec.Engine.Commands;

/// <summary>
/// Lazily creates routed commands by name and caches them, so every lookup of a name returns the
/// same command instance.
/// </summary>
public static class BehaviorCommands
{
    private static readonly Dictionary<string, RoutedUICommand> _commands = [];

    private static readonly TypeConverter _keyGestureConverter = new KeyGestureConverter();

    /// <summary>
    /// The command text comes from the Command.<name>.Text resource (or the table's entry under the
    /// bare name) and falls back to the bare name; the key gestures come from Command.<name>.Key.
    /// </summary>
    private static RoutedUICommand Cmd(string name)
    {
        if (!_commands.TryGetValue(name, out RoutedUICommand? value))
        {
            value = new RoutedUICommand(BehaviorCommands.LookupResource(name) ?? name, name, typeof(BehaviorCommands), 
                BehaviorCommands.GestureInputs(name));
            _commands.Add(name, value);
        }
        return value;
    }

    private static string LookupResource(string cmdName)
        => StringTable.ResourceManager.GetString($"Command.{cmdName}.Text", StringTable.Culture)
            ?? StringTable.ResourceManager.GetString(cmdName, StringTable.Culture) ?? cmdName;

    /// <summary>
    /// Parses the key string with the invariant converter and uses the second string, when given,
    /// as the display text; a result that is not a KeyGesture gives null.
    /// </summary>
    private static KeyGesture? Gesture(string keyString, string? modifierString)
    {
        KeyGesture? gesture = BehaviorCommands._keyGestureConverter.ConvertFromInvariantString(keyString) as KeyGesture;
        if (gesture != null && !string.IsNullOrEmpty(modifierString))
            gesture = new KeyGesture(gesture.Key, gesture.Modifiers, modifierString);
        return gesture;
    }

    /// <summary>
    /// Walks both strings one ';' segment at a time and pairs each segment with its counterpart at
    /// the same position, e.g. "A;B" gives the pairs (A, A') and (B, B'). A null or empty gesture
    /// string adds no gestures.
    /// </summary>
    private static void Gestures(string? gestureString, string? gestureStringGlobalized, InputGestureCollection inputgestures)
    {
        // Without a display form, each segment is paired with itself.
        if (gestureStringGlobalized == null)
            gestureStringGlobalized = gestureString;

        while (!string.IsNullOrEmpty(gestureString))
        {
            // Split gesture into a pair of strings
            int iPlus = gestureString.IndexOf(';');
            string keyString;
            if (iPlus >= 0)
            {
                keyString = gestureString[..iPlus];
                gestureString = gestureString[(iPlus + 1)..];
            }
            else
            {
                keyString = gestureString;
                gestureString = string.Empty;
            }

            // Split globalizedGesture into a pair of strings
            iPlus = gestureStringGlobalized!.IndexOf(';');
            string globalizedKeyString;
            if (iPlus >= 0)
            {
                globalizedKeyString = gestureStringGlobalized[..iPlus];
                gestureStringGlobalized = gestureStringGlobalized[(iPlus + 1)..];
            }
            else
            {
                globalizedKeyString = gestureStringGlobalized;
                gestureStringGlobalized = string.Empty;
            }

            // Create gesture from localized strings
            KeyGesture? ig = BehaviorCommands.Gesture(keyString, globalizedKeyString);
            // Pairs that don't parse into a gesture are skipped rather than failing the whole
            // command.
            if (ig != null)
                inputgestures.Add(ig);
        }
    }

    private static InputGestureCollection GestureInputs(string cmdName)
    {
        InputGestureCollection inputgestures = [];

        string? resourceName = StringTable.ResourceManager.GetString($"Command.{cmdName}.Key", StringTable.Culture);
        BehaviorCommands.Gestures(resourceName, KeyUtil.GetKeyDisplayString(resourceName), inputgestures);

        return inputgestures;
    }

    /// <summary>
    /// Builds the list on each call, but each entry still resolves to the cached command.
    /// </summary>
    public static IEnumerable<RoutedUICommand> AllCommands => [
        BehaviorCommands.CropReset,
        BehaviorCommands.CropSwap,
        BehaviorCommands.DeleteBackdrop,
        BehaviorCommands.ShowInExplorer,
        ];

    public static RoutedUICommand CropReset => BehaviorCommands.Cmd(nameof(BehaviorCommands.CropReset));

    public static RoutedUICommand CropSwap => BehaviorCommands.Cmd(nameof(BehaviorCommands.CropSwap));

    public static RoutedUICommand DeleteBackdrop => BehaviorCommands.Cmd(nameof(BehaviorCommands.DeleteBackdrop));

    public static RoutedUICommand ShowInExplorer => BehaviorCommands.Cmd(nameof(BehaviorCommands.ShowInExplorer));
}
