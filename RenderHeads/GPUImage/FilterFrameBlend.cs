/*
 * Image filter that runs the ImageBlend effect with the incoming frame as baseTexture and a
 * caller-supplied overlay as imageTexture, scaled by TileScale. The overlay lives in m_image.
 * SetImageSize obtains a blank texture of the requested size from the renderer's texture cache,
 * and UpdateImage copies pixel bytes into it. Until an overlay texture exists, the filter reports
 * itself as pass-through. Device loss drops the texture, and a reset recreates an empty one at the
 * stored size.
 */
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using Device = SlimDX.Direct3D9.Device;
using RenderHeads.GPUImage.ChromaKey.Properties;
using System.Xml.Serialization;
namespace RenderHeads.GPUImage
{
    public class FilterFrameBlend : ImageFilter
    {
        Effect m_effect;
        RenderContext m_renderer;
        EffectHandle m_paramTexture;
        EffectHandle m_paramTextureSize;
        EffectHandle m_paramImage;
        EffectHandle m_paramTileScale;
        Texture m_texture;

        float m_tileScale;

        Texture m_image;
        uint m_imageWidth;
        uint m_imageHeight;

        public float TileScale
        {
            get { return m_tileScale; }
            set { m_tileScale = value; }
        }
        public override bool IsPassThrough
        {
            get { return m_image == null; }
        }


        public FilterFrameBlend(RenderContext renderer)
        {
            // Effect parameters are looked up once by name here; ApplyState sets them later
            // through these handles.
            m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.ChromaKey.Shaders.ImageBlend.fxb");
            AddBasicDeviceLossHandler(renderer);
            m_paramTexture = m_effect.GetParameter(null, "baseTexture");
            m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
            m_paramImage = m_effect.GetParameter(null, "imageTexture");
            m_paramTileScale = m_effect.GetParameter(null, "TileScale");
            RestoreState();
            m_renderer = renderer;
        }

        protected override void renderer_OnDeviceLost()
        {
            // The texture is only dropped here; renderer_OnDeviceReset creates its replacement.
            base.renderer_OnDeviceLost();
            m_image = null;
        }

        protected override void renderer_OnDeviceReset()
        {
            base.renderer_OnDeviceReset();
            // The recreated texture holds no pixels, so the caller must send the overlay again
            // through UpdateImage after a reset. Before SetImageSize there is none to recreate.
            if (m_imageWidth != 0 && m_imageHeight != 0)
                m_image = m_renderer.TextureCache.GetTexture((int)m_imageWidth, (int)m_imageHeight, false);

        }

        public override void Dispose()
        {
            if (m_effect != null)
            {
                RemoveBasicDeviceLossHandler(m_renderer);
                m_effect.Dispose();
                m_effect = null;
            }
            // The overlay texture goes back to the cache whether or not the effect was already
            // disposed.
            m_renderer.TextureCache.ReleaseTexture(ref m_image);
        }

        public override void SetInputTexture(Texture texture, float width, float height)
        {
            m_texture = texture;
        }

        /// <summary>
        /// Returns false and leaves the size and texture unchanged when either dimension exceeds
        /// the cache's maximum. On success, any previous overlay is released first and the new
        /// texture starts without pixel data, so UpdateImage has to follow.
        /// </summary>
        public bool SetImageSize(uint width, uint height)
        {
            if (width <= m_renderer.TextureCache.MaxTextureWidth &&
                height <= m_renderer.TextureCache.MaxTextureHeight)
            {
                m_imageWidth = width;
                m_imageHeight = height;

                if (m_image != null)
                {
                    m_renderer.TextureCache.ReleaseTexture(ref m_image);
                    m_image = null;
                }
                 m_image = m_renderer.TextureCache.GetTexture((int)m_imageWidth, (int)m_imageHeight, false);
                return true;
            }
           

            return false;
        }

        public void UpdateImage(byte[] inputImage, bool bottomUp)
        {

            if(inputImage == null)
            {
                return;
            }

            // The buffer must hold exactly 4 bytes per pixel with no row padding, so 640x480 needs
            // 1,228,800 bytes. A mismatch, a null buffer or a missing texture makes the call
            // return without copying.
            if((m_imageWidth * m_imageHeight * 4) != inputImage.Length)
            {
                return;
            }


            if(m_image == null)
            {
                return;
            }

            m_renderer.CopyDataIntoTexture(m_image, inputImage, (int)m_imageWidth*4, (int)m_imageHeight, bottomUp);
        }

        public override void ApplyState()
        {
            m_effect.SetTexture(m_paramTexture, m_texture);
            // QuadScreenSize carries the input's level-0 width and height in x and y. With no
            // input texture, the value set earlier stays on the effect.
            if (m_texture != null)
            {
                SurfaceDescription desc = m_texture.GetLevelDescription(0);
                m_effect.SetValue(m_paramTextureSize, new Vector4(desc.Width, desc.Height, 0, 0));
            }
            m_effect.SetTexture(m_paramImage, m_image);
            m_effect.SetValue(m_paramTileScale, m_tileScale);
        }

        public override void RestoreState()
        {
            // Tile scale 1 is the default, which the constructor also applies through this method.
            m_tileScale = 1.0f;
        }

        public override Effect GetEffect()
        {
            return m_effect;
        }

    }
}
