using Calretec.Core.MVVM;
using Calretec.Imaging.BitmapSources;
using System.Linq;
using Calretec.Engine.Converters;
using Newtonsoft.Json;
using Calretec.Imaging;
namespace Calretec.Engine.Models {
    /// <summary>
    /// Represents a texture.
    /// </summary>
    public class TextureSettings : SettingsBase {
        private double intensity = 1;
        private double offsetX = 0.5;
        private double offsetY = 0.5;
        private TextureBlendMode blendMode = TextureBlendMode.Luminosity;
        private string textureId;
        private bool fill;
        private bool linear;
		/// <summary>
		/// Initializes an instance.
		/// </summary>
        public TextureSettings() {

        }
        /// <summary>
        /// Gets or sets the chosen texture <see cref="Texture.Id"/>.
        /// </summary>
        public string TextureId {
            get {
                return this.textureId;
            }
            set {
                // Setting the id and the blend mode it implies are grouped into one merged change.
                this.BeginMergedChanges();
                if(this.SetAndRaisePropertyChanged(ref this.textureId, value, nameof(TextureId))) {
                    // Unknown ids keep the current blend mode.
                    var texture = TextureIdToTextureConverter.Textures.FirstOrDefault(a => a.Id == this.textureId);
                    if(texture != null)
                        this.BlendMode = texture.DefaultBlendMode;
                }
                this.EndMergedChanges();
            }
        }
		/// <summary>
		/// Returns true if there is no texture, or the <see cref="Intensity"/> is zero.
		/// </summary>
		public override bool IsIdentity {
			get {
				// A null or empty id means no texture is applied.
				return string.IsNullOrEmpty(this.textureId) || DoubleExtensions.IsZero(this.Intensity);
			}
		}
		/// <summary>
		/// Gets or sets the opacity of the texture.
		/// </summary>
        public double Intensity {
            get { return this.intensity; }
            set {
                this.SetAndRaisePropertyChanged(ref this.intensity, value, nameof(Intensity));
            }
        }
        /// <summary>
        /// Gets or sets the horizontal offset of the texture in relative offsets.
        /// </summary>
        [JsonIgnore]
        public double OffsetX {
            get { return this.offsetX; }
            set {
                this.SetAndRaisePropertyChanged(ref this.offsetX, value, nameof(OffsetX));
            }
        }
        /// <summary>
        /// Gets or sets the vertical offset of the texture in relative offsets.
        /// </summary>
        [JsonIgnore]
        public double OffsetY {
            get { return this.offsetY; }
            set {
                this.SetAndRaisePropertyChanged(ref this.offsetY, value, nameof(OffsetY));
            }
        }
        /// <summary>
        /// Gets or sets the <see cref="TextureBlendMode"/> the texture blends in with the image.
        /// </summary>
        public TextureBlendMode BlendMode {
            get { return this.blendMode; }
            set { this.SetAndRaisePropertyChanged(ref this.blendMode, value, nameof(BlendMode)); }
        }
		/// <summary>
		/// Gets or sets whether the texture should be filled or just covered.
		/// </summary>
		public bool Fill {
			get {
				return this.fill; 
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.fill, value, nameof(Fill));
			}
		}
		/// <summary>
		/// Determines whether the <see cref="TextureSettings.TextureId"/> is linear light space or not.
		/// </summary>
		[JsonIgnore]
		public bool Linear {
			get {
				return this.linear;
			}
			set {
				this.SetAndRaisePropertyChanged(ref this.linear, value, nameof(Linear));
			}
		}
    }
}
