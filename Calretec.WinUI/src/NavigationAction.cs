namespace Calretec.WinUI
{
    using Microsoft.UI.Xaml;
    using uCoreServices;

    ///<summary>Represents an already-capsuled navigation action between states.</summary>
    ///<param name="oldControl">The current state's UI element.</param>
    ///<param name="newControl">The target state's UI element.</param>
    ///<param name="toState">The target state.</param>
    ///<param name="callback">The callback to be executed afterwards.</param>
    public record NavigationAction(
        UIElement oldControl, UIElement newControl, uState toState, CompletedAnimationFromTo callback);
}
