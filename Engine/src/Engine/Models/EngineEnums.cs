/*
 * Defines the engine's palette sections, preset modes and toolbar-part flags. ToolBarParts is a
 * 64-bit bit set. Each single member owns one bit, and the named combinations further down bundle
 * those bits into per-product toolbar layouts. A layout is tested for a part with HasFlag or a
 * bitwise AND.
 */
using System;

namespace Engine.Models;

/// <summary>
/// None is the zero value, so an unset PaletteSection reads as None.
/// </summary>
public enum PaletteSection
{
	None,
	Adjustments,
	AdjustmentsPlus,
	Composition,
	LocalAdjustments,
	Effects,
	Info,
	Lens,
	Color,
	Details
}

/// <summary>
/// The values are pinned explicitly, so reordering the members keeps stored or compared numbers
/// unchanged.
/// </summary>
public enum PresetMode
{
	Basic = 0,
	Advanced = 1,
	Favorites = 2
}

/// <summary>
/// The members are meant to be combined, but bit 0 and bit 9 belong to no part, so 1 and 1 &lt;&lt;
/// 9 match no single member.
/// </summary>
[Flags]
public enum ToolBarParts : ulong
{
    /// <summary>
    /// The 1UL literal keeps shifts of 32 and above in 64-bit range; an int 1 &lt;&lt; 32 would
    /// wrap back to 1.
    /// </summary>
    Menu                    = 1UL <<  1,
    Open					= 1UL <<  2,
    OpenWithRecents			= 1UL <<  3,
    Export					= 1UL <<  4,
    ExportDialog			= 1UL <<  5,
    ExportDialogWithPresets = 1UL <<  6,
    Share					= 1UL <<  7,
    ShareWithPresets		= 1UL <<  8,
    Reset					= 1UL << 10,
    UndoRedo				= 1UL << 11,
    BeforeAfter				= 1UL << 12,
    Navigator				= 1UL << 13,
    Zoom					= 1UL << 14,
    Categories				= 1UL << 15,
    ToggleRightPane			= 1UL << 16,
    Help					= 1UL << 17,
    Home					= 1UL << 18,
    OneSafeBackup			= 1UL << 19,
    Facebook				= 1UL << 20,
    CopyPasteAdjustments	= 1UL << 21,
    BatchExport				= 1UL << 22,
    Options					= 1UL << 23,
    Twitter					= 1UL << 24,
    Flickr					= 1UL << 25,
    GooglePlus				= 1UL << 26,
    ShowAllPresets			= 1UL << 27,
    Print					= 1UL << 28,
    PrintEx					= 1UL << 29,
    Calretec				= 1UL << 30,
    Email					= 1UL << 31,
    Rotate					= 1UL << 32,
    More					= 1UL << 33,
    MyPostCard				= 1UL << 34,
    EditIn					= 1UL << 35,
    SendTo					= 1UL << 36,
    Cutter					= 1UL << 37,
    Eraser					= 1UL << 38,
    Editor					= 1UL << 39,
    Focus					= 1UL << 40,
    Maximizer				= 1UL << 41,
	InstaCards				= 1UL << 42,
	CreatePreset			= 1UL << 43,

	PhotoSuite				= Cutter | Eraser | Editor | Focus | Maximizer,
	
	/// <summary>
	/// The EditIn and SendTo combinations set two bits each, so HasFlag(EditInCutter) is true only
	/// when both EditIn and Cutter are present.
	/// </summary>
	EditInCutter			= EditIn | Cutter,
	EditInEraser			= EditIn | Eraser,
	EditInEditor			= EditIn | Editor,
	EditInFocus				= EditIn | Focus,
	EditInMaximizer			= EditIn | Maximizer,

	SendToCutter			= SendTo | Cutter,
	SendToEraser			= SendTo | Eraser,
	SendToEditor			= SendTo | Editor,
	SendToFocus				= SendTo | Focus,
	SendToMaximizer			= SendTo | Maximizer,

	PhotoFix				= Email | Home | Help | ToggleRightPane | Zoom | Navigator | BeforeAfter | UndoRedo | Reset | ExportDialogWithPresets | OpenWithRecents,
	PhotoFocus				= MyPostCard | Rotate | Email | Calretec | Print | Flickr | Twitter | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset |
		Export | OpenWithRecents,
	/// <summary>
	/// PhotoEditorBase and PhotoMaximizer hold exactly the same bits, and PhotoFocus adds only
	/// Email. The first two therefore compare equal, and ToString may return either name.
	/// </summary>
	PhotoEditorBase			= MyPostCard | Rotate | Calretec | Print | Flickr | Twitter | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset |
		Export | OpenWithRecents,
	PhotoCutter2			= Maximizer | Focus | Editor | Eraser | SendTo | MyPostCard | More | Email | Print | Flickr | Twitter | Facebook | Help |
		ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoEraser2			= Maximizer | Focus | Editor | Cutter | SendTo | EditIn | MyPostCard | More | Email | Print | Flickr | Twitter | Facebook | Help |
		ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoMaximizer			= MyPostCard | Rotate | Calretec | Print | Flickr | Twitter | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset |
		Export | OpenWithRecents,
	PhotoDenoise			= MyPostCard | More | Rotate | Print | Flickr | Twitter | BatchExport | Facebook | Help | ToggleRightPane | BeforeAfter | UndoRedo |
		Reset | Share | Export | OpenWithRecents,
	PhotoMaximizer8         = CreatePreset | Focus | Editor | Eraser | Cutter | SendTo | EditIn | MyPostCard | More | Email | Print | Flickr | Twitter |
		Facebook | Help | ToggleRightPane | BeforeAfter | UndoRedo | Reset | Share | Export | OpenWithRecents,
	/// <summary>
	/// The three WS layouts are identical bit sets, so they are interchangeable when compared.
	/// </summary>
	PhotoEditorWS			= Rotate | Print | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoFocusWS			= Rotate | Print | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,
	PhotoMaximizerWS		= Rotate | Print | BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,

	PhotoEditor				= Maximizer | Focus | Eraser | Cutter | SendTo | EditIn | MyPostCard | Rotate | Email | Calretec | Print | Flickr | Twitter |
		BatchExport | Facebook | Help | ToggleRightPane | UndoRedo | Reset | Share | Export | OpenWithRecents,

	/// <summary>
	/// Uwp keeps only SendTo, EditIn and the sharing parts, with no Export, Open or UndoRedo bits.
	/// </summary>
	Uwp = SendTo | EditIn | Email | Flickr | Twitter | Facebook | Share
}
