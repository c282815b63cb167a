/*
 * Base for shader-based masks: each subclass supplies a compiled pixel shader, and this class
 * exposes an Input brush for the shader to sample plus Start and End values fed to its constant
 * registers.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Calretec.Engine.Tools
{
    public abstract class MaskEffect : ShaderEffect
    {
        /// <summary>
        /// Bound to sampler register 0 of the shader.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(MaskEffect), 0);

        /// <summary>
        /// Start goes to shader constant register 0 and End to register 1, with defaults 0.0 and
        /// 1.0.
        /// </summary>
        public static readonly DependencyProperty StartProperty =
            DependencyProperty.Register("Start", typeof(double), typeof(MaskEffect),
            new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

        public static readonly DependencyProperty EndProperty =
            DependencyProperty.Register("End", typeof(double), typeof(MaskEffect),
                new UIPropertyMetadata(1.0, PixelShaderConstantCallback(1)));

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Brush Input
        {
            get
            {
                return (Brush)GetValue(InputProperty);
            }
            set
            {
                SetValue(InputProperty, value);
            }
        }

        public double Start
        {
            get
            {
                return (double)GetValue(StartProperty);
            }
            set
            {
                SetValue(StartProperty, value);
            }
        }

        public double End
        {
            get
            {
                return (double)GetValue(EndProperty);
            }
            set
            {
                SetValue(EndProperty, value);
            }
        }

        /// <summary>
        /// Called from the base constructor, so an override runs before the subclass constructor
        /// body and must not rely on its own instance fields.
        /// </summary>
        protected abstract PixelShader GetPixelShader();

        public MaskEffect()
        {
            PixelShader = GetPixelShader();
            // Pushes the current values to the shader once, because the constant callbacks fire
            // only when a value later changes.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(StartProperty);
            UpdateShaderValue(EndProperty);
        }
    }
}
