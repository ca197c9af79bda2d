/*
 * Pools Direct3D 9 textures and system-memory surfaces so that requests of the same size reuse
 * earlier allocations. An entry sits in m_active while handed out and moves to m_unused when
 * released. The Get methods search m_unused for a matching entry before creating one. Init must be
 * called before any Get or Release, since it stores the render context and creates both lists.
 * Entries are only destroyed in Deinit, which disposes everything in both lists.
 */
using System.Collections.Generic;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
    /// <summary>
    /// Holds either a texture or a surface, with the other left null; the Get methods use this null
    /// pattern to tell the two kinds apart.
    /// </summary>
    class CachedTexture
    {
        public int width;
        public int height;
        /// <summary>
        /// Meaningful for texture entries only; surface entries leave it false.
        /// </summary>
        public bool renderable;
        public SlimDX.Direct3D9.Texture texture;
        public SlimDX.Direct3D9.Surface surface;
    }

    public class TextureCache
    {
        private List<CachedTexture> m_active;
        private List<CachedTexture> m_unused;
        private RenderContext m_mdx;

        public int MaxTextureWidth
        {
            get;
            private set;
        }

        public int MaxTextureHeight
        {
            get;
            private set;
        }

        /// <summary>
        /// Only records the size limits; no lists exist until Init.
        /// </summary>
        public TextureCache(int maxTextureWidth, int maxTextureHeight)
        {
            MaxTextureWidth = maxTextureWidth;
            MaxTextureHeight = maxTextureHeight;
        }

        public void Init(RenderContext mdx)
        {
            m_mdx = mdx;
            m_active = new List<CachedTexture>(16);
            m_unused = new List<CachedTexture>(16);
        }

        public SlimDX.Direct3D9.Surface GetSystemSurface(int width, int height)
        {
            // is there one available we can use?
            CachedTexture entry = null;
            foreach (CachedTexture tex in m_unused)
            {
                // A surface entry matches on exact width and height only.
                if (tex.width == width && tex.height == height && tex.texture == null && tex.surface != null)
                {
                    // The list changes inside the foreach, so the break right after is required;
                    // continuing the loop would make the enumerator throw.
                    m_unused.Remove(tex);
                    m_active.Add(tex);

                    entry = tex;
                    break;
                }
            }

            // if we cant find one, make one
            if (entry == null)
            {
                entry = new CachedTexture();
                entry.width = width;
                entry.height = height;
                entry.texture = null;
                // Unlike textures, surfaces have no size limit, and they always use A8R8G8B8 in
                // system memory.
                entry.surface = Surface.CreateOffscreenPlain(m_mdx.GraphicsDevice, width, height, Format.A8R8G8B8, Pool.SystemMemory);

                m_active.Add(entry);
            }

            return entry.surface;
        }

        public Texture GetTexture(int width, int height, bool renderable)
        {
            // is there one available we can use?
            CachedTexture entry = null;
            foreach (CachedTexture tex in m_unused)
            {
                // A texture match also needs the same renderable flag, so render targets and
                // dynamic textures are never swapped.
                if (tex.width == width && tex.height == height && tex.renderable == renderable && tex.texture != null && tex.surface == null)
                {
                    m_unused.Remove(tex);
                    m_active.Add(tex);

                    entry = tex;
                    break;
                }
            }

            // When nothing can be reused and the size exceeds the limits, nothing is created and
            // null is returned; callers must handle that.
            if (entry == null && width <= MaxTextureWidth && height <= MaxTextureHeight)
            {
                entry = new CachedTexture();
                entry.width = width;
                entry.height = height;
                entry.surface = null;

                entry.renderable = renderable;
                if (renderable)
                {
                    Format fmt = Format.A8R8G8B8;
                    // Render targets use the context's float format only when hinted and the
                    // format is known, and A8R8G8B8 otherwise.
                    if (m_mdx.HintUseFloatTargets == true && m_mdx.FloatTargetFormat != Format.Unknown)
                    {
                        fmt = m_mdx.FloatTargetFormat;
                    }
                    
                    entry.texture = new Texture(m_mdx.GraphicsDevice, width, height, 1, Usage.RenderTarget, fmt, Pool.Default);
                }
                else
                {
                    // Non-renderable textures are dynamic and always A8R8G8B8.
                    entry.texture = new Texture(m_mdx.GraphicsDevice, width, height, 1, Usage.Dynamic, Format.A8R8G8B8, Pool.Default);
                }

                m_active.Add(entry);
            }

            return entry != null ? entry.texture : null;
        }

        /// <summary>
        /// Clears the caller's variable even when the surface is not found in the active list.
        /// </summary>
        public void ReleaseSystemSurface(ref Surface surface)
        {
            if (surface == null)
            {
                return;
            }

            foreach (CachedTexture tex in m_active)
            {
                // Matches by reference, so only the exact object handed out is returned to the
                // pool.
                if (tex.surface == surface)
                {
                    m_active.Remove(tex);
                    m_unused.Add(tex);
                    break;
                }
            }

            surface = null;
        }

        public void ReleaseTexture(ref Texture texture)
        {
            if (texture == null)
            {
                return;
            }

            foreach (CachedTexture tex in m_active)
            {
                if (tex.texture == texture)
                {
                    m_active.Remove(tex);
                    m_unused.Add(tex);
                    break;
                }
            }

            texture = null;
        }

        /// <summary>
        /// Disposes every pooled resource, handed-out ones included, so no texture or surface from
        /// this cache may be used afterwards.
        /// </summary>
        public void Deinit()
        {
            foreach (CachedTexture tex in m_active)
            {
                if (tex.surface != null)
                {
                    tex.surface.Dispose();
                    tex.surface = null;
                }

                if (tex.texture != null)
                {
                    tex.texture.Dispose();
                    tex.texture = null;
                }
            }
            m_active.Clear();

            foreach (CachedTexture tex in m_unused)
            {
                if (tex.surface != null)
                {
                    tex.surface.Dispose();
                    tex.surface = null;
                }

                if (tex.texture != null)
                {
                    tex.texture.Dispose();
                    tex.texture = null;
                }
            }
            m_unused.Clear();
        }
    }
}
