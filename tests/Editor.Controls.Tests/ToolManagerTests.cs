/*
 * Checks how ToolManager switches tools and follows the ViewService it is given. Two fake tools
 * write each activation as "+name" and each deactivation as "-name" into one shared list, so the
 * order of calls can be compared with an expected sequence. Every ActiveToolChanged event is
 * collected as well.
 */
using System.Collections.Generic;
using Calretec.DesignSurface.Views;
using Calretec.Documents;
using Editor.DesignSurface.Tools;
using Xunit;

namespace Editor.Controls.Tests
{
    public class ToolManagerTests
    {
        private sealed class FakeTool : ITool
        {
            private readonly List<string> log;
            private readonly string name;

            public FakeTool(string name, List<string> log)
            {
                this.name = name;
                this.log = log;
            }

            public ToolBehaviorBase CreateToolBehavior() => null;
            public string Caption => this.name;
            public ToolCategory Category => ToolCategory.Tools;
            public object Icon { get; set; }
            public void Activate() => this.log.Add("+" + this.name);
            public void Deactivate() => this.log.Add("-" + this.name);
            public SceneView ActiveView => null;
            public bool IsActive => true;
            public bool IsVisible => true;
            public ToolBehaviorContext GetActiveViewContext() => null;
            public ToolContext ToolContext => null;
        }

        private sealed class FakeView : View
        {
        }

        [Fact]
        public void SwitchingToolsDeactivatesTheOldOne_AndAViewChangeReactivatesTheActiveTool()
        {
            var log = new List<string>();
            var views = new ViewService(new DocumentService());
            var manager = new ToolManager(views);
            var crop = new FakeTool("crop", log);
            var pan = new FakeTool("pan", log);
            manager.Add(crop);
            manager.Add(pan);
            var changed = new List<ITool>();
            manager.ActiveToolChanged += (s, e) => changed.Add(e.Tool);

            manager.ActiveTool = crop;
            manager.ActiveTool = pan;
            // Setting the tool that is already active logs nothing and raises no event, so the log
            // has no extra "+pan" here and the event list holds only crop and pan.
            manager.ActiveTool = pan;
            // A new active view deactivates and then reactivates the current tool, which gives the
            // closing "-pan", "+pan". The view is also expected to be listed in views.Views
            // afterwards.
            views.ActiveView = new FakeView();

            Assert.Equal(new[] { "+crop", "-crop", "+pan", "-pan", "+pan" }, log);
            Assert.Equal(new ITool[] { crop, pan }, changed);
            // Both tools are FakeTool instances, and the lookup by type is expected to return
            // crop, the one added first.
            Assert.Same(crop, manager.FindTool(typeof(FakeTool)));
            Assert.Single(views.Views);
        }
    }
}
