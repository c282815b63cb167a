using System.Collections.Generic;
using System.IO;
using Engine.Models;
using Xunit;

namespace Engine.Tests;

public class EditorCommandLineTests
{
    [Fact]
    public void LongFormTakesCallerAndDropsShortSwitches()
    {
        var exe = Path.Combine(Path.GetTempPath(), "PhotoEditor.vshost.exe");
        File.WriteAllText(exe, "");
        try
        {
            var args = new List<string> { "-runloader", "-editpc", "-editandreturn", exe, "-editpe", "-dirty", "photo.jpg" };

            var commandLine = EditorCommandLine.Parse(args);

            Assert.True(commandLine.RunLoaderOnExit);
            Assert.True(commandLine.DirtyAfterOpen);
            Assert.Equal("Photo Editor", commandLine.ExternalEditorName);
            Assert.True(commandLine.HasExitAndReturnTo);
            Assert.Equal(exe, commandLine.ExitAndReturnTo);
            Assert.Equal(new[] { "photo.jpg" }, args);
        }
        finally
        {
            File.Delete(exe);
        }
    }

    [Fact]
    public void LongFormWithMissingCallerSetsNoReturnTarget()
    {
        var args = new List<string> { "a.jpg", "-editandreturn", "/no/such/Caller.exe" };

        var commandLine = EditorCommandLine.Parse(args);

        Assert.Equal("Caller", commandLine.ExternalEditorName);
        Assert.False(commandLine.HasExitAndReturnTo);
        Assert.Equal(new[] { "a.jpg" }, args);
    }

    [Fact]
    public void TrailingLongFormIsRemoved()
    {
        var args = new List<string> { "a.jpg", "-editandreturn" };

        var commandLine = EditorCommandLine.Parse(args);

        Assert.Null(commandLine.ExternalEditorName);
        Assert.False(commandLine.HasExitAndReturnTo);
        Assert.Equal(new[] { "a.jpg" }, args);
    }

    [Fact]
    public void LastShortSwitchWins()
    {
        var args = new List<string> { "-editpm", "-editpe", "b.png" };

        var commandLine = EditorCommandLine.Parse(args);

        Assert.Equal("Photo Maximizer", commandLine.ExternalEditorName);
        Assert.True(commandLine.HasExitAndReturnTo);
        Assert.False(commandLine.RunLoaderOnExit);
        Assert.False(commandLine.DirtyAfterOpen);
        Assert.Equal(new[] { "b.png" }, args);
    }
}
