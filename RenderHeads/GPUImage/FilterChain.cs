/*
 * Runs image filters over one tile on the GPU, alternating between two render-target textures
 * sized to the tile. Create takes both textures from the texture cache and Destroy returns them,
 * so rendering happens between the two calls and a returned texture must be used before Destroy.
 * Optional YCbCr-to-RGB conversion comes first, then each filter reads the previous result. Each
 * pass draws a fullscreen quad into the write texture and then swaps the pair. A pass that depends
 * on another filter renders through a nested chain.
 */
using System;

using SlimDX;
using SlimDX.Direct3D9;

using System.Drawing;

namespace RenderHeads.GPUImage
{
    class FilterChain
    {
        /// <summary>
        /// Ping-pong pair: a pass writes one while the other holds the previous result.
        /// </summary>
        Texture m_ping;
        Texture m_pong;
        /// <summary>
        /// Input for the next pass; starts as the caller's source.
        /// </summary>
        Texture m_readTexture;
        Texture m_writeTexture;
        RenderContext m_mdx;
        ImageProcessTile m_tile;
        FilterOutputRender m_watermark;
        FilterYUY2RGB m_yuv2rgbFilter;
        TextureCache m_textureCache;

        public void Create(RenderContext mdx, FilterYUY2RGB yuyFilter, ImageProcessTile tile, FilterOutputRender waterMark)
        {
            m_mdx = mdx;
            m_tile = tile;
            m_yuv2rgbFilter = yuyFilter;
            m_textureCache = mdx.TextureCache;

            m_ping = m_textureCache.GetTexture(m_tile.Region.Width, m_tile.Region.Height, true);
            m_pong = m_textureCache.GetTexture(m_tile.Region.Width, m_tile.Region.Height, true);
            m_writeTexture = m_ping;
        }

        public void Destroy()
        {
            // The read and write fields are cleared too, so nothing keeps pointing at released
            // textures.
            m_textureCache.ReleaseTexture(ref m_ping);
            m_textureCache.ReleaseTexture(ref m_pong);
            m_readTexture = m_writeTexture = null;
        }

        /// <summary>
        /// Returns the last pass's output, or sourceTexture itself when no pass ran, e.g. an RGBA32
        /// tile with a null or empty chain.
        /// </summary>
        public Texture RenderFilterChain(bool convertSource, Texture sourceTexture, FilterList chain)
        {
            m_readTexture = sourceTexture;

            // RGBA32 skips conversion; each YCbCr layout selects the converter's matching format,
            // and the converter's output becomes the first filter's input.
            if (convertSource && m_tile.ParentTask.ImageFormat != ImageProcessor.SourceFormat.RGBA32)
            {
                switch (m_tile.ParentTask.ImageFormat)
                {
                    case ImageProcessor.SourceFormat.YCbCr_YUV2_422:
                        m_yuv2rgbFilter.SourceFormat = FilterYUY2RGB.YCbCrFormat.YUY2;
                        break;
                    case ImageProcessor.SourceFormat.YCbCr_YUV2_HD_422:
                        m_yuv2rgbFilter.SourceFormat = FilterYUY2RGB.YCbCrFormat.YUY2_HD;
                        break;
                    case ImageProcessor.SourceFormat.YCbCr_UYVY_422:
                        m_yuv2rgbFilter.SourceFormat = FilterYUY2RGB.YCbCrFormat.UYVY;
                        break;
                    case ImageProcessor.SourceFormat.YCbCr_HDYC_422:
                        m_yuv2rgbFilter.SourceFormat = FilterYUY2RGB.YCbCrFormat.HDYC;
                        break;
                }
                RenderFilter(m_yuv2rgbFilter, m_readTexture, false, null);
            }

            // Render all filters in the chain
            if (chain != null)
            {
                
                foreach (ImageFilter filter in chain)
                {
                    RenderFilter(filter, m_readTexture, false, null);
                }
                
            }

            return m_readTexture;
        }

