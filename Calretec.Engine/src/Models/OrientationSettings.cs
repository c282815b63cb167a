/*
 * Holds the rotation and the horizontal and vertical flips for an image, counting effective
 * changes in a version number.
 */
using Newtonsoft.Json;


namespace Calretec.Engine.Models
{
    public class OrientationSettings : SettingsBase
    {
        /// <summary>
        /// Static, so the counter is shared by every instance: a change on any instance raises
        /// Version for all of them. Each setter increments it only when SetAndRaisePropertyChanged
        /// reports that the value changed.
        /// </summary>
        public static int _version = 0;
        private int _rotate = 0;
        private bool _flipX = false;
        private bool _flipY = false;

        public OrientationSettings() { }
        public int Rotate
        {
            get => _rotate;
            set
            {
                if (!SetAndRaisePropertyChanged(ref _rotate, value)) return;
                _version++;
            }
        }

        public bool FlipX
        {
            get => _flipX;
            set
            {
                if (!SetAndRaisePropertyChanged(ref _flipX, value)) return;
                _version++;
            }
        }

        public bool FlipY
        {
            get => _flipY;
            set
            {
                if (!SetAndRaisePropertyChanged(ref _flipY, value)) return;
                _version++;
            }
        }

        [JsonIgnore]
        public int Version => _version;
    }
}
