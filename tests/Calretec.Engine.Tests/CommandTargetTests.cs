using System;
using Calretec.Documents.Commands;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The editor window forwards its routed commands to the view model's CommandTarget by name.
/// </summary>
public class CommandTargetTests
{
    private sealed class CountingCommand : ICommand
    {
        public bool Enabled = true;
        public int Runs;
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => Enabled;
        public void Execute(object parameter) => Runs++;
    }

    [Fact]
    public void RunsTheCommandRegisteredUnderTheName()
    {
        var target = new CommandTarget();
        var zoomIn = new CountingCommand();
        target.AddCommand("ZoomIn", zoomIn);

        Assert.True(target.CanExecute("ZoomIn", null));
        target.Execute("ZoomIn", null);

        Assert.Equal(1, zoomIn.Runs);
        Assert.True(target.Commands.Contains("ZoomIn"));
    }

    [Fact]
    public void UnknownOrDisabledOrRemovedCommandsDoNotRun()
    {
        var target = new CommandTarget();
        var crop = new CountingCommand { Enabled = false };
        target.AddCommand("CropTool", crop);
        CommandChangedEventArgs removed = null;
        target.CommandChanged += (sender, e) => removed = e.Removed != null ? e : removed;

        Assert.False(target.CanExecute("Unknown", null));
        target.Execute("Unknown", null);
        target.Execute("CropTool", null);
        Assert.Equal(0, crop.Runs);

        target.RemoveCommand("CropTool");
        crop.Enabled = true;
        Assert.False(target.CanExecute("CropTool", null));
        Assert.NotNull(removed);
        Assert.True(removed.Removed.Contains("CropTool"));
    }
}
