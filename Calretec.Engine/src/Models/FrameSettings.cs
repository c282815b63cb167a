/*
 * Selects a decorative frame by id and tracks what that frame allows. Setting FrameId looks the id
 * up in FrameIdToFrameConverter.Frames and sets CanRotate, CanOutside and CanColorize from the
 * match, inside one merged change. HasOptions is derived from the rotate and colorize flags and is
 * raised again when either changes. The rotate commands step Angle by 90 degrees. FrameId,
 * ScaleFactor, Angle and Color are serialized; the capability flags, Outside and the commands are
 * JsonIgnore.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Calretec.Engine.Converters;
using Calretec.Imaging.BitmapSources;
using Newtonsoft.Json;
using Calretec.Controls.Commands;

namespace Calretec.Engine.Models
{
    public class FrameSettings : SettingsBase
    {
        //private Members Region Start
        private string _frameId;

        private bool _canOutside;

        private int _angle;

        /// <summary>
        /// Default colour is white.
        /// </summary>
        private Color? _color = new Color?(Colors.White);

        private double _scale = 1.0;

        private bool _outside = true;

        private RelayCommandOld _rotateLeft;

        private RelayCommandOld _rotateRight;

        bool _canRotate;
        bool _canColorize;  

        public FrameSettings()
        {
            // Both commands ignore their argument and only change Angle.
            RotateLeftCommand = new RelayCommandOld(OnRotateLeftCommand);
            RotateRightCommand = new RelayCommandOld(OnRotateRightCommand);
        }

        public string FrameId
        {
            get
            {
                return this._frameId;
            }
            set
            {
                // BeginMergedChanges and EndMergedChanges bracket the id change and the flag
                // updates it triggers. EndMergedChanges runs even when the value didn't change, so
                // the two calls stay paired.
                this.BeginMergedChanges();
                if (base.SetAndRaisePropertyChanged<string>(ref this._frameId, value, "FrameId"))
                {
                    // A matching frame sets the flags from its data and resets Angle to 0.
                    // CanOutside is true only when OpaqueWidth is above 0.
                    var frame = FrameIdToFrameConverter.Frames.FirstOrDefault(new Func<Frame, bool>(this.OnCompareFrame));
                    if (frame != null)
                    {
                        CanRotate = frame.CanRotate;
                        CanOutside = frame.OpaqueWidth > 0;
                        CanColorize = frame.Colorizable;
                        Angle = 0;
                    }
                    else
                    {
                        // An unknown or null id clears all three flags but leaves Angle unchanged.
                        CanRotate = false;
                        CanColorize = false;
                        CanOutside = false;
                    }
                }
                this.EndMergedChanges();
            }
        }

        public override bool IsIdentity
        {
            get
            {
                // Identity means no frame is selected, that is, the id is null or empty.
                return string.IsNullOrEmpty(_frameId);
            }
        }

        protected override void OnResetCore()
        {
            base.OnResetCore();
            // Setting FrameId to null already clears the flags through the setter. The other lines
            // restore ScaleFactor, Outside and Angle; Color isn't reset.
            FrameId = null;
            ScaleFactor = 1.0;
            Outside = true;
            CanOutside = false;
            Angle = 0;
            CanRotate = false;
            CanColorize = false;
        }

        public double ScaleFactor
        {
            get
            {
                return this._scale;
            }
            set
            {
                base.SetAndRaisePropertyChanged<double>(ref this._scale, value, "ScaleFactor");
            }
        }

        [JsonIgnore]
        public bool Outside
        {
            get
            {
                return this._outside;
            }
            set
            {
                base.SetAndRaisePropertyChanged<bool>(ref this._outside, value, "Outside");
            }
        }

        [JsonIgnore]
        public bool CanOutside
        {
            get
            {
                return this._canOutside;
            }
            set
            {
                base.SetAndRaisePropertyChanged<bool>(ref this._canOutside, value, "CanOutside");
            }
        }

        public int Angle
        {
            get
            {
                return this._angle;
            }
            set
            {
                base.SetAndRaisePropertyChanged<int>(ref this._angle, value, "Angle");
            }
        }

        public Color? Color
        {
            get
            {
                return this._color;
            }
            set
            {
                base.SetAndRaisePropertyChanged<Color?>(ref this._color, value, "Color");
            }
        }

        [JsonIgnore]
        public RelayCommandOld RotateLeftCommand
        {
            get
            {
                return this._rotateLeft;
            }
            set
            {
                base.SetAndRaisePropertyChanged<RelayCommandOld>(ref this._rotateLeft, value, "RotateLeftCommand");
            }
        }

        [JsonIgnore]
        public RelayCommandOld RotateRightCommand
        {
            get
            {
                return this._rotateRight;
            }
            set
            {
                base.SetAndRaisePropertyChanged<RelayCommandOld>(ref this._rotateRight, value, "RotateRightCommand");
            }
        }

        private void OnRotateLeftCommand(object arg)
        {
            // 0 wraps to 270; any other angle drops by 90, so 180 becomes 90. Starting from 0, 90,
            // 180 or 270, the result stays in that set.
            this.Angle = ((this.Angle == 0) ? 270 : (this.Angle - 90));
        }

        private void OnRotateRightCommand(object arg)
        {
            // 270 wraps to 0 through the modulo.
            this.Angle = (this.Angle + 90) % 360;
        }

        [JsonIgnore]
        public bool CanRotate
        {
            get
            {
                return _canRotate;
            }
            set
            {
                if (SetAndRaisePropertyChanged(ref _canRotate, value) == false)
                {
                    return;
                }
                // HasOptions is derived from this flag, so it is raised too.
                RaisePropertyChanged("HasOptions");
            }
        }

        [JsonIgnore]
        public bool CanColorize
        {
            get
            {
                return _canColorize;
            }
            set
            {
                if (SetAndRaisePropertyChanged(ref _canColorize, value) == false)
                {
                    return;
                }
                RaisePropertyChanged("HasOptions");
            }
        }

        [JsonIgnore]
        public bool HasOptions
        {
            get
            {
                return _canColorize || _canRotate;
            }
        }

        /// <summary>
        /// FirstOrDefault predicate using ordinal string equality, so the match is case-sensitive.
        /// </summary>
        private bool OnCompareFrame(Frame frame)
        {
            return frame.Id == this._frameId;
        }
    }
}
