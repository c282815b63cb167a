/*
 * A WPF ShaderEffect that runs a compiled pixel shader from the assembly resource
 * Tools/ColorWheelEffect.ps over its Input brush. HueStart, HueEnd, HueSmoothness and Opacity are
 * double dependency properties bound to shader constant registers 0 to 3 through
 * PixelShaderConstantCallback. Setting one of them copies the new value into its register, and
 * Input is sampler register 0. The constructor loads the shader and then pushes the current value
 * of every property to it.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.ComponentModel;

namespace Calretec.Engine.Tools
{
    public class BasicColorWheelEffect : ShaderEffect
    {
        /// <summary>
        /// Hidden from designer serialization. The brush is sampled by the shader through sampler
        /// register 0.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public System.Windows.Media.Brush Input
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(InputProperty);
            }
            set
            {
                SetValue(InputProperty, value);
            }
        }
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(BasicColorWheelEffect), 0);

        public double HueStart
        {
            get
            {
                return (double)GetValue(HueStartProperty);
            }
            set
            {
                SetValue(HueStartProperty, value);
            }
        }
        /// <summary>
        /// Callback 0 copies each new value into float constant c0. The default is −1/12, about
        /// −0.083.
        /// </summary>
        public static readonly DependencyProperty HueStartProperty = DependencyProperty.Register("HueStart", typeof(double), typeof(BasicColorWheelEffect), new UIPropertyMetadata(-1.0 / 12.0, PixelShaderConstantCallback(0)));

        public double HueEnd
        {
            get
            {
                return (double)GetValue(HueEndProperty);
            }
            set
            {
                SetValue(HueEndProperty, value);
            }
        }
        /// <summary>
        /// Register c1, with a default of 1/12, about 0.083, which is symmetric to HueStart.
        /// </summary>
        public static readonly DependencyProperty HueEndProperty = DependencyProperty.Register("HueEnd", typeof(double), typeof(BasicColorWheelEffect), new UIPropertyMetadata(1.0 / 12.0, PixelShaderConstantCallback(1)));

        public double HueSmoothness
        {
            get
            {
                return (double)GetValue(HueSmoothnessProperty);
            }
            set
            {
                SetValue(HueSmoothnessProperty, value);
            }
        }
        /// <summary>
        /// Register c2, with a default of 1/72, about 0.014.
        /// </summary>
        public static readonly DependencyProperty HueSmoothnessProperty = DependencyProperty.Register("HueSmoothness", typeof(double), typeof(BasicColorWheelEffect), new UIPropertyMetadata(1.0 / 72.0, PixelShaderConstantCallback(2)));


        public double Opacity
        {
            get
            {
                return (double)GetValue(OpacityProperty);
            }
            set
            {
                SetValue(OpacityProperty, value);
            }
        }
        /// <summary>
        /// Register c3, with a default of 1/4.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(BasicColorWheelEffect), new UIPropertyMetadata(1.0 / 4.0, PixelShaderConstantCallback(3)));

        public BasicColorWheelEffect()
        {
            // The shader is assigned before any values are pushed.
            PixelShader = GetPixelShader();


            // Update the value of the input property of the shader.
            UpdateShaderValue(InputProperty);

            // Pushes defaults to the shader, since property-changed callbacks only fire on later
            // changes.
            UpdateShaderValue(HueStartProperty);
            UpdateShaderValue(HueEndProperty);
            UpdateShaderValue(HueSmoothnessProperty);
            UpdateShaderValue(OpacityProperty);
        }

        /// <summary>
        /// Returns a new pixel shader instance.
        /// </summary>
        public PixelShader GetPixelShader()
        {
            // Each call creates a new PixelShader, loaded from a pack URI that UriHelper builds
            // for this assembly.
            return new PixelShader
            {
                UriSource = UriHelper.MakePackUri("Tools/ColorWheelEffect.ps", typeof(BasicColorWheelEffect).Assembly)
            };
        }
    }
}
