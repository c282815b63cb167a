using Calretec.Engine.Models;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The colour balance wheel sets Hue and Saturation; the render chain colours with them in the
/// Basic mode, and with the zones' values in three-way and split toning, once the group affects
/// the render (RenderingEngineEditorV2, Color Balance).
/// </summary>
public class ColorBalanceWheelTests
{
    [Fact]
    public void TheWheelAffectsTheRenderInTheDefaultModeAndInTheResetsMode()
    {
        var balance = new ColorBalanceSettings { Hue = 200, Saturation = 0.5 };
        Assert.Equal(ColorBalanceMode.Basic, balance.Mode);
        Assert.True(balance.AffectsRender);

        // The palette's reset copies the colorize values into the wheel and sets All.
        balance.Mode = ColorBalanceMode.All;
        Assert.Equal(ColorBalanceMode.Basic, balance.Mode);
        Assert.True(balance.AffectsRender);
    }

    /// <summary>
    /// The palette binds the wheel to the values GetWheelProperty names (EditPane
    /// BindColorBalanceWheel): in each mode and zone they must be ones the mode renders.
    /// </summary>
    [Theory]
    [InlineData(ColorBalanceMode.All, "Shadows")]
    [InlineData(ColorBalanceMode.ThreeWay, "Midtones")]
    [InlineData(ColorBalanceMode.SplitToning, "Midtones")]
    [InlineData(ColorBalanceMode.SplitToning, "Highlights")]
    public void InEachModeTheWheelEditsValuesTheModeRenders(ColorBalanceMode mode, string zone)
    {
        var balance = new ColorBalanceSettings { Mode = mode };
        Assert.NotNull(typeof(ColorBalanceSettings).GetProperty(balance.GetWheelProperty(zone, "Hue")));
        typeof(ColorBalanceSettings).GetProperty(balance.GetWheelProperty(zone, "Saturation"))!.SetValue(balance, 0.5);
        Assert.True(balance.AffectsRender);
    }
}
