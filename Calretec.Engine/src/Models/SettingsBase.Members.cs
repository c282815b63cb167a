using System.Reflection;
using Newtonsoft.Json;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// The members Settings, the groups and the view model call on a settings group.
    /// </summary>
    public partial class SettingsBase
    {
        /// <summary>
        /// The Settings this group belongs to (set by Settings when it hooks the group); the same
        /// reference as Parent.
        /// </summary>
        [JsonIgnore]
        internal Settings Host
        {
            get => Parent;
            set => Parent = value;
        }

        /// <summary>
        /// Back to defaults and active, as the group's Reset button does, but without opening a
        /// change block of its own: Settings.Reset runs inside the caller's block.
        /// </summary>
        public void Reset()
        {
            OnResetCore();
            IsActive = true;
            UpdateDependentProperties();
        }

        /// <summary>Same rule as the Reset button: inactive, or not at defaults.</summary>
        public bool CanReset() => !IsActive || !IsDefault;

        /// <summary>True when the group leaves the image unchanged (inactive or identity).</summary>
        public bool GetIsIdentity() => !AffectsRender;

        /// <summary>True when the property has the same value here as on target.</summary>
        public bool IsDefaultValue(SettingsBase target, PropertyInfo property) => PropertyIsEqual(target, property);

        /// <summary>
        /// A value of the group changed, so whether it can be reset or saved as a preset may have
        /// changed too.
        /// </summary>
        internal void NotifyPresetChanged()
        {
            ResetCommand?.RaiseCanExecuteChanged();
            NewPresetCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A list inside the group changed (items added, removed or replaced). The list change
        /// records its own undo unit; this only raises a plain change named after the group's
        /// type, so the view model renders again.
        /// </summary>
        protected void OnChanged() => RaisePropertyChanged(GetType().Name);

        protected void OnCoreSettingChanged() => OnChanged();

        internal virtual void OnMaskChanged() => OnChanged();

        protected void ForceChange() => OnChanged();

        protected void InvalidateSettings() => OnChanged();

        protected void OnPropertyChanged() => OnChanged();
    }
}
