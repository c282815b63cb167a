/*
 * Captures a set of theme colors once, when an instance is constructed: each field initializer
 * looks up a Fluent theme key through FluentThemeColors.GetFluentColor, and one field instead
 * derives a lighter shade of the operating system's accent color. Field initializers run in
 * declaration order. The values are plain fields that nothing here refreshes, so a theme or accent
 * change after construction is seen only by a new instance.
 */
using Microsoft.UI;

namespace Calretec.WinUI;

public class ColorScheme
{
    /// <summary>
    /// The key passed in each initializer is the field's own name written as a string, so renaming
    /// a field leaves its lookup key unchanged unless the string is edited too.
    /// </summary>
    public Windows.UI.Color AccentFillColorSelectedTextBackgroundBrush = FluentThemeColors.GetFluentColor( "AccentFillColorSelectedTextBackgroundBrush" );

    public Windows.UI.Color SolidBackgroundFillColorTertiaryBrush = FluentThemeColors.GetFluentColor( "SolidBackgroundFillColorTertiaryBrush" );
    public Windows.UI.Color SolidBackgroundFillColorBaseBrush = FluentThemeColors.GetFluentColor( "SolidBackgroundFillColorBaseBrush" );

    /// <summary>
    /// Unlike its neighbours, this value is computed from the live system accent rather than looked
    /// up by key; GetAccentColorLight2 is public and static, so it can also be called without an
    /// instance.
    /// </summary>
    public Windows.UI.Color SystemAccentColorLight2 = GetAccentColorLight2();
    public Windows.UI.Color SolidBackgroundFillColorSecondaryBrush = FluentThemeColors.GetFluentColor( "SolidBackgroundFillColorSecondaryBrush" );
    public Windows.UI.Color SolidBackgroundFillColorBaseAltBrush = FluentThemeColors.GetFluentColor( "SolidBackgroundFillColorBaseAltBrush" );
    public Windows.UI.Color SmokeFillColorDefaultBrush = FluentThemeColors.GetFluentColor( "SmokeFillColorDefaultBrush" );
    public Windows.UI.Color AccentTextFillColorPrimaryBrush = FluentThemeColors.GetFluentColor( "AccentTextFillColorPrimaryBrush" );
    public Windows.UI.Color AccentTextFillColorTertiaryBrush = FluentThemeColors.GetFluentColor( "AccentTextFillColorTertiaryBrush" );

    public Windows.UI.Color ControlStrokeColorDefaultBrush = FluentThemeColors.GetFluentColor( "ControlStrokeColorDefaultBrush" );
    public Windows.UI.Color ControlFillColorTertiaryBrush = FluentThemeColors.GetFluentColor( "ControlFillColorTertiaryBrush" );

    public Windows.UI.Color ControlFillColorSecondaryBrush = FluentThemeColors.GetFluentColor( "ControlFillColorSecondaryBrush" );
    public Windows.UI.Color SystemFillColorSolidNeutralBrush = FluentThemeColors.GetFluentColor( "SystemFillColorSolidNeutralBrush" );
    public Windows.UI.Color SystemFillColorNeutralBrush = FluentThemeColors.GetFluentColor( "SystemFillColorNeutralBrush" );

    public Windows.UI.Color SurfaceStrokeColorDefaultBrush = FluentThemeColors.GetFluentColor( "SurfaceStrokeColorDefaultBrush" );
    public Windows.UI.Color DividerStrokeColorDefaultBrush = FluentThemeColors.GetFluentColor( "DividerStrokeColorDefaultBrush" );
    public Windows.UI.Color CardStrokeColorDefaultSolidBrush = FluentThemeColors.GetFluentColor( "CardStrokeColorDefaultSolidBrush" );

    // Foreground
    public Windows.UI.Color TextFillColorPrimaryBrush = FluentThemeColors.GetFluentColor( "TextFillColorPrimaryBrush" );
    public Windows.UI.Color TextFillColorSecondaryBrush = FluentThemeColors.GetFluentColor( "TextFillColorSecondaryBrush" );

