using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Calretec.Boost.Models;

/// <summary>
/// Class for extending the list of application window <see cref="T:System.Windows.Input.RoutedUICommand" />s.
/// </summary>
public static class ApplicationCommandsEx
{
	/// <summary>
	/// Cache of the commands created so far, keyed by command name.
	/// </summary>
	private static Dictionary<string, RoutedUICommand> commands = new Dictionary<string, RoutedUICommand>();

	/// <summary>
	/// Type converter to make it easy to convert strings to their InputGesture equivalents
	/// </summary>
	private static TypeConverter gestureConverter = new KeyGestureConverter();

	/// <summary>
	/// Method that returns an implementation of the RoutedUICommand class with state and binding behavior for this application.
	/// </summary>
	/// <returns>
	/// A static instance of the <see cref="T:System.Windows.Input.RoutedUICommand" /> class that contains the
	/// displayed name and input gestures.
	/// </returns>
	private static RoutedUICommand GetCommand(string name)
	{
		// A name is looked up here first, so each command is created at most once and every access
		// to a property such as Save returns the same instance. The dictionary has no lock, so two
		// threads asking for an uncreated name at once could both reach the Add below.
		if (!commands.TryGetValue(name, out var value))
		{
			// The command's Name and owner type are the raw key, while the display text is
			// localized. Because GetCommandName already falls back to the name, the outer null
			// check here never changes the result.
			value = new RoutedUICommand((GetCommandName(name) ?? name), name, typeof(ApplicationCommandsEx), GetInputGestures(name));
			// Add throws on a duplicate key; only the TryGetValue miss above leads here, so a
			// single thread never adds a name twice.
			commands.Add(name, value);
		}
		// The text and gestures are read once, in the culture active at first access; changing the
		// culture later does not update a command that already exists.
		return value;
	}

	/// <summary>
	/// Function to get the command name
	/// </summary>
	/// <returns>The name of the command as it should be displayed to end users</returns>
	private static string GetCommandName(string name)
	{
		// The resource key is "Command_" plus the name plus "Text", for example "Command_SaveAsText".
		// A missing entry yields the bare name, so a command still shows readable text before it
		// is translated.
		return Properties.StringTable.ResourceManager.GetString("Command_" + name + "Text", Properties.StringTable.Culture) ?? name;
	}

	/// <summary>
	/// Function to call the converter and return a KeyGesture from the given description
	/// </summary>
	/// <param name="description">Gesture description</param>
	/// <param name="displayString">Optional display text for the gesture</param>
	private static KeyGesture ParseGesture(string description, string displayString)
	{
		// Gesture descriptions and display texts are joined with the converter's display-text
		// separator (a comma) before conversion. A null or empty display text leaves the
		// description unchanged.
		if (!string.IsNullOrEmpty(displayString))
		{
			description = description + "," + displayString;
		}
		// The "as" cast yields null instead of throwing when the converter returns something other
		// than a KeyGesture. A malformed description can still throw from the converter itself.
		return gestureConverter.ConvertFromInvariantString(description) as KeyGesture;
	}

	/// <summary>
	/// Separates a string signifying a number of input gestures into its parts, placing them in the specified collection.
	/// </summary>
	/// <param name="descriptions">The gesture descriptions to convert.</param>
	/// <param name="displayStrings">
	/// The display texts matching the descriptions; when <see langword="null" />, the descriptions are used.
	/// </param>
	/// <param name="collection">InputGestureCollection to place the objects.</param>
	private static void ParseGestures(string descriptions, string displayStrings, InputGestureCollection collection)
	{
		// When no separate display texts exist, the descriptions are split a second time and used
		// as their own display text.
		if (displayStrings == null)
		{
			displayStrings = descriptions;
		}
		// Each pass takes one gesture off the front of the list. A null or empty list adds
		// nothing, and the loop stops once both the description and the remainder are used up.
		while (!string.IsNullOrEmpty(descriptions))
		{
			// ']' separates gestures. For example, "Ctrl+S]Ctrl+Shift+S" gives "Ctrl+S" on the
			// first pass and "Ctrl+Shift+S" on the second.
			int descriptionEnd = descriptions.IndexOf(']', StringComparison.Ordinal);
			string description;
			if (descriptionEnd >= 0)
			{
				description = descriptions.Substring(0, descriptionEnd);
				descriptions = descriptions.Substring(descriptionEnd + 1);
			}
			else
			{
				// The last item has no trailing ']', so the whole remainder is taken and the next
				// loop test ends the loop.
				description = descriptions;
				descriptions = string.Empty;
			}
			// Display texts are split in step with the descriptions, matched by position. If the
			// display list runs out first, the later gestures get an empty display text.
			int displayStringEnd = displayStrings.IndexOf(']', StringComparison.Ordinal);
			string displayString;
			if (displayStringEnd >= 0)
			{
				displayString = displayStrings.Substring(0, displayStringEnd);
				displayStrings = displayStrings.Substring(displayStringEnd + 1);
			}
			else
			{
				displayString = displayStrings;
				displayStrings = string.Empty;
			}
			// Only items that convert to an InputGesture are added; null results are dropped
			// without error.
			if (ParseGesture(description, displayString) is InputGesture value)
			{
				collection.Add(value);
			}
		}
	}

