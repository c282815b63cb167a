/*
 * Checks that the shared Messages bus delivers a published message only to observers of a matching
 * type. Observers of ToolbarToggle are expected to get the ToolbarToggleKeywords message. Neither
 * observer should get the MenuExecuteAction or the null SearchTextSubmitted. The using statements
 * end both subscriptions, so later tests on the same singleton receive nothing here.
 */
using System;
using System.Collections.Generic;
using Calretec.BusinessLogic;
using Xunit;

namespace Calretec.WinUI.Tests;

public class BusTests
{
    [Fact]
    public void Observers_get_only_the_messages_of_their_type()
    {
        var texts = new List<string>();
        var toggles = new List<bool>();
        using var a = Messages.Instance.Observe<SearchTextSubmitted>().Subscribe(m => texts.Add(m.text));
        using var b = Messages.Instance.Observe<ToolbarToggle>().Subscribe(m => toggles.Add(m.visible));

        Messages.Instance.Publish(new SearchTextSubmitted("beach"));
        Messages.Instance.Publish(new ToolbarToggleKeywords(true));
        Messages.Instance.Publish(new MenuExecuteAction("Import"));
        // A null message must reach no observer; the texts observer would throw reading m.text.
        Messages.Instance.Publish<SearchTextSubmitted>(null);

        Assert.Equal(new[] { "beach" }, texts);
        Assert.Equal(new[] { true }, toggles);
    }
}
