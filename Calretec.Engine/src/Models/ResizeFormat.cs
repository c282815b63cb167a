/*
 * Loads resize presets, grouped into named formats, from a JSON file beside the application and
 * relays each preset's apply action to one shared event. ResizePresetManager.Current creates the
 * single manager on first read. Its constructor fills the static Formats collection and subscribes
 * to the ApplyEvent of every loaded preset. A preset's ApplyCommand raises that preset's
 * ApplyEvent, and the manager re-raises it with the preset as sender, so callers subscribe once to
 * Current.ApplyEvent. Formats stays empty until Current has been read at least once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Core;
using System.IO;

namespace Calretec.Engine.Models
{
    public class ResizeFormat
    {
        public ResizeFormat(string title)
        {
            Name = title;
            Presets = new ObservableCollection<ResizePreset>();
        }

        public string Name { get; set; }
        public ObservableCollection<ResizePreset> Presets { get; private set; }

        public override string ToString()
        {
            return Name;
        }


    }

    public class ResizePreset
    {
        /// <summary>
        /// Json.NET binds this constructor by parameter name, and the JsonProperty attributes map
        /// the DesiredWidth and DesiredHeight keys onto dw and dh. When both sizes are given in
        /// centimeters, the name gains a size label with Dpi truncated to an integer. For example,
        /// name "Print" with 21, 29.7 and 300 dpi gives "Print (21x29.7cm 300dpi)", and an empty
        /// name gives just "21x29.7cm 300dpi".
        /// </summary>
        public ResizePreset(string name, EnlargeMode mode, EnlargeUnit unit, [JsonProperty("DesiredWidth")] double? dw, [JsonProperty("DesiredHeight")] double? dh, double? mpix, double? percent, double dpi, bool fill)
        {
            Mode = mode;
            Unit = unit;
            DesiredWidth = dw;
            DesiredHeight = dh;
            DesiredMegapixels = mpix;
            Percentage = percent;
            Dpi = dpi;
            ResizeToFill = fill;

            Name = name;

            if (dw.HasValue && dh.HasValue && Unit == EnlargeUnit.Centimeters)
            {
                string wh = string.Format("{0}x{1}cm {2}dpi", DesiredWidth, DesiredHeight, (int)Dpi);
                Name = string.IsNullOrEmpty(name) ? wh : (Name + string.Format(" ({0})", wh));
            }

            // CanApply returns true, so the command is always enabled.
            ApplyCommand = new RelayCommandOld(OnApply, CanApply);
        }

        public double? DesiredWidth { get; set; }
        public double? DesiredHeight { get; set; }
        public double? DesiredMegapixels { get; set; }
        public double? Percentage { get; set; }
        public double Dpi { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public EnlargeUnit Unit { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public EnlargeMode Mode { get; set; }
        public string Name { get; set; }
        public bool ResizeToFill { get; set; }

        public event EventHandler ApplyEvent;

        /// <summary>
        /// Kept out of the JSON; the constructor creates a new command for each loaded preset.
        /// </summary>
        [JsonIgnore]
        public RelayCommandOld ApplyCommand { get; private set; }

        public bool CanApply(object parameter)
        {
            return true;
        }

        public void OnApply(object parameter)
        {
            // Copying the delegate first stops a handler that is removed between the null check
            // and the call from causing a NullReferenceException.
            EventHandler ev = ApplyEvent;
            if (ev != null)
            {
                ev(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class ResizePresetManager
    {
        private static ResizePresetManager _default;

        private ResizePresetManager()
        {
            // Current caches the instance, so this load runs once. A read or parse failure is
            // swallowed, and a missing or unparsable file leaves Formats empty.
            if (Formats.Count == 0)
            {
                string presetFile = Path.Combine(Path.Combine(AppUtil.AppDirectory, "Presets"), "ZoomPresets.json");
                if (File.Exists(presetFile))
                {
                    try
                    {
                        List<ResizeFormat> prsts = JsonConvert.DeserializeObject<List<ResizeFormat>>(File.ReadAllText(presetFile));
                        prsts.ForEach(p => Formats.Add(p));
                        // This subscription lets the manager's ApplyEvent fire for presets that
                        // were loaded from the file.
                        prsts.SelectMany(p => p.Presets).ForEach(p => ((ResizePreset)p).ApplyEvent += OnApply);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static ObservableCollection<ResizeFormat> _formats = new ObservableCollection<ResizeFormat>();
        public static ObservableCollection<ResizeFormat> Formats { get { return _formats; } }

        public static ResizePresetManager Current
        {
            get
            {
                if (_default == null)
                {
                    _default = new ResizePresetManager();
                }
                return _default;
            }
        }


        public event EventHandler ApplyEvent;

        private void OnApply(object a, EventArgs b)
        {
            EventHandler ev = ApplyEvent;
            if (ev != null)
            {
                // The preset is passed on as sender, so subscribers can tell which preset was
                // applied.
                ev(a, b);
            }
        }
    }

    public sealed class ResizePresetSource
    {
        private ObservableCollection<ResizeFormat> formats = new ObservableCollection<ResizeFormat>();

        private static ResizePresetSource source = new ResizePresetSource();
        public ObservableCollection<ResizeFormat> Formats { get { return formats; } }
    }
}