    public Windows.UI.Color AccentFillColorDefaultBrush = FluentThemeColors.GetFluentColor( "AccentFillColorDefaultBrush" );
    public Windows.UI.Color AccentFillColorTertiaryBrush = FluentThemeColors.GetFluentColor( "AccentFillColorTertiaryBrush" );
    public Windows.UI.Color AccentFillColorSecondaryBrush = FluentThemeColors.GetFluentColor( "AccentFillColorSecondaryBrush" );

    public Windows.UI.Color CardBackgroundFillColorDefaultBrush = FluentThemeColors.GetFluentColor( "CardBackgroundFillColorDefaultBrush" );
    public Windows.UI.Color SolidBackgroundFillColorQuarternaryBrush = FluentThemeColors.GetFluentColor( "SolidBackgroundFillColorQuarternaryBrush" );

    public Windows.UI.Color TextOnAccentFillColorPrimaryBrush = FluentThemeColors.GetFluentColor( "TextOnAccentFillColorPrimaryBrush" );
    public Windows.UI.Color ControlFillColorDefaultBrush = FluentThemeColors.GetFluentColor( "ControlFillColorDefaultBrush" );
    public Windows.UI.Color ControlFillColorInputActiveBrush = FluentThemeColors.GetFluentColor( "ControlFillColorInputActiveBrush" );
    public Windows.UI.Color ControlStrongFillColorDefaultBrush = FluentThemeColors.GetFluentColor( "ControlStrongFillColorDefaultBrush" );
    public Windows.UI.Color SystemFillColorSuccessBrush = FluentThemeColors.GetFluentColor( "SystemFillColorSuccessBrush" );
    public Windows.UI.Color SystemFillColorCautionBrush = FluentThemeColors.GetFluentColor( "SystemFillColorCautionBrush" );
    public Windows.UI.Color SystemFillColorCriticalBrush = FluentThemeColors.GetFluentColor( "SystemFillColorCriticalBrush" );
    public Windows.UI.Color SystemFillColorAttentionBrush = FluentThemeColors.GetFluentColor( "SystemFillColorAttentionBrush" );

    public Windows.UI.Color SubtleFillColorSecondaryBrush = FluentThemeColors.GetFluentColor( "SubtleFillColorSecondaryBrush" );


    /// <summary>
    ///     Gets the system accent color blended 20% toward white
    /// </summary>
    public static Windows.UI.Color GetAccentColorLight2()
    {
        // A new UISettings object is created on each call, and the accent it reports is the one in
        // effect at that moment.
        var systemAccent = new Windows.UI.ViewManagement.UISettings().GetColorValue( Windows.UI.ViewManagement.UIColorType.Accent );

        // Alpha is fixed at 0xFF, so the result is opaque whatever the accent's alpha, and each
        // channel is lightened separately with the same 0.2 factor; for example R=0x00, G=0x78,
        // B=0xD7 becomes 0x33, 0x93, 0xDF.
        return ColorHelper.FromArgb( 0xFF,
                                     Luminate( systemAccent.R, 0xFF, 0.2F ),
                                     Luminate( systemAccent.G, 0xFF, 0.2F ),
                                     Luminate( systemAccent.B, 0xFF, 0.2F ) );
    }

    /// <summary>
    /// Moves basic toward overlay by the given fraction: the difference is computed as int, scaled,
    /// added back and truncated by the byte cast. With intensity between 0 and 1 the result lies
    /// between basic and overlay, so the cast cannot wrap; 0 returns basic and 1 returns overlay.
    /// Example: basic 200, overlay 255, intensity 0.2 gives 200 + 55 * 0.2 = 211.
    /// </summary>
    static byte Luminate( byte basic, byte overlay, in float intensity ) => (byte)( basic + ( overlay - basic ) * intensity );
}
