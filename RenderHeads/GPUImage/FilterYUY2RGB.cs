/*
 * Converts packed YCbCr textures to RGB on the GPU using a compiled effect loaded from an embedded
 * resource. The constructor looks up the texture parameters and ten techniques (a plain and a
 * chroma-interpolating one per packing) and registers device-loss handling. It then calls
 * RestoreState to set the defaults: YUY2 with interpolation on. Callers set the input texture and
 * properties, then call ApplyState. ApplyState binds the texture and its size and selects the
 * technique from the format and interpolation flag. Dispose unregisters the device-loss handling
 * and frees the effect.
 */
using SlimDX.Direct3D9;
using SlimDX;

namespace RenderHeads.GPUImage
{
    public class FilterYUY2RGB : ImageFilter
    {
        public enum YCbCrFormat
        {
            /// <summary>
            /// ApplyState has no case for Unknown, so choosing it leaves the effect on whatever
            /// technique it last had.
            /// </summary>
            Unknown,
            YUY2,
            YUY2_HD,
            YVYU,
            UYVY,
            HDYC
        }

        private SlimDX.Direct3D9.Effect m_effect;
        private EffectHandle m_techNormal;
        private EffectHandle m_techLerp;
        private EffectHandle m_techNormal_HD;
        private EffectHandle m_techLerp_HD;
        private EffectHandle m_techHDYCNormal;
        private EffectHandle m_techHDYCLerp;
        private EffectHandle m_techYVYUNormal;
        private EffectHandle m_techYVYULerp;
        private EffectHandle m_techUYVYNormal;
        private EffectHandle m_techUYVYLerp;
        private EffectHandle m_paramTexture;
        private EffectHandle m_paramTextureSize;

        /// <summary>
        /// Chooses between the plain and the _Lerp technique of the selected format.
        /// </summary>
        private bool m_interpolateChroma;
        private YCbCrFormat m_sourceFormat;

        [FilterParam]
        public YCbCrFormat SourceFormat
        {
            get
            {
                return m_sourceFormat;
            }
            set
            {
                m_sourceFormat = value;
            }
        }

        [FilterParam]
        public bool InterpolateChroma
        {
            get
            {
                return m_interpolateChroma;
            }
            set
            {
                m_interpolateChroma = value;
            }
        }

        private Texture m_texture;
        private RenderContext m_renderer;

        public FilterYUY2RGB(RenderContext renderer)
        {
            m_renderer = renderer;
            // The effect is owned by this filter and freed in Dispose.
            m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.Shaders.YUY2_RGB.fxb");
            AddBasicDeviceLossHandler(renderer);

            // A null parent handle makes these top-level effect parameters.
            m_paramTexture = m_effect.GetParameter(null, "baseTexture");
            m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");

            m_techNormal = m_effect.GetTechnique("tYUY2_to_RGB");
            m_techLerp = m_effect.GetTechnique("tYUY2_to_RGB_Lerp");
            m_techNormal_HD = m_effect.GetTechnique("tYUY2HD_to_RGB");
            m_techLerp_HD = m_effect.GetTechnique("tYUY2HD_to_RGB_Lerp");
            m_techYVYUNormal = m_effect.GetTechnique("tYVYU_to_RGB");
            m_techYVYULerp = m_effect.GetTechnique("tYVYU_to_RGB_Lerp");
            m_techUYVYNormal = m_effect.GetTechnique("tUYVY_to_RGB");
            m_techUYVYLerp = m_effect.GetTechnique("tUYVY_to_RGB_Lerp");
            m_techHDYCNormal = m_effect.GetTechnique("tHDYC_to_RGB");
            m_techHDYCLerp = m_effect.GetTechnique("tHDYC_to_RGB_Lerp");
            
            // Sets the same defaults a later RestoreState would, so a new filter and a reset
            // filter behave alike.
            RestoreState();
        }

        /// <summary>
        /// Only the effect is disposed; the input texture belongs to whoever passed it in. The
        /// renderer, which may live on, stops calling this filter on device loss.
        /// </summary>
        public override void Dispose()
        {
            // The null check makes a second Dispose call a no-op.
            if (m_effect != null)
            {
                // The handler is detached while the effect still exists, before the effect is
                // freed.
                RemoveBasicDeviceLossHandler(m_renderer);
                m_effect.Dispose();
                m_effect = null;
            }
        }

        /// <summary>
        /// Only the texture is kept; the width and height arguments are ignored, because ApplyState
        /// reads the size from the texture itself.
        /// </summary>
        public override void SetInputTexture(Texture texture, float width, float height)
        {
            m_texture = texture;
        }

        public override void ApplyState()
        {
            // The texture is bound even when null; the size parameter is then left at its previous
            // value.
            m_effect.SetTexture(m_paramTexture, m_texture);

            if(m_texture != null)
            {
                SurfaceDescription texDesc = m_texture.GetLevelDescription(0);
                // Only X and Y carry data, taken from mip level 0. For example, a 1920x1080
                // texture gives (1920, 1080, 0, 0).
                m_effect.SetValue<Vector4>(m_paramTextureSize, new Vector4(texDesc.Width, texDesc.Height, 0.0f, 0.0f));
            }

           // setup the technique
            switch(m_sourceFormat)
            {
                // Each format maps to a _Lerp technique when chroma interpolation is on and to the
                // plain one otherwise.
                case YCbCrFormat.YUY2:
                    if(m_interpolateChroma == true)
                    {
                        m_effect.Technique = m_techLerp;
                    }
                    else
                    {
                        m_effect.Technique = m_techNormal;
                    }
                    break;
                case YCbCrFormat.YUY2_HD:
                    if(m_interpolateChroma == true)
                    {
                        m_effect.Technique = m_techLerp_HD;
                    }
                    else
                    {
                        m_effect.Technique = m_techNormal_HD;
                    }
                    break;
                case YCbCrFormat.HDYC:
                    if(m_interpolateChroma == true)
                    {
                        m_effect.Technique = m_techHDYCLerp;
                    }
                    else
                    {
                        m_effect.Technique = m_techHDYCNormal;
                    }
                    break;
                case YCbCrFormat.YVYU:
                    if(m_interpolateChroma == true)
                    {
                        m_effect.Technique = m_techYVYULerp;
                    }
                    else
                    {
                        m_effect.Technique = m_techYVYUNormal;
                    }
                    break;
                case YCbCrFormat.UYVY:
                    if(m_interpolateChroma == true)
                    {
                        m_effect.Technique = m_techUYVYLerp;
                    }
                    else
                    {
                        m_effect.Technique = m_techUYVYNormal;
                    }
                    break;
            }
        }

        public override void RestoreState()
        {
            // These defaults are YUY2 with interpolation; the constructor relies on this to
            // initialise both properties.
            m_interpolateChroma = true;
            m_sourceFormat = YCbCrFormat.YUY2;
        }

        /// <summary>
        /// Returns the effect, which stays owned by this filter; it is null after Dispose.
        /// </summary>
        public override SlimDX.Direct3D9.Effect GetEffect()
        {
            return m_effect;
        }
    }
}
