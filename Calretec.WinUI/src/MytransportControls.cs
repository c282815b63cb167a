namespace Calretec.WinUI
{
    using System;
    using System.Linq;
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;

    ///<summary>
    ///Defines a player/video control MediaTransportControl control.
    ///</summary>
    public class MyTransportControls : MediaTransportControls
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="MyTransportControls"/> class.
        ///</summary>
        public MyTransportControls() => this.DefaultStyleKey = typeof(MediaTransportControls);

        ///<summary>
        ///Occurs when the panel visibility changed.
        ///</summary>
        public event EventHandler<bool>? PanelVisibilityChanged;

        ///<summary>
        ///Occurs when one of the own control buttons got clicked. Argument: button name.
        ///</summary>
        public event EventHandler<string>? ControlClicked;

        ///<summary>
        ///Hooks the controller visual state group and the own control buttons once the template is applied.
        ///</summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without a LayoutRoot grid in the template, neither the state group nor the buttons
            // are hooked.
            if (this.GetTemplateChild("LayoutRoot") is not Grid layoutGrid)
            {
                return;
            }

            // The group name MyControllerState and the state MyVisible must match the control
            // template; with no such group, PanelVisibilityChanged is never raised.
            VisualStateGroup? visualStateGroup = VisualStateManager.GetVisualStateGroups(layoutGrid).FirstOrDefault(sb => sb.Name == "MyControllerState");
            if (visualStateGroup is not null)
            {
                visualStateGroup.CurrentStateChanged += this.OnCurrentStateChanged;
            }

            // The state group name, not the button name, is passed to ControlClicked, so handlers
            // compare against names such as "VolumeState".
            this.HookButton("VolumeButton", "VolumeState");
            this.HookButton("ZoomButton", "ZoomState");
            this.HookButton("FullWindowButton", "FullWindowState");
        }

        private void HookButton(string buttonName, string groupName)
        {
            void OnButtonClicked(object sender, RoutedEventArgs e)
            {
                this.ControlClicked?.Invoke(this, groupName);
                if (groupName == "FullWindowState")
                {
                    // On click the full-window button shows the FullScreen symbol; it shows Cancel
                    // only until it is first clicked.
                    if (this.GetTemplateChild(buttonName) is AppBarButton { } btn)
                    {
                        btn.Icon = new SymbolIcon(Symbol.FullScreen);
                    }
                }
            }

            // A missing or non-Button template part is skipped without error, and that button then
            // raises no ControlClicked.
            if (this.GetTemplateChild(buttonName) is Button button)
            {
                button.Click += OnButtonClicked;
                if (groupName == "FullWindowState")
                {
                    if (button is AppBarButton { } btn)
                    {
                        btn.Icon = new SymbolIcon(Symbol.Cancel);
                    }
                }
            }
        }

        /// <summary>
        /// The argument is true only when the new state is named MyVisible; every other state
        /// reports the panel as hidden.
        /// </summary>
        private void OnCurrentStateChanged(object sender, VisualStateChangedEventArgs e) =>
            PanelVisibilityChanged?.Invoke(this, e.NewState.Name == "MyVisible");
    }
}