	/// <summary>
	/// Function to return the input gesture collection
	/// </summary>
	/// <returns>A <see cref="T:System.Windows.Input.KeyGesture" /> collection</returns>
	private static InputGestureCollection GetInputGestures(string name)
	{
		InputGestureCollection inputGestureCollection = new InputGestureCollection();
		// Gestures come from "Command_<name>Key" and display texts from "Command_<name>KeyDisplayString".
		// With no "Command_<name>Key" entry, the command gets an empty gesture collection.
		ParseGestures(Properties.StringTable.ResourceManager.GetString("Command_" + name + "Key", Properties.StringTable.Culture), Properties.StringTable.ResourceManager.GetString("Command_" + name + "KeyDisplayString", Properties.StringTable.Culture), inputGestureCollection);
		return inputGestureCollection;
	}

	/// <summary>
	/// Show application info window
	/// </summary>
	public static RoutedUICommand About => GetCommand("About");

	/// <summary>
	/// Exit from the application
	/// </summary>
	public static RoutedUICommand Exit => GetCommand("Exit");

	/// <summary>
	/// Open a file from the recent items list
	/// </summary>
	public static RoutedUICommand OpenRecent => GetCommand("OpenRecent");

	/// <summary>
	/// Clear all items in the recent items list
	/// </summary>
	public static RoutedUICommand ClearRecentItems => GetCommand("ClearRecentItems");

	/// <summary>
	/// Remove a specific file path from the recent items list
	/// </summary>
	public static RoutedUICommand RemoveFromRecentItems => GetCommand("RemoveFromRecentItems");

	/// <summary>
	/// Run the update manager
	/// </summary>
	public static RoutedUICommand CheckForUpdates => GetCommand("CheckForUpdates");

	/// <summary>
	/// Display the preferences sheet
	/// </summary>
	public static RoutedUICommand Options => GetCommand("Options");

	/// <summary>
	/// Share current image with InstaCards
	/// </summary>
	public static RoutedUICommand ShareWithInstaCards => GetCommand("ShareWithInstaCards");

	/// <summary>
	/// Share current image on Facebook
	/// </summary>
	public static RoutedUICommand ShareOnFacebook => GetCommand("ShareOnFacebook");

	/// <summary>
	/// Share current image on Twitter
	/// </summary>
	public static RoutedUICommand ShareOnTwitter => GetCommand("ShareOnTwitter");

	/// <summary>
	/// Share current image on Google+
	/// </summary>
	public static RoutedUICommand ShareOnGooglePlus => GetCommand("ShareOnGooglePlus");

	/// <summary>
	/// Share current image on Flickr
	/// </summary>
	public static RoutedUICommand ShareOnFlickr => GetCommand("ShareOnFlickr");

	/// <summary>
	/// Return to the home page
	/// </summary>
	public static RoutedUICommand Home => GetCommand("Home");

	/// <summary>
	/// Display the share menu
	/// </summary>
	public static RoutedUICommand Share => GetCommand("Share");

	/// <summary>
	/// Open a file
	/// </summary>
	public static RoutedUICommand Open => GetCommand("Open");

	/// <summary>
	/// Open an image for editting from a web address
	/// </summary>
	public static RoutedUICommand OpenUrl => GetCommand("OpenUrl");

	/// <summary>
	/// Save any changes to a file
	/// </summary>
	public static RoutedUICommand Save => GetCommand("Save");

	/// <summary>
	/// Launches the email system with the image as an attachment
	/// </summary>
	public static RoutedUICommand SendMail => GetCommand("SendMail");

	/// <summary>
	/// Save changes to a new file
	/// </summary>
	public static RoutedUICommand SaveAs => GetCommand("SaveAs");

	/// <summary>
	/// Close an image
	/// </summary>
	public static RoutedUICommand Close => GetCommand("Close");

