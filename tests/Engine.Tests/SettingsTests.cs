using Engine.Properties;
using Xunit;

namespace Engine.Tests;

public class SettingsTests
{
    [Fact]
    public void DefaultsMatchTheFilterNamesAndLeaveServicesOff()
    {
        var settings = Settings.Default;

        // The edit pane compares against these names; "All presets" is the unfiltered view.
        Assert.Equal("All presets", settings.PresetFilter);
        Assert.Equal("All presets", settings.FrameFilter);
        Assert.False(settings.IsTelemetryEnabled);
        Assert.False(settings.IsProblemReportsEnabled);
        // Lists start absent; callers check for null.
        Assert.Null(settings.RecentDocuments);
        Assert.Null(settings.FavoritePresets);
        // No service keys ship, so the sharing commands stay disabled.
        Assert.True(string.IsNullOrEmpty(settings.TwitterConsumerKey));
        Assert.True(string.IsNullOrEmpty(settings.FacebookAppId));
    }
}
