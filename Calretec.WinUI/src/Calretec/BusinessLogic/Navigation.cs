using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Calretec.WinUI;
using uCoreServices;

namespace Calretec.BusinessLogic
{
    /// <summary>The frame the pages are shown in.</summary>
    public interface IMainFrame
    {
        UIElement CurrentControl { get; }

        void Navigate(UserControl newControl, CompletedAnimationFromTo callback, uState state, NavigationTransition transition = NavigationTransition.Slide);

        void GoBack(UserControl newControl, CompletedAnimationFromTo callback, uState state, NavigationTransition transition = NavigationTransition.Slide);
    }

    /// <summary>A page told when the transition that took it away has ended.</summary>
    public interface ICompletedAnimationFrom
    {
        void Completed();
    }

    /// <summary>A page told when the transition that brought it in has ended.</summary>
    public interface ICompletedAnimationTo
    {
        void Completed();
    }

    /// <summary>The last page switch: the page types left and entered, and the state entered.</summary>
    public sealed class SharedShellArgs
    {
        public static SharedShellArgs Instance { get; } = new SharedShellArgs();

        public string FromPage { get; set; }

        public string ToPage { get; set; }

        public uState State { get; set; }
    }

    /// <summary>
    /// The program's collector of usage events, called with a coded event number. Its sink is not
    /// held by any part: it records nothing.
    /// </summary>
    public sealed class CentralCollectSink
    {
        public static CentralCollectSink Instance { get; } = new CentralCollectSink();

        public void Dispatch(int eventCode, object data)
        {
        }
    }
}
