// Stand-in for CommunityToolkit.WinUI.Animations (NuGet, not served here), used only when the build does
// not run on Windows (see WinUI.Stubs.targets). Only the types and members part 001 uses; no animation runs.
using System;
using System.Collections.ObjectModel;
using Microsoft.UI.Xaml;

namespace CommunityToolkit.WinUI.Animations
{
    public abstract class Animation : DependencyObject
    {
        public TimeSpan? Duration { get; set; }
    }

    public abstract class Animation<TValue, TKeyFrame> : Animation
    {
        public TValue From { get; set; }

        public TValue To { get; set; }
    }

    public class OpacityAnimation : Animation<double?, double> { }

    public class TranslationAnimation : Animation<string, string> { }

    public class ScalarAnimation : Animation<double?, double>
    {
        public string Target { get; set; }
    }

    public sealed class ImplicitAnimationSet : Collection<Animation> { }

    public static class Implicit
    {
        public static void SetShowAnimations(UIElement element, ImplicitAnimationSet value) { }

        public static void SetHideAnimations(UIElement element, ImplicitAnimationSet value) { }
    }
}
