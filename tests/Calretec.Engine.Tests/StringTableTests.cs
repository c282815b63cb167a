using Calretec.Engine.Properties;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The string table's resources are embedded under the name its designer class looks up.
/// </summary>
public class StringTableTests
{
    [Fact]
    public void DesignerPropertiesReturnTheirEnglishText()
    {
        Assert.Equal("Add Text", StringTable.AddText);
        // Keys with dots ("Adjustment.All") are looked up as written.
        Assert.Equal("All", StringTable.Adjustment_All);
        Assert.Equal("{0} {1}", StringTable.CreatePresetDialog_UntitledPreset_WithNumbering);
    }
}
