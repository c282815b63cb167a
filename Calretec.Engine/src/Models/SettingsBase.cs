using Newtonsoft.Json;
using Calretec.Core.MVVM;
using Calretec.Controls.Commands;
using Calretec.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calretec.Engine.Models
{
    /// <summary>
    /// Base class for settings models that support reset and defaults.
    /// </summary>
    public partial class SettingsBase : NotificationObject
    {
        /// <summary>
        /// Owning settings collection; the reset and new-preset commands dereference it, so it must
        /// be set before either command runs.
        /// </summary>
        internal Settings Parent;

        #region Merged Changes

        /// <summary>
        /// Raised by BeginMergedChanges and EndMergedChanges so listeners can treat the changes in
        /// between as one block.
        /// </summary>
        public event EventHandler MergeStarted;
        public event EventHandler MergeEnded;

        /// <summary>
        /// Raises MergeStarted to begin a merged changes block.
        /// </summary>
        protected void BeginMergedChanges() => MergeStarted?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Raises MergeEnded to end a merged changes block.
        /// </summary>
        protected void EndMergedChanges() => MergeEnded?.Invoke(this, EventArgs.Empty);

        #endregion

        /// <summary>
        /// Returns the name unchanged; no prefix is added.
        /// </summary>
        public string GetFullPropertyName(string propertyName) => propertyName;

        #region Commands and Buttons

        private RelayCommandOld _ResetCommand;
        [JsonIgnore]
        public RelayCommandOld ResetCommand
        {
            get => _ResetCommand;
            set => SetAndRaisePropertyChanged(ref _ResetCommand, value);
        }

        private RelayCommandOld _NewPresetCommand;
        [JsonIgnore]
        public RelayCommandOld NewPresetCommand
        {
            get => _NewPresetCommand;
            set => SetAndRaisePropertyChanged(ref _NewPresetCommand, value);
        }

        public SettingsBase()
        {
            // Updates are suppressed around the reset so the parent sees one change rather than
            // one per restored property.
            ResetCommand = new RelayCommandOld(
                _ =>
                {
                    // Must be paired with OnReseted below; an exception from OnResetCore would
                    // skip it.
                    Parent.OnReseting();

                    OnResetCore();

                    // A reset always leaves the settings active, even if they were disabled
                    // before.
                    IsActive = true;

                    // Ensure dependent property notifications propagate
                    RaisePropertyChanged(nameof(IsActive));
                    // IsDefault and AffectsRender are computed, so nothing raises them when the
                    // underlying properties change; they must be raised by hand.
                    RaisePropertyChanged(nameof(IsDefault));
                    RaisePropertyChanged(nameof(AffectsRender));

                    Parent.OnReseted();
                },
                _ => !IsActive || !IsDefault);

            // Like reset, a preset can only be made when the settings are inactive or differ from
            // defaults.
            NewPresetCommand = new RelayCommandOld(
                _ => Parent.OnNewPreset(this),
                _ => !IsActive || !IsDefault);
        }

        /// <summary>
        /// DeclaredOnly limits this to the concrete type's own properties, so inherited ones such
        /// as IsActive are not reset or compared.
        /// </summary>
        private List<System.Reflection.PropertyInfo> GetSettingsProperties()
            => GetType().GetProperties(System.Reflection.BindingFlags.Instance |
                                        System.Reflection.BindingFlags.Public |
                                        System.Reflection.BindingFlags.DeclaredOnly).ToList();

        /// <summary>
        /// Resets the settings to their default values.
        /// </summary>
        protected virtual void OnResetCore()
        {
            // Create a dummy instance of the same type to extract default values
            var dummy = Activator.CreateInstance(GetType());

            // Get the properties defined on the current object
            var properties = GetSettingsProperties();

            // Iterate through each property on the current object
            foreach (var property in properties)
            {
                // Check if the property can be read and written
                if (!property.CanRead || !property.CanWrite)
                {
                    // Read-only and write-only properties cannot be copied from the default
                    // instance.
                    continue;
                }
                // Check if the property has the JsonIgnore attribute
                var attributes = property.GetCustomAttributes(typeof(JsonIgnoreAttribute), true);
                // JsonIgnore marks transient state (commands, drag flags, kernels) that is not
                // part of the saved settings.
                if (attributes != null && attributes.Length > 0)
                {
                    continue;
                }
                // Set the value to the default value
                try
                {
                    // Any exception from a setter is swallowed, so that property keeps its current
                    // value and the loop goes on.
                    property.SetValue(this, property.GetValue(dummy, null), null);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Only double, string, int, bool, Color and enum properties are compared; any other type
        /// counts as equal.
        /// </summary>
        internal bool PropertyIsEqual(SettingsBase x, System.Reflection.PropertyInfo property)
        {
            if (property.PropertyType == typeof(double))
            {
                // Exact double comparison: 0.1 and 0.1000001 are different, and a NaN never equals
                // itself, so a NaN value is never default.
                if ((double)property.GetValue(this, null) != (double)property.GetValue(x, null))
                    return false;
            }
            else if (property.PropertyType == typeof(string))
            {
                if ((string)property.GetValue(this, null) != (string)property.GetValue(x, null))
                    return false;
            }
            else if (property.PropertyType == typeof(int))
            {
                if ((int)property.GetValue(this, null) != (int)property.GetValue(x, null))
                    return false;
            }
            else if (property.PropertyType == typeof(bool))
            {
                if ((bool)property.GetValue(this, null) != (bool)property.GetValue(x, null))
                    return false;
            }
            else if (property.PropertyType == typeof(System.Windows.Media.Color))
            {
                if ((System.Windows.Media.Color)property.GetValue(this, null) != (System.Windows.Media.Color)property.GetValue(x, null))
                    return false;
            }
            else if (property.PropertyType.IsEnum)
            {
                // Enums are compared by name, so two values sharing a name are treated as equal.
                if (Enum.GetName(property.PropertyType, property.GetValue(this, null)) != Enum.GetName(property.PropertyType, property.GetValue(x, null)))
                    return false;
            }
            return true;
        }

        [JsonIgnore]
        public virtual bool IsDefault
        {
            // Builds a fresh instance on every read, so a derived type needs a public
            // parameterless constructor and this is not cheap to call often.
            get
            {
                // Create a dummy instance of the same type to extract default values
                object dummy = Activator.CreateInstance(GetType());

                // Get the properties defined on the current object
                var properties = GetSettingsProperties();

                // Iterate through each property on the current object
                foreach (var property in properties)
                {
                    // Computed and UI state flags are skipped; IsSelected is matched by name
                    // because it is not declared here.
                    if (property.Name == nameof(IsIdentity) ||
                        property.Name == nameof(IsDefault) ||
                        property.Name == nameof(AffectsRender) ||
                        property.Name == nameof(IsActive) ||
                        property.Name == "IsSelected")
                        continue;
                    // Check if the property can be written
                    if (!property.CanWrite)
                        continue;
                    // Get the JsonIgnoreAttribute
                    var attributes = property.GetCustomAttributes(typeof(JsonIgnoreAttribute), true);
                    if (attributes != null && attributes.Length > 0)
                        continue;

                    // Check if the current property value is equal to the dummy instance's value
                    if (!PropertyIsEqual(dummy as SettingsBase, property))
                    {
                        // Stops at the first property that differs from the fresh instance.
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Types override this to say when their current values have no visible effect, even if
        /// they are not at defaults.
        /// </summary>
        [JsonIgnore]
        public virtual bool IsIdentity => IsDefault;

        /// <summary>
        /// Raised together because IsDefault and AffectsRender depend on every other property.
        /// </summary>
        internal virtual void UpdateDependentProperties()
        {
            RaisePropertyChanged(nameof(IsDefault));
            RaisePropertyChanged(nameof(IsActive));
            RaisePropertyChanged(nameof(AffectsRender));
        }

        private bool _IsActive = true;
        public bool IsActive
        {
            get => _IsActive;
            set => SetAndRaisePropertyChanged(ref _IsActive, value);
        }

        /// <summary>
        /// Depends on IsActive and IsIdentity; changing either one needs a notification for this
        /// too.
        /// </summary>
        [JsonIgnore]
        public bool AffectsRender => IsActive && !IsIdentity;

        #endregion
    }

    /// <summary>
    /// Event arguments carrying a SettingsBase instance.
    /// </summary>
    public sealed class SettingsBaseEventArgs : EventArgs
    {
        public SettingsBaseEventArgs() { }

        private SettingsBase _Settings;
        public SettingsBase Settings
        {
            get => _Settings;
            set => _Settings = value;
        }
    }
}