	/// <summary>
	/// Undo last action
	/// </summary>
	public static RoutedUICommand Undo => GetCommand("Undo");

	/// <summary>
	/// Undo all actions of the current image
	/// </summary>
	public static RoutedUICommand UndoAll => GetCommand("UndoAll");

	/// <summary>
	/// Redo the last action
	/// </summary>
	public static RoutedUICommand Redo => GetCommand("Redo");

	/// <summary>
	/// Launch the help
	/// </summary>
	public static RoutedUICommand Help => GetCommand("Help");

	/// <summary>
	/// Take a look at a series of video that show some of the features of the software
	/// </summary>
	public static RoutedUICommand VideoTutorials => GetCommand("VideoTutorials");

	/// <summary>
	/// Upgrade the software
	/// </summary>
	public static RoutedUICommand Upgrade => GetCommand("Upgrade");

	/// <summary>
	/// Share feedback
	/// </summary>
	public static RoutedUICommand UserFeedback => GetCommand("UserFeedback");

	/// <summary>
	/// Purchase full version
	/// </summary>
	public static RoutedUICommand Purchase => GetCommand("Purchase");

	/// <summary>
	/// Activate the full version
	/// </summary>
	public static RoutedUICommand ActivateFullVersion => GetCommand("ActivateFullVersion");

	/// <summary>
	/// Visit the product homepage
	/// </summary>
	public static RoutedUICommand Homepage => GetCommand("Homepage");

	/// <summary>
	/// Contact technical support
	/// </summary>
	public static RoutedUICommand TechnicalSupport => GetCommand("TechnicalSupport");

	/// <summary>
	/// Register the product
	/// </summary>
	public static RoutedUICommand RegisterProduct => GetCommand("RegisterProduct");

	/// <summary>
	/// Open the backup tool
	/// </summary>
	public static RoutedUICommand OneSafeBackup => GetCommand("OneSafeBackup");

	/// <summary>
	/// Navigate to the next image
	/// </summary>
	public static RoutedUICommand NextImage => GetCommand("NextImage");

	/// <summary>
	/// Navigate to the previous image
	/// </summary>
	public static RoutedUICommand PreviousImage => GetCommand("PreviousImage");

	/// <summary>
	/// Toggle displaying the image info panel
	/// </summary>
	public static RoutedUICommand ToggleImageInfo => GetCommand("ToggleImageInfo");

	/// <summary>
	/// Open batch export dialog to export images
	/// </summary>
	public static RoutedUICommand BatchExport => GetCommand("BatchExport");

	/// <summary>
	/// Rotate the image clockwise
	/// </summary>
	public static RoutedUICommand RotateRight => GetCommand("RotateRight");

	/// <summary>
	/// Rotate the image  counter clockwise
	/// </summary>
	public static RoutedUICommand RotateLeft => GetCommand("RotateLeft");

	/// <summary>
	/// Request for print dialog
	/// </summary>
	public static RoutedUICommand Print => GetCommand("Print");

	/// <summary>
	/// Show advanced print dialog
	/// </summary>
	public static RoutedUICommand PrintEx => GetCommand("PrintEx");

	/// <summary>
	/// Start a new project
	/// </summary>
	public static RoutedUICommand NewProject => GetCommand("NewProject");

	/// <summary>
	/// Save the current project and return to the new project menu
	/// </summary>
	public static RoutedUICommand SaveAndReturnTo => GetCommand("SaveAndReturnTo");

	/// <summary>
	/// Cancel the current project and return to the new project menu
	/// </summary>
	public static RoutedUICommand CancelAndReturnTo => GetCommand("CancelAndReturnTo");

	/// <summary>
	/// Refresh
	/// </summary>
	public static RoutedUICommand Refresh => GetCommand("Refresh");

	/// <summary>
	/// Test crash report write and submit
	/// </summary>
	public static RoutedUICommand TestCrashReport => GetCommand("TestCrashReport");

	/// <summary>
	/// Review product / software
	/// </summary>
	public static RoutedUICommand Review => GetCommand("Review");

	/// <summary>
	/// Open other products
	/// </summary>
	public static RoutedUICommand OurOtherProducts => GetCommand("OurOtherProducts");

	/// <summary>
	/// Explore the features of the software
	/// </summary>
	public static RoutedUICommand Explore => GetCommand("Explore");

	/// <summary>
	/// Open community help
	/// </summary>
	public static RoutedUICommand CommunityHelp => GetCommand("CommunityHelp");

	/// <summary>
	/// Create a preset
	/// </summary>
	public static RoutedUICommand CreatePreset => GetCommand("CreatePreset");
}