        /// <summary>
        /// Renders ApplyTimes repetitions of every pass; e.g. ApplyTimes 2 and Passes 3 give six
        /// passes alternating between m_ping and m_pong. Disabled or pass-through filters are
        /// skipped and leave m_readTexture as source.
        /// </summary>
        public void RenderFilter(ImageFilter filter, Texture source, bool isLastFilter, Texture target)
        {
            m_readTexture = source;
            if (filter.Enabled && !filter.IsPassThrough)
            {
                filter.Start();
                for (int i = 0; i < filter.ApplyTimes; i++)
                {
                    for (uint passIndex = 0; passIndex < filter.Passes; ++passIndex)
                    {
                        // Inplace filters should already have a texture set
                        if (m_readTexture != null)
                        {
                            // Set the texture any shader needs now
                            filter.SetInputTexture(m_readTexture, 0, 0);
                        }

                        // Set the current filter pass
                        filter.SetPass(passIndex);

                        // If we have a dependency on another filter chain then render that as well
                        ImageFilter preFilter = null;
                        Texture preFilterTarget = null;
                        // A pass with a pre-filter renders that pre-filter into preFilterTarget
                        // instead of this pass, and this chain does not flip.
                        bool hasPreFilter = filter.GetPassFilter(passIndex, out preFilter, out preFilterTarget);
                        if (hasPreFilter)
                        {
                            // The nested chain has its own texture pair and a null source, so no
                            // input texture is set, and its final pass writes straight into
                            // preFilterTarget.
                            FilterChain preChain = new FilterChain();
                            preChain.Create(m_mdx, m_yuv2rgbFilter, m_tile, null);
                            preChain.RenderFilter(preFilter, null, true, preFilterTarget);
                            preChain.Destroy();
                        }
                        else
                        {
                            // Only the last time writes to the target
                            bool writeToFinalTexture = (isLastFilter && target != null && i == filter.ApplyTimes - 1 && passIndex == filter.Passes - 1);
                            // RenderFilterChain passes false and null here, so its passes always
                            // land in the ping-pong pair.
                            RenderFilterPass(filter, passIndex, writeToFinalTexture, target);
                        }
                    }
                }
                filter.End();
            }
        }

        // If this is the last filter in the chain then target will be !=null
        // we can save some fill rate by directly rendering the final pass
        // to the output texture
        private void RenderFilterPass(ImageFilter filter, uint pass, bool lastFilter, Texture target)
        {
            if (filter.Enabled)
            {
                // Set the material
                m_mdx.Material = filter;
                
                if (lastFilter == false)
                {
                    m_mdx.SetTarget(m_writeTexture);
                    Viewport v = new Viewport();
                    // The viewport is the tile region clamped to the maximum texture size; a
                    // 4096-wide region with a 2048 limit renders 2048 wide.
                    v.Width = Math.Min(m_mdx.TextureCache.MaxTextureWidth, m_tile.Region.Width);
                    v.Height = Math.Min(m_mdx.TextureCache.MaxTextureHeight, m_tile.Region.Height);
                    m_mdx.GraphicsDevice.Viewport = v;
                }
                else
                {
                    // Flipping still follows, so m_readTexture then names a ping-pong texture
                    // rather than target.
                    m_mdx.SetTarget(target);
                    Viewport v = new Viewport();
                    v.Width = Math.Min(m_mdx.TextureCache.MaxTextureWidth, m_tile.Region.Width);
                    v.Height = Math.Min(m_mdx.TextureCache.MaxTextureHeight, m_tile.Region.Height);
                    m_mdx.GraphicsDevice.Viewport = v;
                }

                // Render
                m_mdx.RenderFullscreenQuad();

                // Ready this for future passes and filters
                FlipTextures();

            }
            
        }

        /// <summary>
        /// E.g. with m_writeTexture = m_ping, afterwards m_readTexture = m_ping and m_writeTexture
        /// = m_pong.
        /// </summary>
        private void FlipTextures()
        {
            m_readTexture = m_writeTexture;

            if (m_writeTexture == m_ping)
                m_writeTexture = m_pong;
            else
                m_writeTexture = m_ping;
        }

    }
}
