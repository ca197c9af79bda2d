/*
 * Light-wrap filter that runs in three passes. Passes 0 and 1 hand the pipeline a Gaussian blur
 * over the input texture, paired with m_blurredBackground and m_blurredMask, which pass 0 takes
 * from the texture cache at the input's size. The last pass runs the LightWrap effect on the input
 * with both blurred textures and the Blend amount. End returns the two textures to the cache.
 * SetPass must come before GetPassFilter for a pass, since GetPassFilter reads the stored pass.
 */
using System;
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using Device = SlimDX.Direct3D9.Device;
using RenderHeads.GPUImage.ChromaKey.Properties;

namespace RenderHeads.GPUImage
{
    public class FilterLightWrap : ImageFilter
    {
        RenderContext m_renderer;
        Effect m_effect;
        EffectHandle m_paramTexture;
        EffectHandle m_paramTextureSize;
        EffectHandle m_paramTextureBackground;
        EffectHandle m_paramTextureMaskBlurred;
        EffectHandle m_paramBlend;
        Texture m_texture;

        float m_blend;

        FilterGaussianBlur m_gaussianBlur;

        uint m_pass;

        Texture m_blurredBackground;
        Texture m_blurredMask;

        public override uint Passes
        {
            get { return 3; }
        }
        /// <summary>
        /// Values are clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0; at 0, IsPassThrough is
        /// true.
        /// </summary>
        [FilterParam]
        public float Blend { get { return m_blend; } set { m_blend = Saturate(value); } }
        public override bool IsPassThrough
        {
            get { return m_blend == 0; }
        }

        public FilterLightWrap(RenderContext renderer)
        {
            m_renderer = renderer;

            m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.ChromaKey.Shaders.LightWrap.fxb");
            AddBasicDeviceLossHandler(renderer);
            m_paramTexture = m_effect.GetParameter(null, "baseTexture");
            m_paramTextureBackground = m_effect.GetParameter(null, "texBackground");
            m_paramTextureMaskBlurred = m_effect.GetParameter(null, "texMaskBlurred");
            m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
            m_paramBlend = m_effect.GetParameter(null, "blend");

            // Must be created before RestoreState, which sets the blur's radii and would fail on a
            // null field.
            m_gaussianBlur = new FilterGaussianBlur(renderer);

            RestoreState();
        }

        public override void Dispose()
        {
            if (m_effect != null)
            {
                RemoveBasicDeviceLossHandler(m_renderer);
                m_effect.Dispose();
                m_effect = null;
            }
            // The blur filter is owned here and disposed along with this one.
            m_gaussianBlur.Dispose();
        }

        float Saturate(float val)
        {
            return Math.Max(0, Math.Min(1, val));
        }

        public override void SetInputTexture(Texture texture, float width, float height)
        {
            m_texture = texture;
        }

        public override void ApplyState()
        {
            m_effect.SetTexture(m_paramTexture, m_texture);
            // The blurred textures are taken in SetPass(0) and given back in End, so the effect
            // pass has to fall between those two calls.
            m_effect.SetTexture(m_paramTextureBackground, m_blurredBackground);
            m_effect.SetTexture(m_paramTextureMaskBlurred, m_blurredMask);
            if (m_texture != null)
            {
                SurfaceDescription desc = m_texture.GetLevelDescription(0);
                m_effect.SetValue(m_paramTextureSize, new Vector4(desc.Width, desc.Height, 0, 0));
            }
            m_effect.SetValue(m_paramBlend, m_blend);
        }

        public override void RestoreState()
        {
            m_pass = 0;
            m_blend = 0.5f;
            m_gaussianBlur.RestoreState();
            // The radii are set after the blur's own RestoreState, so its defaults do not override
            // the 5 used here.
            m_gaussianBlur.RadiusH = 5;
            m_gaussianBlur.RadiusV = 5;
        }

        public override Effect GetEffect()
        {
            return m_effect;
        }

        public override void SetPass(uint pass)
        {
            m_pass = pass;
            switch(m_pass)
            {
                case 0:
                    {
                        // Both blur targets take the input's level-0 size. The surface wrapper is
                        // disposed in finally so it is released even if GetTexture throws.
                        Surface surface = m_texture.GetSurfaceLevel(0);
                        try
                        {
                            SurfaceDescription desc = surface.Description;
                            m_blurredBackground = m_renderer.TextureCache.GetTexture(desc.Width, desc.Height, true);
                            m_blurredMask = m_renderer.TextureCache.GetTexture(desc.Width, desc.Height, true);
                        }
                        finally
                        {
                            if (surface != null)
                                surface.Dispose();
                        }
                        m_gaussianBlur.SetInputTexture(m_texture, 0, 0);
                     }
                    break;
                
                case 1:
                    // Pass 1 feeds the blur the same input texture as pass 0.
                    m_gaussianBlur.SetInputTexture(m_texture, 0, 0);
                    break;

            }
        }

        public override void End()
        {
            // Gives back the textures that SetPass(0) took; the next pass 0 takes a new pair.
            m_renderer.TextureCache.ReleaseTexture(ref m_blurredMask);
            m_renderer.TextureCache.ReleaseTexture(ref m_blurredBackground);
        }

        public override bool GetPassFilter(uint pass, out ImageFilter filter, out Texture texture)
        {
            bool hasResult = false;
            filter = null;
            texture = null;
            // Switches on m_pass from SetPass, not on the pass argument. Passes 0 and 1 return
            // true with the blur and their paired texture; any other pass returns false with both
            // outputs null.
            switch(m_pass)
            {
                case 0:
                    {
                        filter = m_gaussianBlur;
                        texture = m_blurredBackground;
                        hasResult = true;
                    }
                    break;
                case 1:
                    filter = m_gaussianBlur;
                    texture = m_blurredMask;
                    hasResult = true;
                    break;
            }
            return hasResult;
        }
    }
}
