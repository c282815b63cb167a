using Calretec.Engine.Models;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The black-and-white picker (BlackAndWhiteBehavior) edits the colours Eval finds for the hue
/// under the pointer.
/// </summary>
public class BlackAndWhiteTests
{
    [Fact]
    public void AMagentaHueIsFoundInTheMagentaBand()
    {
        // Default stops -30, 30, ..., 270: 300 is the middle of the last band, magenta (5).
        Assert.Equal(5, new BlackAndWhiteSettings().EvalIndex(300));
    }
}
